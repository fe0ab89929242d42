/*
 * Maps a purchase-order line that points to its OrdemCompra and to an ItemPedidoCompra, with a
 * unit price, ordered and cancelled quantities and two stored values. The collection filters by
 * either parent, so lines can be reached from an order or from a request item.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Item de ordem de compra.</summary>
	public class ItemOrdemCompra : TelosPersistentObject
	{
		public ItemOrdemCompra(TelosPersistenceBroker pb) : base(pb) {}

		public OrdemCompra OrdemCompra { get { return (OrdemCompra)GetReference("OrdemCompra", typeof(OrdemCompra)); } set { SetProperty("OrdemCompra", value); } }
		public ItemPedidoCompra ItemPedido { get { return (ItemPedidoCompra)GetReference("ItemPedido", typeof(ItemPedidoCompra)); } set { SetProperty("ItemPedido", value); } }
		public decimal PrecoUnitario { get { return GetDecimal("PrecoUnitario"); } set { SetProperty("PrecoUnitario", value); } }
		public decimal QuantidadeOrdenada { get { return GetDecimal("QuantidadeOrdenada"); } set { SetProperty("QuantidadeOrdenada", value); } }
		public decimal QuantidadeCancelada { get { return GetDecimal("QuantidadeCancelada"); } set { SetProperty("QuantidadeCancelada", value); } }
		/// <summary>
		/// ValorTotal and ValorFinal are plain stored fields. Nothing here computes them from
		/// PrecoUnitario or the quantities, so changing the price or a quantity leaves them as they
		/// were unless the caller also sets them.
		/// </summary>
		public decimal ValorTotal { get { return GetDecimal("ValorTotal"); } set { SetProperty("ValorTotal", value); } }
		public decimal ValorFinal { get { return GetDecimal("ValorFinal"); } set { SetProperty("ValorFinal", value); } }
	}

	/// <summary>Coleção: Item de ordem de compra.</summary>
	public class ItensOrdensCompra : TelosPersistentCollection<ItemOrdemCompra>
	{
		public ItensOrdensCompra(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByOrdemCompra(object valor) { TelosFilterBy("OrdemCompra", "=", valor); }
		public void FilterByItemPedido(object valor) { TelosFilterBy("ItemPedido", "=", valor); }
	}
}
