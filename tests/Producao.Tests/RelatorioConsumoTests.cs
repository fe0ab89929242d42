/*
 * Exercises the consumption, heat and weighing-ticket reports of the controller that
 * CenarioRelatorio supplies, and each test extends the base scenario of two furnaces with their
 * productions, loads and weighings before calling a report. RelatorioProducaoGusa and its
 * synthetic form return a DataSet. Its "Result" table is keyed by furnace id as text and item
 * description, and its "Gusa" table holds each furnace's output in the period. Per-tonne columns
 * divide consumption by that output. Configuration changes are saved with Update before the report
 * is called again.
 */
using System;
using System.Data;
using System.IO;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using Telos.Context;
using Xunit;

namespace Producao.Tests
{
	public class RelatorioConsumoTests : CenarioRelatorio
	{
		/// <summary>
		/// Rows.Find needs the two-column primary key of "Result" in this order, furnace id as text
		/// and then description. It returns null when no row matches, so a test can assert that an
		/// item was merged away.
		/// </summary>
		private static DataRow Linha(DataSet ds, int forno, string descricao)
		{
			return ds.Tables["Result"].Rows.Find(new object[] { forno.ToString(), descricao });
		}

		/// <summary>
		/// Convert.ToDecimal accepts whichever numeric type the column holds. A DBNull cell throws
		/// InvalidCastException instead of reading as 0.
		/// </summary>
		private static decimal Valor(DataRow linha, string coluna) { return Convert.ToDecimal(linha[coluna]); }

		[Fact]
		public void RelatorioProducaoGusa_ConsumoPorFornoEItem()
		{
			// Furnace 1's second production adds 3 loads of 50 kg (gross 60) of Calcário.
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = Carga(banco.Ler<ProducaoGusa>(2), 2, 4); f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 50m; f.FinosMatPrim = 60m; });
			SemCarvaoETratamentoZero();
			// DateTime.MinValue as the end date leaves the period open, and furnace 0 takes every
			// furnace, so furnace 2's rows appear too.
			DataSet ds = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), DateTime.MinValue, 0);
			// Furnace 1: 2 loads of 1000 kg (gross 1100) plus 1 load of 1000 kg (gross 1050).
			DataRow kg = Linha(ds, af1.AutoId, "Carvão (kg)");
			Assert.Equal(3000m, Valor(kg, "ConsumoReal"));
			// The gross figure is 2 x 1100 + 1050 = 3250, against a real 3000.
			Assert.Equal(3250m, Valor(kg, "ConsumoBruto"));
			Assert.Equal(12m, Valor(Linha(ds, af1.AutoId, "Carvão (m3)"), "ConsumoReal"));
			Assert.Equal(4000m, Valor(Linha(ds, af1.AutoId, "Minério Fino"), "ConsumoReal"));
			Assert.Equal(10m, Valor(Linha(ds, af1.AutoId, "(*)Quartzo"), "ConsumoReal"));
			DataRow calc = Linha(ds, af1.AutoId, "Calcário");
			// The real 350 is the scenario's 200 plus the 3 x 50 added above. The gross 400 is 220
			// plus 3 x 60.
			Assert.Equal(new[] { 350m, 400m }, new[] { Valor(calc, "ConsumoReal"), Valor(calc, "ConsumoBruto") });
			Assert.Equal(1000m, Valor(Linha(ds, af2.AutoId, "Minério Fino"), "ConsumoReal"));
			// TotalPeriodo 220 divides the per-tonne figures below. Charcoal kg and ore keep 4
			// decimals, while flux and quartz keep 3: 3000 / 220 gives 13.6364 and 350 / 220 gives
			// 1.591.
			Assert.Equal(220m, Valor(ds.Tables["Gusa"].Rows.Find(af1.AutoId.ToString()), "TotalPeriodo"));
			// Per-tonne figures are over the furnace's output in the period, 220 t.
			Assert.Equal(new[] { decimal.Round(3000m / 220m, 4), decimal.Round(4000m / 220m, 4), decimal.Round(350m / 220m, 3), decimal.Round(10m / 220m, 3) },
				new[] { Valor(kg, "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "Minério Fino"), "ConsumoRealEspec"), Valor(calc, "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "(*)Quartzo"), "ConsumoRealEspec") });

			// One furnace and a closed period.
			DataSet so2 = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), af2.AutoId);
			// Furnace 2 on the first day alone leaves 3 result rows, because its day-3 flux load
			// falls outside the period.
			Assert.Equal(3, so2.Tables["Result"].Rows.Count);

			// With weighed fines on, they enter the gross consumption only.
			config.PesagemFinos = true;
			config.Update();
			// Day 1 alone: the real figure stays at the two 1000 kg loads, 2000, while the gross
			// rises from their 2200 to 2500.
			DataRow comFinos = Linha(controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), af1.AutoId), af1.AutoId, "Carvão (kg)");
			Assert.Equal(2000m, Valor(comFinos, "ConsumoReal"));
			Assert.Equal(2500m, Valor(comFinos, "ConsumoBruto"));
			// Over both days the second production's weighing adds to the rows already there.
			PesarFinos(2, 150m, 0.6m);
			DataSet dois = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), af1.AutoId);
			// 3700 is day 1's 2500 plus day 2's 1050 gross load plus its 150 kg weighing.
			Assert.Equal(3700m, Valor(Linha(dois, af1.AutoId, "Carvão (kg)"), "ConsumoBruto"));
			Assert.Equal(14.8m, Valor(Linha(dois, af1.AutoId, "Carvão (m3)"), "ConsumoBruto"));
			// Furnace 2's first production, read after a new flux row of furnace 1, finds its own weighing.
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = banco.Ler<Carga>(2); f.MaterialCargaMatPrimFund = banco.Ler<Material>(5); f.Quantidade = 5m; });
			PesarFinos(3, 70m, 0.3m);
			Assert.Equal(570m, Valor(Linha(controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), DateTime.MinValue, 0), af2.AutoId, "Carvão (kg)"), "ConsumoBruto"));
		}

		// Furnace 2 produces on day 3 with flux only, and furnace 1's second production gets an empty treatment.
		private void SemCarvaoETratamentoZero()
		{
			// Adds a day-3 production on furnace 2 whose only load carries 20 of Calcário and no
			// charcoal.
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = Carga(Producao(af2, 3, 40m), 1, 1); f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 20m; });
			banco.Novo<TratamentoCarga>(x => { x.CargaTratada = banco.Ler<Carga>(2); x.MaterialTratamento = banco.Ler<Material>(5); x.QuantidadeTratamento = 0m; });
		}

		/// <summary>
		/// Turns weighed fines on and saves the configuration on every call. It then records kg and
		/// m3 of carvaoKg fines against the production with that AutoId.
		/// </summary>
		private void PesarFinos(int producao, decimal kg, decimal m3)
		{
			config.PesagemFinos = true;
			config.Update();
			banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = banco.Ler<ProducaoGusa>(producao); f.MaterialPesagem = carvaoKg; f.QuantidadeFinos = kg; f.QuantidadeM3 = m3; });
		}

		[Fact]
		public void RelatorioProducaoGusa_SemFornoSomaComoForno1()
		{
			// Quotes in material names, and a treatment repeated with no quantity.
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = banco.Ler<Carga>(2); m.MaterialCargaMinerio = banco.Novo<Material>(x => { x.Descricao = "Minério D'Ouro"; x.UnidadeEstoque = minerio.UnidadeEstoque; }); m.QuantidadeCargaMinerio = 30m; });
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = banco.Ler<Carga>(2); f.MaterialCargaMatPrimFund = banco.Novo<Material>(x => { x.Descricao = "Calcário D'Água"; x.UnidadeEstoque = minerio.UnidadeEstoque; }); f.Quantidade = 6m; });
			banco.Novo<TratamentoCarga>(x => { x.CargaTratada = banco.Ler<Carga>(1); x.MaterialTratamento = banco.Ler<Material>(5); x.QuantidadeTratamento = 0m; });
			// The overload without a furnace puts all productions under furnace "1", so
			// TotalPeriodo 300 covers both furnaces together.
			DataSet ds = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), DateTime.MinValue);
			Assert.Equal(300m, Valor(ds.Tables["Gusa"].Rows[0], "TotalPeriodo"));
			Assert.Equal("1", ds.Tables["Gusa"].Rows[0]["Forno"]);
			// Ore 5000 is furnace 1's 4000 plus furnace 2's 1000, because the apostrophe materials
			// get their own rows.
			Assert.Equal(5000m, Valor(ds.Tables["Result"].Select("Descricao = 'Minério Fino'")[0], "ConsumoReal"));
			// In a DataTable filter a doubled quote stands for one apostrophe and * is a wildcard,
			// so this matches both new material names.
			Assert.Equal(2, ds.Tables["Result"].Select("Descricao like '*D''*'").Length);
			// Quartz per unit is 10 over the combined 300 t, rounded to 3 places.
			Assert.Equal(decimal.Round(10m / 300m, 3), Valor(ds.Tables["Result"].Select("Descricao = '(*)Quartzo'")[0], "ConsumoRealEspec"));
			// With no output yet, every per-unit figure is 0.
			banco.Pb.Execute("UPDATE ProducaoGusa SET ProducaoTotal = 0");
			// Only the first result row is checked; with a zero output the call still returns and
			// gives 0.
			Assert.Equal(0m, Valor(controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), DateTime.MinValue).Tables["Result"].Rows[0], "ConsumoRealEspec"));
		}

		[Fact]
		public void RelatorioProducaoGusa_Sintetico_AgrupaMinerioEFundentes()
		{
			SemCarvaoETratamentoZero();
			// A second ore material with its own weighed fines joins furnace 1's ore row.
			Material hematita = banco.Novo<Material>(x => x.Descricao = "Hematita");
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = banco.Ler<Carga>(1); m.MaterialCargaMinerio = hematita; m.FinoMinerio = 10m; });
			banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = banco.Ler<ProducaoGusa>(1); f.MaterialPesagem = hematita; f.QuantidadeFinos = 30m; });
			// Ore materials merge into one "Minério" row and fluxes into "Matéria Prima e
			// Fundentes". The hematite load adds fines but no quantity, so real ore stays at 4000.
			DataSet ds = controle.RelatorioProducaoGusa_Sintetico(new DateTime(2026, 12, 1), DateTime.MinValue, 0);
			Assert.Equal(4000m, Valor(Linha(ds, af1.AutoId, "Minério"), "ConsumoReal"));
			// In the per-unit figures below, ore is rounded to 3 places instead of the detailed
			// report's 4, and charcoal per tonne comes from 2000 kg instead of 3000.
			Assert.Equal(4250m, Valor(Linha(ds, af1.AutoId, "Minério"), "ConsumoBruto"));
			// Per-unit figures are over the furnace's output in the period, 220 t.
			Assert.Equal(new[] { decimal.Round(2000m / 220m, 4), decimal.Round(4000m / 220m, 3), decimal.Round(10m / 220m, 3) },
				new[] { Valor(Linha(ds, af1.AutoId, "Carvão (kg)"), "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "Minério"), "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "(*)Quartzo"), "ConsumoRealEspec") });
			Assert.Equal(200m, Valor(Linha(ds, af1.AutoId, "Matéria Prima e Fundentes"), "ConsumoReal"));
			Assert.Null(Linha(ds, af1.AutoId, "Calcário"));
			// Each furnace keeps its own "Gusa" row.
			Assert.Equal(2, ds.Tables["Gusa"].Rows.Count);
			// Weighed fines of each production: 300 + 1100 and 150 + 1050 on furnace 1, 70 + 500 on furnace 2.
			PesarFinos(2, 150m, 0.6m);
			PesarFinos(3, 70m, 0.3m);
			ds = controle.RelatorioProducaoGusa_Sintetico(new DateTime(2026, 12, 1), DateTime.MinValue, 0);
			Assert.Equal(2600m, Valor(Linha(ds, af1.AutoId, "Carvão (kg)"), "ConsumoBruto"));
			Assert.Equal(570m, Valor(Linha(ds, af2.AutoId, "Carvão (kg)"), "ConsumoBruto"));
		}

		[Fact]
		public void RelatorioProducaoGusa_SinteticoSemForno_UmaLinhaPorItem()
		{
			// A second ore and a second flux material, each with weighed fines.
			Material hematita = banco.Novo<Material>(x => x.Descricao = "Hematita");
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = banco.Ler<Carga>(2); m.MaterialCargaMinerio = hematita; m.QuantidadeCargaMinerio = 100m; m.FinoMinerio = 100m; });
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = banco.Ler<Carga>(2); f.MaterialCargaMatPrimFund = banco.Ler<Material>(5); f.Quantidade = 5m; f.FinosMatPrim = 5m; });
			foreach (var (material, kg) in new[] { (minerio, 50m), (hematita, 30m), (calcario, 20m), (banco.Ler<Material>(5), 7m) })
				banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = banco.Ler<ProducaoGusa>(2); f.MaterialPesagem = material; f.QuantidadeFinos = kg; });
			// With no furnace argument there is one row per item over both furnaces. Real ore 5100
			// is 4000 + 1000 plus the 100 of hematite.
			DataSet ds = controle.RelatorioProducaoGusa_Sintetico(new DateTime(2026, 12, 1), DateTime.MinValue);
			Assert.Equal(5100m, Valor(ds.Tables["Result"].Select("Descricao = 'Minério'")[0], "ConsumoReal"));
			Assert.Equal(300m, Valor(ds.Tables["Gusa"].Rows[0], "TotalPeriodo"));
			// Loads' fines 4200 + 1000 + 100 and weighed 50 + 30; flux 220 + 5 and weighed 20 + 7.
			Assert.Equal(5380m, Valor(ds.Tables["Result"].Select("Descricao = 'Minério'")[0], "ConsumoBruto"));
			Assert.Equal(252m, Valor(ds.Tables["Result"].Select("Descricao = 'Matéria Prima e Fundentes'")[0], "ConsumoBruto"));
			// With no output yet, every per-unit figure is 0.
			banco.Pb.Execute("UPDATE ProducaoGusa SET ProducaoTotal = 0");
			Assert.Equal(0m, Valor(controle.RelatorioProducaoGusa_Sintetico(new DateTime(2026, 12, 1), DateTime.MinValue).Tables["Result"].Rows[0], "ConsumoRealEspec"));
		}

		[Fact]
		public void RelatorioCorrida_UmaLinhaPorPesagem()
		{
			// Three weighings give three rows, and the logo bytes come back in their own table.
			// Furnace 1 over December keeps two rows, and the second has net weight 18000.
			DataSet ds = controle.RelatorioCorrida(new DateTime(2026, 12, 1), DateTime.MinValue, 0);
			Assert.Equal(3, ds.Tables["Result"].Rows.Count);
			Assert.Equal(new byte[] { 1, 2, 3 }, ds.Tables["Logotipo"].Rows[0][0]);
			DataTable so1 = controle.RelatorioCorrida(new DateTime(2026, 12, 1), new DateTime(2026, 12, 31), af1.AutoId).Tables["Result"];
			Assert.Equal(2, so1.Rows.Count);
			Assert.Equal("18000", so1.Rows[1]["PesoLiquido"].ToString());
		}

		[Fact]
		public void GerarTicketPesagemCorrida_DadosDaPesagemEIdDesconhecido()
		{
			DataRow ticket = controle.GerarTicketPesagemCorrida(pesagem.AutoId).Tables["Result"].Rows[0];
			Assert.Equal("12.345.678/0001-95", ticket["CNPJ"]);
			Assert.Equal("(31) 32221111", ticket["Telefone"]);
			Assert.Equal("AF-1 - Nro(Controle):101", ticket["Corrida"]);
			Assert.Equal("Sete Lagoas", ticket["Cidade"]);
			Assert.Equal("Automática", ticket["TipoPesagemENTRADA"]);
			Assert.Equal("teste - Teste", ticket["ResponsavelImpressao"]);
			// An unknown id still yields one row, with DBNull fields, and not an empty table.
			DataTable vazio = controle.GerarTicketPesagemCorrida(99).Tables["Result"];
			Assert.Equal(1, vazio.Rows.Count);
			Assert.Equal(DBNull.Value, vazio.Rows[0]["CNPJ"]);
		}

		[Fact]
		public void GerarTicketModoTexto_DuasViasComLinhaDeCorte()
		{
			// The test reads the file back as folder plus file name, so the export path ends with
			// the directory separator. The folder is new for each run and is deleted in finally.
			string pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(pasta);
			TelosThreadContext.Current.Session.Application.FullOnlineRptExpPath = pasta;
			try
			{
				Assert.Equal("Ticketteste.html", controle.GerarTicketModoTexto(pesagem.AutoId, false));
				string uma = File.ReadAllText(pasta + "Ticketteste.html");
				Assert.Contains("AF-1 - Nro(Controle):101", uma);
				Assert.DoesNotContain("CORTE AQUI", uma);
				// The second call writes the same file name again. With two copies the heading
				// appears twice, with a cut line between them.
				controle.GerarTicketModoTexto(pesagem.AutoId, true);
				string duas = File.ReadAllText(pasta + "Ticketteste.html");
				Assert.Contains("CORTE AQUI", duas);
				Assert.Equal(2, duas.Split("TICKET DE CORRIDA").Length - 1);
			}
			finally { Directory.Delete(pasta, true); }
		}
	}
}
