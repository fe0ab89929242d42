/*
 * Tests the production report queries against a fixture built in the constructor on top of
 * CenarioRelatorio's furnaces, heats, weighing, lots and `banco`/`controle` objects. The
 * constructor records air-flow measurements, production schedules with element ranges, chemical
 * analyses, heat-to-lot links and two outgoing invoices served by heats and lots. Each [Fact] then
 * calls one `controle` report method, sometimes after adding a record, and checks rows of the
 * returned DataSet. xUnit builds a new instance per test, so records a test adds do not reach the
 * others.
 */
using System;
using System.Collections;
using System.Data;
using PelsaZa.OfficeManager.Entidade;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Xunit;

namespace Producao.Tests
{
	public class RelatorioPerformanceEAnaliseTests : CenarioRelatorio
	{
		/// <summary>
		/// Silicon, manganese and phosphorus; silicon is the element the assertions read through
		/// the `elementos` map.
		/// </summary>
		private readonly ElementoQuimico si, mn, p;
		/// <summary>
		/// Kept as fields so the invoice test can select rows by their AutoId.
		/// </summary>
		private readonly NotaFiscalSaida nota1, nota2;

		/// <summary>
		/// Setup order matters only where `banco.Novo` links a record to one already created, such
		/// as analyses to elements and invoice items to notes.
		/// </summary>
		public RelatorioPerformanceEAnaliseTests()
		{
			si = banco.Novo<ElementoQuimico>(e => { e.Codigo = "Si"; e.Descricao = "Silício"; });
			mn = banco.Novo<ElementoQuimico>(e => { e.Codigo = "Mn"; e.Descricao = "Manganês"; });
			p = banco.Novo<ElementoQuimico>(e => { e.Codigo = "P"; e.Descricao = "Fósforo"; });

			ItemAvaliacaoPerformance vazao = banco.Novo<ItemAvaliacaoPerformance>(i => i.Descricao = "Vazão de Ar");
			// af1 gets 10 and 12 on day 1 and 14 on day 2; af2 gets 20 on day 2; the performance
			// test's averages come from these values.
			Medir(af1, 1, vazao, "08:00", 10m, "16:00", 12m);
			Medir(af1, 2, vazao, "08:00", 14m);
			Medir(af2, 2, vazao, "08:00", 20m);

			// prg1 has schedule details on days 1 and 2 and prg2 on day 1 only, giving three
			// detail rows in total.
			ProgramacaoProducao prg1 = Programar(af1, "PRG-1", 1, 2);
			ProgramacaoProducao prg2 = Programar(af2, "PRG-2", 1);
			Faixa(prg1, si, 0.4m, 0.7m);
			Faixa(prg1, mn, 0.1m, 0.5m);
			// AF-2's schedule limits only silicon, so its manganese columns stay empty and heat
			// 201's silicon of 0.95 falls outside 0.5–0.9.
			Faixa(prg2, si, 0.5m, 0.9m);

			MetodoAvaliacao icp = banco.Novo<MetodoAvaliacao>(m => { m.Codigo = "ICP"; m.Descricao = "Plasma"; });
			// One analysis hangs on the inherited weighing and one on corrida2 as a whole, so both
			// weighing-level and heat-level analyses feed the reports.
			AnaliseQuimica daPesagem = banco.Novo<AnaliseQuimica>(a => { a.PesagemAnalise = pesagem; a.Data = new DateTime(2026, 12, 1); });
			AnaliseQuimica daCorrida = banco.Novo<AnaliseQuimica>(a => { a.CorridaAnalise = corrida2; a.Data = new DateTime(2026, 12, 1); });
			Analisar(daPesagem, si, 0.55m, icp);
			Analisar(daPesagem, mn, 0.3m, icp);
			Analisar(daCorrida, si, 0.95m, icp);
			Analisar(daCorrida, p, 0.08m, icp);
			// Links corrida1 to lote1 and corrida2 to lote2; the lot filter in the daily
			// production test relies on the second link.
			banco.Novo<CorridaLote>(c => { c.CorridaCorridaLote = corrida1; c.LoteCorridaLote = lote1; });
			banco.Novo<CorridaLote>(c => { c.CorridaCorridaLote = corrida2; c.LoteCorridaLote = lote2; });

			// Reads the Pessoa stored with key 1 as the customer for both notes.
			Cliente cliente = banco.Novo<Cliente>(c => c.PessoaCliente = banco.Ler<Pessoa>(1));
			// The emission dates one day apart let the boletim test filter by start date and keep
			// only note 5002.
			nota1 = banco.Novo<NotaFiscalSaida>(n => { n.ClienteNota = cliente; n.Numero = 5001; n.DataEmissao = new DateTime(2026, 12, 5); });
			nota2 = banco.Novo<NotaFiscalSaida>(n => { n.ClienteNota = cliente; n.Numero = 5002; n.DataEmissao = new DateTime(2026, 12, 6); });
			banco.Novo<PedidoNotaFiscalSaida>(x => { x.NFSPedido = nota1; x.PedidoFaturado = banco.Novo<PedidoVenda>(v => v.NumeroString = "PV-10"); });
			banco.Novo<PedidoNotaFiscalSaida>(x => { x.NFSPedido = nota1; x.PedidoFaturado = banco.Novo<PedidoVenda>(v => v.NumeroString = "PV-11"); });
			ItemNFSProduto item1 = banco.Novo<ItemNFSProduto>(i => i.NFSItem = nota1), item2 = banco.Novo<ItemNFSProduto>(i => i.NFSItem = nota2);
			// nota1's item is served by 15 from corrida2 and 5 from lote1, which the boletim test
			// expects to sum to 20.
			banco.Novo<AtendimentoCorrida>(a => { a.ItemNFSAtendido = item1; a.CorridaAtendimento = corrida2; a.QuantidadeAtendida = 15m; });
			banco.Novo<AtendimentoLote>(a => { a.ItemNFSAtendido = item1; a.LoteAtendimento = lote1; a.QuantidadeAtendida = 5m; });
			banco.Novo<AtendimentoLote>(a => { a.ItemNFSAtendido = item2; a.LoteAtendimento = lote1; a.QuantidadeAtendida = 7m; });
			// Gives lote1 a silicon mean of 0.6, which the boletim shows on the lot row 'C1'.
			banco.Novo<FaixaLote>(f => { f.LoteFaixa = lote1; f.ElementoQuimicoFaixaLote = si; f.MediaElemento = 0.6m; });
		}

		/// <summary>
		/// Arguments after the item alternate hour string and decimal value; the loop reads them
		/// two at a time, and the casts throw if a value is passed as int instead of a decimal
		/// literal.
		/// </summary>
		private void Medir(Forno forno, int dia, ItemAvaliacaoPerformance item, params object[] horaValor)
		{
			Performance per = banco.Novo<Performance>(x => { x.EmpresaPerformance = empresa; x.FornoPerformance = forno; x.DataLancamento = new DateTime(2026, 12, dia); });
			for (int i = 0; i < horaValor.Length; i += 2)
			{
				MedicaoPerformance med = banco.Novo<MedicaoPerformance>(m => { m.PerformanceMedicao = per; m.HoraMedicao = (string)horaValor[i]; });
				banco.Novo<Avaliacao>(a => { a.MedicaoAvaliacao = med; a.ItemAvaliadoAvaliacao = item; a.ValordoItem = (decimal)horaValor[i + 1]; });
			}
		}

		/// <summary>
		/// Every schedule spans all of December 2026; each given day adds one detail row, and the
		/// schedule listing has one row per detail.
		/// </summary>
		private ProgramacaoProducao Programar(Forno forno, string codigo, params int[] dias)
		{
			ProgramacaoProducao prg = banco.Novo<ProgramacaoProducao>(x => { x.FornoProgramacao = forno; x.CodigoProgramacao = codigo; x.DataInicial = new DateTime(2026, 12, 1); x.DataFinal = new DateTime(2026, 12, 31); });
			foreach (int dia in dias)
				banco.Novo<DetalheProgramacao>(d => { d.ProgramacaoDetalhe = prg; d.DataDetalhe = new DateTime(2026, 12, dia); });
			return prg;
		}

		private void Faixa(ProgramacaoProducao prg, ElementoQuimico el, decimal min, decimal max)
		{
			banco.Novo<FaixaProgramada>(f => { f.ProgramacaoFaixa = prg; f.ElementoFaixa = el; f.QtdMinima = min; f.QtdMaxima = max; });
		}

		/// <summary>
		/// Every element result is stored as valid, under the given method.
		/// </summary>
		private void Analisar(AnaliseQuimica analise, ElementoQuimico el, decimal valor, MetodoAvaliacao metodo)
		{
			banco.Novo<ElementoAnalisadoGusa>(e => { e.AnaliseElemento = analise; e.Elemento = el; e.Valor = valor; e.Valida = true; e.Metodo = metodo; });
		}

		[Fact]
		public void GerarListagemPerformance_MediasOuValoresPorHora()
		{
			// Summary mode "S" with furnace "0" covers both furnaces over days 1–2. MediaMes 12 is
			// the mean of 10, 12 and 14; MediaDia 14 matches the day-2 value alone.
			DataTable sintetico = controle.GerarListagemPerformance("0", new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), "S").Tables["Result"];
			DataRow af1Vazao = sintetico.Select("IdForno = " + af1.AutoId)[0];
			Assert.Equal(14m, af1Vazao["MediaDia"]);
			Assert.Equal(12m, af1Vazao["MediaMes"]);
			Assert.Equal(20m, sintetico.Select("IdForno = " + af2.AutoId)[0]["MediaMes"]);

			// Detail mode "D" gives one row per measurement, here three for af1, and row 1 being
			// 16:00 shows day-1 rows come by hour before day 2.
			DataTable detalhe = controle.GerarListagemPerformance(af1.AutoId.ToString(), new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), "D").Tables["Result"];
			Assert.Equal(3, detalhe.Rows.Count);
			Assert.Equal("16:00", detalhe.Rows[1]["Hora"]);
			Assert.Equal(12m, detalhe.Rows[1]["ValorItem"]);
		}

		[Fact]
		public void GerarDadosRelListagemProgramacaoProducao_MinimoEMaximoPorElemento()
		{
			Hashtable elementos;
			// Zero and DateTime.MinValue leave furnace and dates unfiltered; `elementos` returns
			// the column suffix assigned to each element description.
			DataSet ds = controle.GerarDadosRelListagemProgramacaoProducao(0, DateTime.MinValue, DateTime.MinValue, out elementos);
			DataTable result = ds.Tables["Result"];
			Assert.Equal(3, result.Rows.Count);
			Assert.Equal("Elemento1", elementos["Silício"]);
			DataRow prg2 = result.Select("CodigoProgramacao = 'PRG-2'")[0];
			// PRG-2 fills Elemento1 (silicon) but not Elemento2, since only prg1 ranges manganese.
			Assert.Equal(0.5m, prg2["MinimoElemento1"]);
			Assert.Equal(DBNull.Value, prg2["MinimoElemento2"]);
			Assert.Equal(2, ds.Tables["Forno"].Rows.Count);
			// Filtering by af2 keeps just PRG-2's single detail row.
			Assert.Single(controle.GerarDadosRelListagemProgramacaoProducao(af2.AutoId, DateTime.MinValue, DateTime.MinValue, out elementos).Tables["Result"].Select());
		}

		[Fact]
		public void GerarDadosRelProducaoDiaria_PesagensPorFornoEDia()
		{
			Hashtable elementos;
			// With all filters at zero, the three weighings come back, grouped into two
			// furnace-day rows.
			DataSet ds = controle.GerarDadosRelProducaoDiaria(0, 0, 0, DateTime.MinValue, DateTime.MinValue, out elementos);
			DataTable result = ds.Tables["Result"];
			Assert.Equal(3, result.Rows.Count);
			Assert.Equal(2, ds.Tables["FornoDia"].Rows.Count);
			DataRow primeira = result.Select("Pesagem = 1 and Corrida = '101'")[0];
			Assert.Equal(20m, primeira["Liquido"]);
			// The element column name is built from the map value, so the test does not depend on
			// which number silicon gets.
			Assert.Equal(0.55m, primeira["Elemento" + elementos["Silício"]]);
			Assert.Equal("ICP", primeira["Metodo1"]);
			Assert.Equal("C1-", primeira["Destino"]);
			// Weighing 2 has no analysis of its own, so its analysis date stays null.
			Assert.Equal(DBNull.Value, result.Select("Pesagem = 2")[0]["DataAnalise"]);
			// Only ICP is used by the setup analyses, so the method legend has one entry.
			Assert.Single(ds.Tables["LegendaMetodos"].Select());

			// A lot (or its product) keeps only the heats linked to it.
			DataTable doLote = controle.GerarDadosRelProducaoDiaria(0, 0, lote2.AutoId, DateTime.MinValue, DateTime.MinValue, out elementos).Tables["Result"];
			Assert.Equal("201", Assert.Single(doLote.Select())["Corrida"]);
			// A heat in two lots of the product comes once.
			banco.Novo<CorridaLote>(c => { c.CorridaCorridaLote = corrida1; c.LoteCorridaLote = banco.Novo<LoteProducao>(l => { l.EmpresaLote = empresa; l.MaterialLote = carvaoKg; }); });
			// The new lot of carvaoKg also holds corrida1, and the expected count of 2 holds only
			// if the heat's weighings are not repeated per lot.
			Assert.Equal(2, controle.GerarDadosRelProducaoDiaria(0, carvaoKg.AutoId, 0, DateTime.MinValue, DateTime.MinValue, out elementos).Tables["Result"].Rows.Count);
		}

		[Fact]
		public void GerarDadosRelAnaliseProducao_AprovadoReprovadoSemAnalise()
		{
			// AF-1's third weighing, approved, comes after AF-2's.
			PesagemCorrida depois = banco.Novo<PesagemCorrida>(x => { x.CorridaPesagem = corrida1; x.NumeroPesagem = 3; x.DataPesagem = new DateTime(2026, 12, 1); x.RecipientePesagem = pesagem.RecipientePesagem; });
			AnaliseQuimica analise = banco.Novo<AnaliseQuimica>(a => { a.PesagemAnalise = depois; a.Data = new DateTime(2026, 12, 1); });
			Analisar(analise, si, 0.6m, banco.Ler<MetodoAvaliacao>(1));
			Analisar(analise, mn, 0.2m, banco.Ler<MetodoAvaliacao>(1));
			Hashtable elementos;
			// The date argument covers the day all weighings share.
			DataSet ds = controle.GerarDadosRelAnaliseProducao(0, new DateTime(2026, 12, 1), out elementos);
			DataTable result = ds.Tables["Result"];
			// Silicon 0.55 and manganese 0.3 fall inside prg1's ranges 0.4–0.7 and 0.1–0.5.
			Assert.Equal("Aprovado", result.Select("Pesagem = 1 and Corrida = '101'")[0]["Resultado"]);
			Assert.Equal("S/ Análise", result.Select("Pesagem = 2")[0]["Resultado"]);
			Assert.Equal("Reprovado", result.Select("Corrida = '201'")[0]["Resultado"]);
			DataRow fornoAf1 = ds.Tables["Forno"].Rows.Find(af1.AutoId);
			// The schedule text lists each ranged element as "code: (min a max) ", including the
			// trailing space.
			Assert.Equal("Si: (0.4 a 0.7) Mn: (0.1 a 0.5) ", fornoAf1["Programacao"]);
			// Two approved of AF-1's three weighings, though AF-2's came between them.
			Assert.Equal("66", fornoAf1["PercentualAcerto"].ToString());
			Assert.Equal("0", ds.Tables["Forno"].Rows.Find(af2.AutoId)["PercentualAcerto"].ToString());
		}

		[Fact]
		public void GerarDadosRelBoletimAnaliseNota_PedidosPesoEAnalises()
		{
			// Heat 101, served on the second note, has no chemical analysis.
			banco.Novo<AtendimentoCorrida>(a => { a.ItemNFSAtendido = banco.Ler<ItemNFSProduto>(2); a.CorridaAtendimento = corrida1; a.QuantidadeAtendida = 4m; });
			Hashtable elementos;
			// Peso for nota2 is 7 from lote1 plus the 4 added here, totalling 11.
			DataSet ds = controle.GerarDadosRelBoletimAnaliseNota(0, 0, DateTime.MinValue, DateTime.MinValue, out elementos);
			DataRow n1 = ds.Tables["Result"].Select("IdNota = " + nota1.AutoId)[0];
			Assert.Equal("PV-10, PV-11", n1["Pedidos"]);
			Assert.Equal("20", n1["Peso"].ToString());
			Assert.Equal("11", ds.Tables["Result"].Select("IdNota = " + nota2.AutoId)[0]["Peso"].ToString());
			DataTable analise = ds.Tables["Analise"];
			Assert.Equal(4, analise.Rows.Count);
			// The analysis table is keyed by heat number or lot code, and its element column name
			// comes straight from the `elementos` map.
			Assert.Equal(DBNull.Value, analise.Select("CorridaLote = '101'")[0][(string)elementos["Silício"]]);
			Assert.Equal("0.95", analise.Select("CorridaLote = '201'")[0][(string)elementos["Silício"]].ToString());
			Assert.Equal("0.6", analise.Select("CorridaLote = 'C1'")[0][(string)elementos["Silício"]].ToString());

			// A start date of 6 December drops nota1, emitted on the 5th.
			DataTable so2 = controle.GerarDadosRelBoletimAnaliseNota(0, 0, new DateTime(2026, 12, 6), DateTime.MinValue, out elementos).Tables["Result"];
			Assert.Equal("5002", Assert.Single(so2.Select())["NotaFiscal"].ToString());
		}

		[Fact]
		public void EmbarqueLote_TransportesDaEmpresaComFiltros()
		{
			Porto vix = banco.Novo<Porto>(x => { x.Codigo = "VIX"; x.Nome = "Vitória"; }), rio = banco.Novo<Porto>(x => { x.Codigo = "RIO"; x.Nome = "Rio"; });
			// Update writes the expedited weight and forecast date back so the report query can
			// read them.
			lote1.PesoExpedido = 100m;
			lote1.DataPrevisaoInicioTransporte = new DateTime(2026, 12, 10);
			lote1.Update();
			banco.Novo<TransporteLote>(t => { t.FiltroEmpresa = Banco.Empresa; t.LoteTransportado = lote1; t.PortoTransporte = vix; t.DataTransporte = new DateTime(2026, 12, 11); t.QuantidadeTransportada = 40m; });
			banco.Novo<TransporteLote>(t => { t.FiltroEmpresa = Banco.Empresa; t.LoteTransportado = lote2; t.PortoTransporte = rio; t.DataTransporte = new DateTime(2026, 12, 12); });
			// This transport belongs to company "2", so the unfiltered query leaves it out and
			// returns two rows.
			banco.Novo<TransporteLote>(t => { t.FiltroEmpresa = "2"; t.LoteTransportado = lote1; t.PortoTransporte = vix; t.DataTransporte = new DateTime(2026, 12, 12); });

			DataTable todos = controle.EmbarqueLote(DateTime.MinValue, DateTime.MinValue, 0, "").Tables["Result"];
			Assert.Equal(2, todos.Rows.Count);
			// lote2 has no forecast start date and the column comes back as an empty string, not
			// null.
			Assert.Equal("", todos.Rows[1]["DataInicioTransporte"]);
			// Date range, lot and port code together narrow the result to lote1's VIX transport.
			DataRow c1 = Assert.Single(controle.EmbarqueLote(new DateTime(2026, 12, 1), new DateTime(2026, 12, 31), lote1.AutoId, "VIX").Tables["Result"].Select());
			Assert.Equal("100", c1["QuantExpedida"].ToString());
			Assert.Equal(new DateTime(2026, 12, 10).ToShortDateString(), c1["DataInicioTransporte"]);
			Assert.Empty(controle.EmbarqueLote(DateTime.MinValue, DateTime.MinValue, 0, "SSZ").Tables["Result"].Select());
		}
	}
}
