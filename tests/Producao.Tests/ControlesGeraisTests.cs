/*
 * Checks two production controllers against a store that each test builds fresh. xUnit creates a
 * new class instance for every test, so the constructor opens a Banco and Dispose releases it, and
 * rows seeded with banco.Novo never reach another test. Each test seeds rows, calls the
 * controller, then rereads with banco.Ler, so each assertion sees what was written to the store
 * and not the objects held in memory.
 */
using System;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using Xunit;

namespace Producao.Tests
{
	public class ControlesGeraisTests : IDisposable
	{
		private readonly Banco banco = new Banco();
		private readonly ControlesGerais controle;

		public ControlesGeraisTests() { controle = new ControlesGerais(banco.Pb); }

		public void Dispose() { banco.Dispose(); }

		/// <summary>
		/// Each call inserts another ConfiguracaoProducao row instead of changing one, so a test
		/// can hold rows for several companies; the controller is expected to pick the row of
		/// Banco.Empresa.
		/// </summary>
		private void Configurar(string empresa, string controleSaldo)
		{
			banco.Novo<ConfiguracaoProducao>(c => { c.EmpresaConfiguracao = empresa; c.ControleSaldoLote = controleSaldo; });
		}

		[Fact]
		public void ExisteConfiguracaoProducao_SoParaAEmpresaDaSessao()
		{
			Configurar("2", "NFS");
			Assert.False(controle.ExisteConfiguracaoProducao());
			Configurar(Banco.Empresa, "NFS");
			Assert.True(controle.ExisteConfiguracaoProducao());
		}

		[Fact]
		public void LeConfiguracaoProducao_DaEmpresaDaSessao()
		{
			// The other company's row is inserted first, so reading it would give "OUTRO" instead
			// of "NFS".
			Configurar("2", "OUTRO");
			Configurar(Banco.Empresa, "NFS");
			Assert.Equal("NFS", controle.LeConfiguracaoProducao().ControleSaldoLote);
		}

		[Fact]
		public void BaixadePedido_Corrida_BaixaAteOSaldoEDepoisRecusa()
		{
			Corrida corrida = banco.Novo<Corrida>(c => c.SaldoALancar = 100m);
			// Withdrawing exactly the balance is allowed and leaves 0. The next unit over raises a
			// plain Exception whose message begins with "ControlesGerais " and the numeric value
			// of eException.QtdSolicitadaMaior.
			controle.BaixadePedido(corrida, 100m);
			Assert.Equal(0m, banco.Ler<Corrida>(corrida.AutoId).SaldoALancar);

			Exception e = Assert.Throws<Exception>(() => controle.BaixadePedido(corrida, 1m));
			Assert.StartsWith("ControlesGerais " + (int)eException.QtdSolicitadaMaior, e.Message);
		}

		[Fact]
		public void BaixadePedido_Lote_SoMudaComControleNFS()
		{
			LoteProducao lote = banco.Novo<LoteProducao>(l => { l.SaldodoLote = 50m; l.PesoExpedido = 10m; });
			// With a mode other than NFS the lot is left as it was, with balance 50 and shipped
			// 10.
			Configurar(Banco.Empresa, "OUTRO");
			controle.BaixadePedido(banco.Ler<LoteProducao>(lote.AutoId), 20m);
			Assert.Equal(50m, banco.Ler<LoteProducao>(lote.AutoId).SaldodoLote);

			// Changing the existing row in place keeps a single configuration row. Then 20 moves
			// from balance to shipped (50 - 20 = 30, 10 + 20 = 30), and asking for 31 against a
			// balance of 30 throws.
			banco.Pb.Execute("UPDATE ConfiguracaoProducao SET ControleSaldoLote = 'NFS'");
			controle.BaixadePedido(banco.Ler<LoteProducao>(lote.AutoId), 20m);
			LoteProducao lido = banco.Ler<LoteProducao>(lote.AutoId);
			Assert.Equal(30m, lido.SaldodoLote);
			Assert.Equal(30m, lido.PesoExpedido);

			Exception e = Assert.Throws<Exception>(() => controle.BaixadePedido(lido, 31m));
			Assert.Contains("ControlesGerais " + (int)eException.QtdSolicitadaMaior, e.Message);
		}

		[Fact]
		public void VerificaLoteViaProdutoxAlmoxarifado_FiltraPorProdutoEAlmoxarifado()
		{
			Material produto = banco.Novo<Material>();
			Almoxarifado comLote = banco.Novo<Almoxarifado>(), semLote = banco.Novo<Almoxarifado>();
			banco.Novo<LoteProducao>(l => { l.MaterialLote = produto; l.AlmoxarifadoLote = comLote; });

			// Only the pair seeded on the lot answers true; a different warehouse, or id 99 on
			// either side, gives false.
			Assert.True(controle.VerificaLoteViaProdutoxAlmoxarifado(produto.AutoId, comLote.AutoId));
			Assert.False(controle.VerificaLoteViaProdutoxAlmoxarifado(produto.AutoId, semLote.AutoId));
			Assert.False(controle.VerificaLoteViaProdutoxAlmoxarifado(99, comLote.AutoId));
			Assert.False(controle.VerificaLoteViaProdutoxAlmoxarifado(produto.AutoId, 99));
		}
	}

	public class ControleTabelaFreteTests : IDisposable
	{
		private readonly Banco banco = new Banco();
		private readonly ControleTabelaFrete controle;

		public ControleTabelaFreteTests() { controle = new ControleTabelaFrete(banco.Pb); }

		public void Dispose() { banco.Dispose(); }

		[Fact]
		public void LePrecoFrete_ValorDaTabelaOuZero()
		{
			// An unknown id returns 0 instead of throwing.
			TabelaFrete tabela = banco.Novo<TabelaFrete>(t => t.ValorFrete = 15.75m);
			Assert.Equal(15.75m, controle.LePrecoFrete(tabela.AutoId));
			Assert.Equal(0m, controle.LePrecoFrete(99));
		}

		[Fact]
		public void LeCodigoFrete_TabelaMaisRecenteDoProdutoEFornecedor()
		{
			Credor fornecedor = banco.Novo<Credor>();
			Material produto = banco.Novo<Material>(), outro = banco.Novo<Material>();
			// Of this product's and supplier's tables the newest vigência is June 2026. The later
			// September row belongs to another product, and the 2025 row is inserted last but is
			// older, so the choice follows the date and not insertion order. No match on either
			// key gives an empty string.
			banco.Novo<TabelaFrete>(t => { t.Fornecedor = fornecedor; t.Produto = produto; t.DataVigencia = new DateTime(2026, 1, 1); });
			TabelaFrete recente = banco.Novo<TabelaFrete>(t => { t.Fornecedor = fornecedor; t.Produto = produto; t.DataVigencia = new DateTime(2026, 6, 1); });
			banco.Novo<TabelaFrete>(t => { t.Fornecedor = fornecedor; t.Produto = outro; t.DataVigencia = new DateTime(2026, 9, 1); });
			banco.Novo<TabelaFrete>(t => { t.Fornecedor = fornecedor; t.Produto = produto; t.DataVigencia = new DateTime(2025, 1, 1); });

			Assert.Equal(recente.EKey, controle.LeCodigoFrete(produto.AutoId, fornecedor.AutoId));
			Assert.Equal("", controle.LeCodigoFrete(produto.AutoId, 99));
			Assert.Equal("", controle.LeCodigoFrete(banco.Novo<Material>().AutoId, fornecedor.AutoId));
		}
	}
}
