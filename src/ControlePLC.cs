using System;
using System.Collections;
using System.Data;
using System.IO;
using Telos.Context;
using Telos.Server.Persistence;
using Telos.Server.Control;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	/// <summary>
	/// Builds one in-memory table of controller values per element and lot, filled from the daily
	/// text exports and handed to GerarProducaoSistema.
	/// </summary>
	public class ControlePLC : TelosControlSv
	{	
		const string Campo_Elemento = "Elemento";
		const string Campo_Lote = "Lote";
		const string Campo_Valor = "Valor";
		const string Campo_Carga = "Carga";
        
		/// <summary>
		/// Reused across loop iterations; always reassigned by the Find or NewRow step before it is
		/// written.
		/// </summary>
		private DataRow row = null;
		private DataSet dset = new DataSet();
		private DataTable tabela = new DataTable("ProducaoPLC");
		private DateTime dataProducao;
			
		public ControlePLC(TelosPersistenceBroker pb) : base(pb)
		{
			//	cria a tabela para criar na tabela os valores vindos de cada arquivoPLC gerado
			tabela.Columns.Add(Campo_Elemento);
			tabela.Columns.Add(Campo_Lote);
			tabela.Columns.Add(Campo_Valor);
			tabela.Columns.Add(Campo_Carga);
			// The key is element plus lot, so every read of the same pair adds to a single row
			// instead of adding duplicates.
			tabela.PrimaryKey = new DataColumn[]  {tabela.Columns[Campo_Elemento], tabela.Columns[Campo_Lote]};
		}
        
		/// <summary>
		/// Lê os arquivos PLC da data informada e acumula os valores de cada elemento.
		/// </summary>
		/// <param name="dataStart">DateTime</param>
		/// <param name="geraprod">bool</param>
		/// <param name="geraperf">bool</param>
		public void GeraProducaoPLC (DateTime dataStart, bool geraprod, bool geraperf)
		{		
			ConfiguracaoProducao Config = new ConfiguracaoProducao(telosPb);
			ArquivosTXT ArquivosTXT = new ArquivosTXT(telosPb);
			ElementosPLC ElementosPLC = new ElementosPLC(telosPb);

			Config.EmpresaConfiguracao = ((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
			Config.Load();
			dataProducao = dataStart;

			// The first seven lines of each export are skipped; the element name is checked
			// against the seventh line and values start on the eighth.
			int SaltoLinha = 7;
			decimal ValorElemento = new decimal(0);
			string line = "";
			string elemento = "";
			string TipoCarga = "";

			// Day and month carry no leading zero and the year keeps its last two digits, so 5
			// March 2024 gives "_5_3_24".
			string Extensao =  "_" + dataStart.Day.ToString() + "_" + dataStart.Month.ToString() + "_" + dataStart.Year.ToString().Substring(2,2);

			// This replaces the collection built above; it is empty unless both flags are true.
			ArquivosTXT = PegarArquivos(geraperf,geraprod);

			if (!Config.CaminhoArquivoPLC.Equals(""))
			{
				foreach(ArquivoTXT arquivo in ArquivosTXT)
				{
					// The export is reopened once for each element, so every element reads the
					// file from the top.
					ElementosPLC = PegarElementos(arquivo);
					foreach(ElementoPLC elem in  ElementosPLC)
					{					
						using (StreamReader arq = new StreamReader(Config.CaminhoArquivoPLC + arquivo.TituloArquivo + Extensao + ".txt"))
						{
							//	Calcula o número de linhas ignoradas no arquivo PLC para não ler os dados errados.
							for (int i=0;i<SaltoLinha;i++ )
							{
								line = arq.ReadLine();
							}
                        
							//	Testa se o primeiro elemnto do arquivo PLC é o mesmo que está cadastrado desta forma pode não pode ser o mesmo elemento
							elemento = line.Substring(elem.ColunaInicial, elem.ColunaFinal - elem.ColunaInicial);
							// A file whose header at that position does not match the registered
							// name adds nothing for this element.
							if (elemento==elem.NomeElemento)
							{
								//	Faz a leitura das linhas no arquivoPLC até Chegar ao Fim do Arquivo.
								while (line != null)
								{
									//	Pega o Valor correspondente ao elemento cadastrado para este arquivoPLC
									line = arq.ReadLine();
									if (line == null) break;
									// Convert.ToInt32 throws on blank or non-numeric text, so one
									// bad data line stops the whole run.
									ValorElemento = (Convert.ToInt32(line.Substring(elem.ColunaInicial, elem.ColunaFinal - elem.ColunaInicial)));

									//	Adiciona uma nova Linha na tabela
									row = tabela.Rows.Find(new object[] {elem.NomeElemento,elem.LoteElemento});
									bool novaLinha = row == null;
									if (novaLinha)
									{
										row = tabela.NewRow();
										// A new row starts at zero so the addition below also
										// works on the first value.
										row[Campo_Valor] = 0;
									}
							
									if (line!=null)
									{
										// A linha caso não exista na tabela será criada
										row[Campo_Elemento]=elem.NomeElemento;
										row[Campo_Lote]=elem.LoteElemento;
										row[Campo_Valor]=Convert.ToDecimal(row[Campo_Valor])+ValorElemento;
                              
										if (elem.AbaCarvao) {TipoCarga="C";}
										else if (elem.AbaMinerio) {TipoCarga="M";}									
										else if (elem.AbaFundente) {TipoCarga="F";}
										else {TipoCarga="";}
										row[Campo_Carga]=TipoCarga;
										// Rows are added only after their fields are set, because
										// Add needs a non-null key.
										if (novaLinha) tabela.Rows.Add(row);									
									}
								}
						
							} 			
						}
					}
					//	Adiciona as informações da tabela no dset.
					if (!dset.Tables.Contains(tabela.TableName))
						dset.Tables.Add(tabela);			
				}				
				
				//	Grava os Valores na Tabela de Produção criando a remessa em cada folha.							
				GerarProducaoSistema(this.dset);
			}
			else
			{
				throw new Exception("O Diretório de Criação do Arquivo de Remessa não foi informado!");
			}
			
		}

		private ElementosPLC PegarElementos(ArquivoTXT arquivo)
		{
			//	retorna os elementos vinculados ao arquivo
			ElementosPLC list = new ElementosPLC(telosPb);
			list.FilterByArquivoElemento(arquivo);
			list.LoadSet();
			
			// An empty collection when nothing is linked.
			return list;
		}


		private ArquivosTXT PegarArquivos (bool geraperf, bool geraprod)
		{
			//	Retorna os arquivos que pertencem aquela configuração 
			ArquivosTXT list = new ArquivosTXT(telosPb);
						
			if (geraperf==true)
			{
				if (geraprod==true)
				{
					list.LoadSet();
				}
			}	
			
			// An empty collection when nothing was loaded, including when either flag is false.
			return list;
		}

		public void GerarProducaoSistema(DataSet dset)
		{
			//	Uma Carga na produção do dia importado, com a remessa de cada linha na folha indicada
			if (!dset.Tables.Contains(tabela.TableName))
				return;
			ProducoesGusa producoes = new ProducoesGusa(telosPb);
			producoes.FilterByEmpresaProducao(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"]);
			producoes.FilterByDataProducao(dataProducao.Date);
			producoes.LoadSet();
			if (!producoes.HasObjects)
				throw new Exception("Não existe Produção cadastrada para o dia " + dataProducao.ToString("dd/MM/yyyy") + "!");

			Carga carga = new Carga(telosPb);
			carga.CreateNew();
			carga.ProducaoCarga = producoes.CurrentObject;
			carga.CargaInicial = 1;
			carga.CargaFinal = 1;
			carga.Update();

			foreach (DataRow linha in dset.Tables[tabela.TableName].Rows)
			{
				LoteProducao lote = new LoteProducao(telosPb);
				lote.NumeroLote = linha[Campo_Lote].ToString();
				lote.Load();
				decimal valor = Convert.ToDecimal(linha[Campo_Valor]);
				switch (linha[Campo_Carga].ToString())
				{
					case "C":
						CargaCarvao carvao = new CargaCarvao(telosPb);
						carvao.CreateNew();
						carvao.CargaCargaCarvao = carga;
						carvao.LoteCargaCarvao = lote;
						carvao.Quantidade = valor;
						carvao.FinoCarvao = valor;
						carvao.Update();
						break;
					case "M":
						CargaMinerio minerio = new CargaMinerio(telosPb);
						minerio.CreateNew();
						minerio.CargaCargaMinerio = carga;
						minerio.LoteCargaMinerio = lote;
						minerio.MaterialCargaMinerio = lote.MaterialLote;
						minerio.QuantidadeCargaMinerio = valor;
						minerio.FinoMinerio = valor;
						minerio.Update();
						break;
					case "F":
						CargaMateriaPrimaFundente fundente = new CargaMateriaPrimaFundente(telosPb);
						fundente.CreateNew();
						fundente.CargaMatFund = carga;
						fundente.LoteCargaMatPrimFund = lote;
						fundente.MaterialCargaMatPrimFund = lote.MaterialLote;
						fundente.Quantidade = valor;
						fundente.FinosMatPrim = valor;
						fundente.Update();
						break;
				}
			}
		}
	}
}
