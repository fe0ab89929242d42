/*
 * Builds one shared data set for report tests: a company with its person, phone and logo, two
 * furnaces, units and materials, a production configuration, three productions with their loads
 * and inputs, two heats with three weighings, and two lots. The constructor creates each object
 * before any object whose lambda refers to it, and keeps the ones that tests need in protected
 * fields. Derived test classes read those fields and controle, and Dispose hands cleanup to banco.
 */
using System;
using PelsaZa.OfficeManager.Entidade;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;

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
			// The configuration is keyed by the company code and names carvaoKg and carvaoM3 as
			// the two charcoal materials, by weight and by volume. carvaoM3, unlike the other
			// materials, has no stock unit and is not kept in a field.
			config = banco.Novo<ConfiguracaoProducao>(c => { c.EmpresaConfiguracao = Banco.Empresa; c.CodigoCarvaoKilograma = carvaoKg; c.CodigoCarvaoMetroCubico = carvaoM3; });

			// Productions: af1 on days 1 and 2 with totals 100 and 120, and af2 on day 1 with 80.
			// So af1 totals 220 over its two days, and day 1 totals 180 over both furnaces.
			ProducaoGusa p1 = Producao(af1, 1, 100m), p2 = Producao(af1, 2, 120m), p3 = Producao(af2, 1, 80m);
			// One load per production. Only c1 spans two load numbers, 1 to 2; the others start
			// and end at 1.
			Carga c1 = Carga(p1, 1, 2), c2 = Carga(p2, 1, 1), c3 = Carga(p3, 1, 1);
			// Each call passes kg, kgBruto, m3 and m3Bruto. c1 has 1000 against 1100 and 4 against
			// 4.4, c2 has 1000 against 1050 and 4 against 4.2, and c3 has 500 and 2 with no
			// difference.
			Carvao(c1, 1000m, 1100m, 4m, 4.4m);
			Carvao(c2, 1000m, 1050m, 4m, 4.2m);
			Carvao(c3, 500m, 500m, 2m, 2m);
			// Ore goes on c1 (2000 against 2100) and on c3 (1000 against 1000), and none goes on
			// c2. Flux and the quartz treatment are only on c1, and the fines weighing is only on
			// p1, so af1's first production carries every kind of input.
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = c1; m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 2000m; m.FinoMinerio = 2100m; });
			banco.Novo<CargaMinerio>(m => { m.CargaCargaMinerio = c3; m.MaterialCargaMinerio = minerio; m.QuantidadeCargaMinerio = 1000m; m.FinoMinerio = 1000m; });
			banco.Novo<CargaMateriaPrimaFundente>(f => { f.CargaMatFund = c1; f.MaterialCargaMatPrimFund = calcario; f.Quantidade = 100m; f.FinosMatPrim = 110m; });
			banco.Novo<TratamentoCarga>(x => { x.CargaTratada = c1; x.MaterialTratamento = quartzo; x.QuantidadeTratamento = 10m; });
			banco.Novo<PesagemFinos>(f => { f.ProducaoPesagem = p1; f.MaterialPesagem = carvaoKg; f.QuantidadeFinos = 300m; f.QuantidadeM3 = 1.2m; });

			Reforma reforma = banco.Novo<Reforma>();
			// Both heats fall on the same day and share one Reforma, and only corrida1 has a
			// temperature. Their TotalPesoLiquido values, 38 and 15, are a thousandth of the
			// summed net weights of their weighings below.
			corrida1 = banco.Novo<Corrida>(c => { c.FornoCorrida = af1; c.NumeroControle = "101"; c.DataCorrida = new DateTime(2026, 12, 1); c.ReformaCorrida = reforma; c.TotalPesoLiquido = 38m; c.TemperaturaGusa = 1450m; });
			corrida2 = banco.Novo<Corrida>(c => { c.FornoCorrida = af2; c.NumeroControle = "201"; c.DataCorrida = new DateTime(2026, 12, 1); c.ReformaCorrida = reforma; c.TotalPesoLiquido = 15m; });
			Veiculo veiculo = banco.Novo<Veiculo>(v => { v.Placa = "ABC1234"; v.Cidade = banco.Novo<Cidade>(c => c.Nome = "Sete Lagoas"); });
			Motorista motorista = banco.Novo<Motorista>(m => m.PessoaMotorista = banco.Novo<Pessoa>(p => p.Nome = "João"));
			Recipiente panela = banco.Novo<Recipiente>(r => { r.DescricaoRecipiente = "Panela 1"; r.CodigoRecipiente = "P1"; });
			Balanceiro balanceiro = banco.Novo<Balanceiro>(b => b.Codigo = "BAL01");
			// pesar sets gross = 12000 + net and tare 12000, so gross − tare equals the net passed
			// in; 20000 gives gross 32000. Every weighing shares the same day, time, vehicle,
			// motorista, recipient and balanceiro.
			Func<Corrida, int, decimal, PesagemCorrida> pesar = (c, n, liquido) => banco.Novo<PesagemCorrida>(p =>
			{
				p.CorridaPesagem = c; p.NumeroPesagem = n; p.DataPesagem = new DateTime(2026, 12, 1); p.HoraPesagem = "08:10";
				p.PesoBruto = 12000m + liquido; p.TaraPesagem = 12000m; p.PesoLiquido = liquido; p.PesagemAuto = true;
				p.VeiculoPesagem = veiculo; p.MotoristaPesagem = motorista; p.RecipientePesagem = panela; p.BalanceiroPesagem = balanceiro;
			});
			// corrida1 gets weighings 1 and 2 (20000 + 18000 = 38000), and corrida2 a single one
			// of 15000.
			pesagem = pesar(corrida1, 1, 20000m);
			pesagem2 = pesar(corrida1, 2, 18000m);
			pesagem3 = pesar(corrida2, 1, 15000m);
			// One lot for the charcoal material and one for the ore; neither is linked to a heat
			// or a load here.
			lote1 = banco.Novo<LoteProducao>(l => { l.NumeroLote = "C1"; l.EmpresaLote = empresa; l.MaterialLote = carvaoKg; });
			lote2 = banco.Novo<LoteProducao>(l => { l.NumeroLote = "M1"; l.EmpresaLote = empresa; l.MaterialLote = minerio; });
		}

		public void Dispose() { banco.Dispose(); }

		/// <summary>
		/// Creates a production of the given furnace on that day of the month. The company is read
		/// by AutoId 1 through banco.Ler rather than taken from the empresa field.
		/// </summary>
		protected ProducaoGusa Producao(Forno forno, int dia, decimal total)
		{
			return banco.Novo<ProducaoGusa>(p => { p.EmpresaProducao = banco.Ler<Empresa>(1); p.FornoProducao = forno; p.DataProducao = new DateTime(2026, 12, dia); p.ProducaoTotal = total; });
		}

		protected Carga Carga(ProducaoGusa producao, int inicial, int final)
		{
			return banco.Novo<Carga>(c => { c.ProducaoCarga = producao; c.CargaInicial = inicial; c.CargaFinal = final; });
		}

		/// <summary>
		/// kg and m3 go to Quantidade and QuantidadeMetro, and the two gross values go to
		/// FinoCarvao and FinoM3.
		/// </summary>
		protected void Carvao(Carga carga, decimal kg, decimal kgBruto, decimal m3, decimal m3Bruto)
		{
			banco.Novo<CargaCarvao>(c => { c.CargaCargaCarvao = carga; c.Quantidade = kg; c.FinoCarvao = kgBruto; c.QuantidadeMetro = m3; c.FinoM3 = m3Bruto; });
		}

	}
}
