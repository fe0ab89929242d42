/*
 * Maps a purchase-request line reduced to its Material reference. The collection finds the request
 * lines for one Material.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Item de pedido de compra.</summary>
	public class ItemPedidoCompra : TelosPersistentObject
	{
		public ItemPedidoCompra(TelosPersistenceBroker pb) : base(pb) {}

		public Material Material { get { return (Material)GetReference("Material", typeof(Material)); } set { SetProperty("Material", value); } }
	}

	/// <summary>Coleção: Item de pedido de compra.</summary>
	public class ItensPedidosCompra : TelosPersistentCollection<ItemPedidoCompra>
	{
		public ItensPedidosCompra(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Always filters with "=" on the Material reference field.
		/// </summary>
		public void FilterByMaterial(object valor) { TelosFilterBy("Material", "=", valor); }
	}
}
