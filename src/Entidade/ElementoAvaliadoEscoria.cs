/*
 * Stores the value of one chemical element within an AnaliseEscoria. The collection filters by the
 * parent analysis, sorts ascending by element and passes the element field to TelosSelect. The
 * constants repeat the field names that Valor and ElementoEscoria use.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Valor de um elemento numa análise de escória.</summary>
	public class ElementoAvaliadoEscoria : TelosPersistentObject
	{
		public ElementoAvaliadoEscoria(TelosPersistenceBroker pb) : base(pb) {}
		public const string Valor_Name = "Valor";
		/// <summary>
		/// Must match the literal in ElementoEscoria, which SortByElementoEscoria and
		/// SelectElementoEscoria also spell out.
		/// </summary>
		public const string ElementoEscoria_Name = "ElementoEscoria";

		public AnaliseEscoria AnaliseItem { get { return (AnaliseEscoria)GetReference("AnaliseItem", typeof(AnaliseEscoria)); } set { SetProperty("AnaliseItem", value); } }
		public ElementoQuimico ElementoEscoria { get { return (ElementoQuimico)GetReference("ElementoEscoria", typeof(ElementoQuimico)); } set { SetProperty("ElementoEscoria", value); } }
		public decimal Valor { get { return GetDecimal("Valor"); } set { SetProperty("Valor", value); } }
	}

	/// <summary>Coleção: Valor de um elemento numa análise de escória.</summary>
	public class ElementosAvaliadosEscorias : TelosPersistentCollection<ElementoAvaliadoEscoria>
	{
		public ElementosAvaliadosEscorias(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByAnaliseItem(object valor) { TelosFilterBy("AnaliseItem", "=", valor); }
		/// <summary>
		/// The descending flag is fixed as false.
		/// </summary>
		public void SortByElementoEscoria() { TelosSortBy("ElementoEscoria", false); }
		public void SelectElementoEscoria() { TelosSelect("ElementoEscoria"); }
	}
}
