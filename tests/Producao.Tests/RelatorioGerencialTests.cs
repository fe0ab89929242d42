/*
 * Tests the management production report, a DataSet of per-furnace tables for the day, the month,
 * campaigns, performance items, consumption, stock balances and slag. The constructor builds on
 * CenarioRelatorio's scenario. It assigns material groups and configuration, posts stock documents
 * over two days, marks productions processed and adds furnace 2's day-2 production, plus relines,
 * flow, occurrences, an observation, and slag and heat analyses. GerarDadosRelGerencialProducao
 * takes a furnace (0 for all), the report day, a day-by-day flag with its range, and a flag that
 * leaves "Result" empty but still fills the balances.
 */
using System;
using System.Data;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Xunit;

namespace Producao.Tests
{
	public class RelatorioGerencialTests : CenarioRelatorio
	{
		/// <summary>
		/// These are the December 2026 days that the scenario's productions fall on, and Dia2 is
		/// the report day in every call that succeeds.
		/// </summary>
		private static readonly DateTime Dia1 = new DateTime(2026, 12, 1), Dia2 = new DateTime(2026, 12, 2);

		public RelatorioGerencialTests()
		{
			GrupoMateriais acabado = banco.Novo<GrupoMateriais>(), insumo = banco.Novo<GrupoMateriais>();
			minerio.Grupo = insumo;
			minerio.Abreviatura = "MIN";
			minerio.Update();
			Material gusa = banco.Novo<Material>(m => { m.Descricao = "Gusa"; m.Abreviatura = "GUSA"; m.Grupo = acabado; });
			Material po = banco.Novo<Material>(m => { m.Descricao = "Pó de balão"; m.Abreviatura = "PO"; m.Grupo = insumo; });
			// Gusa lots, whose group is the configured default, come out as PRODUTO ACABADO. Po
			// shares ore's group but is expected under RESÍDUOS, and its AutoId is written into
			// CaminhoArquivoPLC.
			config.GrupoMaterialPadrao = acabado;
			config.CaminhoArquivoPLC = "/plc" + po.AutoId + "/";
			// The 0.7 is the carbon factor in the monthly carbon rate checked in the second test.
			config.TeorCarbonoCarvao = 0.7m;
			config.Update();

			// Stock: two lots of pig iron in the yard, ore and a residue in another warehouse.
			Almoxarifado patio = banco.Novo<Almoxarifado>(a => a.Codigo = "PATIO"), exp = banco.Novo<Almoxarifado>(a => a.Codigo = "EXP");
			TipoDocumentoEstoque entrada = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "E"), saida = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "S");
			LoteProducao g1 = banco.Novo<LoteProducao>(l => { l.NumeroLote = "G1"; l.EmpresaLote = empresa; l.MaterialLote = gusa; l.AlmoxarifadoLote = patio; });
			LoteProducao g2 = banco.Novo<LoteProducao>(l => { l.NumeroLote = "G2"; l.EmpresaLote = empresa; l.MaterialLote = gusa; l.AlmoxarifadoLote = patio; });
			Action<TipoDocumentoEstoque, DateTime, decimal, Almoxarifado, Material, LoteProducao> doc = (tipo, data, qtd, almox, mat, lote) =>
				banco.Novo<DocumentoEstoqueProducao>(d => { d.FiltroEmpresa = Banco.Empresa; d.Tipo = tipo; d.Data = data; d.Quantidade = qtd; d.AlmoxarifadoDocumento = almox; d.MaterialMovimento = mat; d.LoteDocumento = lote; });
			// The G1 balance is 100 before Dia2, then 90 in and 30 out on Dia2, so 100 + 90 - 30 =
			// 160. Ore in EXP has no lot: 5000 before, 2000 out, 3000 left.
			doc(entrada, Dia1, 100m, patio, gusa, g1);
			doc(entrada, Dia2, 90m, patio, gusa, g1);
			doc(saida, Dia2, 30m, patio, gusa, g1);
			doc(entrada, Dia2, 50m, patio, gusa, g2);
			doc(entrada, new DateTime(2026, 11, 30), 5000m, exp, minerio, null);
			doc(saida, Dia2, 2000m, exp, minerio, null);
			doc(entrada, Dia2, 10m, exp, po, null);
			// Another company's document counts in none of these balances.
			banco.Novo<DocumentoEstoqueProducao>(d => { d.FiltroEmpresa = "2"; d.Tipo = entrada; d.Data = Dia1; d.Quantidade = 1000m; d.AlmoxarifadoDocumento = exp; d.MaterialMovimento = minerio; });
			// Gusa, ore and po are marked relevant for the company, and the stock-only call
			// returns four balance rows, one of them PO.
			foreach (Material m in new[] { gusa, minerio, po })
				banco.Novo<MaterialRelevanteEstoqueProducao>(r => { r.EmpresaMaterialRelevante = empresa; r.MaterialRelevante = m; });

			// Processed production on both days for both furnaces; day 2 has scrap and stops.
			banco.Pb.Execute("UPDATE ProducaoGusa SET Processado = 1");
			// Only the day-2 productions get 3 t of scrap and 00:45 of stops, while every charcoal
			// load gets the same analysis.
			banco.Pb.Execute("UPDATE ProducaoGusa SET SucataGerada = 3, HorasParadas = '00:45' WHERE DataProducao = '2026-12-02 00:00:00'");
			// Moisture 5 leaves 0.95 of the charcoal weight in the carbon rate, and volatiles 25
			// reappear as the day's Voláteis(mp)(%).
			banco.Pb.Execute("UPDATE CargaCarvao SET UmidadeCarvao = 5, Volateis = 25, PercentualCinza = 3, CarbonoFixo = 70");
			// Furnace 2's day-2 production of 90 has one charcoal load of 3 m3 and one ore load of
			// 1500. The second test deletes exactly these two by those values.
			ProducaoGusa af2Dia2 = Producao(af2, 2, 90m);
			af2Dia2.Processado = true;
			af2Dia2.HorasParadas = "01:30";
			af2Dia2.Update();
			Carga c = Carga(af2Dia2, 1, 1);
			Carvao(c, 800m, 820m, 3m, 3.1m);
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = c; m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 1500m; m.FinoMinerio = 1500m; });
			ProducaoGusa af1Dia2 = banco.Ler<ProducaoGusa>(2);
			// Adds 2000 of ore to furnace 1's day-2 load, and the first test's ore figures build
			// on it.
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = banco.Ler<Carga>(2); m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 2000m; m.FinoMinerio = 2000m; });

			// This reline starts furnace 1's current campaign in June 2026.
			banco.Novo<Reforma>(r => { r.FornoReforma = af1; r.DataReforma = new DateTime(2026, 6, 1); });
			ItemAvaliacaoPerformance vazao = banco.Novo<ItemAvaliacaoPerformance>(i => { i.Descricao = "Vazão"; i.CodigoItemAvaliacao = "VZ"; });
			// Air consumption 200 divides the flow expectation; with 0 the report throws.
			af1.ConsumoAr = 200m;
			af1.Update();
			af2.ConsumoAr = 150m;
			af2.Update();
			Performance per = banco.Novo<Performance>(p => { p.FornoPerformance = af1; p.DataLancamento = Dia2; });
			MedicaoPerformance med = banco.Novo<MedicaoPerformance>(m => m.PerformanceMedicao = per);
			banco.Novo<Avaliacao>(a => { a.MedicaoAvaliacao = med; a.ItemAvaliadoAvaliacao = vazao; a.ValordoItem = 50m; });
			TipoOcorrencia queda = banco.Novo<TipoOcorrencia>(t => t.DescricaoTipoOcorrencia = "Queda de carga");
			// Queda de carga counts 2 on day 2 and 1 on day 1, so the month shows 3.
			banco.Novo<OcorrenciaProducao>(o => { o.ProducaoGusaOcorrencia = af1Dia2; o.TipoOcorrenciaOcorrencia = queda; o.QuantidadeOcorrencia = 2; });
			banco.Novo<OcorrenciaProducao>(o => { o.ProducaoGusaOcorrencia = banco.Ler<ProducaoGusa>(1); o.TipoOcorrenciaOcorrencia = queda; o.QuantidadeOcorrencia = 1; });
			banco.Novo<ObservacaoForno>(o => { o.FornoObs = af1; o.DataLancamento = Dia2; o.Observacao = "Sem anormalidades"; });

			// Slag analyses of furnace 1 on both days; two heats on day 2, one with Si.
			ElementoQuimico cao = banco.Novo<ElementoQuimico>(e => e.Codigo = "CaO"), mgo = banco.Novo<ElementoQuimico>(e => e.Codigo = "MgO");
			ElementoQuimico si = banco.Novo<ElementoQuimico>(e => e.Codigo = "Si");
			foreach (DateTime dia in new[] { Dia1, Dia2 })
			{
				AnaliseEscoria ae = banco.Novo<AnaliseEscoria>(a => { a.FornoAnalise = af1; a.Data = dia; });
				// CaO 40 on day 1 and 44 on day 2 give the month's 42; MgO goes from 8 to 10.
				decimal extra = dia == Dia2 ? 4m : 0m;
				banco.Novo<ElementoAvaliadoEscoria>(x => { x.AnaliseItem = ae; x.ElementoEscoria = cao; x.Valor = 40m + extra; });
				banco.Novo<ElementoAvaliadoEscoria>(x => { x.AnaliseItem = ae; x.ElementoEscoria = mgo; x.Valor = 8m + extra / 2; });
			}
			// Heat 102, 30 t, has a valid Si of 0.5, and heat 103, 10 t, has no analysis. The
			// day's Si (mp) of 0.375 is 0.5 x 30 / 40, so the heat without an analysis adds weight
			// but no Si.
			Corrida c102 = banco.Novo<Corrida>(x => { x.FornoCorrida = af1; x.NumeroControle = "102"; x.DataCorrida = Dia2; x.EmpresaCorrida = empresa; x.TotalPesoLiquido = 30m; x.TemperaturaGusa = 1460m; });
			banco.Novo<Corrida>(x => { x.FornoCorrida = af1; x.NumeroControle = "103"; x.DataCorrida = Dia2; x.EmpresaCorrida = empresa; x.TotalPesoLiquido = 10m; x.TemperaturaGusa = 1400m; });
			AnaliseQuimica aq = banco.Novo<AnaliseQuimica>(a => { a.CorridaAnalise = c102; a.Data = Dia2; });
			banco.Novo<ElementoAnalisadoGusa>(e => { e.AnaliseElemento = aq; e.Elemento = si; e.Valor = 0.5m; e.Valida = true; });
		}

		/// <summary>
		/// Assert.Single fails unless exactly one row matches, so each lookup also rules out
		/// duplicates.
		/// </summary>
		private static DataRow Linha(DataTable t, string filtro) { return Assert.Single(t.Select(filtro)); }

		[Fact]
		public void GerarDadosRelGerencialProducao_TodasAsTabelasDoDia()
		{
			// Relines of 2025-06, 2026-01 and 2026-06: the previous campaign starts at the second newest.
			banco.Novo<Reforma>(r => { r.FornoReforma = af1; r.DataReforma = new DateTime(2025, 6, 1); });
			banco.Novo<Reforma>(r => { r.FornoReforma = af1; r.DataReforma = new DateTime(2026, 1, 1); });
			// The 2025-09 production lies in an older campaign. Only the March 2026 production's
			// 40 falls between the second-newest and the newest reline.
			foreach (DateTime dia in new[] { new DateTime(2025, 9, 1), new DateTime(2026, 3, 1) })
				banco.Novo<ProducaoGusa>(p => { p.FornoProducao = af1; p.DataProducao = dia; p.ProducaoTotal = 40m; p.Processado = true; });
			// The month's stops pass 24 hours.
			banco.Pb.Execute("UPDATE ProducaoGusa SET HorasParadas = '23:30' WHERE AutoId = 1");
			// Charges of another material come between a material's charges; its weighed fines count once.
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = banco.Ler<Carga>(2); m.MaterialCargaMinerio = calcario; m.QuantidadeCargaMinerio = 100m; m.FinoMinerio = 100m; });
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = banco.Ler<Carga>(2); m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 500m; m.FinoMinerio = 500m; });
			banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = banco.Ler<ProducaoGusa>(2); f.MaterialPesagem = minerio; f.QuantidadeFinos = 50m; });
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = banco.Ler<Carga>(1); f.MaterialCargaMatPrimFund = minerio; f.Quantidade = 10m; f.FinosMatPrim = 10m; });
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = banco.Ler<Carga>(1); f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 50m; f.FinosMatPrim = 50m; });
			banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = banco.Ler<ProducaoGusa>(1); f.MaterialPesagem = calcario; f.QuantidadeFinos = 30m; });
			DataSet ds = controle.GerarDadosRelGerencialProducao(0, Dia2, true, false, Dia1, Dia2);

			DataRow f1 = Linha(ds.Tables["Result"], "IdForno = " + af1.AutoId);
			Assert.Equal("Sem anormalidades", f1["Observacoes"]);
			Assert.Equal(30m, f1["PesoCorrida1"]);
			Assert.Equal(0.5m, f1["SiRealCorrida1"]);
			Assert.Equal(6m, f1["EspectativaVazao"]);  // 50 * 24 / 200
			// There is one Result row per furnace.
			Assert.Equal(2, ds.Tables["Result"].Rows.Count);

			DataRow dia2 = Linha(ds.Tables["ProducaoDiaDiaPeriodo"], "IdForno = " + af1.AutoId + " and Data = #12/02/2026#");
			Assert.Equal(new object[] { 120m, 220m, 220m, 40m }, new[] { dia2["QuantidadeGusaDia"], dia2["QuantidadeGusaMes"], dia2["QuantidadeGusaCampanha"], dia2["QuantidadeGusaCampanhaAnterior"] });
			// Two furnaces times two days in the range; the 2025 and March 2026 productions lie
			// outside it.
			Assert.Equal(4, ds.Tables["ProducaoDiaDiaPeriodo"].Rows.Count);

			DataTable perf = ds.Tables["Performance"];
			DataRow paradas = Linha(perf, "IdForno = " + af1.AutoId + " and DescricaoItemPerformance = 'Horas Paradas'");
			Assert.Equal(new object[] { "00:45", "24:15" }, new[] { paradas["ValorDia"], paradas["ValorMes"] });
			Assert.Equal("0.375", Linha(perf, "IdForno = " + af1.AutoId + " and DescricaoItemPerformance = 'Si (mp)'")["ValorDia"]);
			DataRow queda = Linha(perf, "DescricaoItemPerformance = 'Queda de carga'");
			Assert.Equal(new object[] { "2", "3" }, new[] { queda["ValorDia"], queda["ValorMes"] });

			DataRow consumo = Linha(ds.Tables["Consumo"], "IdForno = " + af1.AutoId + " and Classificacao = 'CARGA METÁLICA' and DescricaoGrupo = 'Minério Fino'");
			Assert.Equal(new object[] { 2500m, 6500m, 6750m, 2550m }, new[] { consumo["Dia"], consumo["Mes"], consumo["BrutoMes"], consumo["BrutoDia"] });
			DataRow fundente = Linha(ds.Tables["Consumo"], "IdForno = " + af1.AutoId + " and Classificacao = 'FUNDENTES' and DescricaoGrupo = 'Calcário'");
			// Calcário's flux rows are all on day 1's load, so its day figure is 0, and the 100
			// charged as ore on day 2 does not enter it.
			Assert.Equal(new object[] { 0m, 300m, 350m }, new[] { fundente["Dia"], fundente["Mes"], fundente["BrutoMes"] });
			// Ore yield: (120 t - 0.8 x 3 t of scrap) over the day's 2600 t of ore; (220 - 2.4) over the month's 6600.
			DataRow rendimento = Linha(perf, "IdForno = " + af1.AutoId + " and DescricaoItemPerformance = 'Rend. Minério (%)'");
			Assert.Equal(new object[] { "4.523", "3.297" }, new[] { rendimento["ValorDia"], rendimento["ValorMes"] });
			DataRow kg = Linha(ds.Tables["OutrasInformacoes"], "IdForno = " + af1.AutoId + " and Descricao = 'Carvão (kg)'");
			// Day 2 has one 1000 kg charcoal load with gross 1050, and the month adds day 1's
			// 2000.
			Assert.Equal(new object[] { 1000m, 3000m, 1050m }, new[] { kg["Dia"], kg["Mes"], kg["BrutoDia"] });
			// 3 t of scrap over 120 t of output is 2.5%.
			Assert.Equal(2.5m, Linha(ds.Tables["OutrasInformacoes"], "IdForno = " + af1.AutoId + " and Descricao = 'Sucata Gerada(%)'")["Dia"]);
			Assert.Equal(25m, Linha(ds.Tables["OutrasInformacoes"], "IdForno = " + af1.AutoId + " and Descricao = 'Voláteis(mp)(%)'")["Dia"]);

			DataTable saldos = ds.Tables["SaldoMateriais"];
			DataRow g1 = Linha(saldos, "Lote = 'G1'");
			Assert.Equal(new object[] { "100", "90", "30", "160", "PRODUTO ACABADO" }, new[] { g1["SaldoAnterior"].ToString(), g1["TotalEntradasDia"].ToString(), g1["TotalSaidasDia"].ToString(), g1["Saldo"].ToString(), g1["Grupo"] });
			DataRow min = Linha(saldos, "Material = 'MIN'");
			Assert.Equal(new object[] { "EXP", "5000", "3000", "INSUMOS" }, new[] { min["Lote"], min["SaldoAnterior"].ToString(), min["Saldo"].ToString(), min["Grupo"] });
			Assert.Equal("RESÍDUOS", Linha(saldos, "Material = 'PO'")["Grupo"]);

			DataTable escoria = ds.Tables["AnaliseEscoria"];
			DataRow caO = Linha(escoria, "Elemento = 'CaO'");
			Assert.Equal(new object[] { 44m, 42m }, new[] { caO["Dia"], caO["Mes"] });
			// The slag volume row appears exactly once.
			Assert.Single(escoria.Select("Elemento = 'Vol. escória (kg/ton)'"));
			// Minerio is furnace 2's only ore, so it takes the whole 100 percent.
			Assert.Equal(100m, Linha(ds.Tables["LeitoUsado"], "idForno = " + af2.AutoId)["Percentual"]);
		}

		[Fact]
		public void GerarDadosRelGerencialProducao_SoEstoqueEDiaSemProducao()
		{
			// With the last flag set, "Result" stays empty while the four balance rows and the
			// logo still come back.
			DataSet so = controle.GerarDadosRelGerencialProducao(af1.AutoId, Dia2, false, true, DateTime.MinValue, DateTime.MinValue);
			Assert.Equal(0, so.Tables["Result"].Rows.Count);
			Assert.Equal(4, so.Tables["SaldoMateriais"].Rows.Count);
			Assert.Single(so.Tables["SaldoMateriais"].Select("Material = 'PO'"));
			Assert.Single(so.Tables["Logotipo"].Select());

			// Day 3 has no production, and the report raises an exception whose message starts
			// with ControleProducao.
			Exception e = Assert.Throws<Exception>(() => controle.GerarDadosRelGerencialProducao(0, new DateTime(2026, 12, 3), false, false, DateTime.MinValue, DateTime.MinValue));
			Assert.StartsWith("ControleProducao", e.Message);

			// A furnace without charcoal or ore charges on the day still gets its row.
			banco.Pb.Execute("DELETE FROM CargaCarvao WHERE QuantidadeMetro = 3");
			banco.Pb.Execute("DELETE FROM CargaMinerio WHERE QuantidadeCargaMinerio = 1500");
			// Without the day-by-day range, the month carbon rate still takes the month's scrap (2 + 3 t).
			banco.Pb.Execute("UPDATE ProducaoGusa SET SucataGerada = 2 WHERE AutoId = 1");
			DataSet semCarga = controle.GerarDadosRelGerencialProducao(0, Dia2, false, false, DateTime.MinValue, DateTime.MinValue);
			Assert.Equal(2, semCarga.Tables["Result"].Rows.Count);
			// The month carbon rate is 3000 kg of charcoal x 0.95 dry x 0.7 carbon / 220 t, less
			// 4, which is 0.8 times the 5 t of scrap.
			Assert.Equal(3000m * 0.95m * 0.7m / 220m - 4m, Linha(semCarga.Tables["OutrasInformacoes"], "IdForno = " + af1.AutoId + " and Descricao = 'Carbono Total(Kg/ton)'")["EspecificoMes"]);

			// A furnace without air consumption.
			af1.ConsumoAr = 0m;
			af1.Update();
			e = Assert.Throws<Exception>(() => controle.GerarDadosRelGerencialProducao(0, Dia2, false, false, DateTime.MinValue, DateTime.MinValue));
			// With furnace 1's ConsumoAr at 0 the report stops with this exact message.
			Assert.Equal("Cadastre a Expectativa de Vazão no Forno!!", e.Message);
		}
	}
}
