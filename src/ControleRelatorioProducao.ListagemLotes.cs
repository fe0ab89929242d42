using System;
using System.Data;

using Telos.Server.Control;
using Telos.Server.Persistence;
using Telos.Context;

using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	/// <summary>
	/// Classe controladora dos Relatórios da produção ralreTro   
	/// </summary>
	public partial class ControleRelatorioProducao : TelosControlSv
	{				
		
		/// <summary>
		/// Método responsável por gerar os listado de lotes de produção
		/// </summary>
		/// <param name="idLote">Id do lote</param>
		/// <param name="idMaterial">Id do material</param>
		/// <returns>DataSet de Lotes com os dados de  corrida filtrados pelos paramentros informados</returns>
		public DataSet GerarListagemLotes(int idLote, int idMaterial)
		{
			
			//Monta o DataSet com os dados da pesquisa
			DataSet reportDataSet = new DataSet("ListagemLotes");
			DataTable tabelaLotes = TabelaListagemLote();
			DataTable tabelaCorridas = TabelaListagemCorridaLote();

			LotesProducao	 lotesProducao = new LotesProducao(telosPb);
			FaixasFixasLote	 faixasFixasLote = new FaixasFixasLote(telosPb);
			Material	 materialSelect = new Material(telosPb);
			CorridasLotes corridaLotes = new CorridasLotes(telosPb);
			FaixasLote faixasLote = new FaixasLote	(telosPb);
			
			// Zero in either argument means no filter on that field, so passing 0 and 0 lists
			// every lot.
			if (idLote != 0)
			{
				lotesProducao.FilterByAutoId(idLote);
			}
			if (idMaterial != 0)
			{
				// The material must be loaded before it is used as a filter, since only the id is
				// set here.
				materialSelect.AutoId = idMaterial;
				materialSelect.Load();
				lotesProducao.FilterByMaterialLote(materialSelect);
			}
			
			lotesProducao.LoadSet();
			string elementosFixos = "";
			string mediasCalculadas = "";
			// Corridas go into a separate table with no direct relation to the lot row; they are
			// linked only by the lot AutoId written in each corrida row.
			foreach (LoteProducao loteProducao in lotesProducao)
			{
				DataRow rowLote = tabelaLotes.NewRow();
				//Setando os dados do Lote
				rowLote["AutoId"] = loteProducao.AutoId;
				rowLote["CodigoLote"] = loteProducao.NumeroLote;
				rowLote["MaterialLote"] = loteProducao.MaterialLote.PsFormat();
				rowLote["PesoMaximo"] = loteProducao.PesoMaximo;
				rowLote["PesoLote"] = loteProducao.PesoLote;
				rowLote["PesoExpedido"] = loteProducao.PesoExpedido;
				rowLote["PesoTransferido"] = loteProducao.PesoTransferidoLotes;
				rowLote["SaldoLote"] = loteProducao.SaldodoLote;
				rowLote["Embarque"] = loteProducao.QuantidadeTransportada;

				//pega os dados do loteFaixaFixa
				faixasFixasLote.Clear();
				faixasFixasLote.FilterByLoteFaixaFixa(loteProducao);
				faixasFixasLote.SortByAutoId();
				faixasFixasLote.LoadSet();
				// Reset for each lot so the text does not pile up from the previous lot; a lot
				// with no fixed ranges still shows the label alone.
				elementosFixos = "Faixa do Lote:";
				foreach (FaixaFixaLote faixaFixa in faixasFixasLote)
				{
					// Each element adds a fragment such as "(C- Min: 0.1 Max: 0.3) ", in AutoId
					// order.
					elementosFixos += "(" + faixaFixa.ElementoQuimico.Codigo + "- Min: " + faixaFixa.Minima.ToString() + " Max: " + faixaFixa.Maximo.ToString() + ") ";
				}

				rowLote["FaixasLote"] = elementosFixos;

				//pega os dados do loteFaixa
				faixasLote.Clear();
				faixasLote.FilterByLoteFaixa(loteProducao);
				faixasLote.SortByAutoId();
				faixasLote.LoadSet();
				// Computed ranges also carry the mean, for example "(C- Min: 0.1 Média: 0.2 Max:
				// 0.3) ".
				mediasCalculadas = "Faixa Calculada do Lote:";
				foreach (FaixaLote faixalote in faixasLote)
				{
					mediasCalculadas += "(" + faixalote.ElementoQuimicoFaixaLote.Codigo + "- Min: " + faixalote.MinimoLote.ToString() + " Média: " + faixalote.MediaElemento.ToString() + " Max: " + faixalote.MaximoLote.ToString() + ") ";
				}

				rowLote["MediasLote"] = mediasCalculadas;
				
				//pega os dados da corrida
				corridaLotes.Clear();
				corridaLotes.FilterByLoteCorridaLote(loteProducao);
				corridaLotes.LoadSet();
				
				foreach (CorridaLote item in corridaLotes)
				{
					DataRow rowCorrida = tabelaCorridas.NewRow();
					
					// This is the lot id rather than the corrida id, which is what lets the report
					// group corridas under their lot.
					rowCorrida["AutoId"] = item.LoteCorridaLote.AutoId;
					rowCorrida["DescCorrida"] = item.CorridaCorridaLote.PsFormat();
					rowCorrida[QUANTIDADE] = item.QuantidadeSolicitada;
					
					tabelaCorridas.Rows.Add(rowCorrida);
				}
				
				// The lot row is added only after its corridas, so both tables keep the order of
				// the lot set.
				tabelaLotes.Rows.Add(rowLote);
			}
			
				// Table order matters to consumers that read by index: lots first, corridas
				// second.
				reportDataSet.Tables.Add(tabelaLotes);
				reportDataSet.Tables.Add(tabelaCorridas);

				return reportDataSet;
		}
		
		/// <summary>
		/// Método privado responsável por Criar a tabela para listagem do lote
		/// </summary>
		/// <returns>Um DataTable com as colunas do lote criadas</returns>
		private DataTable TabelaListagemLote()
		{
			// The table name is kept as spelled, since report bindings may look it up by name.
			DataTable resultTable = new DataTable("Resutl");

			resultTable.Columns.Add("AutoId", System.Type.GetType("System.Int32"));
			resultTable.Columns.Add("CodigoLote", System.Type.GetType("System.Int32"));
			resultTable.Columns.Add("MaterialLote", System.Type.GetType("System.String")); 
			resultTable.Columns.Add("PesoMaximo", System.Type.GetType("System.Decimal"));
			resultTable.Columns.Add("PesoLote", System.Type.GetType("System.Decimal"));
			resultTable.Columns.Add("PesoExpedido", System.Type.GetType("System.Decimal"));
			resultTable.Columns.Add("PesoTransferido", System.Type.GetType("System.Decimal"));
			resultTable.Columns.Add("SaldoLote", System.Type.GetType("System.Decimal"));
			resultTable.Columns.Add("Embarque", System.Type.GetType("System.Decimal"));
			resultTable.Columns.Add("FaixasLote", System.Type.GetType("System.String"));
			resultTable.Columns.Add("MediasLote", System.Type.GetType("System.String"));
				
			return resultTable;
		}

		/// <summary>
		/// Método privado responsável por criar a tabela para listagem da Corrida
		/// </summary>
		/// <returns>Um DataTable com as colunas da corrida criadas</returns>
		private DataTable TabelaListagemCorridaLote()
		{
			DataTable resultTable = new DataTable("CorridaLote");
			resultTable.Columns.Add("AutoId", System.Type.GetType("System.Int32"));
			resultTable.Columns.Add("DescCorrida", System.Type.GetType("System.String"));
			// The shared constant keeps the column name and the row assignment in step.
			resultTable.Columns.Add(QUANTIDADE, System.Type.GetType("System.Decimal"));
			
			return resultTable;
		}

	}
}
