using System;
using System.Collections;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.ControleSv
{
	/// <summary>
	/// Classe controladora do Estoque da Produção: lança os documentos de estoque e mantém o
	/// saldo corrente (Movimento.Saldo) de cada almoxarifado e material.
	/// </summary>
	public class ControleEstoqueProducao : TelosControlSv
	{
		public ControleEstoqueProducao(TelosPersistenceBroker pb) : base(pb)
		{}

		/// <summary>
		/// O movimento da ligação corrida-lote e do tipo acompanha a quantidade solicitada da
		/// ligação: é criado ou atualizado.
		/// </summary>
		public void AtualizarMovimento(CorridaLote corridaLote, TipoDocumentoEstoque tipo)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByCorridaLoteDocumento(corridaLote);
			documentos.FilterByTipo(tipo);
			documentos.LoadSet();
			DocumentoEstoqueProducao documento = documentos.CurrentObject;
			Lancar(documento, tipo, corridaLote.QuantidadeSolicitada, DateTime.Now.Date, corridaLote.LoteCorridaLote, corridaLote, null, null);
		}

		/// <summary>Lança a quantidade informada para a ligação corrida-lote.</summary>
		public void AtualizarMovimento(CorridaLote corridaLote, TipoDocumentoEstoque tipo, decimal quantidade)
		{
			Lancar(null, tipo, quantidade, DateTime.Now.Date, corridaLote.LoteCorridaLote, corridaLote, null, null);
		}

		/// <summary>Lança a quantidade atendida pelo lote no item da nota.</summary>
		public void AtualizarMovimento(AtendimentoLote atendimento, TipoDocumentoEstoque tipo)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByAtendimentoLoteDocumento(atendimento);
			documentos.LoadSet();
			DocumentoEstoqueProducao documento = documentos.CurrentObject;
			Lancar(documento, tipo, atendimento.QuantidadeAtendida, DateTime.Now.Date, atendimento.LoteAtendimento, null, atendimento, null);
		}

		/// <summary>Lança a quantidade atendida pela corrida no item da nota, no lote da corrida.</summary>
		public void AtualizarMovimento(AtendimentoCorrida atendimento, TipoDocumentoEstoque tipo)
		{
			CorridasLotes ligacoes = new CorridasLotes(telosPb);
			ligacoes.FilterByCorridaCorridaLote(atendimento.CorridaAtendimento);
			ligacoes.LoadSet();
			CorridaLote ligacao = ligacoes.CurrentObject;

			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByAtendimentoCorridaDocumento(atendimento);
			documentos.LoadSet();
			DocumentoEstoqueProducao documento = documentos.CurrentObject;
			Lancar(documento, tipo, atendimento.QuantidadeAtendida, DateTime.Now.Date, ligacao == null ? null : ligacao.LoteCorridaLote, ligacao, null, atendimento);
		}

		/// <summary>Lança uma quantidade numa data, no almoxarifado e material.</summary>
		public void AtualizarMovimento(Almoxarifado almoxarifado, Material material, TipoDocumentoEstoque tipo, decimal quantidade, DateTime data)
		{
			DocumentoEstoqueProducao documento = new DocumentoEstoqueProducao(telosPb);
			documento.CreateNew();
			documento.AlmoxarifadoDocumento = almoxarifado;
			documento.MaterialMovimento = material;
			Lancar(documento, tipo, quantidade, data, null, null, null, null);
		}

		/// <summary>
		/// Lança o consumo do lote e material da produção, com o tipo informado, na data da produção.
		/// </summary>
		public void AtualizarMovimento(ProducaoGusa producao, int idLote, int idMaterial, int idTipo, decimal quantidade)
		{
			LoteProducao lote = new LoteProducao(telosPb);
			lote.Load(idLote);
			Material material = new Material(telosPb);
			material.Load(idMaterial);
			TipoDocumentoEstoque tipo = new TipoDocumentoEstoque(telosPb);
			tipo.Load(idTipo);

			DocumentoEstoqueProducao documento = new DocumentoEstoqueProducao(telosPb);
			documento.CreateNew();
			documento.AlmoxarifadoDocumento = lote.AlmoxarifadoLote;
			documento.MaterialMovimento = material;
			documento.LoteDocumento = lote;
			documento.ProducaoDocumento = producao;
			Lancar(documento, tipo, quantidade, producao.DataProducao, null, null, null, null);
		}

		/// <summary>Exclui os movimentos lançados para a produção.</summary>
		public void ExcluirMovimentos(ProducaoGusa producao)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByProducaoDocumento(producao);
			Excluir(documentos);
		}

		/// <summary>Saldo do lote no fim do dia.</summary>
		public decimal RecuperarSaldo(LoteProducao lote, DateTime data)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByLoteDocumento(lote);
			return Somar(documentos, null, DateTime.MinValue, data);
		}

		/// <summary>Saldo do almoxarifado e material no fim do dia.</summary>
		public decimal RecuperarSaldo(Almoxarifado almoxarifado, Material material, DateTime data)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByAlmoxarifadoDocumento(almoxarifado);
			documentos.FilterByMaterialMovimento(material);
			return Somar(documentos, null, DateTime.MinValue, data);
		}

		/// <summary>Entradas ("E") ou saídas ("S") do lote no período, os dois dias inclusive.</summary>
		public decimal RecuperarTotal(LoteProducao lote, string natureza, DateTime inicio, DateTime fim)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByLoteDocumento(lote);
			return Somar(documentos, natureza, inicio, fim);
		}

		/// <summary>Entradas ("E") ou saídas ("S") do almoxarifado e material no período, os dois dias inclusive.</summary>
		public decimal RecuperarTotal(Almoxarifado almoxarifado, Material material, string natureza, DateTime inicio, DateTime fim)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByAlmoxarifadoDocumento(almoxarifado);
			documentos.FilterByMaterialMovimento(material);
			return Somar(documentos, natureza, inicio, fim);
		}

		/// <summary>
		/// Soma as quantidades dos documentos do período: só os da natureza informada, ou, sem
		/// natureza, entradas menos saídas.
		/// </summary>
		private decimal Somar(DocumentosEstoqueProducao documentos, string natureza, DateTime inicio, DateTime fim)
		{
			documentos.FilterByFiltroEmpresa(EmpresaCorrente);
			if (inicio != DateTime.MinValue)
				documentos.FilterByData(">=", inicio.Date);
			documentos.FilterByData("<", fim.Date.AddDays(1));
			documentos.LoadSet();
			decimal total = 0;
			foreach (DocumentoEstoqueProducao documento in documentos)
			{
				if (natureza == null)
					total += QuantidadeComSinal(documento);
				else if (Natureza(documento) == natureza)
					total += documento.Quantidade;
			}
			return total;
		}

		/// <summary>A natureza do documento; sem tipo conta como entrada.</summary>
		private static string Natureza(DocumentoEstoqueProducao documento)
		{
			return documento.Tipo == null ? "E" : documento.Tipo.Natureza;
		}

		/// <summary>A quantidade do documento, negativa para saída.</summary>
		private static decimal QuantidadeComSinal(DocumentoEstoqueProducao documento)
		{
			return Natureza(documento) == "S" ? -documento.Quantidade : documento.Quantidade;
		}

		/// <summary>Exclui o movimento do atendimento do lote.</summary>
		public void ExcluirMovimento(AtendimentoLote atendimento)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByAtendimentoLoteDocumento(atendimento);
			Excluir(documentos);
		}

		/// <summary>Exclui o movimento do atendimento da corrida.</summary>
		public void ExcluirMovimento(AtendimentoCorrida atendimento)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByAtendimentoCorridaDocumento(atendimento);
			Excluir(documentos);
		}

		private void Excluir(DocumentosEstoqueProducao documentos)
		{
			documentos.LoadSet();
			ArrayList saldos = new ArrayList();
			foreach (DocumentoEstoqueProducao documento in documentos)
			{
				saldos.Add(new object[] { documento.AlmoxarifadoDocumento, documento.MaterialMovimento });
				if (documento.Movimento != null)
					documento.Movimento.Delete();
				documento.Delete();
			}
			foreach (object[] par in saldos)
				RecalcularSaldos((Almoxarifado)par[0], (Material)par[1]);
		}

		/// <summary>Grava o documento (novo quando null; um documento já gravado guarda a sua data) e recalcula os saldos.</summary>
		private void Lancar(DocumentoEstoqueProducao documento, TipoDocumentoEstoque tipo, decimal quantidade, DateTime data,
			LoteProducao lote, CorridaLote corridaLote, AtendimentoLote atendimentoLote, AtendimentoCorrida atendimentoCorrida)
		{
			if (documento == null)
			{
				documento = new DocumentoEstoqueProducao(telosPb);
				documento.CreateNew();
			}
			documento.Edit();
			if (lote != null)
			{
				documento.AlmoxarifadoDocumento = lote.AlmoxarifadoLote;
				documento.MaterialMovimento = lote.MaterialLote;
				documento.LoteDocumento = lote;
			}
			documento.CorridaLoteDocumento = corridaLote;
			documento.AtendimentoLoteDocumento = atendimentoLote;
			documento.AtendimentoCorridaDocumento = atendimentoCorrida;
			documento.Tipo = tipo;
			if (documento.AutoId == 0)
				documento.Data = data;
			documento.Quantidade = quantidade;
			documento.FiltroEmpresa = EmpresaCorrente;
			documento.Update();
			RecalcularSaldos(documento.AlmoxarifadoDocumento, documento.MaterialMovimento);
		}

		/// <summary>A empresa da sessão, que filtra os documentos.</summary>
		private string EmpresaCorrente { get { return Thread.Session.CustomValue["EmpresaCorrente"].ToString(); } }

		/// <summary>Refaz o saldo corrente de cada documento da empresa, do almoxarifado e material, em ordem de data.</summary>
		private void RecalcularSaldos(Almoxarifado almoxarifado, Material material)
		{
			DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
			documentos.FilterByFiltroEmpresa(EmpresaCorrente);
			documentos.FilterByAlmoxarifadoDocumento(almoxarifado);
			documentos.FilterByMaterialMovimento(material);
			documentos.SortByData();
			documentos.SortByAutoId();
			documentos.LoadSet();
			decimal saldo = 0;
			foreach (DocumentoEstoqueProducao documento in documentos)
			{
				saldo += QuantidadeComSinal(documento);
				MovimentoEstoque movimento = documento.Movimento;
				if (movimento == null)
				{
					movimento = new MovimentoEstoque(telosPb);
					movimento.CreateNew();
				}
				movimento.Edit();
				movimento.Saldo = saldo;
				movimento.Update();
				if (documento.Movimento == null)
				{
					documento.Edit();
					documento.Movimento = movimento;
					documento.Update();
				}
			}
		}
	}
}
