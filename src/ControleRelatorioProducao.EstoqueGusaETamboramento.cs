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
		/// Builds the open-lot stock report. Forecast dates are projected from the daily production
		/// rate planned for the current and next two months.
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
			DataTable dataTable2 = new DataTable("ResultProgramacao");
			dataTable2.Columns.Add("ProgramacaoForno", System.Type.GetType("System.String"));
			dataTable2.Columns.Add("Total", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("Media", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("Mes01", System.Type.GetType("System.String"));
			dataTable2.Columns.Add("ProgMes01", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("Mes02", System.Type.GetType("System.String"));
			dataTable2.Columns.Add("ProgMes02", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("Mes03", System.Type.GetType("System.String"));
			dataTable2.Columns.Add("ProgMes03", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("MediaMes01", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("MediaMes02", System.Type.GetType("System.Decimal"));
			dataTable2.Columns.Add("MediaMes03", System.Type.GetType("System.Decimal"));
			ConfiguracoesProducao configuracoesProducao = new ConfiguracoesProducao(this.telosPb);
			configuracoesProducao.FilterByEmpresaConfiguracao(this.Thread.Session.CustomValue["EmpresaCorrente"].ToString());
			configuracoesProducao.LoadSet();
			LotesProducao lotesProducao = new LotesProducao(this.telosPb);
			lotesProducao.FilterByEmpresaLote(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			lotesProducao.FilterByNumeroLote(configuracoesProducao.CurrentObject.LotePadrao.NumeroLote);
			lotesProducao.LoadSet();
			string text = lotesProducao.CurrentObject.NumeroLote;
			decimal value = lotesProducao.CurrentObject.SaldodoLote;
			decimal d = 0m;
			decimal value2 = value;
			decimal value3 = value;
			string text2 = "";
			string text3 = "";
			decimal value4 = 0m;
			// Indexed by month number 1 to 12; slot 0 is never used. array holds days in the
			// month, array2 the planned total summed over all furnaces, and array3 the planned
			// daily rate.
			int[] array = new int[13];
			decimal[] array2 = new decimal[13];
			decimal[] array3 = new decimal[13];
			decimal num = 0m;
			decimal num2 = 0m;
			decimal num3 = 0m;
			DateTime value5 = DateTime.Today;
			DateTime value6 = value5;
			for (int i = 1; i < 13; i++)
			{
				// Defaults to 31 days. Only the three months planned below get their real length,
				// so a rate for any other month is never computed from it.
				array[i] = 31;
				array2[i] = 0m;
				array3[i] = 0m;
			}
			ProgramacoesProducoes programacoesProducoes = new ProgramacoesProducoes(this.telosPb);
			Fornos fornos = new Fornos(this.telosPb);
			fornos.FilterByEmpresaForno(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			fornos.LoadSet();
			using (Fornos.FornosEnumerator fornosEnumerator = fornos.GetEnumerator())
			{
				while (fornosEnumerator.MoveNext())
				{
					Forno current = fornosEnumerator.Current;
					DataRow dataRow = dataTable2.NewRow();
					dataRow["Mes01"] = "";
					dataRow["ProgMes01"] = 0;
					dataRow["Mes02"] = "";
					dataRow["ProgMes02"] = 0;
					dataRow["Mes03"] = "";
					dataRow["ProgMes03"] = 0;
					text2 = text2 + " " + current.Descricao + " = ";
					decimal num4 = 0m;
					num = 0m;
					num2 = 0m;
					num3 = 0m;
					// j = 0..2 covers the current month and the next two. Each month filter runs
					// from day 1 to the last day, e.g. February 2024 gives 01/02 to 29/02.
					for (int j = 0; j < 3; j++)
					{
						DateTime dateTime = DateTime.Today.AddMonths(j);
						DateTime dateTime2 = new DateTime(dateTime.Year, dateTime.Month, 1);
						DateTime dateTime3 = dateTime2.AddMonths(1).AddDays(-1.0);
						// Stores the real month length so the daily rate below divides by 28, 29,
						// 30 or 31 instead of the default.
						array[dateTime2.Month] = dateTime3.Day;
						programacoesProducoes.Clear();
						programacoesProducoes.FilterByFornoProgramacao(current);
						programacoesProducoes.FilterByDataInicial(dateTime2);
						programacoesProducoes.FilterByDataFinal(dateTime3);
						programacoesProducoes.LoadSet();
						text2 = text2 + " " + dateTime2.Month.ToString("00") + "/" + dateTime2.Year.ToString("0000") + " ";
						decimal num5 = 0m;
						if (programacoesProducoes.HasObjects)
						{
							// Only the first programme loaded for the furnace and month is used.
							// Any others in the same range are ignored.
							num5 = programacoesProducoes.CurrentObject.QuantidadeGerar;
							value4 += programacoesProducoes.CurrentObject.QuantidadeGerar;
							array2[dateTime2.Month] += programacoesProducoes.CurrentObject.QuantidadeGerar;
							num4 += programacoesProducoes.CurrentObject.QuantidadeGerar;
							switch (j)
							{
							case 0:
								dataRow["Mes01"] = dateTime2.Month.ToString("00") + "/" + dateTime2.Year.ToString("0000");
								dataRow["ProgMes01"] = programacoesProducoes.CurrentObject.QuantidadeGerar;
								// num, num2 and num3 are reset per furnace, so each furnace row's
								// MediaMes values hold that furnace only, e.g. 3000 gives 100.
								num += programacoesProducoes.CurrentObject.QuantidadeGerar;
								break;
							case 1:
								dataRow["Mes02"] = dateTime2.Month.ToString("00") + "/" + dateTime2.Year.ToString("0000");
								dataRow["ProgMes02"] = programacoesProducoes.CurrentObject.QuantidadeGerar;
								num2 += programacoesProducoes.CurrentObject.QuantidadeGerar;
								break;
							case 2:
								dataRow["Mes03"] = dateTime2.Month.ToString("00") + "/" + dateTime2.Year.ToString("0000");
								dataRow["ProgMes03"] = programacoesProducoes.CurrentObject.QuantidadeGerar;
								num3 += programacoesProducoes.CurrentObject.QuantidadeGerar;
								break;
							}
						}
						text2 = text2 + num5.ToString() + "  ";
					}
					dataRow["ProgramacaoForno"] = text2;
					text3 += text2;
					dataRow["Total"] = num4;
					// Uses fixed 90 and 30 day divisors, not the real month lengths, e.g. 2700
					// planned over the three months gives 30.
					dataRow["Media"] = num4 / 90m;
					dataRow["MediaMes01"] = num / 30m;
					dataRow["MediaMes02"] = num2 / 30m;
					dataRow["MediaMes03"] = num3 / 30m;
					dataTable2.Rows.Add(dataRow);
					// Cleared so the next furnace's description starts a new string; text3 keeps
					// every furnace's for the lot rows.
					text2 = "";
				}
			}
			decimal num6 = 0m;
			for (int num7 = 1; num7 < 13; num7++)
			{
				// Daily rate = planned total / days in month, e.g. 3100 in a 31-day month gives
				// 100 per day.
				array3[num7] = array2[num7] / (decimal)array[num7];
				if (array3[num7] == 0m)
				{
					array3[num7] = 0m;
				}
				else
				{
					// Ends as the rate of the highest-numbered month that has a plan. This follows
					// calendar order 1 to 12, not chronological order, so across a year end
					// December wins over January.
					num6 = array3[num7];
				}
			}
			for (int num7 = 1; num7 < 13; num7++)
			{
				if (array3[num7] == 0m)
				{
					// Months without a plan take that fallback rate. This keeps the day-by-day
					// walk below from adding zero forever when a forecast reaches an unplanned
					// month.
					array3[num7] = num6;
				}
			}
			// With no programme in any of the three months every rate is zero, so the forecast
			// cannot be computed and the report is refused.
			if (num6 == 0m)
			{
				this.Thread.Exception.Raise("c-ProducaoSv", 3, "Por favor, cadastrar uma Programção no Mês para que haja a possibilidade de emissão deste Relatório");
				throw new Exception(this.Thread.Exception.FullDescription);
			}
			lotesProducao.Clear();
			lotesProducao.FilterByEmpresaLote(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			// Open lots only: LotePA = 1 and no closing user. They are ordered by planned
			// transport start because the forecast is consumed lot by lot in that order.
			lotesProducao.FilterByLotePA("=", 1);
			lotesProducao.FilterByResponsavelFechamento("=", null);
			lotesProducao.SortByDataPrevisaoInicioTransporte();
			lotesProducao.LoadSet();
			using (LotesProducao.LotesProducaoEnumerator lotesProducaoEnumerator = lotesProducao.GetEnumerator())
			{
				while (lotesProducaoEnumerator.MoveNext())
				{
					LoteProducao current2 = lotesProducaoEnumerator.Current;
					// The default lot is excluded from the rows. Its balance is instead used as
					// stock already available to fill the other lots.
					if (current2.NumeroLote != configuracoesProducao.CurrentObject.LotePadrao.NumeroLote)
					{
						// Running yard stock: the default lot's balance plus the unshipped weight
						// of every lot listed so far.
						value3 += current2.PesoLote - current2.PesoExpedido;
						// value2 is what is left of the default lot's balance. Each lot's
						// remaining capacity (PesoMaximo − PesoLote) is first covered from it, and
						// d is the part still to be produced, e.g. capacity 500 and 200 left gives
						// d = 300 and value2 = 0.
						if (current2.PesoMaximo - current2.PesoLote > value2)
						{
							d = current2.PesoMaximo - current2.PesoLote - value2;
							value2 = Math.Max(0m, value2 - (current2.PesoMaximo - current2.PesoLote));
						}
						else
						{
							d = 0m;
							// Capacity fully covered: nothing needs producing and the leftover
							// balance passes to the next lot.
							value2 -= current2.PesoMaximo - current2.PesoLote;
						}
						if (d > 0m)
						{
							decimal num8 = 0m;
							int num9 = 0;
							// Advances one day at a time, adding that month's daily rate until the
							// quantity reaches d, e.g. d = 300 at 100 per day gives 3 days. value6
							// is not reset between lots, so each lot's date starts where the
							// previous lot's ended.
							while (num8 < d)
							{
								DateTime value7 = value6;
								value7 = value7.AddDays(1.0);
								value6 = value7;
								num8 += array3[value7.Month];
								num9++;
							}
							if (array3[value6.Month] == 99999m)
							{
								value5 = DateTime.MaxValue;
							}
							else
							{
								value5 = value6;
							}
						}
						DataRow dataRow2 = dataTable.NewRow();
						dataRow2["Lote"] = current2.NumeroLote;
						dataRow2["Patio"] = current2.PesoLote - current2.PesoExpedido;
						dataRow2["PatioOutros"] = value3;
						dataRow2["Embarcado"] = current2.QuantidadeTransportada;
						// A closed lot (DataFechamento set) shows nothing left to ship or
						// transport.
						dataRow2["FaltaEmbarcar"] = ((current2.DataFechamento == DateTime.MinValue) ? (current2.PesoExpedido - current2.QuantidadeTransportada) : 0m);
						dataRow2["Transportado"] = current2.PesoExpedido;
						dataRow2["FaltaTransportar"] = ((current2.DataFechamento == DateTime.MinValue) ? (current2.PesoLote - current2.PesoExpedido) : 0m);
						dataRow2["Produzido"] = current2.PesoLote;
						dataRow2["FaltaProduzir"] = d;
						dataRow2["Pedido"] = current2.PesoExpedido;
						dataRow2["Maximo"] = current2.PesoMaximo;
						// Lots needing no production show no forecast date.
						dataRow2["DataPrevisaoProducao"] = ((d > 0m) ? value5.ToShortDateString() : "");
						dataRow2["DataPrevisaoInicioTransporte"] = ((current2.DataPrevisaoInicioTransporte == DateTime.MinValue) ? "" : current2.DataPrevisaoInicioTransporte.ToShortDateString());
						dataRow2["DataPrevisaoFinalTransporte"] = ((current2.DataPrevisaoFimTransporte == DateTime.MinValue) ? "" : current2.DataPrevisaoFimTransporte.ToShortDateString());
						dataRow2["LoteLSC"] = text;
						dataRow2["PesoLSC"] = value;
						dataRow2["TamboradoLSC"] = 0;
						dataRow2["ProgramacaoProducao"] = text3;
						dataTable.Rows.Add(dataRow2);
					}
				}
			}
			dataSet.Tables.Add(dataTable);
			dataSet.Tables.Add(dataTable2);
			DataTable table = ControleRelatorioProducao.ObterLogotipo(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			dataSet.Tables.Add(table);
			return dataSet;
		}

		/// <summary>
		/// Daily production against scrap removed by tumbling for up to five materials, with
		/// half-month totals and scrap percentages.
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
			TicketsMPS ticketsMPS = new TicketsMPS(this.telosPb);
			ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			ticketsMPS.FilterByCancelado("=", null);
			ProducoesGusa producoesGusa = new ProducoesGusa(this.telosPb);
			Fornos fornos = new Fornos(this.telosPb);
			fornos.FilterByEmpresaForno(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			string text = "";
			string text2 = "";
			string text3 = "";
			string text4 = "";
			string text5 = "";
			Material material = new Material(this.telosPb);
			Material material2 = new Material(this.telosPb);
			Material material3 = new Material(this.telosPb);
			Material material4 = new Material(this.telosPb);
			Material material5 = new Material(this.telosPb);
			// A material code that does not exist is set to 0. The code is then skipped in every
			// day's query and its columns stay at 0 with a blank description.
			if (parSucata01 > 0)
			{
				if (!material.Exists(parSucata01))
				{
					parSucata01 = 0;
				}
				else
				{
					text = material.Descricao;
				}
			}
			if (parSucata02 > 0)
			{
				if (!material2.Exists(parSucata02))
				{
					parSucata02 = 0;
				}
				else
				{
					text2 = material2.Descricao;
				}
			}
			if (parSucata03 > 0)
			{
				if (!material3.Exists(parSucata03))
				{
					parSucata03 = 0;
				}
				else
				{
					text3 = material3.Descricao;
				}
			}
			if (parSucata04 > 0)
			{
				if (!material4.Exists(parSucata04))
				{
					parSucata04 = 0;
				}
				else
				{
					text4 = material4.Descricao;
				}
			}
			if (parSucata05 > 0)
			{
				if (!material5.Exists(parSucata05))
				{
					parSucata05 = 0;
				}
				else
				{
					text5 = material5.Descricao;
				}
			}
			decimal num = 0m;
			decimal num2 = 0m;
			decimal num3 = 0m;
			decimal num4 = 0m;
			decimal num5 = 0m;
			decimal num6 = 0m;
			decimal num7 = 0m;
			decimal num8 = 0m;
			decimal num9 = 0m;
			decimal num10 = 0m;
			decimal num11 = 0m;
			decimal num12 = 0m;
			decimal num13 = 0m;
			decimal num14 = 0m;
			decimal num15 = 0m;
			// Runs once per calendar day from parDataInicial to parDataFinal inclusive. An end
			// date before the start produces an empty table.
			for (DateTime dateTime = parDataInicial; dateTime <= parDataFinal; dateTime = dateTime.AddDays(1.0))
			{
				DateTime dateTime2 = dateTime;
				DataRow dataRow = dataTable.NewRow();
				dataRow[ControleRelatorioProducao.COLUNA_DATA] = dateTime2.ToShortDateString();
				dataRow["Material01"] = text;
				dataRow["Material02"] = text2;
				dataRow["Material03"] = text3;
				dataRow["Material04"] = text4;
				dataRow["Material05"] = text5;
				decimal num16 = 0m;
				producoesGusa.Clear();
				producoesGusa.FilterByDataProducao(dateTime2);
				// Sums production of every furnace in the current company for the day.
				producoesGusa.FilterByFornoProducao(fornos);
				producoesGusa.LoadSet();
				using (ProducoesGusa.ProducoesGusaEnumerator producoesGusaEnumerator = producoesGusa.GetEnumerator())
				{
					while (producoesGusaEnumerator.MoveNext())
					{
						ProducaoGusa current = producoesGusaEnumerator.Current;
						num16 += current.ProducaoTotal;
					}
				}
				dataRow["Producao"] = num16;
				// Days 1–15 count toward the first half and days 16 onward toward the second.
				// These totals are running and never reset at a month change, so a range covering
				// several months adds each month's halves together.
				if (dateTime2.Day < 16)
				{
					num += num16;
				}
				else
				{
					num2 += num16;
				}
				dataRow["Producao1Q"] = num;
				dataRow["Producao2Q"] = num2;
				decimal num17 = 0m;
				decimal num18 = 0m;
				decimal num19 = 0m;
				decimal num20 = 0m;
				decimal num21 = 0m;
				if (parSucata01 > 0)
				{
					// The ticket set is reloaded from scratch for each material and day, so the
					// filters of one material do not carry into the next.
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", dateTime2);
					ticketsMPS.FilterByProduto(material);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator.MoveNext())
						{
							TicketMP current2 = ticketsMPSEnumerator.Current;
							// Ticket weights are divided by 1000 before being compared with
							// ProducaoTotal. All scrap columns and ProducaoLiquida use this scaled
							// value.
							num17 += (decimal)current2.PesoLiquido;
						}
					}
				}
				if (parSucata02 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", dateTime2);
					ticketsMPS.FilterByProduto(material2);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator2 = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator2.MoveNext())
						{
							TicketMP current3 = ticketsMPSEnumerator2.Current;
							num18 += (decimal)current3.PesoLiquido;
						}
					}
				}
				if (parSucata03 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", dateTime2);
					ticketsMPS.FilterByProduto(material3);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator3 = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator3.MoveNext())
						{
							TicketMP current4 = ticketsMPSEnumerator3.Current;
							num19 += (decimal)current4.PesoLiquido;
						}
					}
				}
				if (parSucata04 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", dateTime2);
					ticketsMPS.FilterByProduto(material4);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator4 = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator4.MoveNext())
						{
							TicketMP current5 = ticketsMPSEnumerator4.Current;
							num20 += (decimal)current5.PesoLiquido;
						}
					}
				}
				if (parSucata05 > 0)
				{
					ticketsMPS.Clear();
					ticketsMPS.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
					ticketsMPS.FilterByCancelado("=", null);
					ticketsMPS.FilterByDataSaida("=", dateTime2);
					ticketsMPS.FilterByProduto(material5);
					ticketsMPS.LoadSet();
					using (TicketsMPS.TicketsMPSEnumerator ticketsMPSEnumerator5 = ticketsMPS.GetEnumerator())
					{
						while (ticketsMPSEnumerator5.MoveNext())
						{
							TicketMP current6 = ticketsMPSEnumerator5.Current;
							num21 += (decimal)current6.PesoLiquido;
						}
					}
				}
				dataRow["Sucata01"] = num17 / 1000m;
				dataRow["Sucata02"] = num18 / 1000m;
				dataRow["Sucata03"] = num19 / 1000m;
				dataRow["Sucata04"] = num20 / 1000m;
				dataRow["Sucata05"] = num21 / 1000m;
				if (dateTime2.Day < 16)
				{
					num3 += num17 / 1000m;
				}
				else
				{
					num8 += num17 / 1000m;
				}
				if (dateTime2.Day < 16)
				{
					num4 += num18 / 1000m;
				}
				else
				{
					num9 += num18 / 1000m;
				}
				if (dateTime2.Day < 16)
				{
					num5 += num19 / 1000m;
				}
				else
				{
					num10 += num19 / 1000m;
				}
				if (dateTime2.Day < 16)
				{
					num6 += num20 / 1000m;
				}
				else
				{
					num11 += num20 / 1000m;
				}
				if (dateTime2.Day < 16)
				{
					num7 += num21 / 1000m;
				}
				else
				{
					num12 += num21 / 1000m;
				}
				dataRow["Sucata011Q"] = num3;
				dataRow["Sucata021Q"] = num4;
				dataRow["Sucata031Q"] = num5;
				dataRow["Sucata041Q"] = num6;
				dataRow["Sucata051Q"] = num7;
				dataRow["Sucata012Q"] = num8;
				dataRow["Sucata022Q"] = num9;
				dataRow["Sucata032Q"] = num10;
				dataRow["Sucata042Q"] = num11;
				dataRow["Sucata052Q"] = num12;
				// Net production for the day = production − the five scrap weights, e.g. 100 −
				// 5000/1000 = 95.
				dataRow["ProducaoLiquida"] = num16 - (num17 + num18 + num19 + num20 + num21) / 1000m;
				// Percentage of scrap over production, e.g. 5 over 100 gives 5. When a half has no
				// production yet the index keeps its previous value (0 at the start) instead of
				// dividing by zero.
				if (num > 0m)
				{
					num13 = (num3 + num4 + num5 + num6 + num7) / num * 100m;
				}
				if (num2 > 0m)
				{
					num14 = (num8 + num9 + num10 + num11 + num12) / num2 * 100m;
				}
				if (num + num2 > 0m)
				{
					// The overall index uses both halves together, not the average of the two half
					// indices.
					num15 = (num3 + num4 + num5 + num6 + num7 + (num8 + num9 + num10 + num11 + num12)) / (num + num2) * 100m;
				}
				dataRow["Indice01Q"] = num13;
				dataRow["Indice02Q"] = num14;
				dataRow["Indice"] = num15;
				dataTable.Rows.Add(dataRow);
			}
			dataSet.Tables.Add(dataTable);
			DataTable table = ControleRelatorioProducao.ObterLogotipo(new ControleEmpresa(this.telosPb).EmpresaCorrente);
			dataSet.Tables.Add(table);
			return dataSet;
		}
	}
}
