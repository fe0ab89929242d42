using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Item de produto de uma nota fiscal de saída.</summary>
	public class ItemNFSProduto : TelosPersistentObject
	{
		public ItemNFSProduto(TelosPersistenceBroker pb) : base(pb) {}

		public NotaFiscalSaida NFSItem { get { return (NotaFiscalSaida)GetReference("NFSItem", typeof(NotaFiscalSaida)); } set { SetProperty("NFSItem", value); } }
	}

	/// <summary>Coleção: Item de produto de uma nota fiscal de saída.</summary>
	public class ItensNFSProduto : TelosPersistentCollection<ItemNFSProduto>
	{
		public ItensNFSProduto(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByNFSItem(object valor) { TelosFilterBy("NFSItem", "=", valor); }
	}
}
