/*
 * CargaCarvao records one coal charge: umidade, voláteis, cinza, carbono fixo and fino values,
 * plus quantities in two measures. It belongs to a Carga and draws from a LoteProducao. Every
 * field goes through the base class under its own property name. CargasCarvao filters by carga and
 * sorts by lote.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Carga de carvão.</summary>
	public class CargaCarvao : TelosPersistentObject
	{
		public CargaCarvao(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// This constant names the carga reference field with the same string the property and
		/// FilterByCargaCargaCarvao use.
		/// </summary>
		public const string CargaCargaCarvao_Name = "CargaCargaCarvao";

		public decimal UmidadeCarvao { get { return GetDecimal("UmidadeCarvao"); } set { SetProperty("UmidadeCarvao", value); } }
		public decimal Volateis { get { return GetDecimal("Volateis"); } set { SetProperty("Volateis", value); } }
		public decimal PercentualCinza { get { return GetDecimal("PercentualCinza"); } set { SetProperty("PercentualCinza", value); } }
		public decimal CarbonoFixo { get { return GetDecimal("CarbonoFixo"); } set { SetProperty("CarbonoFixo", value); } }
		public Carga CargaCargaCarvao { get { return (Carga)GetReference("CargaCargaCarvao", typeof(Carga)); } set { SetProperty("CargaCargaCarvao", value); } }
		/// <summary>
		/// The lote is a reference loaded on read with GetReference, typed as LoteProducao.
		/// </summary>
		public LoteProducao LoteCargaCarvao { get { return (LoteProducao)GetReference("LoteCargaCarvao", typeof(LoteProducao)); } set { SetProperty("LoteCargaCarvao", value); } }
		public decimal Quantidade { get { return GetDecimal("Quantidade"); } set { SetProperty("Quantidade", value); } }
		public decimal FinoCarvao { get { return GetDecimal("FinoCarvao"); } set { SetProperty("FinoCarvao", value); } }
		public decimal QuantidadeMetro { get { return GetDecimal("QuantidadeMetro"); } set { SetProperty("QuantidadeMetro", value); } }
		public decimal FinoM3 { get { return GetDecimal("FinoM3"); } set { SetProperty("FinoM3", value); } }
	}

	/// <summary>Coleção: Carga de carvão.</summary>
	public class CargasCarvao : TelosPersistentCollection<CargaCarvao>
	{
		public CargasCarvao(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCargaCargaCarvao(object valor) { TelosFilterBy("CargaCargaCarvao", "=", valor); }
		/// <summary>
		/// Unlike the other collections' sorts, this one also passes posicao to TelosSortBy,
		/// alongside the direction flag, unchanged.
		/// </summary>
		public void SortByLoteCargaCarvao(bool decrescente, int posicao) { TelosSortBy("LoteCargaCarvao", decrescente, posicao); }
	}
}
