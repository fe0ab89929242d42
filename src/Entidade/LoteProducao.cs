using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Lote de produção.</summary>
	public class LoteProducao : TelosPersistentObject
	{
		public LoteProducao(TelosPersistenceBroker pb) : base(pb) {}

		public decimal SaldodoLote { get { return GetDecimal("SaldodoLote"); } set { SetProperty("SaldodoLote", value); } }
		public decimal PesoExpedido { get { return GetDecimal("PesoExpedido"); } set { SetProperty("PesoExpedido", value); } }
		public Material MaterialLote { get { return (Material)GetReference("MaterialLote", typeof(Material)); } set { SetProperty("MaterialLote", value); } }
		public Almoxarifado AlmoxarifadoLote { get { return (Almoxarifado)GetReference("AlmoxarifadoLote", typeof(Almoxarifado)); } set { SetProperty("AlmoxarifadoLote", value); } }
	}

	/// <summary>Coleção de lotes de produção.</summary>
	public class LotesProducao : TelosPersistentCollection<LoteProducao>
	{
		public LotesProducao(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByMaterialLote(object valor) { TelosFilterBy("MaterialLote", "=", valor); }
		public void FilterByAlmoxarifadoLote(object valor) { TelosFilterBy("AlmoxarifadoLote", "=", valor); }
	}
}
