/*
 * Maps one product line of a NotaFiscalEntrada, linking the note, the Material, a quantity and an
 * ItemOrdemCompra. The collection can be narrowed to the lines that reference a given
 * purchase-order item.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Item de produto de uma nota fiscal de entrada.</summary>
	public class ItemNFEProduto : TelosPersistentObject
	{
		public ItemNFEProduto(TelosPersistenceBroker pb) : base(pb) {}

		public NotaFiscalEntrada NFEItem { get { return (NotaFiscalEntrada)GetReference("NFEItem", typeof(NotaFiscalEntrada)); } set { SetProperty("NFEItem", value); } }
		public ItemOrdemCompra ItemOrdemCompraNota { get { return (ItemOrdemCompra)GetReference("ItemOrdemCompraNota", typeof(ItemOrdemCompra)); } set { SetProperty("ItemOrdemCompraNota", value); } }
		public Material MaterialItem { get { return (Material)GetReference("MaterialItem", typeof(Material)); } set { SetProperty("MaterialItem", value); } }
		public decimal Quantidade { get { return GetDecimal("Quantidade"); } set { SetProperty("Quantidade", value); } }
	}

	/// <summary>Coleção: Item de produto de uma nota fiscal de entrada.</summary>
	public class ItensNFEProduto : TelosPersistentCollection<ItemNFEProduto>
	{
		public ItensNFEProduto(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Gathers the note lines that reference one ItemOrdemCompra, always with "=". This lets
		/// entries be traced from a purchase-order item back to the notes.
		/// </summary>
		public void FilterByItemOrdemCompraNota(object valor) { TelosFilterBy("ItemOrdemCompraNota", "=", valor); }
	}
}
