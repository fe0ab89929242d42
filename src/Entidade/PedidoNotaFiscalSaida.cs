using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Pedido atendido por uma nota fiscal de saída.</summary>
	public class PedidoNotaFiscalSaida : TelosPersistentObject
	{
		public PedidoNotaFiscalSaida(TelosPersistenceBroker pb) : base(pb) {}

		public NotaFiscalSaida NFSPedido { get { return (NotaFiscalSaida)GetReference("NFSPedido", typeof(NotaFiscalSaida)); } set { SetProperty("NFSPedido", value); } }
		public PedidoVenda PedidoFaturado { get { return (PedidoVenda)GetReference("PedidoFaturado", typeof(PedidoVenda)); } set { SetProperty("PedidoFaturado", value); } }
	}

	/// <summary>Coleção: Pedido atendido por uma nota fiscal de saída.</summary>
	public class PedidosNotaFiscalSaida : TelosPersistentCollection<PedidoNotaFiscalSaida>
	{
		public PedidosNotaFiscalSaida(TelosPersistenceBroker pb) : base(pb) {}
	}
}
