/*
 * Stores the value measured for one chemical element within an AnaliseQuimica, with the method
 * used and a validity flag. The collection filters by analysis, element or validity with "=". It
 * sorts ascending by element and passes Elemento to TelosSelect. The two constants repeat the
 * field names used by Valor and Elemento, so they must keep the same spelling.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Valor de um elemento numa análise química.</summary>
	public class ElementoAnalisadoGusa : TelosPersistentObject
	{
		public ElementoAnalisadoGusa(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// Matches the literal in the Valor property below; change both together.
		/// </summary>
		public const string Valor_Name = "Valor";
		public const string Elemento_Name = "Elemento";

		public MetodoAvaliacao Metodo { get { return (MetodoAvaliacao)GetReference("Metodo", typeof(MetodoAvaliacao)); } set { SetProperty("Metodo", value); } }
		public AnaliseQuimica AnaliseElemento { get { return (AnaliseQuimica)GetReference("AnaliseElemento", typeof(AnaliseQuimica)); } set { SetProperty("AnaliseElemento", value); } }
		public ElementoQuimico Elemento { get { return (ElementoQuimico)GetReference("Elemento", typeof(ElementoQuimico)); } set { SetProperty("Elemento", value); } }
		public decimal Valor { get { return GetDecimal("Valor"); } set { SetProperty("Valor", value); } }
		/// <summary>
		/// FilterByValida compares this flag with "=", e.g. FilterByValida(true) forwards "Valida",
		/// "=" and true.
		/// </summary>
		public bool Valida { get { return GetBool("Valida"); } set { SetProperty("Valida", value); } }
	}

	/// <summary>Coleção: Valor de um elemento numa análise química.</summary>
	public class ElementosAnalisadosGusa : TelosPersistentCollection<ElementoAnalisadoGusa>
	{
		public ElementosAnalisadosGusa(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByAnaliseElemento(object valor) { TelosFilterBy("AnaliseElemento", "=", valor); }
		public void FilterByElemento(object valor) { TelosFilterBy("Elemento", "=", valor); }
		public void FilterByValida(object valor) { TelosFilterBy("Valida", "=", valor); }
		/// <summary>
		/// The sort is on a reference field, with the descending flag fixed as false.
		/// </summary>
		public void SortByElemento() { TelosSortBy("Elemento", false); }
		public void SelectElemento() { TelosSelect("Elemento"); }
	}
}
