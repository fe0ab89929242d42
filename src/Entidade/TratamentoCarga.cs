/*
 * Links a Carga, a LoteProducao and a Material to a decimal quantity. A collection type filters by
 * Carga and sorts by lot or by material.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Tratamento de uma carga.</summary>
	public class TratamentoCarga : TelosPersistentObject
	{
		public TratamentoCarga(TelosPersistenceBroker pb) : base(pb) {}

		public Carga CargaTratada { get { return (Carga)GetReference("CargaTratada", typeof(Carga)); } set { SetProperty("CargaTratada", value); } }
		public LoteProducao LoteTratamento { get { return (LoteProducao)GetReference("LoteTratamento", typeof(LoteProducao)); } set { SetProperty("LoteTratamento", value); } }
		public Material MaterialTratamento { get { return (Material)GetReference("MaterialTratamento", typeof(Material)); } set { SetProperty("MaterialTratamento", value); } }
		/// <summary>
		/// QuantidadeTratamento is decimal, so fractional quantities are kept, unlike the int
		/// weights on the ticket types.
		/// </summary>
		public decimal QuantidadeTratamento { get { return GetDecimal("QuantidadeTratamento"); } set { SetProperty("QuantidadeTratamento", value); } }
	}

	/// <summary>Coleção: Tratamento de uma carga.</summary>
	public class TratamentosCargas : TelosPersistentCollection<TratamentoCarga>
	{
		public TratamentosCargas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCargaTratada(object valor) { TelosFilterBy("CargaTratada", "=", valor); }
		/// <summary>
		/// Both sort methods pass decrescente and posicao straight to the three-argument
		/// TelosSortBy; unlike the other collections, they have no overload without posicao.
		/// </summary>
		public void SortByLoteTratamento(bool decrescente, int posicao) { TelosSortBy("LoteTratamento", decrescente, posicao); }
		public void SortByMaterialTratamento(bool decrescente, int posicao) { TelosSortBy("MaterialTratamento", decrescente, posicao); }
	}
}
