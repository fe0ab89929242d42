/*
 * Maps a purchase-order header with a supplier Credor, a number, a date, a freight value and a
 * FiltroEmpresa text. The collection filters on that text, on the supplier, or on the date with an
 * operator, and the order's lines are ItemOrdemCompra rows that reference it through OrdemCompra.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Ordem de compra.</summary>
	public class OrdemCompra : TelosPersistentObject
	{
		public OrdemCompra(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// FiltroEmpresa is plain text, not an Empresa reference, so FilterByFiltroEmpresa compares
		/// it as a value with "=".
		/// </summary>
		public string FiltroEmpresa { get { return GetString("FiltroEmpresa"); } set { SetProperty("FiltroEmpresa", value); } }
		public DateTime Data { get { return GetDateTime("Data"); } set { SetProperty("Data", value); } }
		public Credor Fornecedor { get { return (Credor)GetReference("Fornecedor", typeof(Credor)); } set { SetProperty("Fornecedor", value); } }
		public int Numero { get { return GetInt("Numero"); } set { SetProperty("Numero", value); } }
		public decimal ValorFrete { get { return GetDecimal("ValorFrete"); } set { SetProperty("ValorFrete", value); } }
	}

	/// <summary>Coleção: Ordem de compra.</summary>
	public class OrdensCompra : TelosPersistentCollection<OrdemCompra>
	{
		public OrdensCompra(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFiltroEmpresa(object valor) { TelosFilterBy("FiltroEmpresa", "=", valor); }
		/// <summary>
		/// Passes operador unchanged, for example ("&gt;=", d) gives Data &gt;= d.
		/// </summary>
		public void FilterByData(string operador, object valor) { TelosFilterBy("Data", operador, valor); }
		public void FilterByFornecedor(object valor) { TelosFilterBy("Fornecedor", "=", valor); }
	}
}
