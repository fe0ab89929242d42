using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Quantidade de um lote que atende um item de nota fiscal.</summary>
	public class AtendimentoLote : TelosPersistentObject
	{
		public AtendimentoLote(TelosPersistenceBroker pb) : base(pb) {}

		public ItemNFSProduto ItemNFSAtendido { get { return (ItemNFSProduto)GetReference("ItemNFSAtendido", typeof(ItemNFSProduto)); } set { SetProperty("ItemNFSAtendido", value); } }
		public LoteProducao LoteAtendimento { get { return (LoteProducao)GetReference("LoteAtendimento", typeof(LoteProducao)); } set { SetProperty("LoteAtendimento", value); } }
		public decimal QuantidadeAtendida { get { return GetDecimal("QuantidadeAtendida"); } set { SetProperty("QuantidadeAtendida", value); } }
	}

	/// <summary>Coleção: Quantidade de um lote que atende um item de nota fiscal.</summary>
	public class AtendimentosLote : TelosPersistentCollection<AtendimentoLote>
	{
		public AtendimentosLote(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByItemNFSAtendido(object valor) { TelosFilterBy("ItemNFSAtendido", "=", valor); }
	}
}
