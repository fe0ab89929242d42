using System;
using Telos.Context;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	/// <summary>
	/// Classe Controladora da Tabela de Frete
	/// </summary>
	public class ControleTabelaFrete:TelosControlSv
	{
		/// <summary>
		/// Pacote de Mensagens de Erro
		/// </summary>
		private const string PACOTE_MENSAGENS_ERRO = "ControleTabelaFrete";

		/// <summary>
		/// Construtor
		/// </summary>
		/// <param name="pb">Broker</param>
		public ControleTabelaFrete(TelosPersistenceBroker pb) : base(pb)
		{}

		/// <summary>
		/// Retorna o Preço do Frete de acordo com a Tabela de Frete.
		/// </summary>
		/// <param name="idTabelaFrete">Id da Tabela do Frete</param>
		/// <returns>Valor Frete</returns>
		public Decimal LePrecoFrete(int idTabelaFrete)
		{
			TabelaFrete tabFrete = new TabelaFrete(telosPb);
			//Verfica se a tabela de frete enviada existe.
			if (tabFrete.Exists(idTabelaFrete))
				//Retorna o Valor do Frete
				return tabFrete.ValorFrete;
			else
			    //retorna zero para não gerar erro
				return 0;
		}

		/// <summary>
		/// Retorna o Código da tabela de frete de acordo com o ID do Produto e do fornecedor.
		/// </summary>
		/// <param name="idProduto">Id do Produto</param>
		/// <param name="idFornecedor">Id do Fornecedor</param>
		/// <returns>Código Frete</returns>
		public string LeCodigoFrete(int idProduto, int idFornecedor)
		{
			TabelasFretes tabelaFrete  = new TabelasFretes(telosPb);
			Credor credor = new Credor(telosPb);
			Material produto  = new Material (telosPb);
			
			// If either the supplier or the product is not found, no search runs and an empty code
			// comes back.
			if (credor.Exists(idFornecedor) && produto.Exists(idProduto))
			{
				//Pesquisando o código da tabela de Frete de acordo com o Produto e Fornecedor;
				tabelaFrete.FilterByFornecedor(credor);
				tabelaFrete.FilterByProduto(produto);
				// The set is sorted by effective date with the flag true, and the first object is
				// taken as the code.
				tabelaFrete.SortByDataVigencia(true);
				tabelaFrete.LoadSet();

				if (tabelaFrete.ObjectsCount > 0)
					return tabelaFrete.CurrentObject.EKey;
			}

			// An empty string means no table was found for this product and supplier pair.
			return "";
		}

	}
}
