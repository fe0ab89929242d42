/*
 * Maps a stored ticket with a company, an exit date, a product, a lot, integer gross, tare and net
 * weights, and a cancel flag. A collection type filters on those references, the date and the
 * flag, and sorts by product.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Ticket de pesagem de produto acabado.</summary>
	public class TicketPA : TelosPersistentObject
	{
		public TicketPA(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaTicket { get { return (Empresa)GetReference("EmpresaTicket", typeof(Empresa)); } set { SetProperty("EmpresaTicket", value); } }
		public DateTime DataSaida { get { return GetDateTime("DataSaida"); } set { SetProperty("DataSaida", value); } }
		public Material Produto { get { return (Material)GetReference("Produto", typeof(Material)); } set { SetProperty("Produto", value); } }
		public int PesoBruto { get { return GetInt("PesoBruto"); } set { SetProperty("PesoBruto", value); } }
		public int Tara { get { return GetInt("Tara"); } set { SetProperty("Tara", value); } }
		public bool Cancelado { get { return GetBool("Cancelado"); } set { SetProperty("Cancelado", value); } }
		public LoteProducao Lote { get { return (LoteProducao)GetReference("Lote", typeof(LoteProducao)); } set { SetProperty("Lote", value); } }
		/// <summary>
		/// PesoLiquido is stored separately and is not computed from PesoBruto and Tara here, so
		/// changing either of those leaves it unchanged.
		/// </summary>
		public int PesoLiquido { get { return GetInt("PesoLiquido"); } set { SetProperty("PesoLiquido", value); } }
	}

	/// <summary>Coleção: Ticket de pesagem de produto acabado.</summary>
	public class TicketsPAs : TelosPersistentCollection<TicketPA>
	{
		public TicketsPAs(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByLote(object valor) { TelosFilterBy("Lote", "=", valor); }
		public void FilterByEmpresaTicket(object valor) { TelosFilterBy("EmpresaTicket", "=", valor); }
		public void FilterByDataSaida(object valor) { TelosFilterBy("DataSaida", "=", valor); }
		public void FilterByDataSaida(string operador, object valor) { TelosFilterBy("DataSaida", operador, valor); }
		/// <summary>
		/// Cancelado takes a caller-given operator, while Produto, Lote and EmpresaTicket always
		/// compare with "=".
		/// </summary>
		public void FilterByCancelado(string operador, object valor) { TelosFilterBy("Cancelado", operador, valor); }
		public void FilterByProduto(object valor) { TelosFilterBy("Produto", "=", valor); }
		/// <summary>
		/// Sorting passes false for the flag, and there is no overload to change it.
		/// </summary>
		public void SortByProduto() { TelosSortBy("Produto", false); }
	}
}
