using System;
using System.Collections;
using Telos.Server.Control;
using Telos.Server.Persistence;
using Telos.Context;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	/// <summary>
	/// Classe controladora Da Produção
	/// </summary>
	public class ControlesGerais:TelosControlSv
	{	
		public ControlesGerais(TelosPersistenceBroker pb) : base(pb)
		{}

		/// <summary>
		/// Método Responsável por verificar se existe configuração de produção
		/// </summary>
		/// <returns>Existe Configuração de Produção</returns>
		public bool ExisteConfiguracaoProducao()
		{
			ConfiguracaoProducao config  = new ConfiguracaoProducao(telosPb);
			// The company key comes from the session's custom hashtable; if "EmpresaCorrente" is
			// absent, ToString throws on null.
			config.EmpresaConfiguracao = ((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
			return config.Exists();
		}

		/// <summary>
		/// Método Responsável por Buscar a configuração de produção
		/// </summary>
		/// <returns>Configuração de produção</returns>
		public ConfiguracaoProducao LeConfiguracaoProducao()
		{
			ConfiguracaoProducao config  = new ConfiguracaoProducao(telosPb);
			config.EmpresaConfiguracao = ((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
			config.Load();
			return config;
		}

		/// <summary>
		/// Método Resonpsavel por dar Baixa na Corrida
		/// </summary>
		/// <param name="corrida">Corrida a ser Baixada</param>
		/// <param name="Qtd">Peso ou Qtd utilizada.</param>
		public void BaixadePedido(Corrida corrida, decimal Qtd)
		{
			// A quantity equal to the balance is allowed and leaves a balance of zero; anything
			// larger raises instead of going negative.
			if (corrida.SaldoALancar >= Qtd)
			{
				corrida.Edit();
				corrida.SaldoALancar -= Qtd;
				corrida.Update();
			}
			else
			{
				Thread.Exception.Raise("ControlesGerais", (int)eException.QtdSolicitadaMaior);
				throw new System.Exception(Thread.Exception.FullDescription);	
			}							
		}

		/// <summary>
		/// Método Responsável por dar Baixa no Pedido
		/// </summary>
		/// <param name="lote">Lote a ser baixado</param>
		/// <param name="Qtd">Qtd ou Peso a ser baixado.</param>
		public void BaixadePedido(LoteProducao lote,decimal Qtd)
		{
			try
			{
				//Faz a leitura da configuração de produção.
				ConfiguracaoProducao config = new ConfiguracaoProducao(telosPb);
				config.EmpresaConfiguracao = ((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
				config.Load();

				// A lot that passes the balance check is changed only when the settings use "NFS"
				// balance control; with any other setting the call does nothing.
				if((lote.SaldodoLote >= Qtd))
				{
					//Se couber atualiza o saldo do lote
					if (config.ControleSaldoLote == "NFS")
					{
						lote.Edit();
						// Shipped weight and balance move by the same amount, so their sum stays
						// constant.
						lote.PesoExpedido += Qtd;
						lote.SaldodoLote -= Qtd;
						lote.Update(true);
					}
				}
				
				else
				{
					// This exception is caught by the handler below and raised again as a
					// formatted message, so callers always get the wrapped text.
					Thread.Exception.Raise("ControlesGerais", (int)eException.QtdSolicitadaMaior);
					throw new System.Exception(Thread.Exception.FullDescription);	
				}
			
			} 
				//Pega o erro e mostra
			catch (System.Exception e)
			{
				Thread.Exception.Raise("ControlesGerais", (int)eException.MensagemFormato, e.Message);
				throw new System.Exception(Thread.Exception.FullDescription);
			}		
	
		}
		/// <summary>
		/// Métpodo responsavel por vrificar se existe lote selecionando os dados informados
		/// </summary>
		/// <param name="idProduto">AutoId do Produto</param>
		/// <param name="idAlmoxarifado">AutoId do Almoxarifado</param>
		/// <returns>True se exitir, false se não.</returns>
		public bool VerificaLoteViaProdutoxAlmoxarifado(int idProduto, int idAlmoxarifado)
		{
			LotesProducao loteProducao = new LotesProducao(telosPb);
			Material produto = new Material(telosPb);
			// Returns false at once when the product or the warehouse is not found, without
			// running a query.
			if (produto.Exists(idProduto))
				loteProducao.FilterByMaterialLote(produto);
			else
				return false;

			Almoxarifado almoxarifado = new Almoxarifado(telosPb);
			if (almoxarifado.Exists(idAlmoxarifado))
				loteProducao.FilterByAlmoxarifadoLote(almoxarifado);
			else
				return false;

			loteProducao.LoadSet();
			return loteProducao.HasObjects;
		}
	}
}
