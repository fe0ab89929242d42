using System;
using System.Data;
using System.IO;
using PelsaZa.OfficeManager.Entidade;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Telos.Context;
using Xunit;

namespace Producao.Tests
{
	/// <summary>Two furnaces with productions, loads, heats and weighings, shared by the report tests.</summary>
	public abstract class CenarioRelatorio : IDisposable
	{
		protected readonly Banco banco = new Banco();
		protected readonly ControleRelatorioProducao controle;
		protected readonly Empresa empresa;
		protected readonly Forno af1, af2;
		protected readonly ConfiguracaoProducao config;
		protected readonly Material carvaoKg, minerio, calcario;
		protected readonly Corrida corrida1, corrida2;
		protected readonly PesagemCorrida pesagem, pesagem2, pesagem3;
		protected readonly LoteProducao lote1, lote2;

		protected CenarioRelatorio()
		{
			controle = new ControleRelatorioProducao(banco.Pb);
			Pessoa pessoa = banco.Novo<Pessoa>(p => { p.Nome = "Siderúrgica Teste"; p.CNP = "12345678000195"; p.InscrEstadual = "001.234"; });
			empresa = banco.Novo<Empresa>(e => { e.Codigo = Banco.Empresa; e.Pessoa = pessoa; e.Logotipo = banco.Novo<Imagem>(i => i.DadosImagem = "AQID"); });
			banco.Novo<Telefone>(t => { t.PessoaTelefone = pessoa; t.DDD = 31; t.Numero = 32221111; });
			af1 = banco.Novo<Forno>(f => { f.Descricao = "AF-1"; f.EmpresaForno = empresa; });
			af2 = banco.Novo<Forno>(f => { f.Descricao = "AF-2"; f.EmpresaForno = empresa; });
			Unidade kg = banco.Novo<Unidade>(u => u.Codigo = "KG"), t = banco.Novo<Unidade>(u => u.Codigo = "T");
			carvaoKg = banco.Novo<Material>(m => { m.Descricao = "Carvão (kg)"; m.UnidadeEstoque = kg; });
			Material carvaoM3 = banco.Novo<Material>(m => m.Descricao = "Carvão (m3)");
			minerio = banco.Novo<Material>(m => { m.Descricao = "Minério Fino"; m.UnidadeEstoque = t; });
			calcario = banco.Novo<Material>(m => { m.Descricao = "Calcário"; m.UnidadeEstoque = t; });
			Material quartzo = banco.Novo<Material>(m => { m.Descricao = "Quartzo"; m.UnidadeEstoque = kg; });
			config = banco.Novo<ConfiguracaoProducao>(c => { c.EmpresaConfiguracao = Banco.Empresa; c.CodigoCarvaoKilograma = carvaoKg; c.CodigoCarvaoMetroCubico = carvaoM3; });

			ProducaoGusa p1 = Producao(af1, 1, 100m), p2 = Producao(af1, 2, 120m), p3 = Producao(af2, 1, 80m);
			Carga c1 = Carga(p1, 1, 2), c2 = Carga(p2, 1, 1), c3 = Carga(p3, 1, 1);
			Carvao(c1, 1000m, 1100m, 4m, 4.4m);
			Carvao(c2, 1000m, 1050m, 4m, 4.2m);
			Carvao(c3, 500m, 500m, 2m, 2m);
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = c1; m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 2000m; m.FinoMinerio = 2100m; });
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = c3; m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 1000m; m.FinoMinerio = 1000m; });
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = c1; f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 100m; f.FinosMatPrim = 110m; });
			banco.Novo<TratamentoCarga>(x => { x.CargaTratada = c1; x.MaterialTratamento = quartzo; x.QuantidadeTratamento = 10m; });
			banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = p1; f.MaterialPesagem = carvaoKg; f.QuantidadeFinos = 300m; f.QuantidadeM3 = 1.2m; });

			Reforma reforma = banco.Novo<Reforma>();
			corrida1 = banco.Novo<Corrida>(c => { c.FornoCorrida = af1; c.NumeroControle = "101"; c.DataCorrida = new DateTime(2026, 12, 1); c.ReformaCorrida = reforma; c.TotalPesoLiquido = 38m; c.TemperaturaGusa = 1450m; });
			corrida2 = banco.Novo<Corrida>(c => { c.FornoCorrida = af2; c.NumeroControle = "201"; c.DataCorrida = new DateTime(2026, 12, 1); c.ReformaCorrida = reforma; c.TotalPesoLiquido = 15m; });
			Veiculo veiculo = banco.Novo<Veiculo>(v => { v.Placa = "ABC1234"; v.Cidade = banco.Novo<Cidade>(c => c.Nome = "Sete Lagoas"); });
			Motorista motorista = banco.Novo<Motorista>(m => m.PessoaMotorista = banco.Novo<Pessoa>(p => p.Nome = "João"));
			Recipiente panela = banco.Novo<Recipiente>(r => { r.DescricaoRecipiente = "Panela 1"; r.CodigoRecipiente = "P1"; });
			Balanceiro balanceiro = banco.Novo<Balanceiro>(b => b.Codigo = "BAL01");
			Func<Corrida, int, decimal, PesagemCorrida> pesar = (c, n, liquido) => banco.Novo<PesagemCorrida>(p =>
			{
				p.CorridaPesagem = c; p.NumeroPesagem = n; p.DataPesagem = new DateTime(2026, 12, 1); p.HoraPesagem = "08:10";
				p.PesoBruto = 12000m + liquido; p.TaraPesagem = 12000m; p.PesoLiquido = liquido; p.PesagemAuto = true;
				p.VeiculoPesagem = veiculo; p.MotoristaPesagem = motorista; p.RecipientePesagem = panela; p.BalanceiroPesagem = balanceiro;
			});
			pesagem = pesar(corrida1, 1, 20000m);
			pesagem2 = pesar(corrida1, 2, 18000m);
			pesagem3 = pesar(corrida2, 1, 15000m);
			lote1 = banco.Novo<LoteProducao>(l => { l.NumeroLote = "C1"; l.EmpresaLote = empresa; l.MaterialLote = carvaoKg; });
			lote2 = banco.Novo<LoteProducao>(l => { l.NumeroLote = "M1"; l.EmpresaLote = empresa; l.MaterialLote = minerio; });
		}

		public void Dispose() { banco.Dispose(); }

		protected ProducaoGusa Producao(Forno forno, int dia, decimal total)
		{
			return banco.Novo<ProducaoGusa>(p => { p.EmpresaProducao = banco.Ler<Empresa>(1); p.FornoProducao = forno; p.DataProducao = new DateTime(2026, 12, dia); p.ProducaoTotal = total; });
		}

		protected Carga Carga(ProducaoGusa producao, int inicial, int final)
		{
			return banco.Novo<Carga>(c => { c.ProducaoCarga = producao; c.CargaInicial = inicial; c.CargaFinal = final; });
		}

		protected void Carvao(Carga carga, decimal kg, decimal kgBruto, decimal m3, decimal m3Bruto)
		{
			banco.Novo<CargaCarvao>(c => { c.CargaCargaCarvao = carga; c.Quantidade = kg; c.FinoCarvao = kgBruto; c.QuantidadeMetro = m3; c.FinoM3 = m3Bruto; });
		}

	}

	public class RelatorioProducaoParte1Tests : CenarioRelatorio
	{
		private static DataRow Linha(DataSet ds, int forno, string descricao)
		{
			return ds.Tables["Result"].Rows.Find(new object[] { forno.ToString(), descricao });
		}

		private static decimal Valor(DataRow linha, string coluna) { return Convert.ToDecimal(linha[coluna]); }

		[Fact]
		public void RelatorioProducaoGusa_ConsumoPorFornoEItem()
		{
			// Furnace 1's second production adds 3 loads of 50 kg (gross 60) of Calcário.
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = Carga(banco.Ler<ProducaoGusa>(2), 2, 4); f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 50m; f.FinosMatPrim = 60m; });
			SemCarvaoETratamentoZero();
			DataSet ds = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), DateTime.MinValue, 0);
			// Furnace 1: 2 loads of 1000 kg (gross 1100) plus 1 load of 1000 kg (gross 1050).
			DataRow kg = Linha(ds, af1.AutoId, "Carvão (kg)");
			Assert.Equal(3000m, Valor(kg, "ConsumoReal"));
			Assert.Equal(3250m, Valor(kg, "ConsumoBruto"));
			Assert.Equal(12m, Valor(Linha(ds, af1.AutoId, "Carvão (m3)"), "ConsumoReal"));
			Assert.Equal(4000m, Valor(Linha(ds, af1.AutoId, "Minério Fino"), "ConsumoReal"));
			Assert.Equal(10m, Valor(Linha(ds, af1.AutoId, "(*)Quartzo"), "ConsumoReal"));
			DataRow calc = Linha(ds, af1.AutoId, "Calcário");
			Assert.Equal(new[] { 350m, 400m }, new[] { Valor(calc, "ConsumoReal"), Valor(calc, "ConsumoBruto") });
			Assert.Equal(1000m, Valor(Linha(ds, af2.AutoId, "Minério Fino"), "ConsumoReal"));
			Assert.Equal(220m, Valor(ds.Tables["Gusa"].Rows.Find(af1.AutoId.ToString()), "TotalPeriodo"));
			// Per-tonne figures are over the furnace's output in the period, 220 t.
			Assert.Equal(new[] { decimal.Round(3000m / 220m, 4), decimal.Round(4000m / 220m, 4), decimal.Round(350m / 220m, 3), decimal.Round(10m / 220m, 3) },
				new[] { Valor(kg, "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "Minério Fino"), "ConsumoRealEspec"), Valor(calc, "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "(*)Quartzo"), "ConsumoRealEspec") });

			// One furnace and a closed period.
			DataSet so2 = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), af2.AutoId);
			Assert.Equal(3, so2.Tables["Result"].Rows.Count);

			// With weighed fines on, they enter the gross consumption only.
			config.PesagemFinos = true;
			config.Update();
			DataRow comFinos = Linha(controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), af1.AutoId), af1.AutoId, "Carvão (kg)");
			Assert.Equal(2000m, Valor(comFinos, "ConsumoReal"));
			Assert.Equal(2500m, Valor(comFinos, "ConsumoBruto"));
			// Over both days the second production's weighing adds to the rows already there.
			PesarFinos(2, 150m, 0.6m);
			DataSet dois = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), af1.AutoId);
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
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = Carga(Producao(af2, 3, 40m), 1, 1); f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 20m; });
			banco.Novo<TratamentoCarga>(x => { x.CargaTratada = banco.Ler<Carga>(2); x.MaterialTratamento = banco.Ler<Material>(5); x.QuantidadeTratamento = 0m; });
		}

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
			DataSet ds = controle.RelatorioProducaoGusa(new DateTime(2026, 12, 1), DateTime.MinValue);
			Assert.Equal(300m, Valor(ds.Tables["Gusa"].Rows[0], "TotalPeriodo"));
			Assert.Equal("1", ds.Tables["Gusa"].Rows[0]["Forno"]);
			Assert.Equal(5000m, Valor(ds.Tables["Result"].Select("Descricao = 'Minério Fino'")[0], "ConsumoReal"));
			Assert.Equal(2, ds.Tables["Result"].Select("Descricao like '*D''*'").Length);
			Assert.Equal(decimal.Round(10m / 300m, 3), Valor(ds.Tables["Result"].Select("Descricao = '(*)Quartzo'")[0], "ConsumoRealEspec"));
			// With no output yet, every per-unit figure is 0.
			banco.Pb.Execute("UPDATE ProducaoGusa SET ProducaoTotal = 0");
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
			DataSet ds = controle.RelatorioProducaoGusa_Sintetico(new DateTime(2026, 12, 1), DateTime.MinValue, 0);
			Assert.Equal(4000m, Valor(Linha(ds, af1.AutoId, "Minério"), "ConsumoReal"));
			Assert.Equal(4250m, Valor(Linha(ds, af1.AutoId, "Minério"), "ConsumoBruto"));
			// Per-unit figures are over the furnace's output in the period, 220 t.
			Assert.Equal(new[] { decimal.Round(2000m / 220m, 4), decimal.Round(4000m / 220m, 3), decimal.Round(10m / 220m, 3) },
				new[] { Valor(Linha(ds, af1.AutoId, "Carvão (kg)"), "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "Minério"), "ConsumoRealEspec"), Valor(Linha(ds, af1.AutoId, "(*)Quartzo"), "ConsumoRealEspec") });
			Assert.Equal(200m, Valor(Linha(ds, af1.AutoId, "Matéria Prima e Fundentes"), "ConsumoReal"));
			Assert.Null(Linha(ds, af1.AutoId, "Calcário"));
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
			DataTable vazio = controle.GerarTicketPesagemCorrida(99).Tables["Result"];
			Assert.Equal(1, vazio.Rows.Count);
			Assert.Equal(DBNull.Value, vazio.Rows[0]["CNPJ"]);
		}

		[Fact]
		public void GerarTicketModoTexto_DuasViasComLinhaDeCorte()
		{
			string pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(pasta);
			TelosThreadContext.Current.Session.Application.FullOnlineRptExpPath = pasta;
			try
			{
				Assert.Equal("Ticketteste.html", controle.GerarTicketModoTexto(pesagem.AutoId, false));
				string uma = File.ReadAllText(pasta + "Ticketteste.html");
				Assert.Contains("AF-1 - Nro(Controle):101", uma);
				Assert.DoesNotContain("CORTE AQUI", uma);
				controle.GerarTicketModoTexto(pesagem.AutoId, true);
				string duas = File.ReadAllText(pasta + "Ticketteste.html");
				Assert.Contains("CORTE AQUI", duas);
				Assert.Equal(2, duas.Split("TICKET DE CORRIDA").Length - 1);
			}
			finally { Directory.Delete(pasta, true); }
		}
	}
}
