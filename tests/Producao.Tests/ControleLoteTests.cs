/*
 * Exercises ControleLote on two lots of one material: padrao, the configured default lot with a
 * balance of 60, and lote, empty with a maximum of 50. The constructor links three heats of 30, 20
 * and 10 to padrao, which sum to its 60. It gives each heat an SI and MN analysis and sets SI and
 * MN ranges on the material. Tests call the controller, then read rows back through banco.Ler,
 * Exists or Documentos. Heat choices go in as schema XML, through the session or an argument, and
 * XML answers are read back through Xml.
 */
using System;
using System.Data;
using System.IO;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.ControleSv;
using Telos.Context;
using Xunit;

namespace Producao.Tests
{
	public class ControleLoteTests : IDisposable
	{
		private readonly Banco banco = new Banco();
		private readonly ControleLote controle;
		private readonly ConfiguracaoProducao config;
		private readonly TipoDocumentoEstoque entradaTransf, saidaTransf, entradaPA, saidaPA;
		private readonly Material material, materialMesmoGrupo, materialOutroGrupo;
		private readonly Almoxarifado patio, expedicao;
		private readonly LoteProducao padrao, lote;
		private readonly ElementoQuimico si, mn;
		private readonly Corrida[] corridas = new Corrida[3];

		public ControleLoteTests()
		{
			controle = new ControleLote(banco.Pb);
			Empresa empresa = banco.Novo<Empresa>(e => e.Codigo = Banco.Empresa);
			// Four document types, one per kind of movement, are wired into the configuration
			// below. Documentos filters by them to tell transfer entries and exits from
			// finished-product ones.
			entradaTransf = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "E");
			saidaTransf = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "S");
			entradaPA = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "E");
			saidaPA = banco.Novo<TipoDocumentoEstoque>(t => t.Natureza = "S");
			// material and materialMesmoGrupo share a group, while materialOutroGrupo does not.
			// Transfers and product checks compare lots by these.
			GrupoMateriais grupo = banco.Novo<GrupoMateriais>(), outroGrupo = banco.Novo<GrupoMateriais>();
			material = banco.Novo<Material>(m => m.Grupo = grupo);
			materialMesmoGrupo = banco.Novo<Material>(m => m.Grupo = grupo);
			materialOutroGrupo = banco.Novo<Material>(m => m.Grupo = outroGrupo);
			patio = banco.Novo<Almoxarifado>();
			expedicao = banco.Novo<Almoxarifado>();
			// padrao is in patio with balance 60 and maximum 1000. lote is in expedicao, empty,
			// with maximum 50, which the overflow test exceeds.
			padrao = NovoLote(material, patio, 60m, 1000m);
			lote = NovoLote(material, expedicao, 0m, 50m);
			config = banco.Novo<ConfiguracaoProducao>(c =>
			{
				// ControleSaldoLote "NFS" is the balance control in force until a test switches it
				// to "TPA" by SQL.
				c.EmpresaConfiguracao = Banco.Empresa; c.ControleSaldoLote = "NFS"; c.AnaliseReferencia = true; c.LotePadrao = padrao;
				c.DocEntradaTransferencia = entradaTransf; c.DocSaidaTransferencia = saidaTransf;
				c.DocEntradaProdutoAcabado = entradaPA; c.DocSaidaProdutoAcabado = saidaPA;
			});
			banco.Novo<CustoGrupoProduto>(c => { c.EmpresaCusto = empresa; c.GrupoMaterialCusto = grupo; c.DataVigente = new DateTime(2026, 1, 1); });
			si = banco.Novo<ElementoQuimico>(e => e.Codigo = "SI");
			mn = banco.Novo<ElementoQuimico>(e => e.Codigo = "MN");
			// Heat i has balance and net weight saldos[i], one weighing, day i + 1, SI silicio[i]
			// and MN 0.3. Each heat is linked to padrao with its full balance, so 30 + 20 + 10 =
			// 60.
			decimal[] saldos = { 30m, 20m, 10m }, silicio = { 0.5m, 0.9m, 0.6m };
			for (int i = 0; i < 3; i++)
			{
				// A copy of i per iteration, so each lambda sees its own index even if it runs
				// after the loop has moved on.
				int n = i;
				corridas[i] = banco.Novo<Corrida>(c => { c.SaldoALancar = saldos[n]; c.TotalPesoLiquido = saldos[n]; c.NumeroPesagens = 1; c.DataCorrida = new DateTime(2026, 12, n + 1); c.EmpresaCorrida = empresa; });
				Ligar(corridas[i], padrao, saldos[i]);
				Analisar(corridas[i], silicio[i], 0.3m);
			}
			// The material's SI range of 0.4–0.7 passes heats 1 and 3 (0.5 and 0.6) and fails heat
			// 2 (0.9). MN 0.1–0.5 passes all three (0.3). The wide SI range belongs to
			// materialOutroGrupo only.
			banco.Novo<FaixaMaterial>(f => { f.MaterialFaixaLote = material; f.ElementoFaixaLote = si; f.Minimo = 0.4m; f.Maximo = 0.7m; });
			banco.Novo<FaixaMaterial>(f => { f.MaterialFaixaLote = material; f.ElementoFaixaLote = mn; f.Minimo = 0.1m; f.Maximo = 0.5m; });
			banco.Novo<FaixaMaterial>(f => { f.MaterialFaixaLote = materialOutroGrupo; f.ElementoFaixaLote = si; f.Minimo = 0m; f.Maximo = 9m; });
		}

		public void Dispose() { banco.Dispose(); }

		/// <summary>
		/// A new open finished-product lot of the company with AutoId 1, with its weight and
		/// balance both set to saldo.
		/// </summary>
		private LoteProducao NovoLote(Material m, Almoxarifado a, decimal saldo, decimal maximo)
		{
			return banco.Novo<LoteProducao>(l =>
			{
				l.EmpresaLote = banco.Ler<Empresa>(1); l.MaterialLote = m; l.AlmoxarifadoLote = a; l.StatusLote = true; l.LotePA = true;
				l.PesoLote = saldo; l.SaldodoLote = saldo; l.PesoMaximo = maximo;
			});
		}

		private CorridaLote Ligar(Corrida c, LoteProducao l, decimal quantidade)
		{
			return banco.Novo<CorridaLote>(cl => { cl.CorridaCorridaLote = c; cl.LoteCorridaLote = l; cl.QuantidadeSolicitada = quantidade; });
		}

		private void Analisar(Corrida c, decimal valorSi, decimal valorMn)
		{
			AnaliseQuimica analise = banco.Novo<AnaliseQuimica>(a => { a.CorridaAnalise = c; a.Data = c.DataCorrida; });
			banco.Novo<ElementoAnalisadoGusa>(e => { e.AnaliseElemento = analise; e.Elemento = si; e.Valor = valorSi; e.Valida = true; });
			banco.Novo<ElementoAnalisadoGusa>(e => { e.AnaliseElemento = analise; e.Elemento = mn; e.Valor = valorMn; e.Valida = true; });
		}

		/// <summary>
		/// Reads XML written with its schema and joins the given column of the first table,
		/// space-separated. An empty string, which ReadXml could not parse, comes back as is, so an
		/// empty controller answer compares with "".
		/// </summary>
		private static string Xml(string coluna, string xml)
		{
			if (xml == "") return "";
			DataSet ds = new DataSet();
			ds.ReadXml(new StringReader(xml), XmlReadMode.ReadSchema);
			string r = "";
			foreach (DataRow row in ds.Tables[0].Rows) r += row[coluna] + " ";
			return r.Trim();
		}

		/// <summary>
		/// Builds the heats table that the controller reads from pairs of heat AutoId and quantity.
		/// CorridasXml(7, 10m, 9, 5m) gives two rows, (7, 10) and (9, 5).
		/// </summary>
		private static string CorridasXml(params object[] corridaQtd)
		{
			DataTable t = new DataTable("Corridas");
			t.Columns.Add("Corrida", typeof(int));
			t.Columns.Add("QtdRetirar", typeof(decimal));
			for (int i = 0; i < corridaQtd.Length; i += 2) t.Rows.Add(corridaQtd[i], corridaQtd[i + 1]);
			DataSet ds = new DataSet();
			ds.Tables.Add(t);
			StringWriter w = new StringWriter();
			ds.WriteXml(w, XmlWriteMode.WriteSchema);
			return w.ToString();
		}

		/// <summary>
		/// Stock documents of one type, sorted by AutoId, so index 0 is the first one posted.
		/// </summary>
		private DocumentosEstoqueProducao Documentos(object tipo)
		{
			DocumentosEstoqueProducao docs = new DocumentosEstoqueProducao(banco.Pb);
			docs.FilterByTipo(tipo);
			docs.SortByAutoId();
			docs.LoadSet();
			return docs;
		}

		/// <summary>
		/// Reads the link again by AutoId, so the value is what was stored and not the test's own
		/// copy.
		/// </summary>
		private decimal Qtd(CorridaLote cl) { return banco.Ler<CorridaLote>(cl.AutoId).QuantidadeSolicitada; }

		[Fact]
		public void AutorizarLote_AbreComResponsavelDoUsuario()
		{
			// The test expects this Responsavel, whose Usuario is "teste", to be recorded as the
			// lot's opener.
			Responsavel resp = banco.Novo<Responsavel>(r => r.Usuario = "teste");
			controle.AutorizarLote(lote.AutoId);
			LoteProducao lido = banco.Ler<LoteProducao>(lote.AutoId);
			Assert.True(lido.StatusLote);
			Assert.Equal(DateTime.Now.Date, lido.DataAbertura);
			Assert.Equal(resp.AutoId, lido.ResponsavelAbertura.AutoId);
			// An unknown lot fails and adds none.
			Assert.Contains("LoteProducao", Assert.Throws<InvalidOperationException>(() => controle.AutorizarLote(99)).Message);
			// Only padrao and lote were created, so an existing AutoId 3 would mean that the
			// failed call inserted a lot. The message names LoteProducao because the persistence
			// layer refuses to write an object whose load found no row.
			Assert.False(new LoteProducao(banco.Pb).Exists(3));
		}

		[Fact]
		public void RecuperarFaixasLote_DoMaterialDoLote()
		{
			// lote's material has the SI and MN ranges; the third range belongs to
			// materialOutroGrupo and must not appear.
			FaixasMaterial faixas = controle.RecuperarFaixasLote(lote.AutoId);
			Assert.Equal(2, faixas.ObjectsCount);
			Assert.Equal(material.AutoId, faixas[1].MaterialFaixaLote.AutoId);
		}

		[Fact]
		public void RecuperarFaixasVariante_SoDaVariante()
		{
			// Two variant ranges exist, but only one is on this variant; the other has no element
			// and belongs to a second variant.
			Variante variante = banco.Novo<Variante>();
			banco.Novo<FaixaVariante>(f => { f.VarianteFaixa = variante; f.ElementoFaixaVariante = si; });
			banco.Novo<FaixaVariante>(f => f.VarianteFaixa = banco.Novo<Variante>());
			FaixasVariante faixas = controle.RecuperarFaixasVariante(variante.AutoId);
			Assert.Equal(1, faixas.ObjectsCount);
			Assert.Equal("SI", faixas.CurrentObject.ElementoFaixaVariante.Codigo);
		}

		[Fact]
		public void RecuperarCorridasTransferencia_AnaliseDentroDasFaixas()
		{
			// Material ranges: SI 0.4-0.7; heat 2 (SI 0.9) is out. A heat whose elements have no range is not listed.
			Corrida quarta = banco.Novo<Corrida>(c => { c.SaldoALancar = 5m; c.DataCorrida = new DateTime(2026, 12, 4); c.EmpresaCorrida = banco.Ler<Empresa>(1); });
			// quarta is linked to padrao and analysed only for a new element, P, which no range
			// covers.
			Ligar(quarta, padrao, 5m);
			banco.Novo<ElementoAnalisadoGusa>(e => { e.AnaliseElemento = banco.Novo<AnaliseQuimica>(a => a.CorridaAnalise = quarta); e.Elemento = banco.Novo<ElementoQuimico>(q => q.Codigo = "P"); e.Valor = 0.1m; e.Valida = true; });
			// With no dates, the material's SI range keeps heats 1 and 3, in heat order.
			Assert.Equal(corridas[0].EKey + " " + corridas[2].EKey, Xml("Corrida", controle.RecuperarCorridasTransferencia(lote.AutoId, 0, DateTime.MinValue, DateTime.MinValue)));
			// Date bounds keep only the heats of those days.
			Assert.Equal(corridas[2].EKey, Xml("Corrida", controle.RecuperarCorridasTransferencia(lote.AutoId, 0, new DateTime(2026, 12, 2), DateTime.MinValue)));
			// The lot's fixed ranges take precedence over the material's; a first range of another element is passed over.
			banco.Novo<FaixaFixaLote>(f => { f.LoteFaixaFixa = lote; f.ElementoQuimico = mn; f.Minima = 0m; f.Maximo = 1m; });
			banco.Novo<FaixaFixaLote>(f => { f.LoteFaixaFixa = lote; f.ElementoQuimico = si; f.Minima = 0.8m; f.Maximo = 1m; });
			// The fixed SI range of 0.8–1 now decides: only heat 2 (0.9) fits, and heats 1 and 3
			// drop out. The earlier fixed MN range is not taken for SI.
			Assert.Equal(corridas[1].EKey, Xml("Corrida", controle.RecuperarCorridasTransferencia(lote.AutoId, 0, DateTime.MinValue, DateTime.MinValue)));
			// A lot of another product is refused; a lot without heats gives "".
			LoteProducao outro = NovoLote(materialOutroGrupo, patio, 0m, 10m);
			Exception e = Assert.Throws<Exception>(() => controle.RecuperarCorridasTransferencia(lote.AutoId, outro.AutoId, DateTime.MinValue, DateTime.MinValue));
			Assert.Contains("Produtos Iguais", e.Message);
			// With outro as both lots there is no product clash, and outro has no heats, so the
			// answer is "".
			Assert.Equal("", controle.RecuperarCorridasTransferencia(outro.AutoId, outro.AutoId, DateTime.MinValue, DateTime.MinValue));
		}

		private Variante VarianteSilicio()
		{
			Variante variante = banco.Novo<Variante>();
			// SI 0.55–0.95 leaves heat 1 (0.5) out and lets heats 2 (0.9) and 3 (0.6) in.
			banco.Novo<FaixaVariante>(f => { f.VarianteFaixa = variante; f.ElementoFaixaVariante = si; f.Minimo = 0.55m; f.Maximo = 0.95m; });
			return variante;
		}

		[Fact]
		public void RecuperarCorridasVariante_FiltraPelasFaixasDaVariante()
		{
			Variante variante = VarianteSilicio();
			Assert.Equal(corridas[1].EKey + " " + corridas[2].EKey, Xml("CorridaOrigem", controle.RecuperarCorridasVariante(variante, DateTime.MinValue, DateTime.MinValue)));
			// From day 3, only heat 3 remains.
			Assert.Equal(corridas[2].EKey, Xml("CorridaOrigem", controle.RecuperarCorridasVariante(variante, new DateTime(2026, 12, 3), DateTime.MinValue)));
			// With no variant, all three heats come back.
			Assert.Equal(3, Xml("CorridaOrigem", controle.RecuperarCorridasVariante(null, DateTime.MinValue, DateTime.MinValue)).Split(' ').Length);
		}

		[Fact]
		public void RecuperarLotesVariante_FiltraPelasMediasDoLote()
		{
			Variante variante = VarianteSilicio();
			// Without a variant, the answer holds padrao only.
			Assert.Equal(padrao.EKey, Xml("LoteOrigem", controle.RecuperarLotesVariante(null)));
			FaixaLote faixa = banco.Novo<FaixaLote>(f => { f.LoteFaixa = padrao; f.ElementoQuimicoFaixaLote = si; f.MediaElemento = 0.95m; });
			// Lots are compared with strict limits: an average equal to the maximum is out.
			Assert.Equal("", controle.RecuperarLotesVariante(variante));
			// Moving the average to 0.6, inside 0.55–0.95, lets padrao back in. Update writes the
			// change through the object kept from banco.Novo.
			faixa.MediaElemento = 0.6m;
			faixa.Update();
			Assert.Equal(padrao.EKey, Xml("LoteOrigem", controle.RecuperarLotesVariante(variante)));
			// A lot checked last that fails the variant leaves the earlier ones in.
			banco.Novo<FaixaLote>(f => { f.LoteFaixa = NovoLote(material, patio, 5m, 10m); f.ElementoQuimicoFaixaLote = si; f.MediaElemento = 0.99m; });
			Assert.Equal(padrao.EKey, Xml("LoteOrigem", controle.RecuperarLotesVariante(variante)));
			// A variant with no ranges makes the call throw.
			Assert.Throws<Exception>(() => controle.RecuperarLotesVariante(banco.Novo<Variante>()));
		}

		[Fact]
		public void InserirCorridas_LigaAoLoteBaixaOPadraoELancaEstoque()
		{
			// The controller takes its heats from this session value: heat 1 with 10 and heat 3
			// with 5, 15 in all.
			TelosThreadContext.Current.Session.CustomValue["Corridas que irão para o Lote"] = CorridasXml(corridas[0].AutoId, 10m, corridas[2].AutoId, 5m);
			controle.InserirCorridas(lote.AutoId);

			LoteProducao lido = banco.Ler<LoteProducao>(lote.AutoId), padraoLido = banco.Ler<LoteProducao>(padrao.AutoId);
			// lote gets 0 + 15 as weight and balance. padrao drops to 60 − 15 = 45 with the 15
			// recorded as transferred, and heat 1's open balance drops to 30 − 10 = 20.
			Assert.Equal(15m, lido.PesoLote);
			Assert.Equal(15m, lido.SaldodoLote);
			Assert.Equal(45m, padraoLido.SaldodoLote);
			Assert.Equal(15m, padraoLido.PesoTransferidoLotes);
			Assert.Equal(20m, banco.Ler<Corrida>(corridas[0].AutoId).SaldoALancar);
			// There is one transfer entry per heat, 10 then 5. The exits come from padrao's
			// warehouse, patio, and accumulate to −10 − 5 = −15.
			Assert.Equal(new[] { 10m, 5m }, new[] { Documentos(entradaTransf)[0].Quantidade, Documentos(entradaTransf)[1].Quantidade });
			DocumentosEstoqueProducao saidas = Documentos(saidaTransf);
			Assert.Equal(-15m, saidas[1].Movimento.Saldo);
			Assert.Equal(patio.AutoId, saidas[1].AlmoxarifadoDocumento.AutoId);
			// Analysis on: the lot gets the ranges of its heats.
			FaixasLote faixas = new FaixasLote(banco.Pb);
			faixas.FilterByLoteFaixa(lote);
			faixas.LoadSet();
			// Two lot ranges, one for SI and one for MN. The first spans the SI values of heats 1
			// and 3, 0.5 to 0.6.
			Assert.Equal(2, faixas.ObjectsCount);
			Assert.Equal(0.6m, faixas[0].MaximoLote);
			Assert.Equal(0.5m, faixas[0].MinimoLote);
		}

		[Fact]
		public void InserirCorridas_AcimaDoPesoMaximoDesfazTudo()
		{
			// 10 + 50 = 60 exceeds lote's maximum of 50.
			TelosThreadContext.Current.Session.CustomValue["Corridas que irão para o Lote"] = CorridasXml(corridas[0].AutoId, 10m, corridas[2].AutoId, 50m);
			Exception e = Assert.Throws<Exception>(() => controle.InserirCorridas(lote.AutoId));
			// Nothing of the call stays: not even heat 1's 10, which would fit, is written, and no
			// entry document remains.
			Assert.Contains("ControleLote 2", e.Message);
			Assert.Equal(0m, banco.Ler<LoteProducao>(lote.AutoId).SaldodoLote);
			Assert.Equal(30m, banco.Ler<Corrida>(corridas[0].AutoId).SaldoALancar);
			Assert.False(Documentos(entradaTransf).HasObjects);
		}

		[Fact]
		public void CalcularFaixasLote_MediaPonderadaPeloSaldo()
		{
			// Balance 10 at an average of 2.000 plus a heat of 5 at 2.600 gives 2.200.
			LoteProducao l = NovoLote(material, expedicao, 10m, 100m);
			banco.Novo<FaixaLote>(f => { f.LoteFaixa = l; f.ElementoQuimicoFaixaLote = si; f.MediaElemento = 2m; });
			Corrida c = banco.Novo<Corrida>();
			Analisar(c, 2.6m, 0.3m);
			CorridaLote cl = Ligar(c, l, 5m);
			Ligar(corridas[0], l, 10m);
			// Heat 1's link of 10 brings its SI of 0.5 into the range. The maximum comes from c's
			// 2.6 and the minimum from heat 1's 0.5, while the average is (10 × 2.000 + 5 × 2.600)
			// / 15 = 33 / 15 = 2.200.
			controle.CalcularFaixasLote(l, cl);

			FaixaLote faixa = new FaixaLote(banco.Pb);
			faixa.LoteFaixa = l;
			faixa.ElementoQuimicoFaixaLote = si;
			// Exists with no id looks the range up by the two properties just assigned and loads
			// it, so the asserts below read the stored row.
			Assert.True(faixa.Exists());
			Assert.Equal(2.2m, faixa.MediaElemento);
			Assert.Equal(2.6m, faixa.MaximoLote);
			Assert.Equal(0.5m, faixa.MinimoLote);
		}

		[Fact]
		public void GerarEstoqueProducao_MovimentoAcompanhaAQuantidadeDaLigacao()
		{
			CorridaLote cl = Ligar(corridas[0], lote, 10m);
			// The first call posts a document of 10, and the SQL then backdates every stock
			// document to a fixed day.
			controle.GerarEstoqueProducao(cl);
			banco.Pb.Execute("UPDATE DocumentoEstoqueProducao SET Data = '2026-02-20 00:00:00'");
			cl.QuantidadeSolicitada = 12m;
			cl.Update();
			// After the link went to 12, the second call changes that same document: there is
			// still one, now 12 with balance 12, and its date is kept.
			controle.GerarEstoqueProducao(cl);
			DocumentosEstoqueProducao docs = Documentos(entradaTransf);
			Assert.Equal(1, docs.ObjectsCount);
			Assert.Equal(12m, docs.CurrentObject.Quantidade);
			Assert.Equal(new DateTime(2026, 2, 20), docs.CurrentObject.Data);
			Assert.Equal(12m, docs.CurrentObject.Movimento.Saldo);
			Assert.Equal(lote.AutoId, docs.CurrentObject.LoteDocumento.AutoId);
		}

		[Fact]
		public void GerarSaidaPASC_LancaCadaQuantidade()
		{
			CorridaLote cl = Ligar(corridas[0], padrao, 10m);
			// Another company's entry in the same warehouse stays out of the running balance.
			banco.Novo<DocumentoEstoqueProducao>(d => { d.FiltroEmpresa = "2"; d.Data = new DateTime(2026, 1, 1); d.Quantidade = 100m; d.AlmoxarifadoDocumento = patio; d.MaterialMovimento = material; });
			// Two exits of 2.5 and 1 from padrao's warehouse leave the second balance at −3.5.
			// Counting the other company's 100 would have given 96.5.
			controle.GerarSaidaPASC(cl, 2.5m);
			controle.GerarSaidaPASC(cl, 1m);
			DocumentosEstoqueProducao docs = Documentos(saidaTransf);
			Assert.Equal(2, docs.ObjectsCount);
			Assert.Equal(-3.5m, docs[1].Movimento.Saldo);
		}

		[Fact]
		public void LoteFechado_PeloStatusEIdDesconhecido()
		{
			LoteProducao fechado = NovoLote(materialOutroGrupo, patio, 0m, 1m);
			fechado.StatusLote = false;
			fechado.Update();
			// A lot with StatusLote false gives true and the open lote gives false; an unknown id
			// throws a message with "ControleLote 3".
			Assert.True(controle.LoteFechado(fechado.AutoId));
			Assert.False(controle.LoteFechado(lote.AutoId));
			Assert.Contains("ControleLote 3", Assert.Throws<Exception>(() => controle.LoteFechado(99)).Message);
		}

		[Fact]
		public void LeProdutoLote_MaterialDoLote()
		{
			// Returns the AutoId of the lot's material; an unknown lot throws.
			Assert.Equal(material.AutoId, controle.LeProdutoLote(lote.AutoId));
			Assert.Throws<Exception>(() => controle.LeProdutoLote(99));
		}

		[Fact]
		public void LeAlmoxarifadoLote_ChaveDoAlmoxarifado()
		{
			// Returns the EKey of the lot's warehouse, expedicao; an unknown lot throws.
			Assert.Equal(expedicao.EKey, controle.LeAlmoxarifadoLote(lote.AutoId));
			Assert.Throws<Exception>(() => controle.LeAlmoxarifadoLote(99));
		}

		[Fact]
		public void EstocarCorrida_SomaAPesagemEFechaACorrida()
		{
			// Gross 32500 minus the 12500 passed in is 20000, which lands in lote as 20.
			PesagemCorrida pesagem = banco.Novo<PesagemCorrida>(p => { p.CorridaPesagem = corridas[0]; p.LoteDestino = lote; p.PesoBruto = 32500m; });
			// With the thread flag FecharCorrida set, the call closes the heat (status "F") and
			// returns "".
			TelosThreadContext.Current.CustomValue["FecharCorrida"] = true;
			Assert.Equal("", controle.EstocarCorrida(pesagem.AutoId, 12500));

			Assert.Equal(20m, banco.Ler<LoteProducao>(lote.AutoId).SaldodoLote);
			Assert.Equal("F", banco.Ler<Corrida>(corridas[0].AutoId).StatusCorrida);
			Assert.Equal(20m, Documentos(entradaPA).CurrentObject.Quantidade);

			// Without the thread flag the error comes back as text; what was written stays.
			TelosThreadContext.Current.CustomValue.Remove("FecharCorrida");
			Assert.NotEqual("", controle.EstocarCorrida(pesagem.AutoId, 12500));
			// The second call added another 20 before failing, so 20 + 20 = 40.
			Assert.Equal(40m, banco.Ler<LoteProducao>(lote.AutoId).SaldodoLote);
		}

		[Fact]
		public void ExcluirCorrida_SoALigacaoVazia()
		{
			Corrida vazia = banco.Novo<Corrida>();
			// A heat with no weighings has a link of 0 that one stock document refers to. Deleting
			// the heat removes the link and empties the document's reference rather than deleting
			// the document.
			CorridaLote cl = Ligar(vazia, lote, 0m);
			DocumentoEstoqueProducao doc = banco.Novo<DocumentoEstoqueProducao>(d => d.CorridaLoteDocumento = cl);
			controle.ExcluirCorrida(vazia);
			Assert.False(new CorridaLote(banco.Pb).Exists(cl.AutoId));
			Assert.Null(banco.Ler<DocumentoEstoqueProducao>(doc.AutoId).CorridaLoteDocumento);

			// Heat 1 has one weighing and is refused for it. After a second link to lote, the
			// refusal names the transfer instead.
			Assert.Contains("possui pesagens", Assert.Throws<Exception>(() => controle.ExcluirCorrida(corridas[0])).Message);
			Ligar(corridas[0], lote, 1m);
			Assert.Contains("transferida", Assert.Throws<Exception>(() => controle.ExcluirCorrida(corridas[0])).Message);
		}

		[Fact]
		public void RetiraPesagem_DesfazAPesagemOuRecusa()
		{
			// c has balance and total 8 over two weighings, all 8 linked to lote, whose weight and
			// balance are set to 8 to match.
			Corrida c = banco.Novo<Corrida>(x => { x.SaldoALancar = 8m; x.TotalPesoLiquido = 8m; x.NumeroPesagens = 2; });
			CorridaLote cl = Ligar(c, lote, 8m);
			lote.PesoLote = 8m; lote.SaldodoLote = 8m; lote.Update();
			PesagemCorrida pesagem = banco.Novo<PesagemCorrida>(p => { p.CorridaPesagem = c; p.LoteDestino = lote; p.PesoLiquido = 3000m; });
			// A heat whose balance differs from its total was already moved on.
			corridas[0].SaldoALancar = 1m;
			corridas[0].Update();
			PesagemCorrida outra = banco.Novo<PesagemCorrida>(p => { p.CorridaPesagem = corridas[0]; p.LoteDestino = padrao; p.PesoLiquido = 1000m; });
			// Removing the 3000 weighing takes 3 off. c's balance and total become 8 − 3 = 5 with
			// one weighing left, the link and lot balance become 5, and so does the
			// finished-product entry.
			Assert.True(controle.RetiraPesagem(pesagem.AutoId));

			Corrida lida = banco.Ler<Corrida>(c.AutoId);
			Assert.Equal(new[] { 5m, 5m }, new[] { lida.SaldoALancar, lida.TotalPesoLiquido });
			Assert.Equal(1, lida.NumeroPesagens);
			Assert.Equal(5m, Qtd(cl));
			Assert.Equal(5m, banco.Ler<LoteProducao>(lote.AutoId).SaldodoLote);
			Assert.Equal(5m, Documentos(entradaPA).CurrentObject.Quantidade);
			Assert.False(new PesagemCorrida(banco.Pb).Exists(pesagem.AutoId));

			// So outra, on heat 1, is refused and stays in place.
			Assert.Contains("anexada a outro lote", Assert.Throws<Exception>(() => controle.RetiraPesagem(outra.AutoId)).Message);
			Assert.True(new PesagemCorrida(banco.Pb).Exists(outra.AutoId));
		}

		[Fact]
		public void RetirarSaldoLote_Ticket_SoComControleTPA()
		{
			TicketPA semPeso = banco.Novo<TicketPA>(t => t.Lote = padrao);
			// Under "NFS", a ticket with no weight passes without error.
			controle.RetirarSaldoLote(semPeso);
			banco.Pb.Execute("UPDATE ConfiguracaoProducao SET ControleSaldoLote = 'TPA'");
			// Under "TPA", a ticket with no weight is refused, and so is 61000, which exceeds
			// padrao's 60 × 1000; exactly 60000 passes.
			Assert.Contains("não possui peso", Assert.Throws<Exception>(() => controle.RetirarSaldoLote(semPeso)).Message);
			Assert.Contains("menor que peso", Assert.Throws<Exception>(() => controle.RetirarSaldoLote(banco.Novo<TicketPA>(t => { t.Lote = padrao; t.PesoLiquido = 61000; }))).Message);
			controle.RetirarSaldoLote(banco.Novo<TicketPA>(t => { t.Lote = padrao; t.PesoLiquido = 60000; }));
		}

		private NotaFiscalSaida NotaAtendida()
		{
			// A note with two items: item1 is served 4 from padrao and item2 is served 3 from heat
			// 2. The 9 served to another note's item must not count.
			NotaFiscalSaida nota = banco.Novo<NotaFiscalSaida>();
			ItemNFSProduto item1 = banco.Novo<ItemNFSProduto>(i => i.NFSItem = nota), item2 = banco.Novo<ItemNFSProduto>(i => i.NFSItem = nota);
			ItemNFSProduto deOutraNota = banco.Novo<ItemNFSProduto>(i => i.NFSItem = banco.Novo<NotaFiscalSaida>());
			banco.Novo<AtendimentoLote>(a => { a.ItemNFSAtendido = item1; a.LoteAtendimento = padrao; a.QuantidadeAtendida = 4m; });
			banco.Novo<AtendimentoLote>(a => { a.ItemNFSAtendido = deOutraNota; a.LoteAtendimento = padrao; a.QuantidadeAtendida = 9m; });
			banco.Novo<AtendimentoCorrida>(a => { a.ItemNFSAtendido = item2; a.CorridaAtendimento = corridas[1]; a.QuantidadeAtendida = 3m; });
			return nota;
		}

		[Fact]
		public void RetirarSaldoLote_Nota_LancaAsSaidasDosAtendimentos()
		{
			NotaFiscalSaida nota = NotaAtendida();
			controle.RetirarSaldoLote(nota);
			DocumentosEstoqueProducao saidas = Documentos(saidaPA);
			// Two exits, 4 then 3, leave a balance of −7; the other note's 9 is left out.
			Assert.Equal(2, saidas.ObjectsCount);
			Assert.Equal(-7m, saidas[1].Movimento.Saldo);

			// Under another balance control nothing is posted.
			banco.Pb.Execute("UPDATE ConfiguracaoProducao SET ControleSaldoLote = 'TPA'");
			controle.RetirarSaldoLote(banco.Novo<NotaFiscalSaida>());
			Assert.Equal(2, Documentos(saidaPA).ObjectsCount);
		}

		[Fact]
		public void RecolocarSaldoLote_ExcluiAsSaidasDaNota()
		{
			NotaFiscalSaida nota = NotaAtendida();
			controle.RetirarSaldoLote(nota);
			controle.RecolocarSaldoLote(nota);
			// The exits posted for the note are deleted, and no finished-product exit is left.
			Assert.False(Documentos(saidaPA).HasObjects);
		}

		[Fact]
		public void TransferirSaldoLote_ComQuebraFechaODestinoCheio()
		{
			// destino is in the same group, empty, with maximum 4.9.
			LoteProducao destino = NovoLote(materialMesmoGrupo, expedicao, 0m, 4.9m);
			CorridaLote origem = new CorridaLote(banco.Pb);
			// The link with AutoId 3, expected to be heat 3's link of 10 to padrao.
			origem.Load(3);
			// Moving 5 of heat 3 with loss 0.02 loses 5 × 0.02 = 0.1 and delivers 4.9, which fills
			// destino to its maximum, so it closes. padrao becomes 60 − 5 = 55 and the link 10 − 5
			// = 5. Two exits of 4.9 and 0.1 run to −5, and "" means success.
			Assert.Equal("", controle.TransferirSaldoLote(padrao.AutoId, destino.AutoId, CorridasXml(corridas[2].AutoId, 5m), 0.02m, new DateTime(2026, 12, 10)));

			LoteProducao lido = banco.Ler<LoteProducao>(destino.AutoId);
			Assert.Equal(4.9m, lido.SaldodoLote);
			Assert.False(lido.StatusLote);
			Assert.Equal(55m, banco.Ler<LoteProducao>(padrao.AutoId).SaldodoLote);
			Assert.Equal(5m, Qtd(origem));
			DocumentosEstoqueProducao saidas = Documentos(saidaTransf);
			Assert.Equal(new[] { 4.9m, 0.1m }, new[] { saidas[0].Quantidade, saidas[1].Quantidade });
			Assert.Equal(-5m, saidas[1].Movimento.Saldo);
		}

		[Fact]
		public void TransferirSaldoLote_RecusaGrupoDiferenteEExcessoSemGravar()
		{
			LoteProducao outroGrupo = NovoLote(materialOutroGrupo, expedicao, 0m, 100m);
			// A lot of another group is refused outright.
			Assert.Contains("Grupo de Material Diferentes", Assert.Throws<Exception>(() =>
				controle.TransferirSaldoLote(padrao.AutoId, outroGrupo.AutoId, CorridasXml(corridas[2].AutoId, 5m), 0m, DateTime.Today)).Message);
			LoteProducao pequeno = NovoLote(materialMesmoGrupo, expedicao, 0m, 4m);
			// 5 would exceed pequeno's maximum of 4, so the call fails and neither lot's balance
			// changes.
			Assert.Contains("excede o peso máximo", Assert.Throws<Exception>(() =>
				controle.TransferirSaldoLote(padrao.AutoId, pequeno.AutoId, CorridasXml(corridas[2].AutoId, 5m), 0m, DateTime.Today)).Message);
			Assert.Equal(0m, banco.Ler<LoteProducao>(pequeno.AutoId).SaldodoLote);
			Assert.Equal(60m, banco.Ler<LoteProducao>(padrao.AutoId).SaldodoLote);
		}

		private LoteProducao NaoPA()
		{
			// An open lot with balance 5 but LotePA false.
			LoteProducao naoPA = NovoLote(material, patio, 5m, 10m);
			naoPA.LotePA = false;
			naoPA.Update();
			return naoPA;
		}

		[Fact]
		public void ObterSaldoLote_EmUnidadesDePesagemSoDeLotePA()
		{
			// padrao's 60 comes back times 1000, while a non-PA lot and id 0 both give 9999999.
			Assert.Equal(60000m, controle.ObterSaldoLote(padrao.AutoId));
			Assert.Equal(9999999m, controle.ObterSaldoLote(NaoPA().AutoId));
			Assert.Equal(9999999m, controle.ObterSaldoLote(0));
		}

		[Fact]
		public void ObterSaldoATransportardoLote_ExpedidoMenosTransportado()
		{
			padrao.PesoExpedido = 8m;
			padrao.QuantidadeTransportada = 2m;
			padrao.Update();
			// Shipped 8 less transported 2 gives 6, while a non-PA lot gives 9999999.
			Assert.Equal(6m, controle.ObterSaldoATransportardoLote(padrao.AutoId));
			Assert.Equal(9999999m, controle.ObterSaldoATransportardoLote(NaoPA().AutoId));
		}

		[Fact]
		public void AtualizarTransporte_SomaOuSubtraiSoEmLotePA()
		{
			LoteProducao naoPA = NaoPA();
			// +3 then −1 leaves 2 on padrao; the non-PA lot stays at 0.
			controle.AtualizarTransporte(padrao.AutoId, 3m, true);
			controle.AtualizarTransporte(padrao.AutoId, 1m, false);
			controle.AtualizarTransporte(naoPA.AutoId, 3m, true);
			Assert.Equal(2m, banco.Ler<LoteProducao>(padrao.AutoId).QuantidadeTransportada);
			Assert.Equal(0m, banco.Ler<LoteProducao>(naoPA.AutoId).QuantidadeTransportada);
		}

		[Fact]
		public void PodeFecharCorrida_SemPesagemAberta()
		{
			// A weighing with a tare does not block closing heat 1, but a second one with no tare
			// does.
			banco.Novo<PesagemCorrida>(p => { p.CorridaPesagem = corridas[0]; p.TaraPesagem = 100m; });
			Assert.True(controle.PodeFecharCorrida(corridas[0].AutoId));
			banco.Novo<PesagemCorrida>(p => p.CorridaPesagem = corridas[0]);
			Assert.False(controle.PodeFecharCorrida(corridas[0].AutoId));
		}
	}
}
