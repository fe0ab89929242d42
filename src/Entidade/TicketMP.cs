using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Ticket de pesagem de matéria-prima.</summary>
	public class TicketMP : TelosPersistentObject
	{
		public TicketMP(TelosPersistenceBroker pb) : base(pb) {}

		public ItemOrdemCompra ItemOC { get { return (ItemOrdemCompra)GetReference("ItemOC", typeof(ItemOrdemCompra)); } set { SetProperty("ItemOC", value); } }
		public bool Cancelado { get { return GetBool("Cancelado"); } set { SetProperty("Cancelado", value); } }
		public int Numero { get { return GetInt("Numero"); } set { SetProperty("Numero", value); } }
		public decimal ValorFrete { get { return GetDecimal("ValorFrete"); } set { SetProperty("ValorFrete", value); } }
	}

	/// <summary>Coleção: Ticket de pesagem de matéria-prima.</summary>
	public class TicketsMPS : TelosPersistentCollection<TicketMP>
	{
		public TicketsMPS(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCancelado(short conector, string textoConector, short abre, string operador, object valor, short fecha) { TelosFilterBy(conector, textoConector, abre, "Cancelado", operador, valor, fecha); }
		public void FilterByItemOC(object valor) { TelosFilterBy("ItemOC", "=", valor); }
	}
}
