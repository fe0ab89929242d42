/*
 * Maps a stored ticket that links a company, a product, origin and destination lots and an
 * ItemOrdemCompra to integer weights, a number, a decimal freight value and a cancel flag. Its
 * collection narrows queries by these references, by the date and by the flag, and sorts by
 * product or lot.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Ticket de pesagem de matéria-prima.</summary>
	public class TicketMP : TelosPersistentObject
	{
		public TicketMP(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaTicket { get { return (Empresa)GetReference("EmpresaTicket", typeof(Empresa)); } set { SetProperty("EmpresaTicket", value); } }
		public DateTime DataSaida { get { return GetDateTime("DataSaida"); } set { SetProperty("DataSaida", value); } }
		public Material Produto { get { return (Material)GetReference("Produto", typeof(Material)); } set { SetProperty("Produto", value); } }
		public LoteProducao LoteOrigem { get { return (LoteProducao)GetReference("LoteOrigem", typeof(LoteProducao)); } set { SetProperty("LoteOrigem", value); } }
		public LoteProducao LoteDestino { get { return (LoteProducao)GetReference("LoteDestino", typeof(LoteProducao)); } set { SetProperty("LoteDestino", value); } }
		public int PesoBruto { get { return GetInt("PesoBruto"); } set { SetProperty("PesoBruto", value); } }
		public int Tara { get { return GetInt("Tara"); } set { SetProperty("Tara", value); } }
		/// <summary>
		/// PesoLiquido is a field of its own that nothing in this class derives from PesoBruto and
		/// Tara. Setting PesoBruto to 30000 leaves PesoLiquido as it was until PesoLiquido is set
		/// too.
		/// </summary>
		public int PesoLiquido { get { return GetInt("PesoLiquido"); } set { SetProperty("PesoLiquido", value); } }
		public ItemOrdemCompra ItemOC { get { return (ItemOrdemCompra)GetReference("ItemOC", typeof(ItemOrdemCompra)); } set { SetProperty("ItemOC", value); } }
		public bool Cancelado { get { return GetBool("Cancelado"); } set { SetProperty("Cancelado", value); } }
		public int Numero { get { return GetInt("Numero"); } set { SetProperty("Numero", value); } }
		public decimal ValorFrete { get { return GetDecimal("ValorFrete"); } set { SetProperty("ValorFrete", value); } }
	}

	/// <summary>Coleção: Ticket de pesagem de matéria-prima.</summary>
	public class TicketsMPS : TelosPersistentCollection<TicketMP>
	{
		public TicketsMPS(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// The nested enumerator has no members of its own; it only gives GetEnumerator a return
		/// type named after this collection.
		/// </summary>
		public class TicketsMPSEnumerator : Enumerator
		{
			public TicketsMPSEnumerator(TicketsMPS c) : base(c) {}
		}

		/// <summary>
		/// The new modifier hides the base method, so only code holding a TicketsMPS reference gets
		/// this enumerator; through the base type, the base GetEnumerator runs.
		/// </summary>
		public new TicketsMPSEnumerator GetEnumerator() { return new TicketsMPSEnumerator(this); }

		/// <summary>
		/// Unlike the reference filters, Cancelado takes its operator from the caller, so "=" must
		/// be passed for a plain match.
		/// </summary>
		public void FilterByCancelado(string operador, object valor) { TelosFilterBy("Cancelado", operador, valor); }
		public void FilterByEmpresaTicket(object valor) { TelosFilterBy("EmpresaTicket", "=", valor); }
		public void FilterByDataSaida(object valor) { TelosFilterBy("DataSaida", "=", valor); }
		public void FilterByDataSaida(string operador, object valor) { TelosFilterBy("DataSaida", operador, valor); }
		public void FilterByProduto(object valor) { TelosFilterBy("Produto", "=", valor); }
		public void FilterByLoteDestino(object valor) { TelosFilterBy("LoteDestino", "=", valor); }
		/// <summary>
		/// Forwards conector, textoConector, abre and fecha unchanged to the longer TelosFilterBy,
		/// with "Cancelado" inserted as the field between abre and the operator.
		/// </summary>
		public void FilterByCancelado(short conector, string textoConector, short abre, string operador, object valor, short fecha) { TelosFilterBy(conector, textoConector, abre, "Cancelado", operador, valor, fecha); }
		public void FilterByItemOC(object valor) { TelosFilterBy("ItemOC", "=", valor); }
		/// <summary>
		/// Each sort here passes false as the flag, and no overload lets a caller pass another
		/// value.
		/// </summary>
		public void SortByProduto() { TelosSortBy("Produto", false); }
		public void SortByLoteOrigem() { TelosSortBy("LoteOrigem", false); }
		public void SortByLoteDestino() { TelosSortBy("LoteDestino", false); }
	}
}
