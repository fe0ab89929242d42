/*
 * Maps an outgoing invoice with its Cliente, carrier Credor, number, plate and issue date. It
 * exposes two read-only child lists: the PedidoNotaFiscalSaida rows and the ItemNFSProduto rows
 * whose NFSPedido and NFSItem fields point at this note. The collection filters notes by Cliente,
 * or by issue date with an operator.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Nota fiscal de saída.</summary>
	public class NotaFiscalSaida : TelosPersistentObject
	{
		public NotaFiscalSaida(TelosPersistenceBroker pb) : base(pb) {}

		public Cliente ClienteNota { get { return (Cliente)GetReference("ClienteNota", typeof(Cliente)); } set { SetProperty("ClienteNota", value); } }
		public Credor TransportadorNota { get { return (Credor)GetReference("TransportadorNota", typeof(Credor)); } set { SetProperty("TransportadorNota", value); } }
		public int Numero { get { return GetInt("Numero"); } set { SetProperty("Numero", value); } }
		public string Placa { get { return GetString("Placa"); } set { SetProperty("Placa", value); } }
		public DateTime DataEmissao { get { return GetDateTime("DataEmissao"); } set { SetProperty("DataEmissao", value); } }
		public PedidosNotaFiscalSaida PedidoDaNFS { get { return GetChildren<PedidosNotaFiscalSaida>("NFSPedido"); } }
		/// <summary>
		/// The string is the name of the field on ItemNFSProduto that references this note, and it
		/// is the same field that ItensNFSProduto.FilterByNFSItem uses.
		/// </summary>
		public ItensNFSProduto NotaFiscalDoItem { get { return GetChildren<ItensNFSProduto>("NFSItem"); } }
	}

	/// <summary>Coleção: Nota fiscal de saída.</summary>
	public class NotasFiscaisSaida : TelosPersistentCollection<NotaFiscalSaida>
	{
		public NotasFiscaisSaida(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByClienteNota(object valor) { TelosFilterBy("ClienteNota", "=", valor); }
		/// <summary>
		/// Passes operador unchanged, for example ("&gt;=", d) yields DataEmissao &gt;= d.
		/// </summary>
		public void FilterByDataEmissao(string operador, object valor) { TelosFilterBy("DataEmissao", operador, valor); }
	}
}
