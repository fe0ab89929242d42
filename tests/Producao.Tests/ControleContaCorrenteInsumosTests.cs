/*
 * Checks the input running-balance report against purchase orders. The constructor sets up two
 * suppliers, a group tree, two materials with different purchase and stock units, three order
 * items (one of another company), tickets with stock documents, and one invoice item. Gerar runs
 * the report on banco.Pb with a period, group, supplier and pending-only flag. The tests read its
 * Result and Detalhes tables.
 */
using System;
using System.Data;
using PelsaZa.OfficeManager.Entidade;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using Xunit;

namespace Producao.Tests
{
	public class ControleContaCorrenteInsumosTests : IDisposable
	{
		private readonly Banco banco = new Banco();
		private readonly Credor fornecedorA, fornecedorB;
		private readonly GrupoMateriais grupo;

		public ControleContaCorrenteInsumosTests()
		{
			fornecedorA = banco.Novo<Credor>(c => c.PessoaCredor = banco.Novo<Pessoa>(p => p.Nome = "Fornecedor A"));
			fornecedorB = banco.Novo<Credor>(c => c.PessoaCredor = banco.Novo<Pessoa>(p => p.Nome = "Fornecedor B"));
			Unidade kg = banco.Novo<Unidade>(u => u.Codigo = "KG"), t = banco.Novo<Unidade>(u => u.Codigo = "T");
			// The group tree is grupo "01" with subgroup "01.02", and "02" apart. Minério sits in
			// the subgroup, so a filter on grupo that still finds it shows that subgroups are
			// included.
			grupo = banco.Novo<GrupoMateriais>(g => g.Estrutura = "01");
			GrupoMateriais subgrupo = banco.Novo<GrupoMateriais>(g => g.Estrutura = "01.02"), outro = banco.Novo<GrupoMateriais>(g => g.Estrutura = "02");
			// Minério is bought in T and stocked in KG with factor 1000, so its ordered and
			// invoiced quantities appear multiplied by 1000. Calcário uses KG for both and needs
			// no factor.
			Material minerio = banco.Novo<Material>(m => { m.Descricao = "Minério"; m.Grupo = subgrupo; m.UnidadeCompra = t; m.UnidadeEstoque = kg; m.FatorConversao = 1000m; });
			Material calcario = banco.Novo<Material>(m => { m.Descricao = "Calcário"; m.Grupo = outro; m.UnidadeCompra = kg; m.UnidadeEstoque = kg; });

			// item1 has price 10, 100 ordered, 10 cancelled and value 900 (90 × 10). item2 has
			// price 5, 20 ordered and value 100. The third item belongs to company "2" and must
			// stay out of every result.
			ItemOrdemCompra item1 = Item(Banco.Empresa, new DateTime(2026, 11, 10), fornecedorA, minerio, 10m, 100m, 10m, 900m);
			ItemOrdemCompra item2 = Item(Banco.Empresa, new DateTime(2026, 11, 20), fornecedorB, calcario, 5m, 20m, 0m, 100m);
			Item("2", new DateTime(2026, 11, 20), fornecedorA, minerio, 1m, 1m, 0m, 1m);
			// item1 gets a live ticket of 30000 and a cancelled one of 99, which must not count.
			// item2's ticket leaves Cancelado unset.
			Pesar(item1, false, 30000m, minerio);
			Pesar(item1, true, 99m, minerio);
			Pesar(item2, null, 20m, calcario);
			NotaFiscalEntrada nota = banco.Novo<NotaFiscalEntrada>(n => { n.Numero = 777; n.DataEmissao = new DateTime(2026, 11, 15); });
			// The invoice covers 25 of item1's ordered quantity, which is 25000 in stock units,
			// set against the 30000 weighed.
			banco.Novo<ItemNFEProduto>(i => { i.NFEItem = nota; i.ItemOrdemCompraNota = item1; i.MaterialItem = minerio; i.Quantidade = 25m; });
		}

		public void Dispose() { banco.Dispose(); }

		private ItemOrdemCompra Item(string empresa, DateTime data, Credor fornecedor, Material material, decimal preco, decimal ordenada, decimal cancelada, decimal valor)
		{
			OrdemCompra oc = banco.Novo<OrdemCompra>(o => { o.FiltroEmpresa = empresa; o.Data = data; o.Fornecedor = fornecedor; o.Numero = 100; });
			ItemPedidoCompra pedido = banco.Novo<ItemPedidoCompra>(p => p.Material = material);
			return banco.Novo<ItemOrdemCompra>(i =>
			{
				i.OrdemCompra = oc; i.ItemPedido = pedido; i.PrecoUnitario = preco; i.QuantidadeOrdenada = ordenada;
				i.QuantidadeCancelada = cancelada; i.ValorTotal = valor; i.ValorFinal = valor;
			});
		}

		private void Pesar(ItemOrdemCompra item, bool? cancelado, decimal quantidade, Material material)
		{
			TicketMP ticket = banco.Novo<TicketMP>(t => { t.ItemOC = item; if (cancelado.HasValue) t.Cancelado = cancelado.Value; });
			banco.Novo<DocumentoEstoqueProducao>(d => { d.TicketMPDocumento = ticket; d.Quantidade = quantidade; d.MaterialMovimento = material; });
		}

		/// <summary>
		/// Passes 0 for the argument between the dates and the group. The tests give
		/// DateTime.MinValue for both dates when the period must not restrict the result.
		/// </summary>
		private DataSet Gerar(DateTime inicio, DateTime fim, int grupoId, int fornecedor, bool pendentes)
		{
			return new ControleContaCorrenteInsumos(banco.Pb).GerarDadosContaCorrenteInsumos(inicio, fim, 0, grupoId, fornecedor, pendentes);
		}

		[Fact]
		public void GerarDados_SaldosDaOCAposTicketsENotas()
		{
			DataSet ds = Gerar(DateTime.MinValue, DateTime.MinValue, 0, 0, false);
			DataTable result = ds.Tables["Result"], detalhes = ds.Tables["Detalhes"];
			// Two rows, one per supplier of the report's company; the company "2" item is left
			// out.
			Assert.Equal(2, result.Rows.Count);
			// The financial balances follow from price 10: 900 − 30 t × 10 = 600 for the order,
			// and the 5 t weighed but not invoiced × 10 = 50.
			DataRow a = result.Rows[0];
			Assert.Equal("Fornecedor A", a["Fornecedor"]);
			// 90 t ordered less the 30000 kg weighed (the cancelled ticket does not count); 25 t of the 30 invoiced.
			Assert.Equal(new object[] { 60000m, 5000m, 600m, 50m }, new[] { a["SaldoQuantidade"], a["SaldoQuantidadeTicket"], a["SaldoFinanceiro"], a["SaldoFinanceiroTicket"] });
			// Details come as supplier A's OC, its one counted ticket and the invoice, then
			// supplier B's OC and ticket. The OC quantity is 90 × 1000 and the invoice's is 25 ×
			// 1000, both in stock units.
			Assert.Equal("OC Ticket NF OC Ticket", string.Join(" ", Array.ConvertAll(detalhes.Select(), r => r["Tipo"].ToString())));
			Assert.Equal(90000m, detalhes.Rows[0]["Quantidade"]);
			Assert.Equal(25000m, detalhes.Rows[2]["Quantidade"]);
			Assert.Equal(2, detalhes.Rows[4]["Link"]);
		}

		[Fact]
		public void GerarDados_FiltrosPendentesGrupoFornecedorEPeriodo()
		{
			// With pending only, supplier B's 20 ordered were all weighed (20 against 20), so only
			// supplier A's item remains.
			DataTable pendentes = Gerar(DateTime.MinValue, DateTime.MinValue, 0, 0, true).Tables["Result"];
			Assert.Equal("Fornecedor A", Assert.Single(pendentes.Select())["Fornecedor"]);
			// Filtering on grupo "01" finds minério through its subgroup "01.02" and drops
			// calcário, which is in "02".
			Assert.Equal("Minério", Assert.Single(Gerar(DateTime.MinValue, DateTime.MinValue, grupo.AutoId, 0, false).Tables["Result"].Select())["MaterialDescricao"]);
			// The second half of the month with supplier B keeps only item2, dated day 20; item1
			// is dated earlier.
			Assert.Equal("Calcário", Assert.Single(Gerar(new DateTime(2026, 11, 15), new DateTime(2026, 11, 30), 0, fornecedorB.AutoId, false).Tables["Result"].Select())["MaterialDescricao"]);
			// A period in the year before has no orders, so both tables come back empty.
			DataSet vazio = Gerar(new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), 0, 0, false);
			Assert.Equal(0, vazio.Tables["Result"].Rows.Count + vazio.Tables["Detalhes"].Rows.Count);
		}
	}
}
