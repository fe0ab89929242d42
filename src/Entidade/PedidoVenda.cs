/*
 * Maps a sales order by its number, held as text in NumeroString. PedidoNotaFiscalSaida rows
 * reference it through PedidoFaturado.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Pedido de venda.</summary>
	public class PedidoVenda : TelosPersistentObject
	{
		public PedidoVenda(TelosPersistenceBroker pb) : base(pb) {}

		public string NumeroString { get { return GetString("NumeroString"); } set { SetProperty("NumeroString", value); } }
	}
}
