/*
 * Maps one stored production record with decimal amounts, a text field, a date, a flag and
 * references to Forno and Empresa. It is paired with a collection that builds queries through
 * filter and sort calls. Filters on FornoProducao, Processado and EmpresaProducao fix the operator
 * at "=". ProducaoTotal takes the operator from the caller, and DataProducao has both forms.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Produção de gusa de um dia.</summary>
	public class ProducaoGusa : TelosPersistentObject
	{
		public ProducaoGusa(TelosPersistenceBroker pb) : base(pb) {}

		public decimal RitmoForno { get { return GetDecimal("RitmoForno"); } set { SetProperty("RitmoForno", value); } }
		public decimal PesoVale { get { return GetDecimal("PesoVale"); } set { SetProperty("PesoVale", value); } }
		public decimal EntradaCarvao { get { return GetDecimal("EntradaCarvao"); } set { SetProperty("EntradaCarvao", value); } }
		/// <summary>
		/// HorasParadas is kept as text through GetString, so callers receive a string and must
		/// convert it themselves if they need a number.
		/// </summary>
		public string HorasParadas { get { return GetString("HorasParadas"); } set { SetProperty("HorasParadas", value); } }
		public Forno FornoProducao { get { return (Forno)GetReference("FornoProducao", typeof(Forno)); } set { SetProperty("FornoProducao", value); } }
		public decimal ProducaoTotal { get { return GetDecimal("ProducaoTotal"); } set { SetProperty("ProducaoTotal", value); } }
		public decimal SucataGerada { get { return GetDecimal("SucataGerada"); } set { SetProperty("SucataGerada", value); } }
		public Empresa EmpresaProducao { get { return (Empresa)GetReference("EmpresaProducao", typeof(Empresa)); } set { SetProperty("EmpresaProducao", value); } }
		public DateTime DataProducao { get { return GetDateTime("DataProducao"); } set { SetProperty("DataProducao", value); } }
		public bool Processado { get { return GetBool("Processado"); } set { SetProperty("Processado", value); } }
	}

	/// <summary>Coleção: Produção de gusa de um dia.</summary>
	public class ProducoesGusa : TelosPersistentCollection<ProducaoGusa>
	{
		public ProducoesGusa(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// The nested enumerator adds no members of its own; it only gives GetEnumerator a return
		/// type named for this collection.
		/// </summary>
		public class ProducoesGusaEnumerator : Enumerator
		{
			public ProducoesGusaEnumerator(ProducoesGusa c) : base(c) {}
		}

		/// <summary>
		/// The new modifier hides the base GetEnumerator, so foreach over a variable typed
		/// ProducoesGusa calls this method, while a reference typed as the base collection still
		/// calls the base one.
		/// </summary>
		public new ProducoesGusaEnumerator GetEnumerator() { return new ProducoesGusaEnumerator(this); }

		public void FilterByProducaoTotal(string operador, object valor) { TelosFilterBy("ProducaoTotal", operador, valor); }
		public void FilterByFornoProducao(object valor) { TelosFilterBy("FornoProducao", "=", valor); }
		public void FilterByProcessado(object valor) { TelosFilterBy("Processado", "=", valor); }
		public void FilterByDataProducao(object valor) { TelosFilterBy("DataProducao", "=", valor); }
		public void FilterByDataProducao(string operador, object valor) { TelosFilterBy("DataProducao", operador, valor); }
		public void FilterByEmpresaProducao(object valor) { TelosFilterBy("EmpresaProducao", "=", valor); }
		public void SortByFornoProducao() { TelosSortBy("FornoProducao", false); }
		/// <summary>
		/// The parameterless form passes false in the place where the next overload passes
		/// decrescente.
		/// </summary>
		public void SortByDataProducao() { TelosSortBy("DataProducao", false); }
		public void SortByDataProducao(bool decrescente) { TelosSortBy("DataProducao", decrescente); }
	}
}
