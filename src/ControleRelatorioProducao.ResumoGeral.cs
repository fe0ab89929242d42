/*
 * Builds a daily production summary for furnaces 1, 2 and 3 over an inclusive date range and
 * returns it as a DataSet. For each day it queries gusa production, charcoal and sinter charges, a
 * "PC" performance evaluation and the SI chemical analysis. It writes one row per day and feeds
 * three sets of accumulators: whole-range totals, half-month running sums and month-end
 * projections. Half-month sums go into a separate table at day 15 and on the last day. After the
 * loop it lists furnace observations in the range and appends a logo table.
 */
using System;
using Telos.Server.Control;
using Telos.Server.Persistence;
using System.Data;
using Telos.Server;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	public partial class ControleRelatorioProducao : TelosControlSv
	{
		/// <summary>
		/// Returns four tables in this order: the daily rows (TABELA_RESULT), "ResultObservacao",
		/// "ResultMedia" and the logo table. If dataInicial is later than dataFinal the loop never
		/// runs. The daily and half-month tables then stay empty, but observations and the logo are
		/// still filled.
		/// </summary>
		public DataSet GerarResumoGeral(DateTime dataInicial, DateTime dataFinal)
		{
			DataSet ds = new DataSet();
			DataTable dt = new DataTable(TABELA_RESULT);
			dt.Columns.Add(COLUNA_DATA, Type.GetType("System.String"));
			dt.Columns.Add("AFMinerio", Type.GetType("System.Decimal"));
			dt.Columns.Add("CvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AFProducao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1Producao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1SI", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1CvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1CvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1Ritmo", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1PC", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1ConsumoCvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1ConsumoCvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1Sinter", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1PrevProducao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1PrevSi", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1PrevCvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF1PrevCvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2Producao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2SI", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2CvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2CvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2Ritmo", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2PC", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2ConsumoCvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2ConsumoCvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2Sinter", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2PrevProducao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2PrevSi", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2PrevCvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF2PrevCvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3Producao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3SI", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3CvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3CvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3Ritmo", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3PC", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3ConsumoCvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3ConsumoCvKg", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3Sinter", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3PrevProducao", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3PrevSi", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3PrevCvM3", Type.GetType("System.Decimal"));
			dt.Columns.Add("AF3PrevCvKg", Type.GetType("System.Decimal"));
			// These six projection columns are added without a type, so DataTable gives them the
			// string type and the decimal results written later are stored as text.
			dt.Columns.Add("PrevCvM3");
			dt.Columns.Add("PrevMinerio");
			dt.Columns.Add("PrevAF1Sinter");
			dt.Columns.Add("PrevAF2Sinter");
			dt.Columns.Add("PrevAF3Sinter");
			dt.Columns.Add("PrevProducao");

			// Holds one row per furnace observation launched within the range, filled after the
			// daily loop and independent of it.
			DataTable dtObs = new DataTable("ResultObservacao");
			dtObs.Columns.Add("Forno", Type.GetType("System.String"));
			dtObs.Columns.Add(COLUNA_DATA, Type.GetType("System.String"));
			dtObs.Columns.Add("Observacao", Type.GetType("System.String"));
			dtObs.Columns.Add("Responsavel", Type.GetType("System.String"));

			// Each row holds sums accumulated over a half-month. Despite the "M" prefix, no
			// division by a day count happens here.
			DataTable dtMedia = new DataTable("ResultMedia");
			dtMedia.Columns.Add("Media", Type.GetType("System.String"));
			dtMedia.Columns.Add("MMinerio", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MCvM3", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MCvKg", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MProducao", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF1Producao", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF1SI", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF1CvM3", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF1CvKg", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF1Sinter", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF2Producao", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF2SI", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF2CvM3", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF2CvKg", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF2Sinter", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF3Producao", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF3SI", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF3CvM3", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF3CvKg", Type.GetType("System.Decimal"));
			dtMedia.Columns.Add("MAF3Sinter", Type.GetType("System.Decimal"));

			Tickets tt = new Tickets(telosPb);
			tt.FilterByEmpresaTicket(new ControleEmpresa(telosPb).EmpresaCorrente);
			tt.FilterBySituacao("<>", "C");

			TicketsMPS ttMPs = new TicketsMPS(telosPb);
			ttMPs.FilterByEmpresaTicket(new ControleEmpresa(telosPb).EmpresaCorrente);
			ttMPs.FilterByCancelado("=", null);

			Fornos fn = new Fornos(telosPb);
			ProgramacoesProducoes pp = new ProgramacoesProducoes(telosPb);
			PesagensCorridas pc = new PesagensCorridas(telosPb);
			Corridas cr = new Corridas(telosPb);
			LotesProducao lp = new LotesProducao(telosPb);
            
			// The performance, measurement, evaluation and item collections are reused for each
			// day and each furnace. Each is cleared before it is filtered again, so criteria from
			// the previous furnace do not stack up.
			Performances pf = new Performances(telosPb);
			MedicoesPerformance mp = new MedicoesPerformance(telosPb);
			Avaliacoes av = new Avaliacoes(telosPb);
			ItensAvaliacaoPerformance iap = new ItensAvaliacaoPerformance(telosPb);
			
			ProducoesGusa pg = new ProducoesGusa(telosPb);
			ObservacoesFornos of = new ObservacoesFornos(telosPb);

			// Item code that selects the evaluation whose ValordoItem fills the PC columns.
			string valorPC = "PC";
			// Projection values. They stay zero until the loop reaches dataFinal, so every daily
			// row before the last shows zero in the per-furnace Prev columns.
			decimal AF1SiPrev = 0;
			decimal AF2SiPrev = 0;
			decimal AF3SiPrev = 0;
			// Whole-range production totals. They are never reset and feed the month-end
			// projections.
			decimal AF1Tonelagem = 0;
			decimal AF2Tonelagem = 0;
			decimal AF3Tonelagem = 0;
			// Half-month running sums. They are copied into ResultMedia and reset to zero at day
			// 15.
			decimal AF1TonelagemMedia = 0;
			decimal AF2TonelagemMedia = 0;
			decimal AF3TonelagemMedia = 0;
			decimal AF1TonelagemPrev = 0;
			decimal AF2TonelagemPrev = 0;
			decimal AF3TonelagemPrev = 0;
			decimal AF1CargaMetroTotal = 0;
	        decimal AF2CargaMetroTotal = 0;
			decimal AF3CargaMetroTotal = 0;
			decimal AF1CargaKgTotal = 0;
			decimal AF2CargaKgTotal = 0;
			decimal AF3CargaKgTotal = 0;
			decimal AF1CargaMetroTotalMedia = 0;
	        decimal AF2CargaMetroTotalMedia = 0;
			decimal AF3CargaMetroTotalMedia = 0;
			decimal AF1CargaKgTotalMedia = 0;
			decimal AF2CargaKgTotalMedia = 0;
			decimal AF3CargaKgTotalMedia = 0;
			decimal AF1CargaMetroPrev = 0;
			decimal AF2CargaMetroPrev = 0;
			decimal AF3CargaMetroPrev = 0;
			decimal AF1CargaKgPrev = 0;
			decimal AF2CargaKgPrev = 0;
			decimal AF3CargaKgPrev = 0;
			// Ritmo and PC are declared outside the loop and are only overwritten when a record is
			// found. A day without data therefore repeats the last value seen, or zero if none has
			// been seen yet.
			decimal AF1Ritmo = 0;
			decimal AF2Ritmo = 0;
			decimal AF3Ritmo = 0;
			decimal AF1PC = 0;
			decimal AF2PC = 0;
			decimal AF3PC = 0;
			decimal AFMineraoTotal = 0;
			decimal AFMineraoTotalMedia = 0;
			decimal CvMetroTotal = 0;
			decimal CvMetroTotalMedia = 0;
			decimal AF1SinterTotal = 0;
			decimal AF2SinterTotal = 0;
			decimal AF3SinterTotal = 0;
			decimal AF1SinterTotalMedia = 0;
			decimal AF2SinterTotalMedia = 0;
			decimal AF3SinterTotalMedia = 0;
			decimal AF1SiTotal = 0;
			decimal AF2SiTotal = 0;
			decimal AF3SiTotal = 0;
			decimal AF1SiTotalMedia = 0;
			decimal AF2SiTotalMedia = 0;
			decimal AF3SiTotalMedia = 0;

			decimal AF1CargaMetro = 0;
	        decimal AF2CargaMetro = 0;
			decimal AF3CargaMetro = 0;
			decimal AF1CargaKg = 0;
			decimal AF2CargaKg = 0;
			decimal AF3CargaKg = 0;

			

			// Steps one calendar day at a time and includes both ends, so a range from the 1st to
			// the 20th yields 20 daily rows.
			for (DateTime dataAtual = dataInicial; dataAtual <= dataFinal; dataAtual = dataAtual.AddDays(1))
			{

				DateTime dataAnalise = dataAtual;


				// The row is filled in stages. It is added to the table after the SI analyses, and
				// the projection columns are set after that add. This works because the same
				// DataRow object is updated in place.
				DataRow row = dt.NewRow();
				row[COLUNA_DATA] = dataAnalise.ToShortDateString();

				// Charcoal input sums EntradaCarvao over every production of the day, across all
				// furnaces and not only the three handled separately below.
				decimal cvMetroDia = 0;
				ProducoesGusa pgsDia = new ProducoesGusa(telosPb);
				pgsDia.FilterByDataProducao(dataAnalise);
				pgsDia.LoadSet();
				foreach (ProducaoGusa pgm3 in pgsDia)
				{
					cvMetroDia += pgm3.EntradaCarvao;
					CvMetroTotalMedia += pgm3.EntradaCarvao;
				}
				row["CvM3"] = cvMetroDia;

				CvMetroTotal += cvMetroDia;

				decimal producao1 = 0;
				decimal producao2 = 0;
				decimal producao3 = 0;
				decimal producaoTotal = 0;

				// Each furnace block loads fn with one furnace code and uses it as the furnace
				// filter on pg, which is cleared first so the previous furnace's criteria are
				// dropped. Only CurrentObject is read, so if several productions match the date
				// and furnace, only one contributes.
				fn.Clear();
				fn.FilterByCodigoForno(1);
				fn.LoadSet();
				
				pg.Clear();
				pg.FilterByDataProducao(dataAnalise);
				pg.FilterByFornoProducao(fn);
				pg.LoadSet();
				if (pg.HasObjects)
				{
					AF1Ritmo = pg.CurrentObject.RitmoForno;
					producao1 = pg.CurrentObject.ProducaoTotal;
				}

				fn.Clear();
				fn.FilterByCodigoForno(2);
				fn.LoadSet();
				pg.Clear();
				pg.FilterByDataProducao(dataAnalise);
				pg.FilterByFornoProducao(fn);
				pg.LoadSet();
				if (pg.HasObjects)
				{
					AF2Ritmo = pg.CurrentObject.RitmoForno;
					producao2 = pg.CurrentObject.ProducaoTotal;
				}

				fn.Clear();
				fn.FilterByCodigoForno(3);
				fn.LoadSet();
				pg.Clear();
				pg.FilterByDataProducao(dataAnalise);
				pg.FilterByFornoProducao(fn);
				pg.LoadSet();
				if (pg.HasObjects)
				{
					AF3Ritmo = pg.CurrentObject.RitmoForno;
					producao3 = pg.CurrentObject.ProducaoTotal;
				}
				
				// A furnace without a production record that day contributes zero. Example:
				// productions of 300, 0 and 250 give an AFProducao of 550.
				row["AF1Producao"] = producao1;
				row["AF2Producao"] = producao2;
				row["AF3Producao"] = producao3;
				producaoTotal = producao1 + producao2 + producao3;
				row["AFProducao"] = producaoTotal;

                // The same daily production goes into both the half-month sum, which is reset at
                // day 15, and the whole-range total, which is never reset.
                AF1TonelagemMedia += producao1;
                AF2TonelagemMedia += producao2;
                AF3TonelagemMedia += producao3;

                AF1Tonelagem += producao1;
                AF2Tonelagem += producao2;
                AF3Tonelagem += producao3;

				row["AF1Ritmo"] = AF1Ritmo;
				row["AF2Ritmo"] = AF2Ritmo;
				row["AF3Ritmo"] = AF3Ritmo;

				// Per-furnace charcoal charge for the day, from the QuantidadeMetro and Quantidade
				// fields. It is reset each day so that a furnace without charges shows zero.
				decimal cvM3Af1 = 0;
				decimal cvKgAf1 = 0;
				decimal cvM3Af2 = 0;
				decimal cvKgAf2 = 0;
				decimal cvM3Af3 = 0;
				decimal cvKgAf3 = 0;

				// New collections are created each day. The chain producoesGusa → cargas →
				// cargasCvs is built as nested filters, and only the last collection of each chain
				// is loaded. The upstream collections are passed unloaded as criteria, so each one
				// is cleared and filtered again before every LoadSet.
				Cargas cargas = new Cargas(telosPb);
				CargasCarvao cargasCvs = new CargasCarvao(telosPb);
				CargasMateriasPrimasFundentes cmpfs = new CargasMateriasPrimasFundentes(telosPb);
				ProducoesGusa producoesGusa = new ProducoesGusa(telosPb);

				fn.Clear();
				fn.FilterByCodigoForno(1);
				fn.LoadSet();

				producoesGusa.Clear();
				producoesGusa.FilterByDataProducao(dataAnalise);
				producoesGusa.FilterByFornoProducao(fn);
				cargas.Clear();
				cargas.FilterByProducaoCarga(producoesGusa);
				cargasCvs.Clear();
				cargasCvs.FilterByCargaCargaCarvao(cargas);
				cargasCvs.LoadSet();
				// Only the current charge is read. The whole-range totals grow here, while the
				// half-month sums are updated further down from cvM3Af1 and cvKgAf1.
				if (cargasCvs.HasObjects)
				{
					cvM3Af1 = cargasCvs.CurrentObject.QuantidadeMetro;
					cvKgAf1 = cargasCvs.CurrentObject.Quantidade;

					AF1CargaMetroTotal += cargasCvs.CurrentObject.QuantidadeMetro;
					AF1CargaKgTotal += cargasCvs.CurrentObject.Quantidade;
				}
				else
				{
					cvM3Af1 = 0;
					cvKgAf1 = 0;
				}
				row["AF1ConsumoCvM3"] = cvM3Af1;
				row["AF1ConsumoCvKg"] = cvKgAf1;

				// The material with AutoId 52 is loaded once and reused as the material filter on
				// cmpfs for all three furnaces. Its matched quantity is multiplied by 1000 before
				// it is stored and summed.
				Materiais materiaisSinter = new Materiais(telosPb);
				materiaisSinter.FilterByAutoId(52);
				materiaisSinter.LoadSet();
				cmpfs.Clear();
				// cmpfs reuses the same cargas filter as the charcoal query, so sinter is tied to
				// the same day's charges for the same furnace.
				cmpfs.FilterByCargaMatFund(cargas);
				cmpfs.FilterByMaterialCargaMatPrimFund(materiaisSinter);
				cmpfs.LoadSet();
				if (cmpfs.HasObjects)
				{
					row["AF1Sinter"] = cmpfs.CurrentObject.Quantidade * 1000;
					AF1SinterTotalMedia += cmpfs.CurrentObject.Quantidade * 1000;
					AF1SinterTotal += cmpfs.CurrentObject.Quantidade * 1000;
				}
				else
				{
					row["AF1Sinter"] = 0;
				}

				// Same sequence as furnace 1, with code 2. cargas is filtered again here, and the
				// sinter query below picks up the new filter because cmpfs is cleared first.
				fn.Clear();
				fn.FilterByCodigoForno(2);
				fn.LoadSet();

				producoesGusa.Clear();
				producoesGusa.FilterByDataProducao(dataAnalise);
				producoesGusa.FilterByFornoProducao(fn);
				cargas.Clear();
				cargas.FilterByProducaoCarga(producoesGusa);
				cargasCvs.Clear();
				cargasCvs.FilterByCargaCargaCarvao(cargas);
				cargasCvs.LoadSet();
				if (cargasCvs.HasObjects)
				{
					cvM3Af2 = cargasCvs.CurrentObject.QuantidadeMetro;
					cvKgAf2 = cargasCvs.CurrentObject.Quantidade;

					AF2CargaMetroTotal += cargasCvs.CurrentObject.QuantidadeMetro;
					AF2CargaKgTotal += cargasCvs.CurrentObject.Quantidade;
				}
				else
				{
					cvM3Af2 = 0;
					cvKgAf2 = 0;
				}
				row["AF2ConsumoCvM3"] = cvM3Af2;
				row["AF2ConsumoCvKg"] = cvKgAf2;

				cmpfs.Clear();
				cmpfs.FilterByCargaMatFund(cargas);
				cmpfs.FilterByMaterialCargaMatPrimFund(materiaisSinter);
				cmpfs.LoadSet();
				if (cmpfs.HasObjects)
				{
					row["AF2Sinter"] = cmpfs.CurrentObject.Quantidade * 1000;
					AF2SinterTotalMedia += cmpfs.CurrentObject.Quantidade * 1000;
					AF2SinterTotal += cmpfs.CurrentObject.Quantidade * 1000;
				}
				else
				{
					row["AF2Sinter"] = 0;
				}

				// Same sequence for furnace 3.
				fn.Clear();
				fn.FilterByCodigoForno(3);
				fn.LoadSet();

				producoesGusa.Clear();
				producoesGusa.FilterByDataProducao(dataAnalise);
				producoesGusa.FilterByFornoProducao(fn);
				cargas.Clear();
				cargas.FilterByProducaoCarga(producoesGusa);
				cargasCvs.Clear();
				cargasCvs.FilterByCargaCargaCarvao(cargas);
				cargasCvs.LoadSet();
				if (cargasCvs.HasObjects)
				{
					cvM3Af3 = cargasCvs.CurrentObject.QuantidadeMetro;
					cvKgAf3 = cargasCvs.CurrentObject.Quantidade;

					AF3CargaMetroTotal += cargasCvs.CurrentObject.QuantidadeMetro;
					AF3CargaKgTotal += cargasCvs.CurrentObject.Quantidade;
				}
				else
				{
					cvM3Af3 = 0;
					cvKgAf3 = 0;
				}
				row["AF3ConsumoCvM3"] = cvM3Af3;
				row["AF3ConsumoCvKg"] = cvKgAf3;

				cmpfs.Clear();
				cmpfs.FilterByCargaMatFund(cargas);
				cmpfs.FilterByMaterialCargaMatPrimFund(materiaisSinter);
				cmpfs.LoadSet();
				if (cmpfs.HasObjects)
				{
					row["AF3Sinter"] = cmpfs.CurrentObject.Quantidade * 1000;
					AF3SinterTotalMedia += cmpfs.CurrentObject.Quantidade * 1000;
					AF3SinterTotal += cmpfs.CurrentObject.Quantidade * 1000;
				}
				else
				{
					row["AF3Sinter"] = 0;
				}

				// The ...CargaMetro/CargaKg sums and the ...TotalMedia sums receive the same
				// values; only the latter are reset at mid-month.
				AF1CargaMetro += cvM3Af1;
				AF2CargaMetro += cvM3Af2;
				AF3CargaMetro += cvM3Af3;

				AF1CargaKg += cvKgAf1;
				AF2CargaKg += cvKgAf2;
				AF3CargaKg += cvKgAf3;

				AF1CargaMetroTotalMedia += cvM3Af1;
		        AF2CargaMetroTotalMedia += cvM3Af2;
				AF3CargaMetroTotalMedia += cvM3Af3;

				AF1CargaKgTotalMedia += cvKgAf1;
				AF2CargaKgTotalMedia += cvKgAf2;
				AF3CargaKgTotalMedia += cvKgAf3;

				// Charcoal per unit of production, guarded so that a day without production gives
				// zero instead of dividing by zero. Example: a QuantidadeMetro of 600 over a
				// production of 300 stores 2.
				if (producao1 > 0)
				{
					row["Af1CvM3"] = cvM3Af1 / producao1;
			        row["Af1CvKg"] = cvKgAf1 / producao1;
				}
				else
				{
					row["Af1CvM3"] = 0;
			        row["Af1CvKg"] = 0;
				}
				if (producao2 > 0)
				{
			        row["Af2CvM3"] = cvM3Af2 / producao2;
			        row["Af2CvKg"] = cvKgAf2 / producao2;
				}
				else
				{
			        row["Af2CvM3"] = 0;
			        row["Af2CvKg"] = 0;
				}
				if (producao3 > 0)
				{
			        row["Af3CvM3"] = cvM3Af3 / producao3;
			        row["Af3CvKg"] = cvKgAf3 / producao3;
				}
				else
				{
			        row["Af3CvM3"] = 0;
			        row["Af3CvKg"] = 0;
				}

				// PesoVale is summed over all productions of the day and divided by 1000 for the
				// daily column. The half-month sum adds each value already divided, and the
				// whole-range total adds the divided daily sum, so both scales agree.
				decimal vale = 0;
				ProducoesGusa pgs = new ProducoesGusa(telosPb);
				pgs.FilterByDataProducao(dataAnalise);
				pgs.LoadSet();
				foreach (ProducaoGusa pgVale in pgs)
				{
					vale += pgVale.PesoVale;
					AFMineraoTotalMedia += pgVale.PesoVale/1000;
				}
				row["AFMinerio"] = vale / 1000;
				AFMineraoTotal += vale / 1000;

				// Performance chain: furnace filter → performances launched on the date → their
				// measurements → evaluations of item "PC". Here fn is only filtered, not loaded,
				// because it serves as a criterion; only av is loaded.
				fn.Clear();
				fn.FilterByCodigoForno("=", 1);

				iap.Clear();
				iap.FilterByCodigoItemAvaliacao("=", valorPC);

				pf.Clear();
				pf.FilterByDataLancamento(dataAnalise);
				pf.FilterByFornoPerformance(fn);

				mp.Clear();
				mp.FilterByPerformanceMedicao(pf);

				av.Clear();
				av.FilterByMedicaoAvaliacao(mp);
				av.FilterByItemAvaliadoAvaliacao(iap);
				av.LoadSet();
				// When no evaluation exists, AF1PC keeps its previous value, as Ritmo does.
				if (av.HasObjects)
				{
					AF1PC = av.CurrentObject.ValordoItem;
				}

				fn.Clear();
				fn.FilterByCodigoForno("=", 2);

				iap.Clear();
				iap.FilterByCodigoItemAvaliacao("=", valorPC);

				pf.Clear();
				pf.FilterByDataLancamento(dataAnalise);
				pf.FilterByFornoPerformance(fn);

				mp.Clear();
				mp.FilterByPerformanceMedicao(pf);

				av.Clear();
				av.FilterByMedicaoAvaliacao(mp);
				av.FilterByItemAvaliadoAvaliacao(iap);
				av.LoadSet();
				if (av.HasObjects)
				{
					AF2PC = av.CurrentObject.ValordoItem;
				}

				fn.Clear();
				fn.FilterByCodigoForno("=", 3);

				iap.Clear();
				iap.FilterByCodigoItemAvaliacao("=", valorPC);

				pf.Clear();
				pf.FilterByDataLancamento(dataAnalise);
				pf.FilterByFornoPerformance(fn);

				mp.Clear();
				mp.FilterByPerformanceMedicao(pf);

				av.Clear();
				av.FilterByMedicaoAvaliacao(mp);
				av.FilterByItemAvaliadoAvaliacao(iap);
				av.LoadSet();
				if (av.HasObjects)
				{
					AF3PC = av.CurrentObject.ValordoItem;
				}
				// Written after all three furnace queries. Each column holds the latest value
				// found on or before this day.
				row["AF1PC"] = AF1PC;
				row["AF2PC"] = AF2PC;
				row["AF3PC"] = AF3PC;

				// Element filter for code "SI", built once per day and shared by the three furnace
				// queries below.
				ElementosQuimicos ele = new ElementosQuimicos(telosPb);
				ele.FilterByCodigo("=", "SI");

				// Chain: furnace → runs (Corridas) on the date → their chemical analyses →
				// analysed elements limited to SI. Only the current element value is used, even if
				// a day has several runs.
				fn.Clear();
				fn.FilterByCodigoForno("=", 1);
				Corridas cor = new Corridas(telosPb);
				cor.FilterByFornoCorrida(fn);
				cor.FilterByDataCorrida(dataAnalise);
				AnalisesQuimicas anaQ = new AnalisesQuimicas(telosPb);
				anaQ.FilterByCorridaAnalise(cor);
				ElementosAnalisadosGusa eag = new ElementosAnalisadosGusa(telosPb);
				eag.FilterByAnaliseElemento(anaQ);
				eag.FilterByElemento(ele);
				eag.LoadSet();
				// The SI value goes into the daily row and into both the half-month and
				// whole-range sums. The whole-range sum later yields the per-day SI average in
				// AF1PrevSi.
				if (eag.HasObjects)
				{
					row["AF1SI"] = eag.CurrentObject.Valor;
					AF1SiTotalMedia += eag.CurrentObject.Valor;
					AF1SiTotal += eag.CurrentObject.Valor;
				}
				else
				{
					row["AF1SI"] = 0;
				}

				// cor, anaQ and eag are each cleared before they are filtered again. Without this,
				// the previous furnace's criteria would combine with the new ones.
				fn.Clear();
				fn.FilterByCodigoForno("=", 2);
				cor.Clear();
				cor.FilterByFornoCorrida(fn);
				cor.FilterByDataCorrida(dataAnalise);
				anaQ.Clear();
				anaQ.FilterByCorridaAnalise(cor);
				eag.Clear();
				eag.FilterByAnaliseElemento(anaQ);
				eag.FilterByElemento(ele);
				eag.LoadSet();
				if (eag.HasObjects)
				{
					row["AF2SI"] = eag.CurrentObject.Valor;
					AF2SiTotalMedia += eag.CurrentObject.Valor;
					AF2SiTotal += eag.CurrentObject.Valor;
				}
				else
				{
					row["AF2SI"] = 0;
				}

				fn.Clear();
				fn.FilterByCodigoForno("=", 3);
				cor.Clear();
				cor.FilterByFornoCorrida(fn);
				cor.FilterByDataCorrida(dataAnalise);
				anaQ.Clear();
				anaQ.FilterByCorridaAnalise(cor);
				eag.Clear();
				eag.FilterByAnaliseElemento(anaQ);
				eag.FilterByElemento(ele);
				eag.LoadSet();
				if (eag.HasObjects)
				{
					row["AF3SI"] = eag.CurrentObject.Valor;
					AF3SiTotalMedia += eag.CurrentObject.Valor;
					AF3SiTotal += eag.CurrentObject.Valor;
				}
				else
				{
					row["AF3SI"] = 0;
				}

				// The row is added here, before the projection columns are filled at the end of
				// the iteration.
				dt.Rows.Add(row);

				// The first half-month row is written on day 15, or on the final day when the
				// range ends before day 15. Only the day of the month is compared, not the full
				// date. Example: a range from the 1st to the 10th emits one "1a quinz." row on the
				// 10th; a range from the 1st to the 20th emits it on the 15th.
				if ((dataAnalise.Day == 15) || ((dataAnalise.Day == dataFinal.Day) && (dataFinal.Day < 15)))
				{
					DataRow rowMedia = dtMedia.NewRow();
					rowMedia["Media"] = "1a quinz.";
					rowMedia["MMinerio"] = AFMineraoTotalMedia;
					rowMedia["MCvM3"] = CvMetroTotalMedia;
					rowMedia["MProducao"] = AF1TonelagemMedia + AF2TonelagemMedia + AF3TonelagemMedia;
					rowMedia["MCvKg"] = AF1CargaKgTotalMedia + AF2CargaKgTotalMedia + AF3CargaKgTotalMedia;
					rowMedia["MAF1Producao"] = AF1TonelagemMedia;
					rowMedia["MAF1SI"] = AF1SiTotalMedia;
					rowMedia["MAF1CvM3"] = AF1CargaMetroTotalMedia;
					rowMedia["MAF1CvKg"] = AF1CargaKgTotalMedia;
					rowMedia["MAF1Sinter"] = AF1SinterTotalMedia;
					rowMedia["MAF2Producao"] = AF2TonelagemMedia;
					rowMedia["MAF2SI"] = AF2SiTotalMedia;
					rowMedia["MAF2CvM3"] = AF2CargaMetroTotalMedia;
					rowMedia["MAF2CvKg"] = AF2CargaKgTotalMedia;
					rowMedia["MAF2Sinter"] = AF2SinterTotalMedia;
					rowMedia["MAF3Producao"] = AF3TonelagemMedia;
					rowMedia["MAF3SI"] = AF3SiTotalMedia;
					rowMedia["MAF3CvM3"] = AF3CargaMetroTotalMedia;
					rowMedia["MAF3CvKg"] = AF3CargaKgTotalMedia;
					rowMedia["MAF3Sinter"] = AF3SinterTotalMedia;
					dtMedia.Rows.Add(rowMedia);

					// Resets the sums so the next half-month starts from zero; the whole-range
					// totals are untouched.
					AF1TonelagemMedia = 0;
					CvMetroTotalMedia = 0;
					AFMineraoTotalMedia = 0;
					AF2TonelagemMedia = 0;
					AF1SiTotalMedia = 0;
					AF1CargaMetroTotalMedia = 0;
					AF1CargaKgTotalMedia = 0;
					AF1SinterTotalMedia = 0;
					AF2TonelagemMedia = 0;
					AF2SiTotalMedia = 0;
					AF2CargaMetroTotalMedia = 0;
					AF2CargaKgTotalMedia = 0;
					AF2SinterTotalMedia = 0;
					AF3TonelagemMedia = 0;
					AF3SiTotalMedia = 0;
					AF3CargaMetroTotalMedia = 0;
					AF3CargaKgTotalMedia = 0;
					AF3SinterTotalMedia = 0;
				}

				// The second half-month row is written on the final day when it falls after day
				// 15. It holds the sums accumulated since the day-15 reset, so a range starting on
				// the 1st yields days 16 to the end. If the range ends exactly on day 15, only the
				// first-half row is written.
				if ((dataAnalise.Day == dataFinal.Day) && (dataFinal.Day > 15))
				{
					DataRow rowMedia = dtMedia.NewRow();
					rowMedia["Media"] = "2a quinz.";
					rowMedia["MMinerio"] = AFMineraoTotalMedia;
					rowMedia["MCvM3"] = CvMetroTotalMedia;
					rowMedia["MProducao"] = AF1TonelagemMedia + AF2TonelagemMedia + AF3TonelagemMedia;
					rowMedia["MCvKg"] = AF1CargaKgTotalMedia + AF2CargaKgTotalMedia + AF3CargaKgTotalMedia;
					rowMedia["MAF1Producao"] = AF1TonelagemMedia;
					rowMedia["MAF1SI"] = AF1SiTotalMedia;
					rowMedia["MAF1CvM3"] = AF1CargaMetroTotalMedia;
					rowMedia["MAF1CvKg"] = AF1CargaKgTotalMedia;
					rowMedia["MAF1Sinter"] = AF1SinterTotalMedia;
					rowMedia["MAF2Producao"] = AF2TonelagemMedia;
					rowMedia["MAF2SI"] = AF2SiTotalMedia;
					rowMedia["MAF2CvM3"] = AF2CargaMetroTotalMedia;
					rowMedia["MAF2CvKg"] = AF2CargaKgTotalMedia;
					rowMedia["MAF2Sinter"] = AF2SinterTotalMedia;
					rowMedia["MAF3Producao"] = AF3TonelagemMedia;
					rowMedia["MAF3SI"] = AF3SiTotalMedia;
					rowMedia["MAF3CvM3"] = AF3CargaMetroTotalMedia;
					rowMedia["MAF3CvKg"] = AF3CargaKgTotalMedia;
					rowMedia["MAF3Sinter"] = AF3SinterTotalMedia;

					dtMedia.Rows.Add(rowMedia);
				}

				// Month length comes from dataInicial's month. primDiaMes.AddMonths(1).AddDays(-1)
				// is the last day of that month, for example the 30th for a 30-day month, so
				// numeroDias is 30.
				DateTime primDiaMes = new DateTime(dataInicial.Year, dataInicial.Month, 1);
				DateTime ultimoDiaMes = primDiaMes.AddMonths(1).AddDays(-1);
				int numeroDias = ultimoDiaMes.Day;

				// Per-furnace projections are computed once, on the last day, by scaling totals to
				// the full month: total × days in month / day of month of dataFinal. Example: 2000
				// produced by day 20 in a 30-day month projects 2000 × 30 / 20 = 3000. The divisor
				// is the day number, not the count of days looped.
				if (dataAnalise == dataFinal)
				{
					AF1TonelagemPrev = AF1Tonelagem * numeroDias / dataFinal.Day;
					// SI is not scaled to the month. It is the sum of daily values divided by the
					// day number, so days without an analysis count as zero in this average.
					AF1SiPrev = AF1SiTotal / dataFinal.Day;
					AF1CargaMetroPrev = AF1CargaMetroTotal * numeroDias / dataFinal.Day;
					AF1CargaKgPrev = AF1CargaKgTotal * numeroDias / dataFinal.Day;
					AF2TonelagemPrev = AF2Tonelagem * numeroDias / dataFinal.Day;
					AF2SiPrev = AF2SiTotal / dataFinal.Day;
					AF2CargaMetroPrev = AF2CargaMetroTotal * numeroDias / dataFinal.Day;
					AF2CargaKgPrev = AF2CargaKgTotal * numeroDias / dataFinal.Day;
					AF3TonelagemPrev = AF3Tonelagem * numeroDias / dataFinal.Day;
					AF3SiPrev = AF3SiTotal / dataFinal.Day;
					AF3CargaMetroPrev = AF3CargaMetroTotal * numeroDias / dataFinal.Day;
					AF3CargaKgPrev = AF3CargaKgTotal * numeroDias / dataFinal.Day;
				}
				// Rows before the last day receive zero here, because the Prev variables still
				// hold their initial value.
				row["AF1PrevProducao"] = AF1TonelagemPrev;
				row["AF1PrevSi"] = AF1SiPrev;
				row["AF1PrevCvM3"] = AF1CargaMetroPrev;
				row["AF1PrevCvKg"] = AF1CargaKgPrev;
				row["AF2PrevProducao"] = AF2TonelagemPrev;
				row["AF2PrevSi"] = AF2SiPrev;
				row["AF2PrevCvM3"] = AF2CargaMetroPrev;
				row["AF2PrevCvKg"] = AF2CargaKgPrev;
				row["AF3PrevProducao"] = AF3TonelagemPrev;
				row["AF3PrevSi"] = AF3SiPrev;
				row["AF3PrevCvM3"] = AF3CargaMetroPrev;
				row["AF3PrevCvKg"] = AF3CargaKgPrev;
				// Unlike the per-furnace projections, these six are recomputed every day from the
				// running totals, always divided by dataFinal.Day rather than the current day.
				// Example: on day 5 of a range ending on the 20th in a 30-day month, a running
				// total of 500 gives 500 × 30 / 20 = 750.
				row["PrevCvM3"] = CvMetroTotal * numeroDias / dataFinal.Day;
				row["PrevMinerio"] = AFMineraoTotal * numeroDias / dataFinal.Day;
				row["PrevAF1Sinter"] = AF1SinterTotal * numeroDias / dataFinal.Day;
				row["PrevAF2Sinter"] = AF2SinterTotal * numeroDias / dataFinal.Day;
				row["PrevAF3Sinter"] = AF3SinterTotal * numeroDias / dataFinal.Day;
				row["PrevProducao"] = (AF1Tonelagem + AF2Tonelagem + AF3Tonelagem) * numeroDias / dataFinal.Day;
			}

			// Observations are filtered by the whole range with >= and <= and loaded once, after
			// the daily loop.
			of.FilterByDataLancamento(">=", dataInicial);
			of.FilterByDataLancamento("<=", dataFinal);
			of.LoadSet();
			foreach (ObservacaoForno observacao in of)
			{
				DataRow rowObs = dtObs.NewRow();
				rowObs["Forno"] = observacao.FornoObs.CodigoForno + " - " + observacao.FornoObs.Descricao;
				rowObs[COLUNA_DATA] = observacao.DataLancamento.ToShortDateString();
				rowObs["Observacao"] = observacao.Observacao;
				// A missing user gives an empty Responsavel instead of a null value in the row.
				if (observacao.UsuarioObs != null)
				{
					rowObs["Responsavel"] = observacao.UsuarioObs.Nome;
				}
                else
				{
					rowObs["Responsavel"] = "";
				}

				dtObs.Rows.Add(rowObs);
			}

			// Tables are added in this order, so their indexes in ds are 0 for the daily rows, 1
			// for observations, 2 for half-month sums and 3 for the logo.
			ds.Tables.Add(dt);
			ds.Tables.Add(dtObs);
			ds.Tables.Add(dtMedia);

			// The current company's logo table, obtained through ObterLogotipo, is added last.
			DataTable dtLogo = ObterLogotipo(new ControleEmpresa(telosPb).EmpresaCorrente);
			ds.Tables.Add(dtLogo);

			return ds;
		}
	}
}
