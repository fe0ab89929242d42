using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Item de produto de uma nota fiscal de saída.</summary>
	public class ItemNFSProduto : TelosPersistentObject
	{
		public ItemNFSProduto(TelosPersistenceBroker pb) : base(pb) {}

		public NotaFiscalSaida NFSItem { get { return (NotaFiscalSaida)GetReference("NFSItem", typeof(NotaFiscalSaida)); } set { SetProperty("NFSItem", value); } }
		public AtendimentosCorrida AtendimentoDoItemCorrida { get { return GetChildren<AtendimentosCorrida>("ItemNFSAtendido"); } }
		public AtendimentosLote AtendimentosDoItemLote { get { return GetChildren<AtendimentosLote>("ItemNFSAtendido"); } }
	}

	/// <summary>Coleção: Item de produto de uma nota fiscal de saída.</summary>
	public class ItensNFSProduto : TelosPersistentCollection<ItemNFSProduto>
	{
		public ItensNFSProduto(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByNFSItem(object valor) { TelosFilterBy("NFSItem", "=", valor); }
	}
}
