/*
 * Stores a fixed minimum and maximum for one chemical element on a production lot. The collection
 * filters only by lot, with "=".
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Faixa fixa de um elemento para o lote.</summary>
	public class FaixaFixaLote : TelosPersistentObject
	{
		public FaixaFixaLote(TelosPersistenceBroker pb) : base(pb) {}

		public LoteProducao LoteFaixaFixa { get { return (LoteProducao)GetReference("LoteFaixaFixa", typeof(LoteProducao)); } set { SetProperty("LoteFaixaFixa", value); } }
		public ElementoQuimico ElementoQuimico { get { return (ElementoQuimico)GetReference("ElementoQuimico", typeof(ElementoQuimico)); } set { SetProperty("ElementoQuimico", value); } }
		/// <summary>
		/// Minima and Maximo are independent decimals; nothing here keeps the minimum at or below
		/// the maximum.
		/// </summary>
		public decimal Minima { get { return GetDecimal("Minima"); } set { SetProperty("Minima", value); } }
		public decimal Maximo { get { return GetDecimal("Maximo"); } set { SetProperty("Maximo", value); } }
	}

	/// <summary>Coleção: Faixa fixa de um elemento para o lote.</summary>
	public class FaixasFixasLote : TelosPersistentCollection<FaixaFixaLote>
	{
		public FaixasFixasLote(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByLoteFaixaFixa(object valor) { TelosFilterBy("LoteFaixaFixa", "=", valor); }
	}
}
