/*
 * Maps a furnace record with its code, air consumption, description and owning Empresa. Fornos
 * filters these records by code or Empresa and sorts them by code or description. The key strings
 * in the accessors and in the filters name the same stored fields, so a rename has to touch both.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Alto-forno da empresa.</summary>
	public class Forno : TelosPersistentObject
	{
		public Forno(TelosPersistenceBroker pb) : base(pb) {}

		public string CodigoForno { get { return GetString("CodigoForno"); } set { SetProperty("CodigoForno", value); } }
		public decimal ConsumoAr { get { return GetDecimal("ConsumoAr"); } set { SetProperty("ConsumoAr", value); } }
		public Empresa EmpresaForno { get { return (Empresa)GetReference("EmpresaForno", typeof(Empresa)); } set { SetProperty("EmpresaForno", value); } }
		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
	}

	/// <summary>Coleção: Alto-forno da empresa.</summary>
	public class Fornos : TelosPersistentCollection<Forno>
	{
		public Fornos(TelosPersistenceBroker pb) : base(pb) {}

		public class FornosEnumerator : Enumerator
		{
			public FornosEnumerator(Fornos c) : base(c) {}
		}

		/// <summary>
		/// Declared with new, so it hides the base GetEnumerator rather than overriding it. A
		/// foreach over a variable typed Fornos gets a FornosEnumerator, while through a base-typed
		/// reference the base method runs.
		/// </summary>
		public new FornosEnumerator GetEnumerator() { return new FornosEnumerator(this); }

		public void FilterByCodigoForno(object valor) { TelosFilterBy("CodigoForno", "=", valor); }
		/// <summary>
		/// Passes operador to the broker unchanged, for example ("&lt;&gt;", c) gives CodigoForno
		/// &lt;&gt; c. The overload above always uses "=".
		/// </summary>
		public void FilterByCodigoForno(string operador, object valor) { TelosFilterBy("CodigoForno", operador, valor); }
		public void FilterByEmpresaForno(object valor) { TelosFilterBy("EmpresaForno", "=", valor); }
		public void SortByCodigoForno() { TelosSortBy("CodigoForno", false); }
		public void SortByDescricao() { TelosSortBy("Descricao", false); }
	}
}
