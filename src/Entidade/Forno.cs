using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Alto-forno da empresa.</summary>
	public class Forno : TelosPersistentObject
	{
		public Forno(TelosPersistenceBroker pb) : base(pb) {}

		public decimal ConsumoAr { get { return GetDecimal("ConsumoAr"); } set { SetProperty("ConsumoAr", value); } }
		public Empresa EmpresaForno { get { return (Empresa)GetReference("EmpresaForno", typeof(Empresa)); } set { SetProperty("EmpresaForno", value); } }
		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
	}

	/// <summary>Coleção: Alto-forno da empresa.</summary>
	public class Fornos : TelosPersistentCollection<Forno>
	{
		public Fornos(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaForno(object valor) { TelosFilterBy("EmpresaForno", "=", valor); }
		public void SortByDescricao() { TelosSortBy("Descricao", false); }
	}
}
