/*
 * Builds two report DataSets for the current company, each ending with the logo table from
 * ObterLogotipo. GerarEstoqueGusa reads the furnace programming for the current month and the next
 * two to derive a daily production rate per calendar month. It then walks the open lots in order
 * of planned transport start, spends the default lot's balance on each lot's remaining capacity,
 * and projects a production date for what is left by stepping day by day through those rates.
 * GerarRelatorioTamboramento emits one row per day in a range, summing production and up to five
 * chosen scrap materials with running fortnight totals and scrap-to-production percentages.
 * Collections reused inside loops get Clear, fresh filters and LoadSet before every read.
 */
using System;
using System.Data;
using Telos.Context;
using Telos.Server.Control;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using PelsaZa.SGE.ControleSv;
namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{   
	public partial class ControleRelatorioProducao : TelosControlSv
	{
		/// <summary>
		/// Returns a DataSet of three tables: TABELA_RESULT with one row per open lot,
		/// ResultProgramacao with one row per furnace, and the logo table. Projected dates are
		/// counted forward from DateTime.Today.
		/// </summary>
		public DataSet GerarEstoqueGusa(DateTime dataMovimento)
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = new DataTable(ControleRelatorioProducao.TABELA_RESULT);
			dataTable.Columns.Add("Lote", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Patio", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("PatioOutros", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Embarcado", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("FaltaEmbarcar", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Transportado", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("FaltaTransportar", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Produzido", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("FaltaProduzir", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("DataPrevisaoProducao", System.Type.GetType("System.String"));
			dataTable.Columns.Add("DataPrevisaoInicioTransporte", System.Type.GetType("System.String"));
			dataTable.Columns.Add("DataPrevisaoFinalTransporte", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Pedido", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Maximo", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("LoteLSC", System.Type.GetType("System.String"));
			dataTable.Columns.Add("PesoLSC", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("TamboradoLSC", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("ProgramacaoProducao", System.Type.GetType("System.String"));
			// Per-furnace table: up to three month labels with their programmed quantities, the
			// three-month Total, its average, and one average per month.
			DataTable dataTableProgramacao = new DataTable("ResultProgramacao");
			dataTableProgramacao.Columns.Add("ProgramacaoForno", System.Type.GetType("System.String"));
			dataTableProgramacao.Columns.Add("Total", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("Media", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("Mes01", System.Type.GetType("System.String"));
			dataTableProgramacao.Columns.Add("ProgMes01", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("Mes02", System.Type.GetType("System.String"));
			dataTableProgramacao.Columns.Add("ProgMes02", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("Mes03", System.Type.GetType("System.String"));
			dataTableProgramacao.Columns.Add("ProgMes03", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("MediaMes01", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("MediaMes02", System.Type.GetType("System.Decimal"));
			dataTableProgramacao.Columns.Add("MediaMes03", System.Type.GetType("System.Decimal"));
			// The configuration is filtered by the session's EmpresaCorrente value. Its LotePadrao
			// names the default lot, and for every loaded set here only CurrentObject is read.
			ConfiguracoesProducao configuracoesProducao = new ConfiguracoesProducao(this.telosPb);
			configuracoesProducao.FilterByEmpresaConfiguracao(this.Thread.Session.CustomValue["EmpresaCorrente"].ToString());
			configuracoesProducao.LoadSet();
			LotesProducao lotesProducao = new LotesProducao(this.telosPb);
			lotesProducao.FilterByEmpresaLote(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			lotesProducao.FilterByNumeroLote(configuracoesProducao.CurrentObject.LotePadrao.NumeroLote);
			lotesProducao.LoadSet();
			// The default lot's number and balance stay fixed for the whole report and are copied
			// into every lot row as LoteLSC and PesoLSC.
			string numeroLotePadrao = lotesProducao.CurrentObject.NumeroLote;
			decimal saldoLotePadrao = lotesProducao.CurrentObject.SaldodoLote;
			decimal faltaProduzir = 0m;
			// saldoPadraoRestante is drawn down lot by lot below. patioAcumulado starts at the
			// default balance and grows by each later lot's yard stock, so PatioOutros is a
			// running total; for example, 200 plus yard stocks of 50 and 30 gives 250 and then
			// 280.
			decimal saldoPadraoRestante = saldoLotePadrao;
			decimal patioAcumulado = saldoLotePadrao;
			string programacaoForno = "";
			string programacaoGeral = "";
			// Indexed by month number 1 to 12; slot 0 is never used. diasMes holds days in the
			// month, programadoMes the planned total summed over all furnaces, and taxaDiaria the planned
			// daily rate.
			int[] diasMes = new int[13];
			decimal[] programadoMes = new decimal[13];
			decimal[] taxaDiaria = new decimal[13];
			decimal programadoMes01 = 0m;
			decimal programadoMes02 = 0m;
			decimal programadoMes03 = 0m;
			DateTime dataPrevisao = DateTime.Today;
			DateTime diaPrevisao = dataPrevisao;
			// Every month starts at 31 days and zero planned. Only the three months visited below
			// get their real length, which is enough because no other month receives any planned
			// quantity.
			for (int i = 1; i < 13; i++)
			{
				diasMes[i] = 31;
				programadoMes[i] = 0m;
				taxaDiaria[i] = 0m;
			}
			ProgramacoesProducoes programacoesProducoes = new ProgramacoesProducoes(this.telosPb);
			Fornos fornos = new Fornos(this.telosPb);
			fornos.FilterByEmpresaForno(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			fornos.LoadSet();
			using (Fornos.FornosEnumerator fornosEnumerator = fornos.GetEnumerator())
			{
				while (fornosEnumerator.MoveNext())
				{
					Forno forno = fornosEnumerator.Current;
					DataRow dataRow = dataTableProgramacao.NewRow();
					dataRow["Mes01"] = "";
					dataRow["ProgMes01"] = 0;
					dataRow["Mes02"] = "";
					dataRow["ProgMes02"] = 0;
					dataRow["Mes03"] = "";
					dataRow["ProgMes03"] = 0;
					// The furnace text takes the form " Descricao = " followed by " MM/yyyy
					// quantity " for each of the three months, with 0 for a month that has no
					// programming.
					programacaoForno = programacaoForno + " " + forno.Descricao + " = ";
					decimal totalForno = 0m;
					programadoMes01 = 0m;
					programadoMes02 = 0m;
					programadoMes03 = 0m;
					// j = 0, 1 and 2 visit the current month and the next two. AddMonths wraps
					// across the year end, so the month-indexed arrays receive values for at most
					// three months.
					for (int j = 0; j < 3; j++)
					{
						DateTime dataMes = DateTime.Today.AddMonths(j);
						DateTime inicioMes = new DateTime(dataMes.Year, dataMes.Month, 1);
						// First day plus one month minus one day gives the month's last day, so
						// diasMes gets 30 for a 30-day month and 28 or 29 for February.
						DateTime fimMes = inicioMes.AddMonths(1).AddDays(-1.0);
						diasMes[inicioMes.Month] = fimMes.Day;
						programacoesProducoes.Clear();
						programacoesProducoes.FilterByFornoProgramacao(forno);
						programacoesProducoes.FilterByDataInicial(inicioMes);
						programacoesProducoes.FilterByDataFinal(fimMes);
						programacoesProducoes.LoadSet();
						programacaoForno = programacaoForno + " " + inicioMes.Month.ToString("00") + "/" + inicioMes.Year.ToString("0000") + " ";
						decimal quantidadeMes = 0m;
						// Only the set's CurrentObject is read. A month without records keeps
						// quantity 0 and the empty label and 0 set as row defaults above.
						if (programacoesProducoes.HasObjects)
						{
							quantidadeMes = programacoesProducoes.CurrentObject.QuantidadeGerar;
							programadoMes[inicioMes.Month] += programacoesProducoes.CurrentObject.QuantidadeGerar;
							totalForno += programacoesProducoes.CurrentObject.QuantidadeGerar;
							switch (j)
							{
							case 0:
								dataRow["Mes01"] = inicioMes.Month.ToString("00") + "/" + inicioMes.Year.ToString("0000");
								dataRow["ProgMes01"] = programacoesProducoes.CurrentObject.QuantidadeGerar;
								// programadoMes01, programadoMes02 and programadoMes03 are reset per furnace, so each furnace row's
								// MediaMes values hold that furnace only, e.g. 3000 gives 100.
								programadoMes01 += programacoesProducoes.CurrentObject.QuantidadeGerar;
								break;
							case 1:
								dataRow["Mes02"] = inicioMes.Month.ToString("00") + "/" + inicioMes.Year.ToString("0000");
								dataRow["ProgMes02"] = programacoesProducoes.CurrentObject.QuantidadeGerar;
								programadoMes02 += programacoesProducoes.CurrentObject.QuantidadeGerar;
								break;
							case 2:
								dataRow["Mes03"] = inicioMes.Month.ToString("00") + "/" + inicioMes.Year.ToString("0000");
								dataRow["ProgMes03"] = programacoesProducoes.CurrentObject.QuantidadeGerar;
								programadoMes03 += programacoesProducoes.CurrentObject.QuantidadeGerar;
								break;
							}
						}
						programacaoForno = programacaoForno + quantidadeMes.ToString() + "  ";
					}
					dataRow["ProgramacaoForno"] = programacaoForno;
					programacaoGeral += programacaoForno;
					dataRow["Total"] = totalForno;
					// Media divides by a fixed 90, not by the real day count of the three months;
					// for example, a total of 9000 gives 100.
					dataRow["Media"] = totalForno / 90m;
					dataRow["MediaMes01"] = programadoMes01 / 30m;
					dataRow["MediaMes02"] = programadoMes02 / 30m;
					dataRow["MediaMes03"] = programadoMes03 / 30m;
					dataTableProgramacao.Rows.Add(dataRow);
					// Cleared so the next furnace's description starts a new string; programacaoGeral keeps
					// every furnace's for the lot rows.
					programacaoForno = "";
				}
			}
			// Daily rate is the month's planned total over its days, e.g. 3100 over 31 days gives
			// 100. taxaPadrao ends as the rate of the highest-numbered month with a non-zero rate,
			// so when the window wraps the year (months 11, 12, 1) it is month 12's rate if that
			// one is non-zero.
			decimal taxaPadrao = 0m;
			for (int mes = 1; mes < 13; mes++)
			{
				taxaDiaria[mes] = programadoMes[mes] / diasMes[mes];
				if (taxaDiaria[mes] == 0m)
				{
					taxaDiaria[mes] = 0m;
				}
				else
				{
					taxaPadrao = taxaDiaria[mes];
				}
			}
			// Months with no rate, including every month outside the three-month window, borrow
			// taxaPadrao, so the day-by-day projection below still has a rate to add after it runs
			// past the third month.
			for (int mes = 1; mes < 13; mes++)
			{
				if (taxaDiaria[mes] == 0m)
				{
					taxaDiaria[mes] = taxaPadrao;
				}
			}
			// With no programming in any of the three months every rate stays zero, and the
			// projection loop would add zero without ever reaching faltaProduzir. The report
			// therefore stops here with message 3 of c-ProducaoSv.
			if (taxaPadrao == 0m)
			{
				this.Thread.Exception.Raise("c-ProducaoSv", 3, "Por favor, cadastrar uma Programção no Mês para que haja a possibilidade de emissão deste Relatório");
				throw new Exception(this.Thread.Exception.FullDescription);
			}
			// The same collection is reloaded for the lot list: the current company's lots with
			// LotePA = 1 and no ResponsavelFechamento. They are sorted by planned transport start,
			// so the default balance and the production days are handed out in that order.
			lotesProducao.Clear();
			lotesProducao.FilterByEmpresaLote(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			lotesProducao.FilterByLotePA("=", 1);
			lotesProducao.FilterByResponsavelFechamento("=", null);
			lotesProducao.SortByDataPrevisaoInicioTransporte();
			lotesProducao.LoadSet();
			using (LotesProducao.LotesProducaoEnumerator lotesProducaoEnumerator = lotesProducao.GetEnumerator())
			{
				while (lotesProducaoEnumerator.MoveNext())
				{
					LoteProducao lote = lotesProducaoEnumerator.Current;
					// The default lot gets no row. Its balance is already counted in
					// patioAcumulado and saldoPadraoRestante.
					if (lote.NumeroLote != configuracoesProducao.CurrentObject.LotePadrao.NumeroLote)
					{
						patioAcumulado += lote.PesoLote - lote.PesoExpedido;
						// saldoPadraoRestante is what is left of the default lot's balance. Each lot's
						// remaining capacity (PesoMaximo − PesoLote) is first covered from it, and
						// faltaProduzir is the part still to be produced, e.g. capacity 500 and 200 left gives
						// faltaProduzir = 300 and saldoPadraoRestante = 0.
						if (lote.PesoMaximo - lote.PesoLote > saldoPadraoRestante)
						{
							faltaProduzir = lote.PesoMaximo - lote.PesoLote - saldoPadraoRestante;
							// In this branch the needed capacity exceeds the balance, so the
							// subtraction is negative and Math.Max leaves the balance at 0.
							saldoPadraoRestante = Math.Max(0m, saldoPadraoRestante - (lote.PesoMaximo - lote.PesoLote));
						}
						else
						{
							faltaProduzir = 0m;
							saldoPadraoRestante -= lote.PesoMaximo - lote.PesoLote;
						}
						// When faltaProduzir is 0, no projection runs and dataPrevisao keeps the
						// previous lot's value. That value is not shown, because
						// DataPrevisaoProducao is left empty in that case.
						if (faltaProduzir > 0m)
						{
							decimal quantidadeAcumulada = 0m;
							// Advances one day at a time, adding that month's daily rate until the
							// quantity reaches faltaProduzir, e.g. faltaProduzir = 300 at 100 per day gives 3 days. diaPrevisao
							// is not reset between lots, so each lot's date starts where the
							// previous lot's ended.
							while (quantidadeAcumulada < faltaProduzir)
							{
								diaPrevisao = diaPrevisao.AddDays(1.0);
								quantidadeAcumulada += taxaDiaria[diaPrevisao.Month];
							}
							// The test uses the rate of the day the loop stopped on. A rate equal
							// to 99999 yields DateTime.MaxValue in place of that day.
							if (taxaDiaria[diaPrevisao.Month] == 99999m)
							{
								dataPrevisao = DateTime.MaxValue;
							}
							else
							{
								dataPrevisao = diaPrevisao;
							}
						}
						DataRow dataRowLote = dataTable.NewRow();
						dataRowLote["Lote"] = lote.NumeroLote;
						dataRowLote["Patio"] = lote.PesoLote - lote.PesoExpedido;
						dataRowLote["PatioOutros"] = patioAcumulado;
						dataRowLote["Embarcado"] = lote.QuantidadeTransportada;
						// FaltaEmbarcar and FaltaTransportar are filled only while DataFechamento
						// is still DateTime.MinValue. A lot with a closing date shows 0 in both.
						dataRowLote["FaltaEmbarcar"] = ((lote.DataFechamento == DateTime.MinValue) ? (lote.PesoExpedido - lote.QuantidadeTransportada) : 0m);
						dataRowLote["Transportado"] = lote.PesoExpedido;
						dataRowLote["FaltaTransportar"] = ((lote.DataFechamento == DateTime.MinValue) ? (lote.PesoLote - lote.PesoExpedido) : 0m);
						dataRowLote["Produzido"] = lote.PesoLote;
						dataRowLote["FaltaProduzir"] = faltaProduzir;
						dataRowLote["Pedido"] = lote.PesoExpedido;
						dataRowLote["Maximo"] = lote.PesoMaximo;
						// Dates become short-date strings in the current culture. Transport dates
						// still at DateTime.MinValue become empty strings.
						dataRowLote["DataPrevisaoProducao"] = ((faltaProduzir > 0m) ? dataPrevisao.ToShortDateString() : "");
						dataRowLote["DataPrevisaoInicioTransporte"] = ((lote.DataPrevisaoInicioTransporte == DateTime.MinValue) ? "" : lote.DataPrevisaoInicioTransporte.ToShortDateString());
						dataRowLote["DataPrevisaoFinalTransporte"] = ((lote.DataPrevisaoFimTransporte == DateTime.MinValue) ? "" : lote.DataPrevisaoFimTransporte.ToShortDateString());
						// LoteLSC, PesoLSC and ProgramacaoProducao repeat the same default-lot and
						// all-furnace values on every row, and TamboradoLSC is always 0.
						dataRowLote["LoteLSC"] = numeroLotePadrao;
						dataRowLote["PesoLSC"] = saldoLotePadrao;
						dataRowLote["TamboradoLSC"] = 0;
						dataRowLote["ProgramacaoProducao"] = programacaoGeral;
						dataTable.Rows.Add(dataRowLote);
					}
				}
			}
			// Tables are added in this order: lot rows, furnace programming, logo.
			dataSet.Tables.Add(dataTable);
			dataSet.Tables.Add(dataTableProgramacao);
			DataTable table = ControleRelatorioProducao.ObterLogotipo(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			dataSet.Tables.Add(table);
			return dataSet;
		}

		/// <summary>
		/// Returns TABELA_RESULT with one row per day from parDataInicial to parDataFinal
		/// inclusive, plus the logo table. An end date before the start gives an empty table. Each
		/// parSucata value is checked through Exists. A value of 0 or less, or one that Exists
		/// rejects, becomes 0, so its Material column stays empty and its weights stay 0.
		/// </summary>
		public DataSet GerarRelatorioTamboramento(DateTime parDataInicial, DateTime parDataFinal, int parSucata01, int parSucata02, int parSucata03, int parSucata04, int parSucata05)
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = new DataTable(ControleRelatorioProducao.TABELA_RESULT);
			dataTable.Columns.Add(ControleRelatorioProducao.COLUNA_DATA, System.Type.GetType("System.String"));
			dataTable.Columns.Add("Producao", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("ProducaoLiquida", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Material01", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Material02", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Material03", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Material04", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Material05", System.Type.GetType("System.String"));
			dataTable.Columns.Add("Sucata01", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata02", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata03", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata04", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata05", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Producao1Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Producao2Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata011Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata021Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata031Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata041Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata051Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata012Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata022Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata032Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata042Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Sucata052Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Indice01Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Indice02Q", System.Type.GetType("System.Decimal"));
			dataTable.Columns.Add("Indice", System.Type.GetType("System.Decimal"));
			// These first filters are set again after every Clear in the daily loop, where each
			// query is rebuilt in full.
			TicketsMPS ticketsMPS = new TicketsMPS(this.telosPb);
			ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			ticketsMPS.FilterByCancelado("=", null);
			ProducoesGusa producoesGusa = new ProducoesGusa(this.telosPb);
			// fornos is passed as a filter to each production query, limiting production to the
			// current company's furnaces.
			Fornos fornos = new Fornos(this.telosPb);
			fornos.FilterByEmpresaForno(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			string descricao01 = "";
			string descricao02 = "";
			string descricao03 = "";
			string descricao04 = "";
			string descricao05 = "";
			Material material01 = new Material(this.telosPb);
			Material material02 = new Material(this.telosPb);
			Material material03 = new Material(this.telosPb);
			Material material04 = new Material(this.telosPb);
			Material material05 = new Material(this.telosPb);
			// The description is taken from the material object after Exists succeeds, and it is
			// written unchanged into every daily row.
			if (parSucata01 > 0)
			{
				if (!material01.Exists(parSucata01))
				{
					parSucata01 = 0;
				}
				else
				{
					descricao01 = material01.Descricao;
				}
			}
			if (parSucata02 > 0)
			{
				if (!material02.Exists(parSucata02))
				{
					parSucata02 = 0;
				}
				else
				{
					descricao02 = material02.Descricao;
				}
			}
			if (parSucata03 > 0)
			{
				if (!material03.Exists(parSucata03))
				{
					parSucata03 = 0;
				}
				else
				{
					descricao03 = material03.Descricao;
				}
			}
			if (parSucata04 > 0)
			{
				if (!material04.Exists(parSucata04))
				{
					parSucata04 = 0;
				}
				else
				{
					descricao04 = material04.Descricao;
				}
			}
			if (parSucata05 > 0)
			{
				if (!material05.Exists(parSucata05))
				{
					parSucata05 = 0;
				}
				else
				{
					descricao05 = material05.Descricao;
				}
			}
			// Fortnight accumulators run over the whole range and never reset at a month boundary.
			// Days 1 to 15 of any month feed the 1Q totals and day 16 onward the 2Q totals, so a
			// range covering two months adds both first halves together. Each row shows the totals
			// up to and including its own day.
			decimal producao1Q = 0m;
			decimal producao2Q = 0m;
			decimal sucata011Q = 0m;
			decimal sucata021Q = 0m;
			decimal sucata031Q = 0m;
			decimal sucata041Q = 0m;
			decimal sucata051Q = 0m;
			decimal sucata012Q = 0m;
			decimal sucata022Q = 0m;
			decimal sucata032Q = 0m;
			decimal sucata042Q = 0m;
			decimal sucata052Q = 0m;
			decimal indice01Q = 0m;
			decimal indice02Q = 0m;
			decimal indice = 0m;
			for (DateTime data = parDataInicial; data <= parDataFinal; data = data.AddDays(1.0))
			{
				DataRow dataRow = dataTable.NewRow();
				dataRow[ControleRelatorioProducao.COLUNA_DATA] = data.ToShortDateString();
				dataRow["Material01"] = descricao01;
				dataRow["Material02"] = descricao02;
				dataRow["Material03"] = descricao03;
				dataRow["Material04"] = descricao04;
				dataRow["Material05"] = descricao05;
				// The day's production is the sum of ProducaoTotal over all production records for
				// that date on the company's furnaces; a day without records gives 0.
				decimal producaoDia = 0m;
				producoesGusa.Clear();
				producoesGusa.FilterByDataProducao(data);
				producoesGusa.FilterByFornoProducao(fornos);
				producoesGusa.LoadSet();
				using (ProducoesGusa.ProducoesGusaEnumerator producoesGusaEnumerator = producoesGusa.GetEnumerator())
				{
					while (producoesGusaEnumerator.MoveNext())
					{
						ProducaoGusa producao = producoesGusaEnumerator.Current;
						producaoDia += producao.ProducaoTotal;
					}
				}
				dataRow["Producao"] = producaoDia;
				if (data.Day < 16)
				{
					producao1Q += producaoDia;
				}
				else
				{
					producao2Q += producaoDia;
				}
				dataRow["Producao1Q"] = producao1Q;
				dataRow["Producao2Q"] = producao2Q;
				decimal pesoSucata01 = 0m;
				decimal pesoSucata02 = 0m;
				decimal pesoSucata03 = 0m;
				decimal pesoSucata04 = 0m;
				decimal pesoSucata05 = 0m;
				// Each selected material is queried once per day: non-cancelled tickets of the
				// current company whose DataSaida equals the day and whose product is that
				// material. Their PesoLiquido is summed.
				if (parSucata01 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", data);
					ticketsMPS.FilterByProduto(material01);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator.MoveNext())
						{
							TicketMP ticket = ticketsMPSEnumerator.Current;
							pesoSucata01 += ticket.PesoLiquido;
						}
					}
				}
				if (parSucata02 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", data);
					ticketsMPS.FilterByProduto(material02);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator.MoveNext())
						{
							TicketMP ticket = ticketsMPSEnumerator.Current;
							pesoSucata02 += ticket.PesoLiquido;
						}
					}
				}
				if (parSucata03 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", data);
					ticketsMPS.FilterByProduto(material03);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator.MoveNext())
						{
							TicketMP ticket = ticketsMPSEnumerator.Current;
							pesoSucata03 += ticket.PesoLiquido;
						}
					}
				}
				if (parSucata04 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", data);
					ticketsMPS.FilterByProduto(material04);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator.MoveNext())
						{
							TicketMP ticket = ticketsMPSEnumerator.Current;
							pesoSucata04 += ticket.PesoLiquido;
						}
					}
				}
				if (parSucata05 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", data);
					ticketsMPS.FilterByProduto(material05);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator.MoveNext())
						{
							TicketMP ticket = ticketsMPSEnumerator.Current;
							pesoSucata05 += ticket.PesoLiquido;
						}
					}
				}
				// Scrap weights are divided by 1000 before they are shown, accumulated or
				// subtracted, e.g. 2500 becomes 2.5. Production figures are used as loaded.
				dataRow["Sucata01"] = pesoSucata01 / 1000m;
				dataRow["Sucata02"] = pesoSucata02 / 1000m;
				dataRow["Sucata03"] = pesoSucata03 / 1000m;
				dataRow["Sucata04"] = pesoSucata04 / 1000m;
				dataRow["Sucata05"] = pesoSucata05 / 1000m;
				if (data.Day < 16)
				{
					sucata011Q += pesoSucata01 / 1000m;
				}
				else
				{
					sucata012Q += pesoSucata01 / 1000m;
				}
				if (data.Day < 16)
				{
					sucata021Q += pesoSucata02 / 1000m;
				}
				else
				{
					sucata022Q += pesoSucata02 / 1000m;
				}
				if (data.Day < 16)
				{
					sucata031Q += pesoSucata03 / 1000m;
				}
				else
				{
					sucata032Q += pesoSucata03 / 1000m;
				}
				if (data.Day < 16)
				{
					sucata041Q += pesoSucata04 / 1000m;
				}
				else
				{
					sucata042Q += pesoSucata04 / 1000m;
				}
				if (data.Day < 16)
				{
					sucata051Q += pesoSucata05 / 1000m;
				}
				else
				{
					sucata052Q += pesoSucata05 / 1000m;
				}
				dataRow["Sucata011Q"] = sucata011Q;
				dataRow["Sucata021Q"] = sucata021Q;
				dataRow["Sucata031Q"] = sucata031Q;
				dataRow["Sucata041Q"] = sucata041Q;
				dataRow["Sucata051Q"] = sucata051Q;
				dataRow["Sucata012Q"] = sucata012Q;
				dataRow["Sucata022Q"] = sucata022Q;
				dataRow["Sucata032Q"] = sucata032Q;
				dataRow["Sucata042Q"] = sucata042Q;
				dataRow["Sucata052Q"] = sucata052Q;
				// The day's production less the day's divided scrap, e.g. 120 minus 2.5 gives
				// 117.5.
				dataRow["ProducaoLiquida"] = producaoDia - (pesoSucata01 + pesoSucata02 + pesoSucata03 + pesoSucata04 + pesoSucata05) / 1000m;
				// Indices are cumulative scrap as a percentage of cumulative production, e.g. 5
				// over 200 gives 2.5. While a half has no production yet, its index is not
				// recomputed. It keeps its last value, which starts at 0, and the division by zero
				// is avoided.
				if (producao1Q > 0m)
				{
					indice01Q = (sucata011Q + sucata021Q + sucata031Q + sucata041Q + sucata051Q) / producao1Q * 100m;
				}
				if (producao2Q > 0m)
				{
					indice02Q = (sucata012Q + sucata022Q + sucata032Q + sucata042Q + sucata052Q) / producao2Q * 100m;
				}
				if (producao1Q + producao2Q > 0m)
				{
					indice = (sucata011Q + sucata021Q + sucata031Q + sucata041Q + sucata051Q + (sucata012Q + sucata022Q + sucata032Q + sucata042Q + sucata052Q)) / (producao1Q + producao2Q) * 100m;
				}
				dataRow["Indice01Q"] = indice01Q;
				dataRow["Indice02Q"] = indice02Q;
				dataRow["Indice"] = indice;
				dataTable.Rows.Add(dataRow);
			}
			// Tables are added in this order: daily rows, then the logo.
			dataSet.Tables.Add(dataTable);
			DataTable table = ControleRelatorioProducao.ObterLogotipo(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			dataSet.Tables.Add(table);
			return dataSet;
		}
	}
}
