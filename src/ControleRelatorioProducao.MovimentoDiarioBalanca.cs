/*
 * Builds the daily weighbridge movement report for one date and the current company as a DataSet.
 * Ticket net weights become per-warehouse kilogram and cubic-metre subtotals, then furnace run
 * weighings are totalled per furnace, then MP and PA tickets are totalled per product and lot. All
 * of these rows go into one shared result table, and each row's product code matches a row in a
 * product table. Every grouping emits a subtotal only when the key changes between consecutive
 * loaded records, so it depends on the order that LoadSet returns. A per-furnace production table
 * and a logo table are added last.
 */
using System;
using Telos.Server.Control;
using System.Data;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.ControleSv;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	public partial class ControleRelatorioProducao : TelosControlSv
	{
		/// <summary>
		/// Returns four tables in this order: the result rows, the product code lookup, per-furnace
		/// production, and the company logo.
		/// </summary>
		public DataSet GerarMovimentoDiarioBalanca (DateTime dataMovimento)
		{
			DataSet dtSet = new DataSet();			

			// Maps the IDPRODUTO codes written into the result table to display text: " " and "
			// M3" for charcoal, "Total Pesagem de Gusa", and "T / ", "E / " or "S / " followed by
			// a product AutoId.
			DataTable dtProduto = new DataTable("Produto");
            dtProduto.Columns.Add(ID, Type.GetType("System.String"));
            dtProduto.Columns.Add("Descricao", Type.GetType("System.String"));
			
			// IDALMOXARIFADO is reused by each section: it holds a warehouse code for tickets, a
			// furnace code for weighings, and a lot number for MP and PA tickets.
			DataTable dtResult = new DataTable(TABELA_RESULT);
			dtResult.Columns.Add(IDPRODUTO, Type.GetType("System.String"));
			dtResult.Columns.Add(IDALMOXARIFADO, Type.GetType("System.String"));
			dtResult.Columns.Add(ALMOXARIFADO, Type.GetType("System.String"));
			dtResult.Columns.Add(IDALMOXARIFADOORIGEM, Type.GetType("System.String"));
			dtResult.Columns.Add(ALMOXARIFADOORIGEM, Type.GetType("System.String"));
			dtResult.Columns.Add(QUANTIDADE, Type.GetType("System.Decimal"));

			DataTable dtResultProducao = new DataTable("ResultProducao");			
			dtResultProducao.Columns.Add("Forno", Type.GetType("System.String"));
			dtResultProducao.Columns.Add("Descricao", Type.GetType("System.String"));
			dtResultProducao.Columns.Add("Producao", Type.GetType("System.Decimal"));


			DataRow row;
			DataRow internalRow;
			DataRow trRow;

			// All three ticket queries share the date and company filters. Tickets drops situation
			// "C", while MP and PA tickets keep only those whose Cancelado is null.
			Tickets tickets = new Tickets(telosPb);
			tickets.FilterByEmpresaTicket(new ControleEmpresa(telosPb).EmpresaCorrente);
			tickets.FilterByDataSaida(dataMovimento);
			tickets.FilterBySituacao("<>", "C");

			TicketsMPS ticketsMPS = new TicketsMPS(telosPb);
			ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(telosPb).EmpresaCorrente);
			ticketsMPS.FilterByDataSaida(dataMovimento);
			ticketsMPS.FilterByCancelado("=", null);

			TicketsPAs ticketsPAS = new TicketsPAs(telosPb);
			ticketsPAS.FilterByEmpresaTicket(new ControleEmpresa(telosPb).EmpresaCorrente);
			ticketsPAS.FilterByDataSaida(dataMovimento);
			ticketsPAS.FilterByCancelado("=", null);

			int idProduto = 0;
			string idAlmoxarifadoDestino = "";
			string idAlmoxarifadoOrigem = "";
			string idLoteDestino = "";
			// The weight subtotal is an int and is reset between groups and sections, while the
			// cubic-metre subtotal is decimal.
			int subTotal = 0;
			decimal subTotalMetros = 0;
			string almoxarifadoDestino = "";
			string almoxarifadoOrigem = "";
			string codProduto="";
			string descricaoProduto="";

			Almoxarifados almoxarifados = new Almoxarifados(telosPb);
			almoxarifados.SortByCodigo();
			// Only tickets whose destination is one of the warehouses in this collection are
			// loaded.
			tickets.FilterByAlmoxarifadoDestino(almoxarifados);
			tickets.LoadSet ();

			// Tickets - Consumo, Recebimento e Produção

			foreach(Ticket ticket in tickets)
			{
				// A change of destination warehouse closes the previous group. For tickets to A,
				// A, B, the first B ticket writes A's kg row and m3 row before the subtotal
				// restarts.
				if (idAlmoxarifadoDestino != ticket.AlmoxarifadoDestino.Codigo)
				{
					// On the first ticket the subtotal is zero, so nothing is written. A group
					// whose net weight sums to zero or less loses both rows, even if its metres
					// are nonzero.
					if (subTotal > 0)
					{
						row = dtResult.NewRow();

                        row[IDPRODUTO] = " ";
						row[IDALMOXARIFADO] = idAlmoxarifadoDestino;
						row[ALMOXARIFADO] = almoxarifadoDestino;
						row[IDALMOXARIFADOORIGEM] = "";
						row[ALMOXARIFADOORIGEM] = "";
						row[QUANTIDADE] = subTotal;

						dtResult.Rows.Add(row);

                        row = dtResult.NewRow();

                        row[IDPRODUTO] = " M3";
						row[IDALMOXARIFADO] = idAlmoxarifadoDestino;
						row[ALMOXARIFADO] = almoxarifadoDestino;
						row[IDALMOXARIFADOORIGEM] = "";
						row[ALMOXARIFADOORIGEM] = "";
						row[QUANTIDADE] = subTotalMetros;

						dtResult.Rows.Add(row);
					}

					subTotal = 0;
					subTotalMetros = 0;
					idAlmoxarifadoDestino = ticket.AlmoxarifadoDestino.Codigo;
					almoxarifadoDestino = ticket.AlmoxarifadoDestino.Descricao;
				}

				// Net weight is gross minus tare, so each ticket can add a negative amount.
				subTotal = subTotal + (ticket.PesoBruto - ticket.Tara);
				subTotalMetros = subTotalMetros + ticket.Metragem;
			}

			// The last warehouse group has no following key change, so it is written here.
			if (subTotal > 0)
			{
				row = dtResult.NewRow();

                row[IDPRODUTO] = " ";
				row[IDALMOXARIFADO] = idAlmoxarifadoDestino;
				row[ALMOXARIFADO] = almoxarifadoDestino;
				row[IDALMOXARIFADOORIGEM] = "";
				row[ALMOXARIFADOORIGEM] = "";
				row[QUANTIDADE] = subTotal;

				dtResult.Rows.Add(row);

                row = dtResult.NewRow();

                row[IDPRODUTO] = " M3";
				row[IDALMOXARIFADO] = idAlmoxarifadoDestino;
				row[ALMOXARIFADO] = almoxarifadoDestino;
				row[IDALMOXARIFADOORIGEM] = "";
				row[ALMOXARIFADOORIGEM] = "";
				row[QUANTIDADE] = subTotalMetros;

				dtResult.Rows.Add(row);
			}

			// Both charcoal product rows are added even when no ticket produced a matching result
			// row.
			trRow = dtProduto.NewRow();
            trRow[ID] = " ";
			trRow["Descricao"] = "Carvão vegetal (kg)";
			dtProduto.Rows.Add(trRow);

			trRow = dtProduto.NewRow();
            trRow[ID] = " M3";
			trRow["Descricao"] = "Carvão vegetal (m3)";
			dtProduto.Rows.Add(trRow);

			// Pesagem de Corridas

			Fornos fornos = new Fornos(telosPb);
			fornos.FilterByEmpresaForno(new ControleEmpresa(telosPb).EmpresaCorrente);
			fornos.SortByCodigoForno();

			Corridas corridas = new Corridas(telosPb);
			corridas.FilterByFornoCorrida (fornos);

			PesagensCorridas pesagensCorridas = new PesagensCorridas(telosPb);
			pesagensCorridas.FilterByDataPesagem(dataMovimento);
			pesagensCorridas.FilterByCorridaPesagem(corridas);
			pesagensCorridas.LoadSet ();

			// The same variables are reused, now keyed by furnace code instead of warehouse code.
			idAlmoxarifadoDestino = "";
			almoxarifadoDestino = "";
			subTotal = 0;

			foreach (PesagemCorrida pesagem in pesagensCorridas) 
			{
				if (idAlmoxarifadoDestino != pesagem.CorridaPesagem.FornoCorrida.CodigoForno)
				{
					if (subTotal > 0)
					{
						row = dtResult.NewRow();

						row[IDPRODUTO] = "Total Pesagem de Gusa";
						row[IDALMOXARIFADO] = idAlmoxarifadoDestino;
						row[ALMOXARIFADO] = almoxarifadoDestino;
						row[IDALMOXARIFADOORIGEM] = "";
						row[ALMOXARIFADOORIGEM] = "";
						row[QUANTIDADE] = subTotal;

						dtResult.Rows.Add(row);
					}
					subTotal = 0;
					idAlmoxarifadoDestino = pesagem.CorridaPesagem.FornoCorrida.CodigoForno;
					almoxarifadoDestino = pesagem.CorridaPesagem.FornoCorrida.Descricao;

				}
				// Each weighing's net weight is converted to a whole number before it is added, so
				// fractions do not accumulate across weighings.
				subTotal = subTotal + Convert.ToInt32 (pesagem.PesoLiquido);
			}
			if (subTotal > 0)
			{
				row = dtResult.NewRow();

				row[IDPRODUTO] = "Total Pesagem de Gusa";
				row[IDALMOXARIFADO] = idAlmoxarifadoDestino;
				row[ALMOXARIFADO] = almoxarifadoDestino;
				row[IDALMOXARIFADOORIGEM] = "";
				row[ALMOXARIFADOORIGEM] = "";
				row[QUANTIDADE] = subTotal;

				dtResult.Rows.Add(row);
			}
            // Added unconditionally, like the charcoal rows.
            row = dtProduto.NewRow();
            row[ID] = "Total Pesagem de Gusa";
            row["Descricao"] = "Total Pesagem de Gusa";
            dtProduto.Rows.Add(row);
			// Mercadorias

			idProduto = 0;
			idLoteDestino = "";
			idAlmoxarifadoOrigem = "";
			subTotal = 0;
			almoxarifadoDestino = "";
			almoxarifadoOrigem = "";
			codProduto = "";
			descricaoProduto = "";

			LotesProducao lotesOrigem = new LotesProducao(telosPb);
			lotesOrigem.SortByNumeroLote();

			// Only MP tickets whose destination lot is among the production lots are loaded.
			ticketsMPS.SortByProduto();
			ticketsMPS.FilterByLoteDestino(lotesOrigem);
			ticketsMPS.SortByLoteOrigem();

			ticketsMPS.LoadSet ();

			// One row is prepared ahead of the loop and filled in place by every ticket. It is
			// added to the table only when its group closes, so it carries the values of the last
			// ticket in that group.
			row = dtResult.NewRow();

			foreach (TicketMP ticket in ticketsMPS)
			{
				// A group closes when the product or destination lot changes, or when a ticket
				// with an origin lot differs from the last origin seen. A ticket without an origin
				// lot never closes a group by itself, so it joins the current group when its
				// product and lot match.
				if ((idProduto != ticket.Produto.AutoId) ||
					(idLoteDestino != ticket.LoteDestino.NumeroLote) ||
					((ticket.LoteOrigem != null) && (idAlmoxarifadoOrigem != ticket.LoteOrigem.NumeroLote)))
				{
                    // The row being filled is only added when it carries weight; a zero or
                    // negative subtotal is dropped, and the same row object is reused for the next
                    // group, whose subtotal starts at zero.
                    if (subTotal > 0)
                    {
						row[QUANTIDADE] = subTotal;
						dtResult.Rows.Add(row);
						row = dtResult.NewRow();
                    }
                    subTotal = 0;

                    idLoteDestino = ticket.LoteDestino.NumeroLote;
					trRow = dtProduto.NewRow();

                    if (ticket.LoteOrigem != null)
                    {
                        trRow[ID] = "T / " + ticket.Produto.AutoId;
                        descricaoProduto = "T / " + ticket.Produto.AutoId;
                    }
                    else
                    {
                        trRow[ID] = "E / " + ticket.Produto.AutoId;
                        descricaoProduto = "E / " + ticket.Produto.AutoId;
                    }

					trRow["Descricao"] = ticket.Produto.Descricao;

					// codProduto holds the previous group's code, so a product row is skipped only
					// when the same T/E code repeats in consecutive groups. For groups T/5, E/5,
					// T/5 it adds three rows, two of them T/5.
					if (codProduto != descricaoProduto)
						dtProduto.Rows.Add(trRow);

					idProduto = ticket.Produto.AutoId;
                }
				// codProduto is updated on every ticket, so the check at the next group break
				// compares against the group that just ended.
				codProduto = descricaoProduto;
				idProduto = ticket.Produto.AutoId;
				idLoteDestino = ticket.LoteDestino.NumeroLote; 

				if (ticket.LoteOrigem != null)
				{
					idAlmoxarifadoOrigem = ticket.LoteOrigem.NumeroLote;
					row[IDPRODUTO] = "T / " + ticket.Produto.AutoId;
				}
				else
				{
					idAlmoxarifadoOrigem = "";
					row[IDPRODUTO] = "E / " + ticket.Produto.AutoId;
				}
				almoxarifadoDestino = ticket.LoteDestino.AlmoxarifadoLote.Descricao;

				row[IDALMOXARIFADO] = ticket.LoteDestino.NumeroLote;
				row[ALMOXARIFADO] = ticket.LoteDestino.AlmoxarifadoLote.Descricao;
				if (ticket.LoteOrigem != null)
				{
					row[IDALMOXARIFADOORIGEM] = ticket.LoteOrigem.NumeroLote;
					row[ALMOXARIFADOORIGEM] = ticket.LoteOrigem.AlmoxarifadoLote.Descricao;
					almoxarifadoOrigem = ticket.LoteOrigem.AlmoxarifadoLote.Descricao;
				}
				else
				{
					row[IDALMOXARIFADOORIGEM] = "";
					row[ALMOXARIFADOORIGEM] = "";
				}

				// The sum has the same value as adding the bracketed net weight in the other
				// sections.
				subTotal = subTotal + ticket.PesoBruto - ticket.Tara;
			}
			// The final group's identifying fields are rewritten from tracked values. The T prefix
			// and origin columns apply only when the last ticket had an origin lot, and
			// almoxarifadoOrigem keeps the last origin description that was set.
			if (subTotal > 0)
			{
				internalRow = dtResult.NewRow();
				if (idAlmoxarifadoOrigem != "")
					row[IDPRODUTO] = "T / " + idProduto;
				else
					row[IDPRODUTO] = "E / " + idProduto;
				row[IDALMOXARIFADO] = idLoteDestino;
				row[ALMOXARIFADO] = almoxarifadoDestino;
                if (idAlmoxarifadoOrigem != "")
                {
                    row[IDALMOXARIFADOORIGEM] = idAlmoxarifadoOrigem;
                    row[ALMOXARIFADOORIGEM] = almoxarifadoOrigem;
                }
                else
                {
                    row[IDALMOXARIFADOORIGEM] = "";
                    row[ALMOXARIFADOORIGEM] = "";
                }
				row[QUANTIDADE] = subTotal;

				dtResult.Rows.Add(row);
			}

			idProduto = 0;
			idLoteDestino = "";
			idAlmoxarifadoOrigem = "";
			subTotal = 0;
			almoxarifadoDestino = "";
			almoxarifadoOrigem = "";

			// PA tickets are limited to those whose lot is among the production lots.
			LotesProducao lotes = new LotesProducao(telosPb);
			lotes.SortByNumeroLote();

			ticketsPAS.SortByProduto();		
			ticketsPAS.FilterByLote(lotes);

			ticketsPAS.LoadSet ();

			internalRow = dtResult.NewRow();

			foreach (TicketPA ticket in ticketsPAS) 
			{
				// Every product change adds a product row, so a product appearing in non-adjacent
				// runs gets one row per run. The open row is flushed and a new one started.
				if (idProduto != ticket.Produto.AutoId)
				{
					trRow = dtProduto.NewRow();

					trRow[ID] = "S / " + ticket.Produto.AutoId;
					trRow["Descricao"] = ticket.Produto.Descricao;

					dtProduto.Rows.Add(trRow);

					idProduto = ticket.Produto.AutoId;

					if (subTotal > 0)
					{
						row[QUANTIDADE] = subTotal;

						dtResult.Rows.Add(row);
					}
					subTotal = 0;

					row = dtResult.NewRow();
				}
				// Within a product, a change of lot also closes the group. After a product change
				// the subtotal is already zero, so only the lot key is updated.
				if (idLoteDestino != ticket.Lote.NumeroLote)
				{
					if (subTotal > 0)
					{
						row[QUANTIDADE] = subTotal;

						dtResult.Rows.Add(row);

						row = dtResult.NewRow();
					}
					subTotal = 0;
					idLoteDestino = ticket.Lote.NumeroLote;
					almoxarifadoDestino = ticket.Lote.AlmoxarifadoLote.Descricao;
				}
				// Overwritten by each ticket, so the row written at a break shows the last
				// ticket's lot.
				row[IDPRODUTO] = "S / " + ticket.Produto.AutoId;
				row[IDALMOXARIFADO] = ticket.Lote.NumeroLote;
				row[ALMOXARIFADO] = ticket.Lote.AlmoxarifadoLote.Descricao;
				row[IDALMOXARIFADOORIGEM] = "";
				row[ALMOXARIFADOORIGEM] = "";

				subTotal = subTotal + (ticket.PesoBruto - ticket.Tara);
			}
			// The final group is written from the tracked product, lot and description into a
			// fresh row rather than from the loop's row.
			if (subTotal > 0)
			{
				internalRow = dtResult.NewRow();

				internalRow[IDPRODUTO] = "S / " + idProduto;
				internalRow[IDALMOXARIFADO] = idLoteDestino;
				internalRow[ALMOXARIFADO] = almoxarifadoDestino;
				internalRow[IDALMOXARIFADOORIGEM] = "";
				internalRow[ALMOXARIFADOORIGEM] = "";
				internalRow[QUANTIDADE] = subTotal;

				dtResult.Rows.Add(internalRow);
			}

			// Produção

			Corridas corridaLoop = new Corridas(telosPb);

			Fornos fornosLoop = new Fornos (telosPb);

			ControleEmpresa empresa = new ControleEmpresa (telosPb);

			fornosLoop.FilterByEmpresaForno(empresa.EmpresaCorrente);
			fornosLoop.SortByCodigoForno ();
			fornosLoop.LoadSet ();

			decimal producaoForno;
			// Every furnace of the company gets a row, with a value of 0 when it has no runs that
			// day.
			foreach (Forno forno in fornosLoop)
			{
				row = dtResultProducao.NewRow();

				row["Forno"] = forno.CodigoForno;
				row["Descricao"] = forno.Descricao;
			
				producaoForno = 0;

				// The same run collection is reused for each furnace and cleared before it is
				// filtered again and loaded.
				corridaLoop.Clear();
				corridaLoop.FilterByFornoCorrida(forno);
				corridaLoop.FilterByDataCorrida(dataMovimento);
				corridaLoop.LoadSet();

				foreach (Corrida corrida in corridaLoop)
				{
					// Production sums the run totals by run date, which is a different basis from
					// the weighing section, where weighings are selected by weighing date.
					producaoForno = producaoForno + corrida.TotalPesoLiquido;
				}

				row["Producao"] = producaoForno;

				dtResultProducao.Rows.Add(row);
			}

			// Report consumers find the tables by name or by this insertion order.
			dtSet.Tables.Add(dtResult);
			dtSet.Tables.Add(dtProduto);
			dtSet.Tables.Add(dtResultProducao);

			// The logo table for the current company is appended as the fourth table.
			DataTable dtLogotipo = ObterLogotipo (new ControleEmpresa (telosPb).EmpresaCorrente);

			dtSet.Tables.Add (dtLogotipo);

			return dtSet;
		}
	}
}
