/*
 * Tests the daily scale movement, general summary, sintering, heat path, monthly bulletin, gusa
 * stock, tumbling and lot listing reports over one shared setup. The constructor extends
 * CenarioRelatorio in several ways. It gives the furnaces codes, creates two warehouses and three
 * finished gusa lots, sets a default lot and warehouse, and enters charcoal, raw-material and
 * product tickets for day 1. It also records a production programme for the current calendar month
 * and posts stock movements through ControleEstoqueProducao, one of them tied to corrida1's link
 * into lot 101.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.ControleSv;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Xunit;

namespace Producao.Tests
{
	public class RelatorioMovimentoEEstoqueTests : CenarioRelatorio
	{
		private static readonly DateTime Dia1 = new DateTime(2026, 12, 1);
		private readonly Almoxarifado patio, deposito;
		private readonly Material gusa;
		private readonly LoteProducao padrao, loteA, loteB;
		private readonly CorridaLote ligacao;

		public RelatorioMovimentoEEstoqueTests()
		{
			// Codes "1" and "2" are what the daily movement shows as IdAlmoxarifado and Forno for
			// furnace rows.
			af1.CodigoForno = "1";
			af1.Update();
			af2.CodigoForno = "2";
			af2.Update();
			patio = banco.Novo<Almoxarifado>(a => { a.Codigo = "P01"; a.Descricao = "Pátio"; });
			deposito = banco.Novo<Almoxarifado>(a => { a.Codigo = "D02"; a.Descricao = "Depósito"; });
			gusa = banco.Novo<Material>(m => m.Descricao = "Gusa");
			lote1.AlmoxarifadoLote = deposito;
			lote1.Update();
			lote2.AlmoxarifadoLote = patio;
			lote2.Update();
			// Builds a finished gusa lot in the yard whose balance is weight minus shipped. Lot
			// 101 has 300 - 100 = 200, the figure reported as its balance and its yard stock.
			Func<string, decimal, decimal, decimal, LoteProducao> lote = (numero, peso, expedido, maximo) => banco.Novo<LoteProducao>(l =>
			{
				l.NumeroLote = numero; l.EmpresaLote = empresa; l.MaterialLote = gusa; l.AlmoxarifadoLote = patio; l.LotePA = true;
				l.PesoLote = peso; l.PesoExpedido = expedido; l.SaldodoLote = peso - expedido; l.PesoMaximo = maximo;
			});
			padrao = lote("100", 500m, 0m, 10000m);
			loteA = lote("101", 300m, 100m, 400m);
			loteB = lote("102", 200m, 0m, 500m);
			// With 50 transported, the stock report shows 50 both as Embarcado and as
			// FaltaEmbarcar for lot 101.
			loteA.QuantidadeTransportada = 50m;
			loteA.Update();
			config.LotePadrao = padrao;
			config.AlmoxarifadoPadrao = patio;
			config.Update();
			banco.Novo<ConfiguracaoCarvao>(c => { c.EmpresaConfiguracaoCarvao = empresa; c.CarvaoVolume = banco.Ler<Material>(2); });
			banco.Novo<MateriaPrimaFundentePrincipal>(m => { m.EmpresaMateriaPrima = empresa; m.MateriaPrimasFundentes = calcario; });
			// All productions become processed with EntradaCarvao 50, and day 1's two furnaces
			// give the summary's CvM3 of 100.
			banco.Pb.Execute("UPDATE ProducaoGusa SET Processado = 1, EntradaCarvao = 50, RitmoForno = 4");

			Action<Almoxarifado, int, int, decimal, string> carvao = (almox, bruto, tara, metros, situacao) => banco.Novo<Ticket>(t =>
			{
				t.EmpresaTicket = empresa; t.DataSaida = Dia1; t.AlmoxarifadoDestino = almox; t.PesoBruto = bruto; t.Tara = tara; t.Metragem = metros; t.Situacao = situacao;
			});
			// Net weights: D02 gets 20000 + 10000 = 30000 kg and 40 + 10 = 50 m3, and P01 gets
			// 10000 kg and 20 m3. The 99000 ticket with situação "C" enters neither total.
			carvao(deposito, 30000, 10000, 40m, "A");
			carvao(patio, 15000, 5000, 20m, "A");
			carvao(deposito, 12000, 2000, 10m, "A");
			carvao(deposito, 99000, 0, 99m, "C");
			Action<Material, LoteProducao, LoteProducao, int, int, DateTime> mp = (produto, destino, origem, bruto, tara, dia) => banco.Novo<TicketMP>(t =>
			{
				t.EmpresaTicket = empresa; t.DataSaida = dia; t.Produto = produto; t.LoteDestino = destino; t.LoteOrigem = origem;
				t.PesoBruto = bruto; t.Tara = tara; t.PesoLiquido = bruto - tara;
			});
			// The two ore tickets without an origin lot net 20000 + 10000 = 30000, the 'E / ' row.
			// The one from lot 1 nets 5000 and becomes a 'T / ' row, and material 5 nets 5000, the
			// sintering figure for day 1.
			mp(minerio, lote2, null, 25000, 5000, Dia1);
			mp(minerio, lote2, null, 15000, 5000, Dia1);
			mp(minerio, lote2, lote1, 8000, 3000, Dia1);
			mp(banco.Ler<Material>(5), lote2, null, 7000, 2000, Dia1);
			// This ticket nets 30000, reported as the gusa 'S / ' row.
			banco.Novo<TicketPA>(t => { t.EmpresaTicket = empresa; t.DataSaida = Dia1; t.Produto = gusa; t.Lote = loteA; t.PesoBruto = 40000; t.Tara = 10000; });

			// The programme is dated by today's month, not by the report dates.
			DateTime mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			banco.Novo<ProgramacaoProducao>(p => { p.FornoProgramacao = af1; p.EmpresaProgramacao = empresa; p.DataInicial = mes; p.DataFinal = mes.AddMonths(1).AddDays(-1); p.QuantidadeGerar = 3100m; });

			TipoDocumentoEstoque entrada = banco.Novo<TipoDocumentoEstoque>(t => { t.Natureza = "E"; t.Codigo = "EPA"; });
			ControleEstoqueProducao cep = new ControleEstoqueProducao(banco.Pb);
			// Gusa enters the yard with 500 on 30 November and 120 on day 1, so the bulletin shows
			// 500 before and 620 after.
			cep.AtualizarMovimento(patio, gusa, entrada, 500m, new DateTime(2026, 11, 30));
			cep.AtualizarMovimento(patio, gusa, entrada, 120m, Dia1);
			// Links 38 of corrida1 into lot 101 and posts the link as an EPA entry, the one
			// document the heat path report returns for corrida1.
			ligacao = banco.Novo<CorridaLote>(c => { c.CorridaCorridaLote = corrida1; c.LoteCorridaLote = loteA; c.QuantidadeSolicitada = 38m; });
			cep.AtualizarMovimento(ligacao, entrada);
			// The Si range of 0.4 to 0.8 on lot 101 becomes the FaixasLote text.
			banco.Novo<FaixaFixaLote>(f => { f.LoteFaixaFixa = loteA; f.ElementoQuimico = banco.Novo<ElementoQuimico>(e => e.Codigo = "Si"); f.Minima = 0.4m; f.Maximo = 0.8m; });
		}

		private static DataRow Linha(DataTable t, string filtro) { return Assert.Single(t.Select(filtro)); }

		[Fact]
		public void GerarMovimentoDiarioBalanca_TicketsPesagensEProducaoDoDia()
		{
			// Another company's furnace weighs on the same day.
			Forno outro = banco.Novo<Forno>(f => { f.CodigoForno = "9"; f.EmpresaForno = banco.Novo<Empresa>(e => e.Codigo = "2"); });
			banco.Novo<PesagemCorrida>(p => { p.CorridaPesagem = banco.Novo<Corrida>(c => c.FornoCorrida = outro); p.DataPesagem = Dia1; p.PesoLiquido = 5000m; });
			DataSet ds = controle.GerarMovimentoDiarioBalanca(Dia1);
			DataTable result = ds.Tables["Result"];
			// Charcoal per warehouse in code order (the cancelled ticket is left out).
			Assert.Equal(new object[] { "D02", "P01" }, result.Select("IdProduto = ' '").Select(r => r["IdAlmoxarifado"]).ToArray());
			Assert.Equal("30000", Linha(result, "IdProduto = ' ' and IdAlmoxarifado = 'D02'")["Quantidade"].ToString());
			Assert.Equal("50", Linha(result, "IdProduto = ' M3' and IdAlmoxarifado = 'D02'")["Quantidade"].ToString());
			Assert.Equal("38000", Linha(result, "IdProduto = 'Total Pesagem de Gusa' and IdAlmoxarifado = '1'")["Quantidade"].ToString());
			Assert.Empty(result.Select("IdAlmoxarifado = '9'"));
			Assert.Equal("30000", Linha(result, "IdProduto = 'E / " + minerio.AutoId + "'")["Quantidade"].ToString());
			Assert.Equal("C1", Linha(result, "IdProduto = 'T / " + minerio.AutoId + "'")["IdAlmoxarifadoOrigem"]);
			Assert.Equal("30000", Linha(result, "IdProduto = 'S / " + gusa.AutoId + "'")["Quantidade"].ToString());
			Assert.Equal("Gusa", Linha(ds.Tables["Produto"], "Id = 'S / " + gusa.AutoId + "'")["Descricao"]);
			Assert.Equal("38", Linha(ds.Tables["ResultProducao"], "Forno = '1'")["Producao"].ToString());
		}

		[Fact]
		public void GerarResumoGeral_UmaLinhaPorDiaETotaisDaQuinzena()
		{
			banco.Novo<ObservacaoForno>(o => { o.FornoObs = af1; o.DataLancamento = Dia1; o.Observacao = "Troca de ventaneira"; o.UsuarioObs = banco.Novo<Usuario>(u => u.Nome = "Ana"); });
			DataSet ds = controle.GerarResumoGeral(Dia1, new DateTime(2026, 12, 2));
			DataTable result = ds.Tables["Result"];
			Assert.Equal(2, result.Rows.Count);
			Assert.Equal(new object[] { "100", "80", "180" }, new[] { result.Rows[0]["AF1Producao"].ToString(), result.Rows[0]["AF2Producao"].ToString(), result.Rows[0]["AFProducao"].ToString() });
			Assert.Equal("100", result.Rows[0]["CvM3"].ToString());
			// The observation row carries the name of the user who entered it.
			Assert.Equal("Ana", Linha(ds.Tables["ResultObservacao"], "Observacao = 'Troca de ventaneira'")["Responsavel"]);
			DataRow quinzena = ds.Tables["ResultMedia"].Rows[0];
			// The fortnight totals 300: furnace 1's 220 over both days and furnace 2's 80 from day
			// 1 alone.
			Assert.Equal(new object[] { "300", "220", "80" }, new[] { quinzena["MProducao"].ToString(), quinzena["MAF1Producao"].ToString(), quinzena["MAF2Producao"].ToString() });
			// The kg column sums the furnaces' charcoal kg.
			Assert.Equal((decimal)quinzena["MAF1CvKg"] + (decimal)quinzena["MAF2CvKg"], quinzena["MCvKg"]);
			Assert.Equal("3410", result.Rows[1]["AF1PrevProducao"].ToString());
		}

		[Fact]
		public void RelatorioSinterizacao_UmaLinhaPorDia()
		{
			banco.Novo<TicketMP>(t => { t.EmpresaTicket = empresa; t.DataSaida = new DateTime(2026, 12, 2, 14, 0, 0); t.Produto = banco.Ler<Material>(5); t.PesoLiquido = 3000; });
			// The day-2 ticket at 14:00 still counts for that day, and day 3, with no tickets,
			// still gets a row with 0.
			DataTable result = controle.RelatorioSinterizacao(Dia1, new DateTime(2026, 12, 3), 5).Tables["Result"];
			Assert.Equal(3, result.Rows.Count);
			// Each day counts that day's tickets of the given ore.
			Assert.Equal(new[] { "5000", "3000", "0" }, result.Select().Select(r => r["AFMinerio"].ToString()).ToArray());
			// For ore on day 1 the total includes the transfer from lot 1: 20000 + 10000 + 5000 =
			// 35000.
			Assert.Equal("35000", controle.RelatorioSinterizacao(Dia1, Dia1, minerio.AutoId).Tables["Result"].Rows[0]["AFMinerio"].ToString());
		}

		[Fact]
		public void GerarRelatorioPercursoCorrida_DocumentosDosLotesDaCorrida()
		{
			DataRow doc = Assert.Single(controle.GerarRelatorioPercursoCorrida(corrida1.AutoId).Tables["Result"].Select());
			Assert.Equal("EPA", doc["TipoDocumento"]);
			Assert.Equal("38", doc["QuantidadeDocumento"].ToString());
			Assert.Equal(loteA.EKey, doc["LoteDestino"]);
			// corrida2 yields no documents.
			Assert.Empty(controle.GerarRelatorioPercursoCorrida(corrida2.AutoId).Tables["Result"].Select());
		}

		[Fact]
		public void GerarBoletimMensal_SecoesDoMes()
		{
			// This 30 of flux on load 3 enters section 6's Calcário total.
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = banco.Ler<Carga>(3); f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 30m; });
			DataTable result = controle.GerarBoletimMensal(new DateTime(2026, 12, 2)).Tables["Result"];
			DataRow gusaRow = Linha(result, "Ordem = '1 - Produção de Gusa'");
			// The month produced 300, and stock goes from 500 before December to 620 after day 1's
			// 120.
			Assert.Equal(new object[] { "300", "500", "620" }, new[] { gusaRow["Quantidade"].ToString(), gusaRow["EstoqueAnterior"].ToString(), gusaRow["EstoqueAtual"].ToString() });
			Assert.Equal("50", Linha(result, "Ordem = '3 - Entrada de Carvão (m3)' and Almoxarifado = 'Depósito'")["Entrada"].ToString());
			Assert.Equal("2000", Linha(result, "Ordem = '4b - Consumo de Carvão kg' and Almoxarifado = 'AF-1'")["Saida"].ToString());
			Assert.Equal("3000", Linha(result, "Ordem = '5 - Consumo de Minério'")["Saida"].ToString());
			// Section 6 sums the main materials of every furnace.
			Assert.Equal("130", Linha(result, "Ordem = '6 - Consumo de Matéria Prima' and Almoxarifado = 'Calcário'")["Saida"].ToString());
			// Only lots 101 and 102 are listed, and lot 100, the configured default, is not.
			Assert.Equal(new object[] { "101", "102" }, result.Select("Ordem = '7 - Lotes de Gusa'").Select(r => r["Almoxarifado"].ToString()).ToArray());
		}

		[Fact]
		public void GerarEstoqueGusa_LotesAbertosEProgramacao()
		{
			DateTime mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			// A second programme gives furnace 2 one of its own.
			banco.Novo<ProgramacaoProducao>(p => { p.FornoProgramacao = af2; p.EmpresaProgramacao = empresa; p.DataInicial = mes; p.DataFinal = mes.AddMonths(1).AddDays(-1); p.QuantidadeGerar = 1500m; });
			DataSet ds = controle.GerarEstoqueGusa(new DateTime(2026, 12, 2));
			DataRow a = Linha(ds.Tables["Result"], "Lote = '101'");
			Assert.Equal(new object[] { "200", "50", "50", "200" }, new[] { a["Patio"].ToString(), a["Embarcado"].ToString(), a["FaltaEmbarcar"].ToString(), a["FaltaTransportar"].ToString() });
			// Lots 101 and 102 only; the default lot 100 is not among them.
			Assert.Equal(2, ds.Tables["Result"].Rows.Count);
			// Each furnace's monthly average is its own; the lot rows carry every furnace's programme.
			Assert.Equal(3100m / 30m, Linha(ds.Tables["ResultProgramacao"], "ProgMes01 = 3100")["MediaMes01"]);
			Assert.Equal(50m, Linha(ds.Tables["ResultProgramacao"], "ProgMes01 = 1500")["MediaMes01"]);
			Assert.Contains(" AF-2 = ", a["ProgramacaoProducao"].ToString());

			banco.Pb.Execute("DELETE FROM ProgramacaoProducao");
			// With no programme the report throws, and the message text is matched as written.
			Assert.Contains("cadastrar uma Programção", Assert.Throws<Exception>(() => controle.GerarEstoqueGusa(new DateTime(2026, 12, 2))).Message);
		}

		[Fact]
		public void GerarRelatorioTamboramento_ProducaoESucatasPorDia()
		{
			// 999 leaves Material02 empty. Day 1 has 180 produced, 35 scrap and 145 net, and day
			// 2's Producao1Q of 300 accumulates both days.
			DataTable result = controle.GerarRelatorioTamboramento(Dia1, new DateTime(2026, 12, 2), minerio.AutoId, 999, 0, 0, 0).Tables["Result"];
			Assert.Equal(2, result.Rows.Count);
			DataRow dia1 = result.Rows[0];
			Assert.Equal(new object[] { "Minério Fino", "", "180", "35", "145" }, new[] { dia1["Material01"], dia1["Material02"], dia1["Producao"].ToString(), dia1["Sucata01"].ToString(), dia1["ProducaoLiquida"].ToString() });
			Assert.Equal("300", result.Rows[1]["Producao1Q"].ToString());
		}

		[Fact]
		public void GerarListagemLotes_FaixasECorridasDoLote()
		{
			// By lot, the listing returns one row with its Si range, a balance of 200 and its heat
			// link of 38. By material gusa with lot 0 it returns all three lots.
			DataSet ds = controle.GerarListagemLotes(loteA.AutoId, 0);
			DataRow lote = Assert.Single(ds.Tables[0].Select());
			Assert.Equal("Faixa do Lote:(Si- Min: 0.4 Max: 0.8) ", lote["FaixasLote"]);
			Assert.Equal("200", lote["SaldoLote"].ToString());
			Assert.Equal("38", Assert.Single(ds.Tables["CorridaLote"].Select())["Quantidade"].ToString());
			Assert.Equal(3, controle.GerarListagemLotes(0, gusa.AutoId).Tables[0].Rows.Count);
		}
	}
}
