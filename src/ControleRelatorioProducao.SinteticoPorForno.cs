/*
 * Builds a two-table DataSet summarising pig-iron production and material consumption per furnace
 * for the current company over a date range, optionally restricted to one furnace. The productions
 * are walked twice. The first pass sums each furnace's output. The second pass loads each
 * production's charcoal, ore, flux and treatment charges and merges them into one row per furnace
 * and material heading, keyed by furnace and description. Each per-unit column divides the row's
 * running total by that furnace's period output, and the second table repeats those output totals
 * per furnace.
 */
using System;
using System.Data;
using Telos.Context;
using Telos.Server;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using System.Collections;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	public partial class ControleRelatorioProducao : TelosControlSv
	{
		/// <summary>
		/// Callers must pass periodoinicio as a boxed DateTime and forno as a boxed int, because
		/// both are unboxed directly. periodofim is converted, but it is also cast when it is used
		/// as a filter.
		/// </summary>
		public DataSet RelatorioProducaoGusa_Sintetico(Object periodoinicio, Object periodofim, Object forno)
		{
			DataSet retorno= new DataSet();

			// Consumption table: one row per furnace and material heading, with real and gross
			// totals and their per-unit values.
			DataTable Table=new DataTable(TABELA_RESULT);
			// Production table: one row per furnace with its summed output, so the per-unit
			// figures can be checked against it.
			DataTable Table2 = new DataTable("Gusa");


			Empresa objEmpresa=new Empresa(telosPb);
			// The company key is read from the session's custom Hashtable, so a session without
			// "EmpresaCorrente" fails here.
			objEmpresa.LoadByEKey(((Hashtable)this.Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
			ConfiguracoesProducao objConfigProducoes = new ConfiguracoesProducao(telosPb);

			objConfigProducoes.FilterByEmpresaConfiguracao(((Hashtable)this.Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
			objConfigProducoes.LoadSet();

			// Only the current (first loaded) configuration is used. Its flag decides whether
			// charcoal gross consumption adds separately weighed fines.
			bool verifFinos = objConfigProducoes.CurrentObject.PesagemFinos;

			#region Estrutura da Tabela Produtividade Fornos
			// Columns are added without a type, so they are string columns. Every running total is
			// therefore re-parsed with Convert.ToDecimal before it is added to.
			Table.Columns.Add("Codigo");
			Table.Columns.Add("Descricao");
			Table.Columns.Add(COLUNA_CONSUMOREAL);
			Table.Columns.Add("Forno");
			Table.Columns.Add("CodForno");
			Table.Columns.Add("Unidade");
			Table.Columns.Add(COLUNA_CONSUMOREALESPEC);
			Table.Columns.Add("ConsumoBruto");
			Table.Columns.Add("ConsumoBrutoEspec");

			#endregion

			#region Montagem da tabela do Consumo Geral
			//colunas que identificam a linha de forma unica na tabela
			DataRow Linha;
			PesagensFinos objPF;
			PelsaZa.SGE.Siderurgia.Entidade.ProducoesGusa objProducoesGusa;
			PelsaZa.SGE.Entidade.Forno objForno;
			PelsaZa.SGE.Siderurgia.Entidade.Cargas objCargas;
			PelsaZa.SGE.Siderurgia.Entidade.CargasCarvao objCarvao;
			PelsaZa.SGE.Siderurgia.Entidade.CargasMinerios objMinerio;
			PelsaZa.SGE.Siderurgia.Entidade.CargasMateriasPrimasFundentes objMatPrimFund;
			PelsaZa.SGE.Siderurgia.Entidade.TratamentosCargas objCargTrat;
			// The composite key lets Rows.Find return the existing row for a furnace and heading,
			// which is how later productions of the same furnace merge into one row.
			Table.PrimaryKey=new DataColumn [] {Table.Columns["Forno"], Table.Columns["Descricao"] };

			#endregion

			#region Estrutura da tabela de Producao

			Table2.Columns.Add("TotalPeriodo");
			Table2.Columns.Add("Forno");
			// Keyed by furnace alone, so each furnace gets one output row.
			Table2.PrimaryKey=new DataColumn [] {Table2.Columns["Forno"] };



			#endregion

			#region Definicao dos objetos que sera utilizado

			objPF = new PesagensFinos(telosPb);

			objProducoesGusa = new PelsaZa.SGE.Siderurgia.Entidade.ProducoesGusa(telosPb);
			objProducoesGusa.FilterByEmpresaProducao(objEmpresa);
			objProducoesGusa.FilterByDataProducao(">=", (DateTime)periodoinicio );
			
			DateTime prodfim = System.Convert.ToDateTime(periodofim);
			
			// An end date equal to DateTime(1,1,1) means open-ended, and then no upper bound
			// filter is applied.
			if(!prodfim.Equals(new DateTime(1,1,1)))
			{
				objProducoesGusa.FilterByDataProducao("<=", (DateTime)periodofim );
			}
			
			// Zero means all furnaces. Any other value loads that furnace and restricts the
			// productions to it.
			if( (int)forno != 0 )
			{
				objForno = new Forno(telosPb);
				objForno.Load((int)forno);
				objProducoesGusa.FilterByFornoProducao(objForno);
			}

			objCargas = new PelsaZa.SGE.Siderurgia.Entidade.Cargas(telosPb);
			objCarvao = new PelsaZa.SGE.Siderurgia.Entidade.CargasCarvao(telosPb);
			objMinerio = new PelsaZa.SGE.Siderurgia.Entidade.CargasMinerios(telosPb);
			objMatPrimFund = new PelsaZa.SGE.Siderurgia.Entidade.CargasMateriasPrimasFundentes(telosPb);
			objCargTrat = new PelsaZa.SGE.Siderurgia.Entidade.TratamentosCargas(telosPb);

			#endregion

			#region Varredura das tabelas de acordo com o forno
			objProducoesGusa.SortByFornoProducao();
			// Sorting by furnace groups each furnace's productions together in both passes.
			objProducoesGusa.LoadSet();
			// Output of each furnace in the period: every per-unit figure divides the furnace's
			// accumulated consumption by it.
			Hashtable producaoPorForno = new Hashtable();
			foreach(PelsaZa.SGE.Siderurgia.Entidade.ProducaoGusa objItemProdutividade in objProducoesGusa)
				producaoPorForno[objItemProdutividade.FornoProducao.AutoId] = Convert.ToDecimal(producaoPorForno[objItemProdutividade.FornoProducao.AutoId]) + objItemProdutividade.ProducaoTotal;
			// The set is moved back to its first object before it is walked again, and MoveFirst
			// is skipped when the set is empty.
			if(objProducoesGusa.HasObjects) objProducoesGusa.MoveFirst();

			foreach(PelsaZa.SGE.Siderurgia.Entidade.ProducaoGusa objItemProdutividade in objProducoesGusa)
			{
				// Always present, because the first pass added an entry for every furnace in the
				// set.
				decimal producaoForno = (decimal)producaoPorForno[objItemProdutividade.FornoProducao.AutoId];
				// Materials of this production whose weighed fines are already in a merged row.
				Hashtable finosContados = new Hashtable();
				// Charges are never loaded. The filtered Cargas object is passed into the four
				// material filters so that each one selects only this production's charges.
				objCargas.Clear();
				objCargas.FilterByProducaoCarga(objItemProdutividade);

				objCarvao.Clear();
				objCarvao.FilterByCargaCargaCarvao(objCargas);
				objCarvao.LoadSet();

				objMinerio.Clear();
				objMinerio.FilterByCargaCargaMinerio(objCargas);
				objMinerio.LoadSet();

				objMatPrimFund.Clear();
				objMatPrimFund.FilterByCargaMatFund(objCargas);
				objMatPrimFund.LoadSet();

				objCargTrat.Clear();
				objCargTrat.FilterByCargaTratada(objCargas);
				objCargTrat.LoadSet();

				// Both lookups take the furnace from the production, so a production without
				// charcoal charges is reported too. The row for cubic metres is the one checked
				// for null, and it is assumed that the kilogram row is present whenever the
				// cubic-metre row is.
				DataRow row=Table.Rows.Find(new object [] {objItemProdutividade.FornoProducao.AutoId, objConfigProducoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao});
				DataRow rowKg=Table.Rows.Find(new object [] {objItemProdutividade.FornoProducao.AutoId, objConfigProducoes.CurrentObject.CodigoCarvaoKilograma.Descricao});
				
				// Per-production sums of charcoal weight, volume and their fines, each charge
				// rounded to 4 places before it is added.
				Decimal TOTALPESOFINOS = 0;
				Decimal TOTALPESO = 0;
				Decimal TOTALM3 = 0;
				Decimal TOTALM3FINOS = 0;
				Decimal QUANT_FINOS = 0;
				Decimal QUANT_M3 = 0;

				foreach(PelsaZa.SGE.Siderurgia.Entidade.CargaCarvao objItemCarvao in objCarvao)
				{
					TOTALPESOFINOS += Decimal.Round(objItemCarvao.FinoCarvao,4);
					TOTALPESO += Decimal.Round(objItemCarvao.Quantidade,4);
					TOTALM3 += Decimal.Round(objItemCarvao.QuantidadeMetro,4);
					TOTALM3FINOS += Decimal.Round(objItemCarvao.FinoM3,4);
				}
				// MoveFirst rewinds the charcoal charges; the production and furnace below are
				// read from the production itself.
				objCarvao.MoveFirst();		

				// No merged row yet for this furnace, so the kilogram and cubic-metre rows are
				// created together.
				if(row == null)											
				{
					Linha = Table.NewRow();
					Linha.BeginEdit();
					Linha["Descricao"] = objConfigProducoes.CurrentObject.CodigoCarvaoKilograma.Descricao;
					Linha[COLUNA_CONSUMOREAL] = Decimal.Round(TOTALPESO,4);

					if(producaoForno!=0)
					{
						// For example, 1800 KG over a furnace output of 900 gives 2. When the
						// output is zero the value is stored as 0 instead of dividing.
						Linha[COLUNA_CONSUMOREALESPEC] = Decimal.Round(System.Convert.ToDecimal(Linha[COLUNA_CONSUMOREAL]) / producaoForno,4);
					}
					else
					{
						Linha[COLUNA_CONSUMOREALESPEC] = Decimal.Round(0,4);
					}

					Linha["CodForno"] = objItemProdutividade.FornoProducao.Descricao;
					Linha["Forno"] = objItemProdutividade.FornoProducao.AutoId;
					Linha["Unidade"] = "KG";

					// Without fines weighing, gross consumption is the fines recorded on the
					// charcoal charges themselves.
					if (!verifFinos)			
					{
						//coluna de consumo bruto
						Linha["ConsumoBruto"] = Decimal.Round(TOTALPESOFINOS,3);
					}
					else
					{
						Materiais objMateriaisFinos = new Materiais(telosPb);
						objMateriaisFinos.FilterByDescricao(objConfigProducoes.CurrentObject.CodigoCarvaoKilograma.Descricao);
						objMateriaisFinos.LoadSet();

						// Cleared first, as the ore and flux lookups do, so no earlier filter
						// carries into this one.
						objPF.Clear();
						objPF.FilterByProducaoPesagem(objItemProdutividade);
						// The weighing is looked up for this production and for the material whose
						// description matches the configured kilogram charcoal.
						objPF.FilterByMaterialPesagem(objMateriaisFinos.CurrentObject);

						objPF.LoadSet();
						if (objPF.HasObjects)
						{
							// Only the current weighing object is read. QUANT_M3 is kept for the
							// cubic-metre row below, and both stay 0 when there is no weighing.
							QUANT_FINOS = objPF.CurrentObject.QuantidadeFinos;
							QUANT_M3 = objPF.CurrentObject.QuantidadeM3;
						}
						
						Linha["ConsumoBruto"] = QUANT_FINOS + Decimal.Round(TOTALPESOFINOS,3);

					}
										
					if (producaoForno!=0)
					{
						Linha["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(Linha["ConsumoBruto"])/producaoForno,4);
					}
					else
					{
						Linha["ConsumoBrutoEspec"] = Decimal.Round(0,4);
					}

					Linha.EndEdit();
					Table.Rows.Add(Linha);


					Linha = Table.NewRow();
					Linha.BeginEdit();
					Linha["Descricao"] = objConfigProducoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao;
					// The volume is rounded to 3 places, while the weight above is rounded to 4.
					Linha[COLUNA_CONSUMOREAL] = Decimal.Round(TOTALM3,3);
					
					if(producaoForno!=0)
					{
						Linha[COLUNA_CONSUMOREALESPEC] = Decimal.Round(System.Convert.ToDecimal(Linha[COLUNA_CONSUMOREAL]) / producaoForno,4);
					}
					else
					{
						Linha[COLUNA_CONSUMOREALESPEC] = Decimal.Round(0,4);
					}

					Linha["CodForno"] = objItemProdutividade.FornoProducao.Descricao;
					Linha["Forno"] = objItemProdutividade.FornoProducao.AutoId;
					Linha["Unidade"] = "M3";

					if (!verifFinos)		
					{
						Linha["ConsumoBruto"] = Decimal.Round(TOTALM3FINOS,4);
					}
					else
					{
						Materiais objMateriaisM3 = new Materiais(telosPb);
						objMateriaisM3.FilterByDescricao(objConfigProducoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao);
						objMateriaisM3.LoadSet();
						// QUANT_M3 comes from the weighing found for the kilogram material above,
						// not from a lookup on the cubic-metre material.
						Linha["ConsumoBruto"] = QUANT_M3 + Decimal.Round(TOTALM3FINOS,4);

					}
					
					if (producaoForno!=0)
					{
						Linha["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(Linha["ConsumoBruto"])/producaoForno,4);
					}
					else
					{
						Linha["ConsumoBrutoEspec"] = Decimal.Round(0,4);
					}
					
					Linha.EndEdit();
					Table.Rows.Add(Linha);

				}	
				else
				{
					// Existing rows accumulate. The per-unit value is recomputed from the new
					// total and left unchanged when the furnace output is zero, where it was
					// already stored as 0.
					rowKg[COLUNA_CONSUMOREAL] = Decimal.Round(System.Convert.ToDecimal(rowKg[COLUNA_CONSUMOREAL]) + TOTALPESO,4);
					
					if(producaoForno!=0)
					{
						// The specific consumption is the accumulated real consumption over the
						// furnace's output in the period. For example, 1000 and then 800 more over
						// 500 + 400 units gives 1800 / 900 = 2.
						rowKg[COLUNA_CONSUMOREALESPEC] = Decimal.Round(System.Convert.ToDecimal(rowKg[COLUNA_CONSUMOREAL])/producaoForno,4);
					}
					if (!verifFinos)			
					{
						rowKg["ConsumoBruto"] = Decimal.Round(System.Convert.ToDecimal(rowKg["ConsumoBruto"])+ TOTALPESOFINOS,3);

					}
					else
					{
						Materiais objMateriaisFinos = new Materiais(telosPb);
						objMateriaisFinos.FilterByDescricao(objConfigProducoes.CurrentObject.CodigoCarvaoKilograma.Descricao);
						objMateriaisFinos.LoadSet();

						objPF.Clear();
						objPF.FilterByProducaoPesagem(objItemProdutividade);
						objPF.FilterByMaterialPesagem(objMateriaisFinos.CurrentObject);

						objPF.LoadSet();
						if (objPF.HasObjects)
						{
							QUANT_FINOS = objPF.CurrentObject.QuantidadeFinos;
							QUANT_M3 = objPF.CurrentObject.QuantidadeM3;
						}

						// The weighed fines of this production are added on top of the running
						// gross total together with the charge fines.
						rowKg["ConsumoBruto"] = Decimal.Round(System.Convert.ToDecimal(rowKg["ConsumoBruto"])+ QUANT_FINOS + TOTALPESOFINOS,3);	
					}
					
					if (producaoForno!=0)
					{
						rowKg["ConsumoBrutoEspec"] = Decimal.Round(System.Convert.ToDecimal(rowKg["ConsumoBruto"])/producaoForno,4);
					}

					// The cubic-metre row is updated the same way, using the volume totals in
					// place of the weights.
					row[COLUNA_CONSUMOREAL] = Decimal.Round(System.Convert.ToDecimal(row[COLUNA_CONSUMOREAL]) + TOTALM3,4);
					
					if (producaoForno!=0)
					{
						row[COLUNA_CONSUMOREALESPEC] = Decimal.Round(System.Convert.ToDecimal(row[COLUNA_CONSUMOREAL])/producaoForno,4);
					}

					if (!verifFinos)				
					{
						row["ConsumoBruto"] = Decimal.Round(System.Convert.ToDecimal(row["ConsumoBruto"]) + TOTALM3FINOS,4);
					}
					else
					{
						Materiais objMateriaisM3 = new Materiais(telosPb);
						objMateriaisM3.FilterByDescricao(objConfigProducoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao);
						objMateriaisM3.LoadSet();
						// As in the new-row branch, QUANT_M3 is taken from the kilogram weighing
						// above.
						row["ConsumoBruto"] = System.Convert.ToDecimal(row["ConsumoBruto"]) + QUANT_M3 + Decimal.Round(TOTALM3FINOS,4);

					}
					
					if (producaoForno!=0)
					{
						row["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(row["ConsumoBruto"])/producaoForno,4);
					}
				}
				
				foreach(PelsaZa.SGE.Siderurgia.Entidade.CargaMinerio objItemMinerio in objMinerio)
				{
					// Number of charges in the inclusive range. For example, charges 11 to 15 give
					// 15 - 11 + 1 = 5, and each charge's quantity and fines are multiplied by it.
					decimal total = objItemMinerio.CargaCargaMinerio.CargaFinal-objItemMinerio.CargaCargaMinerio.CargaInicial + 1;

					// All ore materials for a furnace are combined into the single "Minério" row,
					// with the weighed fines of each material of each production.
					DataRow row1 = Table.Rows.Find(new object [] {objItemMinerio.CargaCargaMinerio.ProducaoCarga.FornoProducao.AutoId, "Minério"});

					if(row1 == null)
					{
						Linha = Table.NewRow();
						// Unlike the charcoal rows, the ore weighing is looked up here whatever
						// the fines-weighing configuration says.
						Materiais objMat = new Materiais(telosPb);
						objMat.FilterByDescricao(objItemMinerio.MaterialCargaMinerio.Descricao);
						objMat.LoadSet();
						objPF.Clear();
						objPF.FilterByProducaoPesagem(objItemProdutividade);
						objPF.FilterByMaterialPesagem(objMat.CurrentObject);
						objPF.LoadSet();
						// The material is recorded as counted before the row is inserted, and the
						// merge branch passes this table to FinosPesadosUmaVez.
						finosContados[objItemMinerio.MaterialCargaMinerio.AutoId] = true;
						InserirLinhaMineiro(Linha,
							Table,
							objItemMinerio,
							total,
							objItemMinerio.CargaCargaMinerio.ProducaoCarga.FornoProducao.AutoId,
							"Minério",
							producaoForno,
							objPF.HasObjects?objPF.CurrentObject.QuantidadeFinos:0);
					}
					else
					{
						decimal total2 = 0;
						decimal ConsumoBrutoMineiro = 0;

						total2 = Convert.ToDecimal(row1[COLUNA_CONSUMOREAL]);
						ConsumoBrutoMineiro = Convert.ToDecimal(row1["ConsumoBrutoEspec"]);

						//não configurável, multiplica a quantidade de carga pelo número de panelas
						total2 += (objItemMinerio.QuantidadeCargaMinerio * total);
						row1[COLUNA_CONSUMOREAL] = total2;
						if(producaoForno!=0)
						{
							// Specific values are recomputed over the furnace's output in the period,
							// as the charcoal values are, and rounded to 3 places.
							row1[COLUNA_CONSUMOREALESPEC] = Decimal.Round(System.Convert.ToDecimal(row1[COLUNA_CONSUMOREAL]) / producaoForno,3);
						}
						else
						{
							row1[COLUNA_CONSUMOREALESPEC] = Decimal.Round(0,3);
						}

						// FinosPesadosUmaVez receives this production's counted set, the weighing
						// object, the production and the material. Its result is added to the
						// gross total.
						decimal finosMaterial = FinosPesadosUmaVez(finosContados, objItemMinerio.MaterialCargaMinerio.AutoId, objPF, objItemProdutividade, objItemMinerio.MaterialCargaMinerio);
						// Gross equals the charge fines times the charge count, rounded to 4
						// places, plus the previous gross and the weighed fines from the helper.
						ConsumoBrutoMineiro = Decimal.Round(objItemMinerio.FinoMinerio * total,4) + Convert.ToDecimal(row1["ConsumoBruto"]) + finosMaterial;
						row1["ConsumoBruto"] = ConsumoBrutoMineiro;

						if(producaoForno!=0)
						{
							row1["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(row1["ConsumoBruto"]) / producaoForno,3);	
						}
						else
						{
							row1["ConsumoBrutoEspec"] = Decimal.Round(0,3);	
						}						
					}
				}

				foreach(PelsaZa.SGE.Siderurgia.Entidade.CargaMateriaPrimaFundente objItemMatPrimFund in objMatPrimFund)
				{
					// Inclusive charge count, the same as for ore.
					decimal total = objItemMatPrimFund.CargaMatFund.CargaFinal -objItemMatPrimFund.CargaMatFund.CargaInicial + 1;

					// All flux and raw-material charges of a furnace merge into this one heading.
					DataRow row1 = Table.Rows.Find(new object [] {objItemMatPrimFund.CargaMatFund.ProducaoCarga.FornoProducao.AutoId, "Matéria Prima e Fundentes"});
					if(row1 == null)
					{
						Linha = Table.NewRow();
						Materiais objMat = new Materiais(telosPb);
						// The material is found by the charge material's description, and its
						// weighing for this production is passed to the row builder.
						objMat.FilterByDescricao(objItemMatPrimFund.MaterialCargaMatPrimFund.Descricao);
						objMat.LoadSet();
						objPF.Clear();
						objPF.FilterByProducaoPesagem(objItemProdutividade);
						objPF.FilterByMaterialPesagem(objMat.CurrentObject);
						objPF.LoadSet();
						finosContados[objItemMatPrimFund.MaterialCargaMatPrimFund.AutoId] = true;
						InserirLinhaMateriaPrima(Linha,
							Table,
							objItemMatPrimFund,
							total,
							objItemMatPrimFund.CargaMatFund.ProducaoCarga.FornoProducao.AutoId,
							"Matéria Prima e Fundentes",
							producaoForno,
							objPF.HasObjects?objPF.CurrentObject.QuantidadeFinos:0);
					}
					else
					{
						decimal total2 = 0;
						decimal ConsumoBrutoMatPrimFund = 0;

						total2 = Convert.ToDecimal(row1[COLUNA_CONSUMOREAL]);
						ConsumoBrutoMatPrimFund = Convert.ToDecimal(row1["ConsumoBrutoEspec"]);
						// Running real total plus this charge's quantity times the charge count.
						total2 += (objItemMatPrimFund.Quantidade *  total);
						row1[COLUNA_CONSUMOREAL] = total2;
						
						if(producaoForno!=0)
						{
							row1[COLUNA_CONSUMOREALESPEC] = Decimal.Round(System.Convert.ToDecimal(row1[COLUNA_CONSUMOREAL]) / producaoForno,3);
						}
						else
						{
							row1[COLUNA_CONSUMOREALESPEC] = Decimal.Round(0,3);
						}

						decimal finosMaterial = FinosPesadosUmaVez(finosContados, objItemMatPrimFund.MaterialCargaMatPrimFund.AutoId, objPF, objItemProdutividade, objItemMatPrimFund.MaterialCargaMatPrimFund);
						// Gross adds the charge fines times the count, rounded to 4 places, to the
						// previous gross and the weighed fines from the helper.
						ConsumoBrutoMatPrimFund =  Decimal.Round(objItemMatPrimFund.FinosMatPrim * total,4) + Convert.ToDecimal(row1["ConsumoBruto"]) + finosMaterial;
						row1["ConsumoBruto"] = ConsumoBrutoMatPrimFund ;
						if(producaoForno!=0)
						{
							row1["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(row1["ConsumoBruto"]) / producaoForno,3);
						}
						else
						{
							row1["ConsumoBrutoEspec"] = Decimal.Round(0,3);
						}
					}
				}

			   
				foreach(PelsaZa.SGE.Siderurgia.Entidade.TratamentoCarga objItemTratamento in objCargTrat)
				{
					// Treatments get one row per material, marked by a "(*)" prefix. Their
					// quantity is not multiplied by a charge count.
					DataRow row1 = Table.Rows.Find(new object [] {objItemTratamento.CargaTratada.ProducaoCarga.FornoProducao.AutoId, "(*)" + objItemTratamento.MaterialTratamento.Descricao});
					if(row1 == null)
					{
						Linha = Table.NewRow();
						Linha["Descricao"] = "(*)" + objItemTratamento.MaterialTratamento.Descricao;
						// A new treatment row starts with equal real and gross values, because
						// treatments carry no separate fines.
						Linha[COLUNA_CONSUMOREAL] = objItemTratamento.QuantidadeTratamento;
						// For a new treatment row, the specific columns divide by the furnace's
						// output, 0 when it has none.
						Linha[COLUNA_CONSUMOREALESPEC] = producaoForno != 0 ? Decimal.Round(objItemTratamento.QuantidadeTratamento / producaoForno, 3) : 0;
						Linha["Forno"] = objItemTratamento.CargaTratada.ProducaoCarga.FornoProducao.AutoId;
						Linha["CodForno"] = objItemTratamento.CargaTratada.ProducaoCarga.FornoProducao.Descricao;
						// The unit comes from the treatment material's stock unit instead of a
						// fixed KG or M3.
						Linha["Unidade"] = objItemTratamento.MaterialTratamento.UnidadeEstoque.Codigo;
						Linha["ConsumoBruto"] = objItemTratamento.QuantidadeTratamento;
						Linha["ConsumoBrutoEspec"] = producaoForno != 0 ? Decimal.Round(objItemTratamento.QuantidadeTratamento / producaoForno, 3) : 0;
						Table.Rows.Add(Linha);
					}
					else
					{
						decimal total = 0;
						decimal ConsumoBrutoTratamento = 0;

						total = Convert.ToDecimal(row1[COLUNA_CONSUMOREAL]);
						ConsumoBrutoTratamento = Convert.ToDecimal(row1["ConsumoBrutoEspec"]);
						// The quantity is added to the running real total, and then the per-unit
						// value is recomputed.
						total += objItemTratamento.QuantidadeTratamento;
						row1[COLUNA_CONSUMOREAL] = total;
						// The specific value divides the accumulated total by the furnace's
						// output in the period, 0 when it has none.
						row1[COLUNA_CONSUMOREALESPEC] = producaoForno != 0 ? Decimal.Round(Convert.ToDecimal(row1[COLUNA_CONSUMOREAL])/producaoForno,3) : 0;
						// Gross accumulates the quantity rounded to 4 places, while the real total
						// above adds it unrounded.
						ConsumoBrutoTratamento =  Decimal.Round(objItemTratamento.QuantidadeTratamento,4) + Convert.ToDecimal(row1["ConsumoBruto"]);
						row1["ConsumoBruto"] = ConsumoBrutoTratamento;
						row1["ConsumoBrutoEspec"] = producaoForno != 0 ? Decimal.Round(Convert.ToDecimal(row1["ConsumoBruto"])/producaoForno,3) : 0;
					}
				}
				
			  
			}
			#endregion

			// The consumption table is complete once every production has been merged.
			retorno.Tables.Add(Table);

			#region Montagem da tabela de Produtividade
			// The productions are walked a third time, guarded the same way as before the second
			// pass.
			if(objProducoesGusa.HasObjects) objProducoesGusa.MoveFirst();

			foreach(PelsaZa.SGE.Siderurgia.Entidade.ProducaoGusa objItemProducao in objProducoesGusa)
			{
				// Found by furnace alone, so repeated productions of a furnace accumulate into one
				// row.
				DataRow row2 = Table2.Rows.Find(objItemProducao.FornoProducao.AutoId);
				
				if(row2 == null)											
				{
					Linha = Table2.NewRow();
					Linha.BeginEdit();
					// The first production of a furnace seeds its total.
					Linha["TotalPeriodo"] = objItemProducao.ProducaoTotal;
					
					Linha["Forno"] = objItemProducao.FornoProducao.AutoId;
					Linha.EndEdit();
					Table2.Rows.Add(Linha);
				}	
				else
				{
					// The stored string is parsed back to decimal and the output is added. The
					// final value matches the per-furnace sum used as the divisor above.
					Decimal TOTALPROD = Convert.ToDecimal(row2["TotalPeriodo"]);
					TOTALPROD += objItemProducao.ProducaoTotal;
					row2["TotalPeriodo"]= TOTALPROD;
				}
			}

			#endregion

			// The DataSet holds the consumption table first and the production table second.
			retorno.Tables.Add(Table2);
			return retorno;
		}
	}
}
