/*
 * Stores a decimal freight value with its DataVigencia and references to a Credor and a Material.
 * A collection type filters by supplier or by product and sorts by DataVigencia.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Tabela de frete de um produto e fornecedor.</summary>
	public class TabelaFrete : TelosPersistentObject
	{
		public TabelaFrete(TelosPersistenceBroker pb) : base(pb) {}

		public decimal ValorFrete { get { return GetDecimal("ValorFrete"); } set { SetProperty("ValorFrete", value); } }
		public DateTime DataVigencia { get { return GetDateTime("DataVigencia"); } set { SetProperty("DataVigencia", value); } }
		/// <summary>
		/// Fornecedor is typed as Credor, so GetReference is asked for a Credor and the result is
		/// cast to it.
		/// </summary>
		public Credor Fornecedor { get { return (Credor)GetReference("Fornecedor", typeof(Credor)); } set { SetProperty("Fornecedor", value); } }
		public Material Produto { get { return (Material)GetReference("Produto", typeof(Material)); } set { SetProperty("Produto", value); } }
	}

	/// <summary>Coleção: Tabela de frete de um produto e fornecedor.</summary>
	public class TabelasFretes : TelosPersistentCollection<TabelaFrete>
	{
		public TabelasFretes(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFornecedor(object valor) { TelosFilterBy("Fornecedor", "=", valor); }
		public void FilterByProduto(object valor) { TelosFilterBy("Produto", "=", valor); }
		/// <summary>
		/// Only the flag form exists, so every caller passes decrescente explicitly; there is no
		/// default order.
		/// </summary>
		public void SortByDataVigencia(bool decrescente) { TelosSortBy("DataVigencia", decrescente); }
	}
}
