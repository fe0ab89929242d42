/*
 * Stores the mean, maximum and minimum of one chemical element for a production lot. The
 * collection filters by lot only.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Faixa calculada de um elemento no lote (média, máximo e mínimo).</summary>
	public class FaixaLote : TelosPersistentObject
	{
		public FaixaLote(TelosPersistenceBroker pb) : base(pb) {}

		public LoteProducao LoteFaixa { get { return (LoteProducao)GetReference("LoteFaixa", typeof(LoteProducao)); } set { SetProperty("LoteFaixa", value); } }
		public ElementoQuimico ElementoQuimicoFaixaLote { get { return (ElementoQuimico)GetReference("ElementoQuimicoFaixaLote", typeof(ElementoQuimico)); } set { SetProperty("ElementoQuimicoFaixaLote", value); } }
		/// <summary>
		/// The three figures are only stored here; no code in this type derives them from analyses,
		/// so they hold whatever values were last set.
		/// </summary>
		public decimal MediaElemento { get { return GetDecimal("MediaElemento"); } set { SetProperty("MediaElemento", value); } }
		public decimal MaximoLote { get { return GetDecimal("MaximoLote"); } set { SetProperty("MaximoLote", value); } }
		public decimal MinimoLote { get { return GetDecimal("MinimoLote"); } set { SetProperty("MinimoLote", value); } }
	}

	/// <summary>Coleção: Faixa calculada de um elemento no lote (média, máximo e mínimo).</summary>
	public class FaixasLote : TelosPersistentCollection<FaixaLote>
	{
		public FaixasLote(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByLoteFaixa(object valor) { TelosFilterBy("LoteFaixa", "=", valor); }
	}
}
