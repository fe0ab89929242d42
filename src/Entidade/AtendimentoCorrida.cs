using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Quantidade de uma corrida que atende um item de nota fiscal.</summary>
	public class AtendimentoCorrida : TelosPersistentObject
	{
		public AtendimentoCorrida(TelosPersistenceBroker pb) : base(pb) {}

		public ItemNFSProduto ItemNFSAtendido { get { return (ItemNFSProduto)GetReference("ItemNFSAtendido", typeof(ItemNFSProduto)); } set { SetProperty("ItemNFSAtendido", value); } }
		public Corrida CorridaAtendimento { get { return (Corrida)GetReference("CorridaAtendimento", typeof(Corrida)); } set { SetProperty("CorridaAtendimento", value); } }
		public decimal QuantidadeAtendida { get { return GetDecimal("QuantidadeAtendida"); } set { SetProperty("QuantidadeAtendida", value); } }
	}

	/// <summary>Coleção: Quantidade de uma corrida que atende um item de nota fiscal.</summary>
	public class AtendimentosCorrida : TelosPersistentCollection<AtendimentoCorrida>
	{
		public AtendimentosCorrida(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByItemNFSAtendido(object valor) { TelosFilterBy("ItemNFSAtendido", "=", valor); }
	}
}
