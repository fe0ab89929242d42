/*
 * Builds a supplies current-account report for purchase order items. It loads order items filtered
 * by company, period, supplier, material group and material. For each item it walks the item's
 * stock documents from tickets, then its received invoice lines, keeping an ordered balance and a
 * ticket balance in both quantity and money. GerarDadosContaCorrenteInsumos creates the two tables
 * through the Definir methods. It fills the detail table through three
 * PopularTabelaContaCorrenteInsumos overloads, one each for OC, Ticket and NF rows, and adds one
 * summary row per item. Summary and detail rows for the same item share a Link number.
 */
using System;
using System.Data;
using System.Collections;

using Telos.Server.Persistence;
using Telos.Server.Control;

using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	public class ControleContaCorrenteInsumos : TelosControlSv
	{
		public ControleContaCorrenteInsumos(TelosPersistenceBroker telosPb) : base(telosPb){}

		/// <summary>
		/// Column names shared by both tables. Link is the key that ties each summary row to its
		/// detail rows.
		/// </summary>
		private const string CCI_LINK = "Link";
		private const string CCI_TIPO = "Tipo";
		private const string CCI_FORNECEDOR = "Fornecedor";
		private const string CCI_MATERIAL_CODIGO = "MaterialCodigo";
		private const string CCI_MATERIAL_DESCRICAO = "MaterialDescricao";
		private const string CCI_NUMERO = "Numero";
		private const string CCI_DATA = "Data";
		private const string CCI_UNIDADE = "Unidade";
		private const string CCI_QUANTIDADE = "Quantidade";
		private const string CCI_SALDO_QUANTIDADE = "SaldoQuantidade";
		private const string CCI_SALDO_QUANTIDADE_TICKET = "SaldoQuantidadeTicket";
		private const string CCI_PRECO_UNITARIO = "PrecoUnitario";
		private const string CCI_CUSTO_TOTAL = "CustoTotal";
		private const string CCI_VALOR_TOTAL = "ValorTotal";
		private const string CCI_SALDO_FINANCEIRO = "SaldoFinanceiro";
		private const string CCI_SALDO_FINANCEIRO_TICKET = "SaldoFinanceiroTicket";
		private const string CCI_FRETE = "Frete";
		private const string CCI_NUMERO_OC = "NumeroOC";
		private const string CCI_LOTE = "Lote";

		/// <summary>
		/// A date equal to DateTime.MinValue, or an id of zero or less, leaves that filter off.
		/// With mostrarApenasPendentes set, items whose remaining quantity and money are both zero
		/// or less produce no rows at all.
		/// </summary>
		public DataSet GerarDadosContaCorrenteInsumos(DateTime dataInicial, DateTime dataFinal, int idMaterial, int idGrupoMateriais, int idFornecedor, bool mostrarApenasPendentes)
		{
			#region Filtros
			ItensOrdensCompra itensOC = new ItensOrdensCompra(telosPb);
			OrdensCompra ordensCompra = new OrdensCompra(telosPb);
			// The company filter always applies. It reads the "EmpresaCorrente" entry from the
			// session's custom Hashtable.
			ordensCompra.FilterByFiltroEmpresa(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"]);

			// Período
			if (dataInicial != DateTime.MinValue)
				ordensCompra.FilterByData(">=", dataInicial);

			if (dataFinal != DateTime.MinValue)
				ordensCompra.FilterByData("<=", dataFinal);

			// Fornecedor
			if (idFornecedor > 0)
			{
				Credores fornecedor = new Credores(telosPb);
				fornecedor.FilterByAutoId(idFornecedor);
				ordensCompra.FilterByFornecedor(fornecedor);
			}

			// Grupo de Materiais, Material
			if (idGrupoMateriais > 0 || idMaterial > 0)
			{
				Materiais material = new Materiais(telosPb);
				if (idGrupoMateriais > 0)
				{
					GrupoMateriais grupo = new GrupoMateriais(telosPb);
					// Exists loads the group by id so its Estrutura can be read. The appended %
					// wildcard matches that structure and the structures under it, so materials in
					// subgroups are included.
					grupo.Exists(idGrupoMateriais);

					GruposMateriais grupos = new GruposMateriais(telosPb);
					grupos.FilterByEstrutura(grupo.Estrutura + "%");
					material.FilterByGrupo(grupos);
				}

				if (idMaterial > 0)
					material.FilterByAutoId(idMaterial);

				// Material filters reach order items only through the purchase request item that
				// each order item refers to.
				ItensPedidosCompra itemPedido = new ItensPedidosCompra(telosPb);
				itemPedido.FilterByMaterial(material);

				itensOC.FilterByItemPedido(itemPedido);
			}

			itensOC.FilterByOrdemCompra(ordensCompra);
			itensOC.LoadSet();
			#endregion Filtros

			#region Tratamento de dados
			DataTable tabResult = DefinirTabelaContaCorrenteInsumos();
			DataTable tabDetalhe = DefinirTabelaDetalhesContaCorrenteInsumos();

			// Starts at 1 and advances only when a summary row is added. A skipped item uses no
			// number, and every detail row of an item carries that item's value.
			Int32 link = 1;
			// Keyed by the item's AutoId, so an item that appears more than once in the loaded set
			// is reported once.
			Hashtable ordensProcessadas = new Hashtable();

			// Itera nas OC's
			foreach (ItemOrdemCompra itemOC in itensOC)
			{
				// Evita duplicidade de registros na base
				if (!ordensProcessadas.ContainsKey(itemOC.AutoId))
				{
					ordensProcessadas.Add(itemOC.AutoId, itemOC.AutoId);

					// Tickets are in the stock unit: the order's quantity and price are converted
					// to it by the material's factor when the purchase unit differs.
					Decimal fator = 1.0M;
					if (itemOC.ItemPedido.Material.UnidadeCompra.AutoID != itemOC.ItemPedido.Material.UnidadeEstoque.AutoID)
						fator = itemOC.ItemPedido.Material.FatorConversao;
					// With factor 10, a unit price of 50 per purchase unit, 12 ordered and 2
					// cancelled, this gives 5 per stock unit and saldoQuantidade = 10 * 10 = 100.
					// saldoFinanceiro is taken from ValorTotal without conversion.
					Decimal precoUnitario = itemOC.PrecoUnitario / fator;
					Decimal saldoQuantidade = (itemOC.QuantidadeOrdenada - itemOC.QuantidadeCancelada) * fator;
					Decimal saldoFinanceiro = itemOC.ValorTotal;
					Decimal saldoQuantidadeTicket = 0;
					Decimal saldoFinanceiroTicket = 0;

					// Two FilterByCancelado conditions joined by OR restrict the tickets by their
					// cancelled flag. The tickets are then limited to this order item, and docs
					// holds their stock documents.
					TicketsMPS ticketMPS = new TicketsMPS(telosPb);
					ticketMPS.FilterByCancelado(0, "", 1, "=", null, 0);
					ticketMPS.FilterByCancelado(0, "OR", 0, "=", false, 1);
					ticketMPS.FilterByItemOC(itemOC);

					DocumentosEstoqueProducao docs = new DocumentosEstoqueProducao(telosPb);
					docs.FilterByTicketMPDocumento(ticketMPS);
					docs.LoadSet();

					// Caso seja apenas para visualizar pendentes (Saldo > 0)
					if (mostrarApenasPendentes)
					{
						// The pending test works on copies, so the real balances used for the rows
						// below stay at their starting values.
						Decimal pendenteQtd = saldoQuantidade;
						Decimal pendenteFin = saldoFinanceiro;

						// Iteração nos ticket's para diminuir saldo
						foreach (DocumentoEstoqueProducao doc in docs)
						{
							pendenteQtd -= doc.Quantidade;
							pendenteFin -= precoUnitario * doc.Quantidade;
						}

						// Caso não tenha saldo, pular para o próximo item de OC sem popular os dados
						if (pendenteQtd <= 0 && pendenteFin <= 0)
							continue;

						// Resetar ponteiro para o primeiro do Set
						if (docs.HasObjects)
							docs.MoveFirst();
					}

					// Popular dados do item da OC no DataTable de detalhes
					PopularTabelaContaCorrenteInsumos(tabDetalhe, itemOC, saldoQuantidade, saldoFinanceiro, precoUnitario, link);

					// Iteração em cada documento de ticket de estoque
					foreach (DocumentoEstoqueProducao doc in docs)
					{
						// Each ticket moves its quantity, valued at the converted unit price, out
						// of the ordered balances and into the ticket balances. Ticket quantities
						// are used as-is, already in the stock unit.
						saldoQuantidade -= doc.Quantidade;
						saldoFinanceiro -= precoUnitario * doc.Quantidade;
						saldoQuantidadeTicket += doc.Quantidade;
						saldoFinanceiroTicket += precoUnitario * doc.Quantidade;

						// Popular dados do ticket de estoque no DataTable de detalhes
						PopularTabelaContaCorrenteInsumos(tabDetalhe, doc, saldoQuantidade, saldoFinanceiro, saldoQuantidadeTicket, saldoFinanceiroTicket, precoUnitario, link);
					}

					// Pesquisa os itens de NF recebidos que serão abatidos do saldo da conta corrente de insumos
					ItensNFEProduto itensNF = new ItensNFEProduto(telosPb);
					itensNF.FilterByItemOrdemCompraNota(itemOC);
					itensNF.LoadSet();
					foreach (ItemNFEProduto itemNFE in itensNF)
					{
						// Diminui o saldo da conta corrente de insumos em Quantidade e Financeiro
						saldoQuantidadeTicket -= itemNFE.Quantidade * fator;
						saldoFinanceiroTicket -= precoUnitario * itemNFE.Quantidade * fator;

						// Popular dados do item de NF no DataTable de detalhes
						PopularTabelaContaCorrenteInsumos(tabDetalhe, itemNFE, saldoQuantidade, saldoFinanceiro, saldoQuantidadeTicket, saldoFinanceiroTicket, precoUnitario, link);
					}

					// Cria uma linha
					DataRow row = tabResult.NewRow();
					row[CCI_FORNECEDOR] = itemOC.OrdemCompra.Fornecedor.PessoaCredor.Nome;
					row[CCI_MATERIAL_CODIGO] = itemOC.ItemPedido.Material.AutoId.ToString();
					row[CCI_MATERIAL_DESCRICAO] = itemOC.ItemPedido.Material.Descricao;
					row[CCI_SALDO_QUANTIDADE] = saldoQuantidade;
					row[CCI_SALDO_QUANTIDADE_TICKET] = saldoQuantidadeTicket;
					row[CCI_SALDO_FINANCEIRO] = saldoFinanceiro;
					row[CCI_SALDO_FINANCEIRO_TICKET] = saldoFinanceiroTicket;
					// Post-increment stores the current number on this row and then moves on to
					// the next item's number.
					row[CCI_LINK] = link++;
					row[CCI_NUMERO_OC] = itemOC.OrdemCompra.Numero;
					tabResult.Rows.Add(row);
				}
			}

			// Cria um Set de tabelas
			DataSet resultado = new DataSet();
			resultado.Tables.Add(tabResult);
			resultado.Tables.Add(tabDetalhe);

			// Retorna o set de tabelas (Resumo, Detalhe)
			return resultado;
			#endregion Tratamento de dados
		}

		#region Métodos privados
		/// <summary>
		/// Summary table named "Result", with one row per reported order item.
		/// </summary>
		private DataTable DefinirTabelaContaCorrenteInsumos()
		{
			DataTable tab = new DataTable("Result");
			tab.Columns.Add(CCI_LINK, System.Type.GetType("System.Int32"));
			tab.Columns.Add(CCI_FORNECEDOR, System.Type.GetType("System.String"));
			tab.Columns.Add(CCI_MATERIAL_CODIGO, System.Type.GetType("System.String"));
			tab.Columns.Add(CCI_MATERIAL_DESCRICAO, System.Type.GetType("System.String"));
			tab.Columns.Add(CCI_SALDO_QUANTIDADE, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_QUANTIDADE_TICKET, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_FINANCEIRO, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_FINANCEIRO_TICKET, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_NUMERO_OC, System.Type.GetType("System.Int32"));
			return tab;
		}

		/// <summary>
		/// Detail table named "Detalhes", with one row per OC, Ticket or NF entry. Lote is filled
		/// only on ticket rows and stays DBNull on the others.
		/// </summary>
		private DataTable DefinirTabelaDetalhesContaCorrenteInsumos()
		{
			DataTable tab = new DataTable("Detalhes");
			tab.Columns.Add(CCI_LINK, System.Type.GetType("System.Int32"));
			tab.Columns.Add(CCI_TIPO, System.Type.GetType("System.String"));
			tab.Columns.Add(CCI_NUMERO, System.Type.GetType("System.String"));
			tab.Columns.Add(CCI_DATA, System.Type.GetType("System.DateTime"));
			tab.Columns.Add(CCI_UNIDADE, System.Type.GetType("System.String"));
			tab.Columns.Add(CCI_QUANTIDADE, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_QUANTIDADE, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_QUANTIDADE_TICKET, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_PRECO_UNITARIO, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_CUSTO_TOTAL, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_VALOR_TOTAL, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_FINANCEIRO, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_SALDO_FINANCEIRO_TICKET, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_FRETE, System.Type.GetType("System.Decimal"));
			tab.Columns.Add(CCI_LOTE, System.Type.GetType("System.String"));
			return tab;
		}

		/// <summary>
		/// Adds the opening OC row for an item. Quantity here is converted by the material's
		/// factor, as the starting balance passed in is.
		/// </summary>
		private void PopularTabelaContaCorrenteInsumos(DataTable tab, ItemOrdemCompra itemOC, Decimal saldoQuantidade, Decimal saldoFinanceiro, Decimal precoUnitario, Int32 link)
		{
			DataRow row = tab.NewRow();
			row[CCI_LINK] = link;
			row[CCI_TIPO] = "OC";
			row[CCI_NUMERO] = itemOC.OrdemCompra.Numero;
			row[CCI_UNIDADE] = itemOC.ItemPedido.Material.UnidadeEstoque.Codigo;

			// Same factor rule as the caller, recomputed here so the displayed quantity matches
			// the starting balance.
			Decimal fator = 1.0M;
			if (itemOC.ItemPedido.Material.UnidadeCompra.AutoID != itemOC.ItemPedido.Material.UnidadeEstoque.AutoID)
			{
				fator = itemOC.ItemPedido.Material.FatorConversao;
			}

			row[CCI_QUANTIDADE] = (itemOC.QuantidadeOrdenada - itemOC.QuantidadeCancelada) * fator;
			// Balances below zero are shown as 0.
			row[CCI_SALDO_QUANTIDADE] = saldoQuantidade > 0 ? saldoQuantidade : 0;
			// Ticket balances start at zero because no ticket has been applied yet when this row
			// is written.
			row[CCI_SALDO_QUANTIDADE_TICKET] = 0;
			row[CCI_PRECO_UNITARIO] = precoUnitario;
			// ValorTotal and CustoTotal come from two different item fields, ValorTotal and
			// ValorFinal.
			row[CCI_VALOR_TOTAL] = itemOC.ValorTotal;
			row[CCI_CUSTO_TOTAL] = itemOC.ValorFinal;
			row[CCI_SALDO_FINANCEIRO] = saldoFinanceiro > 0 ? saldoFinanceiro : 0;
			row[CCI_SALDO_FINANCEIRO_TICKET] = 0;
			row[CCI_FRETE] = itemOC.OrdemCompra.ValorFrete;
			row[CCI_DATA] = itemOC.OrdemCompra.Data;
			tab.Rows.Add(row);
		}

		/// <summary>
		/// Adds one ticket stock document row using the running balances after that document was
		/// applied. Value and cost are both quantity times the converted unit price.
		/// </summary>
		private void PopularTabelaContaCorrenteInsumos(DataTable tab, DocumentoEstoqueProducao doc, Decimal saldoQuantidade, Decimal saldoFinanceiro, Decimal saldoQuantidadeTicket, Decimal saldoFinanceiroTicket, Decimal precoUnitario, Int32 link)
		{
			DataRow row = tab.NewRow();
			row[CCI_LINK] = link;
			row[CCI_TIPO] = "Ticket";
			row[CCI_NUMERO] = doc.TicketMPDocumento.Numero;
			row[CCI_QUANTIDADE] = doc.Quantidade;
			row[CCI_SALDO_QUANTIDADE] = saldoQuantidade > 0 ? saldoQuantidade : 0;
			row[CCI_SALDO_QUANTIDADE_TICKET] = saldoQuantidadeTicket > 0 ? saldoQuantidadeTicket : 0;
			row[CCI_PRECO_UNITARIO] = precoUnitario;
			row[CCI_VALOR_TOTAL] = doc.Quantidade * precoUnitario;
			row[CCI_CUSTO_TOTAL] = doc.Quantidade * precoUnitario;
			row[CCI_SALDO_FINANCEIRO] = saldoFinanceiro > 0 ? saldoFinanceiro : 0;
			row[CCI_SALDO_FINANCEIRO_TICKET] = saldoFinanceiroTicket > 0 ? saldoFinanceiroTicket : 0;
			row[CCI_FRETE] = doc.TicketMPDocumento.ValorFrete;
			// The unit comes from the document's own material, not from the order item.
			row[CCI_UNIDADE] = doc.MaterialMovimento.UnidadeEstoque.Codigo;
			row[CCI_DATA] = doc.Data;
			// Lote is written only when the document has a lot; otherwise the cell stays DBNull.
			if (doc.LoteDocumento != null)
			{
				row[CCI_LOTE] = doc.LoteDocumento.NumeroLote;
			}
			tab.Rows.Add(row);
		}

		/// <summary>
		/// Adds one invoice line row. The displayed quantity is converted by the factor, as the
		/// quantity that reduced the ticket balance was.
		/// </summary>
		private void PopularTabelaContaCorrenteInsumos(DataTable tab, ItemNFEProduto itemNFE, Decimal saldoQuantidade, Decimal saldoFinanceiro, Decimal saldoQuantidadeTicket, Decimal saldoFinanceiroTicket, Decimal precoUnitario, Int32 link)
		{
			DataRow row = tab.NewRow();
			row[CCI_LINK] = link;
			row[CCI_TIPO] = "NF";
			row[CCI_NUMERO] = itemNFE.NFEItem.Numero;
			row[CCI_UNIDADE] = itemNFE.MaterialItem.UnidadeEstoque.Codigo;

			// The factor here comes from the invoice item's own material, while the caller
			// converts with the order material's factor.
			Decimal fator = 1.0M;
			if (itemNFE.MaterialItem.UnidadeCompra.AutoID != itemNFE.MaterialItem.UnidadeEstoque.AutoID)
			{
				fator = itemNFE.MaterialItem.FatorConversao;
			}

			row[CCI_QUANTIDADE] = itemNFE.Quantidade * fator;
			row[CCI_SALDO_QUANTIDADE] = saldoQuantidade > 0 ? saldoQuantidade : 0;
			row[CCI_SALDO_QUANTIDADE_TICKET] = saldoQuantidadeTicket > 0 ? saldoQuantidadeTicket : 0;
			row[CCI_PRECO_UNITARIO] = precoUnitario;
			// Value and cost use the converted quantity. For 3 purchase units, factor 10 and price
			// 5, both are 150.
			row[CCI_VALOR_TOTAL] = itemNFE.Quantidade * fator * precoUnitario;
			row[CCI_CUSTO_TOTAL] = itemNFE.Quantidade * fator * precoUnitario;
			row[CCI_SALDO_FINANCEIRO] = saldoFinanceiro > 0 ? saldoFinanceiro : 0;
			row[CCI_SALDO_FINANCEIRO_TICKET] = saldoFinanceiroTicket > 0 ? saldoFinanceiroTicket : 0;
			row[CCI_FRETE] = itemNFE.NFEItem.ValorFrete;
			row[CCI_DATA] = itemNFE.NFEItem.DataEmissao;
			tab.Rows.Add(row);
		}
		#endregion Métodos privados
	}
}
