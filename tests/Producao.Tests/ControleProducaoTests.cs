/*
 * Tests the production control and PLC import against an in-memory `Banco`. It checks that
 * `ControleProducao.ProcessarProducao` turns the loads, fines weighings and treatments of each
 * `ProducaoGusa` into one stock movement per lot, material and document type. It also checks how a
 * failure is rolled back and that missing parameters are refused. For
 * `ControlePLC.GeraProducaoPLC`, it writes text exports to a temporary folder and checks the loads
 * it rebuilds from them. Each test first builds its records through `Banco.Novo`, then runs the
 * control, then reads the results back.
 */
using System;
using System.IO;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Xunit;

namespace Producao.Tests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets a fresh `Banco` and a fresh
	/// folder, and auto ids restart for each test.
	/// </summary>
	public class ControleProducaoTests : IDisposable
	{
		private readonly Banco banco = new Banco();
		private readonly Material carvaoKg, carvaoM3, minerio, fundente;
		private readonly TipoDocumentoEstoque saida, saidaFino;
		private readonly LoteProducao loteCarvao, loteMinerio, loteFundente;
		/// <summary>
		/// The folder ends with a separator because file names are appended to it by plain
		/// concatenation, both here and, through `CaminhoArquivoPLC`, by the PLC import.
		/// </summary>
		private readonly string pasta = Path.Combine(Path.GetTempPath(), "plc" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		/// <summary>
		/// Creates the company, the materials, two output document types and one lot each for
		/// charcoal, ore and flux, all in one warehouse. The configuration is left out so that a
		/// test can run without it.
		/// </summary>
		public ControleProducaoTests()
		{
			banco.Novo<Empresa>(e => e.Codigo = Banco.Empresa);
			carvaoKg = banco.Novo<Material>();
			carvaoM3 = banco.Novo<Material>();
			minerio = banco.Novo<Material>();
			fundente = banco.Novo<Material>();
			saida = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "S");
			// Both types are outputs ("S"). They are kept as separate records so that the main
			// consumption and the fines consumption land in different movements that `Movimento`
			// can tell apart.
			saidaFino = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "S");
			Almoxarifado almox = banco.Novo<Almoxarifado>();
			loteCarvao = banco.Novo<LoteProducao>(l => { l.NumeroLote = "C-1"; l.MaterialLote = carvaoKg; l.AlmoxarifadoLote = almox; });
			loteMinerio = banco.Novo<LoteProducao>(l => { l.NumeroLote = "M-1"; l.MaterialLote = minerio; l.AlmoxarifadoLote = almox; });
			loteFundente = banco.Novo<LoteProducao>(l => { l.NumeroLote = "F-1"; l.MaterialLote = fundente; l.AlmoxarifadoLote = almox; });
		}

		/// <summary>
		/// Closes the database before removing the folder and its exported files.
		/// </summary>
		public void Dispose()
		{
			banco.Dispose();
			if (Directory.Exists(pasta)) Directory.Delete(pasta, true);
		}

		/// <summary>
		/// Links the kilogram and cubic-metre charcoal materials, the two document types and the
		/// export folder to the company. The processing tests and the later half of the PLC test
		/// need this.
		/// </summary>
		private void Configurar()
		{
			banco.Novo<ConfiguracaoProducao>(c =>
			{
				c.EmpresaConfiguracao = Banco.Empresa; c.CodigoCarvaoKilograma = carvaoKg; c.CodigoCarvaoMetroCubico = carvaoM3;
				c.DocSaidaMateriaPrima = saida; c.DocSaidaMateriaPrimaFino = saidaFino; c.CaminhoArquivoPLC = pasta;
			});
		}

		/// <summary>
		/// Uses `Ler&lt;Empresa&gt;(1)`, the company made in the constructor, which is the first
		/// record of its type.
		/// </summary>
		private ProducaoGusa Producao(DateTime dia)
		{
			return banco.Novo<ProducaoGusa>(p => { p.EmpresaProducao = banco.Ler<Empresa>(1); p.DataProducao = dia; });
		}

		/// <summary>
		/// Loads the movements for one lot, material and document type. It demands exactly one, so
		/// a repeated run that duplicated a movement would fail here, then returns that movement's
		/// quantity.
		/// </summary>
		private decimal Movimento(LoteProducao lote, Material material, TipoDocumentoEstoque tipo)
		{
			DocumentosEstoqueProducao docs = new DocumentosEstoqueProducao(banco.Pb);
			docs.TelosFilterBy("LoteDocumento", "=", lote);
			docs.FilterByMaterialMovimento(material);
			docs.FilterByTipo(tipo);
			docs.LoadSet();
			Assert.Equal(1, docs.ObjectsCount);
			return docs.CurrentObject.Quantidade;
		}

		[Fact]
		public void ProcessarProducao_SomaOsConsumosPorLoteMaterialETipo()
		{
			Configurar();
			ProducaoGusa antiga = Producao(new DateTime(2005, 12, 31)), producao = Producao(new DateTime(2026, 12, 1));
			// `cinco` covers charges 1 to 5 (five charges) and `duas` covers charges 6 to 7 (two
			// charges). Per-charge values on the items are multiplied by these counts.
			Carga cinco = banco.Novo<Carga>(c => { c.ProducaoCarga = producao; c.CargaInicial = 1; c.CargaFinal = 5; });
			Carga duas = banco.Novo<Carga>(c => { c.ProducaoCarga = producao; c.CargaInicial = 6; c.CargaFinal = 7; });
			banco.Novo<CargaCarvao>(c => { c.CargaCargaCarvao = cinco; c.LoteCargaCarvao = loteCarvao; c.Quantidade = 100m; c.FinoCarvao = 110m; c.QuantidadeMetro = 0.4m; c.FinoM3 = 0.4m; });
			banco.Novo<CargaCarvao>(c => { c.CargaCargaCarvao = duas; c.LoteCargaCarvao = loteCarvao; c.Quantidade = 100m; c.FinoCarvao = 100m; c.QuantidadeMetro = 0.4m; c.FinoM3 = 0.5m; });
			banco.Novo<CargaMinerio>(c => { c.CargaCargaMinerio = cinco; c.LoteCargaMinerio = loteMinerio; c.MaterialCargaMinerio = minerio; c.QuantidadeCargaMinerio = 200m; c.FinoMinerio = 210m; });
			banco.Novo<CargaMateriaPrimaFundente>(c => { c.CargaMatFund = duas; c.LoteCargaMatPrimFund = loteFundente; c.MaterialCargaMatPrimFund = fundente; c.Quantidade = 30m; c.FinosMatPrim = 30m; });
			// The treatment counts once rather than per charge: 200 × 5 + 7 gives the 1007 checked
			// below.
			banco.Novo<TratamentoCarga>(c => { c.CargaTratada = cinco; c.LoteTratamento = loteMinerio; c.MaterialTratamento = minerio; c.QuantidadeTratamento = 7m; });
			banco.Novo<PesagemFinos>(p => { p.ProducaoPesagem = producao; p.LotePesagem = loteCarvao; p.MaterialPesagem = carvaoKg; p.QuantidadeFinos = 300m; p.DensidadeFino = 250m; });
			// No density: the loads' 700 kg over 2.8 m3 gives 250.
			banco.Novo<PesagemFinos>(p => { p.ProducaoPesagem = producao; p.LotePesagem = loteCarvao; p.MaterialPesagem = carvaoKg; p.QuantidadeFinos = 200m; });

			ControleProducao controle = new ControleProducao(banco.Pb);
			controle.ProcessarProducao(0);
			// The second run must leave the same single movements as the first.
			controle.ProcessarProducao(0);

			// Charcoal kg works out as 100 × 5 + 100 × 2 = 700.
			Assert.Equal(700m, Movimento(loteCarvao, carvaoKg, saida));
			// Fines are the excess over the quantity per charge, plus the weighings: (110 − 100) ×
			// 5 + 0 + 300 + 200 = 550.
			Assert.Equal(550m, Movimento(loteCarvao, carvaoKg, saidaFino));
			// Charcoal m³ works out as 0.4 × 7 = 2.8.
			Assert.Equal(2.8m, Movimento(loteCarvao, carvaoM3, saida));
			// (0.4 − 0.4) × 5 + (0.5 − 0.4) × 2 = 0.2, plus 300/250 + 200/250 = 2.0, gives 2.2.
			Assert.Equal(2.2m, Movimento(loteCarvao, carvaoM3, saidaFino));
			Assert.Equal(1007m, Movimento(loteMinerio, minerio, saida));
			// Ore fines are (210 − 200) × 5 = 50.
			Assert.Equal(50m, Movimento(loteMinerio, minerio, saidaFino));
			Assert.Equal(60m, Movimento(loteFundente, fundente, saida));
			Assert.True(banco.Ler<ProducaoGusa>(producao.AutoId).Processado);
			// With id 0, the 2026 production is processed while the 2005 one stays unprocessed.
			Assert.False(banco.Ler<ProducaoGusa>(antiga.AutoId).Processado);
		}

		[Fact]
		public void ProcessarProducao_FalhaDesfazSoOQueSeguiuOUltimoCommit()
		{
			Configurar();
			ProducaoGusa boa = Producao(new DateTime(2026, 12, 1)), ruim = Producao(new DateTime(2026, 12, 2));
			Carvao(banco.Novo<Carga>(c => { c.ProducaoCarga = boa; c.CargaInicial = 1; c.CargaFinal = 1; }), loteCarvao);
			// A null charcoal lot makes processing of `ruim` throw.
			Carvao(banco.Novo<Carga>(c => { c.ProducaoCarga = ruim; c.CargaInicial = 1; c.CargaFinal = 1; }), null);

			// An id processes that run alone.
			new ControleProducao(banco.Pb).ProcessarProducao(boa.AutoId);
			Exception e = Assert.Throws<Exception>(() => new ControleProducao(banco.Pb).ProcessarProducao(0));
			// The message starts with the failing production's id, which is 2 because `ruim` was
			// the second production created.
			Assert.StartsWith("ControleProducao 2", e.Message);
			Assert.True(banco.Ler<ProducaoGusa>(boa.AutoId).Processado);
			// The earlier commit of `boa` survives the later failure, and the movement is not
			// repeated by the second run.
			Assert.Equal(100m, Movimento(loteCarvao, carvaoKg, saida));
			Assert.False(banco.Ler<ProducaoGusa>(ruim.AutoId).Processado);
		}

		private void Carvao(Carga carga, LoteProducao lote)
		{
			banco.Novo<CargaCarvao>(c => { c.CargaCargaCarvao = carga; c.LoteCargaCarvao = lote; c.Quantidade = 100m; c.FinoCarvao = 100m; });
		}

		[Fact]
		public void ProcessarProducao_SemParametrosRecusa()
		{
			// No configuration exists here, so the call is refused before any production is
			// touched.
			Producao(new DateTime(2026, 12, 1));
			Exception e = Assert.Throws<Exception>(() => new ControleProducao(banco.Pb).ProcessarProducao(0));
			Assert.Contains("Favor Definir os Parâmetros do Sistema", e.Message);
		}

		private static void Exportar(string arquivo, string cabecalho, params string[] linhas)
		{
			// Six filler lines come before the header, so column names sit on the seventh line and
			// data follows, one line per charge row.
			File.WriteAllText(arquivo, "1\n2\n3\n4\n5\n6\n" + cabecalho + "\n" + string.Join("\n", linhas) + "\n");
		}

		[Fact]
		public void GeraProducaoPLC_GravaAsCargasDoDiaComOsValoresSomados()
		{
			// No export folder set.
			Assert.Contains("Diretório", Assert.Throws<Exception>(() => new ControlePLC(banco.Pb).GeraProducaoPLC(new DateTime(2026, 12, 1), true, true)).Message);
			Configurar();
			Directory.CreateDirectory(pasta);
			// The name pairs the file title with day, month and two-digit year for 1 December
			// 2026.
			Exportar(pasta + "FORNO1_1_12_26.txt", "CARV MINE", "0100 0200", "0150 0250");
			Exportar(pasta + "FORNO2_1_12_26.txt", "FUND CARV", "0030 0010", "0020 0005");
			ArquivoTXT f1 = banco.Novo<ArquivoTXT>(a => a.TituloArquivo = "FORNO1"), f2 = banco.Novo<ArquivoTXT>(a => a.TituloArquivo = "FORNO2");
			// Each element maps a header name to a lot and a column span, and its flag says which
			// load type it feeds.
			banco.Novo<ElementoPLC>(e => { e.ArquivoElemento = f1; e.NomeElemento = "CARV"; e.LoteElemento = "C-1"; e.ColunaInicial = 0; e.ColunaFinal = 4; e.AbaCarvao = true; });
			banco.Novo<ElementoPLC>(e => { e.ArquivoElemento = f1; e.NomeElemento = "MINE"; e.LoteElemento = "M-1"; e.ColunaInicial = 5; e.ColunaFinal = 9; e.AbaMinerio = true; });
			banco.Novo<ElementoPLC>(e => { e.ArquivoElemento = f2; e.NomeElemento = "FUND"; e.LoteElemento = "F-1"; e.ColunaInicial = 0; e.ColunaFinal = 4; e.AbaFundente = true; });
			banco.Novo<ElementoPLC>(e => { e.ArquivoElemento = f2; e.NomeElemento = "CARV"; e.LoteElemento = "C-1"; e.ColunaInicial = 5; e.ColunaFinal = 9; e.AbaCarvao = true; });

			// A flag false reads no file and writes nothing; a file with no elements is passed over.
			new ControlePLC(banco.Pb).GeraProducaoPLC(new DateTime(2026, 12, 1), true, false);
			// No `Carga` with id 1 exists, so nothing was written.
			Assert.False(new Carga(banco.Pb).Exists(1));
			banco.Novo<ArquivoTXT>(a => a.TituloArquivo = "FORNO3");
			// No production on the day.
			Assert.Contains("Não existe Produção", Assert.Throws<Exception>(() => new ControlePLC(banco.Pb).GeraProducaoPLC(new DateTime(2026, 12, 1), true, true)).Message);

			ProducaoGusa producao = Producao(new DateTime(2026, 12, 1));
			// The rows are summed into one load for the day.
			new ControlePLC(banco.Pb).GeraProducaoPLC(new DateTime(2026, 12, 1), true, true);
			Cargas cargas = new Cargas(banco.Pb);
			cargas.FilterByProducaoCarga(producao);
			cargas.LoadSet();
			Assert.Equal(1, cargas.ObjectsCount);
			CargasCarvao carvao = new CargasCarvao(banco.Pb);
			carvao.FilterByCargaCargaCarvao(cargas);
			carvao.LoadSet();
			// Charcoal comes from two files: 100 + 150 from FORNO1 and 10 + 5 from FORNO2, which
			// gives 265. Fines equal the quantity.
			Assert.Equal(265m, carvao.CurrentObject.Quantidade);
			Assert.Equal(265m, carvao.CurrentObject.FinoCarvao);
			Assert.Equal(loteCarvao.AutoId, carvao.CurrentObject.LoteCargaCarvao.AutoId);
			CargaMinerio min = new CargaMinerio(banco.Pb);
			min.Load(1);
			// Ore is 200 + 250 = 450.
			Assert.Equal(450m, min.QuantidadeCargaMinerio);
			Assert.Equal(450m, min.FinoMinerio);
			Assert.Equal(minerio.AutoId, min.MaterialCargaMinerio.AutoId);
			CargaMateriaPrimaFundente fund = new CargaMateriaPrimaFundente(banco.Pb);
			fund.Load(1);
			// Flux is 30 + 20 = 50.
			Assert.Equal(50m, fund.Quantidade);
			Assert.Equal(50m, fund.FinosMatPrim);
		}
	}
}
