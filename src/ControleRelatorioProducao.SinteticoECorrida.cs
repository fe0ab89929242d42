/*
 * Builds report DataSets for the company held in the session's "EmpresaCorrente" entry.
 * RelatorioProducaoGusa_Sintetico loads the ProducaoGusa records of a date range and, through the
 * loads tied to them, their charcoal, ore and raw-material items. It folds these into summary rows
 * of real and gross consumption, each divided by the period's total output. Carvao sums the
 * charcoal figures, InserirLinhaMineiro and InserirLinhaMateriaPrima create the first row of each
 * group, and FinosPesadosUmaVez adds a material's weighed fines once per group. RelatorioCorrida
 * lists every weighing of each Corrida in a date range, with a logo table after it.
 */
using System;
using System.Collections;
using System.Data;
using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using Telos.Server.Control;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : TelosControlSv
	{
		/// <summary>
		/// periodoinicio must hold a boxed DateTime because it is unboxed with a cast; a periodofim
		/// equal to DateTime(1,1,1) adds no upper bound. The returned set holds the result table
		/// and then a "Gusa" table with at most one total row.
		/// </summary>
		public System.Data.DataSet RelatorioProducaoGusa_Sintetico(Object periodoinicio, Object periodofim)
		{
			DataSet ds = new DataSet();
			DataTable dt = new DataTable(TABELA_RESULT);
			
			//Tabela para armazenar o total de produção por forno
			DataTable dtTotalProducao = new DataTable("Gusa");

			Empresa empresa = new Empresa(telosPb);

            // The company key comes from the session Hashtable; if the entry is missing, ToString
            // throws.
            empresa.LoadByEKey(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());

			ConfiguracoesProducao configsProd = new ConfiguracoesProducao(telosPb);

			configsProd.FilterByEmpresaConfiguracao(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
			configsProd.LoadSet();
			// The first loaded configuration decides whether weighed fines go into gross figures,
			// and it names the charcoal kg and m3 materials used below.
			bool bPesagemFino = configsProd.CurrentObject.PesagemFinos;	

			
			// Columns are added without a type, so they store strings; every numeric read-back
			// goes through Convert.ToDecimal.
			dt.Columns.Add("Codigo");
			dt.Columns.Add("Descricao");
			dt.Columns.Add(COLUNA_CONSUMOREAL);
			dt.Columns.Add("Forno");
			dt.Columns.Add("CodForno");
			dt.Columns.Add("Unidade");
			dt.Columns.Add(COLUNA_CONSUMOREALESPEC);
			dt.Columns.Add("ConsumoBruto");
			dt.Columns.Add("ConsumoBrutoEspec");

			dtTotalProducao.Columns.Add("TotalPeriodo");
			dtTotalProducao.Columns.Add("Forno");
			
			DataRow dr;

			//Obterá os dados das cargas

			PesagensFinos pesagemFinos = new PesagensFinos(telosPb);

			ProducoesGusa _producoesgusa = new ProducoesGusa(telosPb);
			//Filtra a empresa corrente
			_producoesgusa.FilterByEmpresaProducao(empresa);
			// Only the company and the date filters limit the productions; no furnace filter is
			// applied.
			_producoesgusa.FilterByDataProducao(">=", (DateTime)periodoinicio);
			if (!Convert.ToDateTime(periodofim).Equals(new DateTime(1, 1, 1)))
			{
				_producoesgusa.FilterByDataProducao("<=", (DateTime)periodofim);
			}
            

			Cargas _cargas = new Cargas(telosPb);
			CargasCarvao _cargascarvao = new CargasCarvao(telosPb);
			CargasMinerios _cargasminerios = new CargasMinerios(telosPb);
			CargasMateriasPrimasFundentes _cargascomposicao = new CargasMateriasPrimasFundentes(telosPb);

			// _cargas is never loaded here; it only acts as the filter that ties each item
			// collection to these productions.
			_producoesgusa.LoadSet();

			_cargas.Clear();
			_cargas.FilterByProducaoCarga(_producoesgusa);

			_cargascarvao.Clear();
			_cargascarvao.FilterByCargaCargaCarvao(_cargas);
			_cargascarvao.LoadSet();

			_cargasminerios.Clear();
			_cargasminerios.FilterByCargaCargaMinerio(_cargas);
			_cargasminerios.LoadSet();

			_cargascomposicao.Clear();
			_cargascomposicao.FilterByCargaMatFund(_cargas);
			_cargascomposicao.LoadSet();

			//Soma a produção de cada forno
			foreach (ProducaoGusa _producao in _producoesgusa)
			{
				// Every production, whatever its furnace, is summed into a single row tagged Forno
				// 1; for example, outputs 100 and 150 give TotalPeriodo 250.
				DataRow[] aux = dtTotalProducao.Select("Forno = 1");

				if (aux.Length <= 0)
				{
					dr = dtTotalProducao.NewRow();
					dr.BeginEdit();
					dr["TotalPeriodo"] = _producao.ProducaoTotal;
					dr["Forno"] = 1;
					dr.EndEdit();
					dtTotalProducao.Rows.Add(dr);
				}
				else
				{
					// The stored string is parsed, increased by this production's total and
					// written back.
					decimal TotalPeriodo = Convert.ToDecimal(aux[0]["TotalPeriodo"]);

					TotalPeriodo += _producao.ProducaoTotal;
					aux[0]["TotalPeriodo"] = TotalPeriodo;
				}
			}

			// The period's output; with none, every per-unit figure below is 0.
			decimal totalProducaoPeriodo = dtTotalProducao.Rows.Count > 0 ? Convert.ToDecimal(dtTotalProducao.Rows[0]["TotalPeriodo"]) : 0;

			decimal quantidadebrutokg = 0;
			decimal quantidaderealkg = 0;
			decimal quantidaderealm3 = 0;
			decimal quantidadebrutom3 = 0;

			// Charcoal rows appear only when charcoal loads exist; otherwise the table starts with
			// the ore group.
			if (_cargascarvao.HasObjects)
			{
				//Obter os dados Carvao e colcoar na DataSource
				Carvao(ref quantidadebrutokg, ref quantidaderealkg, ref quantidaderealm3, ref quantidadebrutom3, _cargascarvao);
				// MoveFirst makes CurrentObject the first charcoal load, and that load's furnace
				// description labels both charcoal rows.
				_cargascarvao.MoveFirst();

				//consumo real kg
				dr = dt.NewRow();
				dr.BeginEdit();
				dr["Descricao"] = configsProd.CurrentObject.CodigoCarvaoKilograma.Descricao;
				// With real kg 10 and a period total of 250, the specific figure below is 10 / 250
				// = 0.04.
				dr[COLUNA_CONSUMOREAL] = Decimal.Round(quantidaderealkg, 4);
				// Rows[0] exists only if at least one production was loaded; the charcoal branch
				// runs only when loads exist, and loads are filtered by those productions, so a
				// row is present here. A total of zero gives 0, as in the mineral helpers.
				dr[COLUNA_CONSUMOREALESPEC] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(dr[COLUNA_CONSUMOREAL]) / totalProducaoPeriodo : 0;

				dr["CodForno"] = _cargascarvao.CurrentObject.CargaCargaCarvao.ProducaoCarga.FornoProducao.Descricao;
				dr["Forno"] = 1;
				dr["Unidade"] = "KG";

				decimal consumokgfinosprocarv = 0;
				decimal consumom3finosprocarv =0;

				// Without fines weighing, gross kg is only the summed per-load fines. With it, the
				// weighed fines of the charcoal kg material are added, and the load fines are
				// rounded to 3 places instead of 4.
				if (!bPesagemFino)
				{
					dr["ConsumoBruto"] = Decimal.Round(quantidadebrutokg, 4);
				}
				else
				{
					//busca os fino pro carvao caso a empresa use pesagem de finos.
					Materiais materialcarv = new Materiais(telosPb);
					materialcarv.FilterByDescricao(configsProd.CurrentObject.CodigoCarvaoKilograma.Descricao);
					materialcarv.LoadSet();

					// Weighings are matched by the loaded productions and by the material found
					// under the kg description; the m3 sum gathered here also feeds the m3 row.
					pesagemFinos.FilterByProducaoPesagem(_producoesgusa);
					pesagemFinos.FilterByMaterialPesagem(materialcarv.CurrentObject);
					pesagemFinos.LoadSet();
					foreach (PesagemFinos _pesag in pesagemFinos)
					{
						consumokgfinosprocarv += _pesag.QuantidadeFinos;
						consumom3finosprocarv += _pesag.QuantidadeM3;
					}

                   

					dr["ConsumoBruto"] = consumokgfinosprocarv + Decimal.Round(quantidadebrutokg, 3);
				}
				dr["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(dr["ConsumoBruto"]) / totalProducaoPeriodo : 0;

				dr.EndEdit();
				dt.Rows.Add(dr);

				//consumo real m3
				dr = dt.NewRow();
				dr.BeginEdit();
				dr["Descricao"] = configsProd.CurrentObject.CodigoCarvaoMetroCubico.Descricao;
				dr[COLUNA_CONSUMOREAL] = Decimal.Round(quantidaderealm3, 4);
				dr[COLUNA_CONSUMOREALESPEC] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(dr[COLUNA_CONSUMOREAL]) / totalProducaoPeriodo : 0;

				dr["CodForno"] = _cargascarvao.CurrentObject.CargaCargaCarvao.ProducaoCarga.FornoProducao.Descricao;
				dr["Forno"] = 1;
				dr["Unidade"] = "M3";

				
				if (!bPesagemFino)
				{
					// With fines weighing on, the m3 gross below adds the QuantidadeM3 summed from
					// the kg material's weighings in the block above.
					dr["ConsumoBruto"] = Decimal.Round(quantidadebrutom3, 3);
				}
				else
				{
					//busca os fino pro carvao caso a empresa use pesagem de finos.
					Materiais materialcarv = new Materiais(telosPb);
					materialcarv.FilterByDescricao(configsProd.CurrentObject.CodigoCarvaoMetroCubico.Descricao);
					materialcarv.LoadSet();
					dr["ConsumoBruto"] = consumom3finosprocarv + Decimal.Round(quantidadebrutom3, 3);
				}

				
				dr["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(dr["ConsumoBruto"]) / totalProducaoPeriodo : 0;

				dr.EndEdit();
				dt.Rows.Add(dr);
			}
			
			// Materials whose weighed fines are already in the gross figure.
			Hashtable materiaisComFinos = new Hashtable();
			foreach (CargaMinerio _cargaminerio in _cargasminerios)
			{
				//O total da quantidade de cargas
				decimal quantidadetotal = _cargaminerio.CargaCargaMinerio.CargaFinal - _cargaminerio.CargaCargaMinerio.CargaInicial + 1;
				// Ore is grouped under one row by the fixed description, so every ore material is
				// added together, with each material's weighed fines counted once.
				DataRow[] aux = dt.Select("Forno = 1 and Descricao ='Minério' ");

				// The first ore load creates the row, looking its material up by description to
				// fetch that material's weighed fines; later loads update the same row in place.
				if (aux.Length <= 0)
				{
					dr = dt.NewRow();
					Materiais _material = new Materiais(telosPb);
					_material.FilterByDescricao(_cargaminerio.MaterialCargaMinerio.Descricao);
					_material.LoadSet();

					pesagemFinos.Clear();
					pesagemFinos.FilterByProducaoPesagem(_producoesgusa);
					pesagemFinos.FilterByMaterialPesagem(_material.CurrentObject);
					pesagemFinos.LoadSet();

					//recuperando todos os finos da produção

					decimal finosproducao = 0;

					foreach (PesagemFinos _pesag in pesagemFinos)
					{
						finosproducao += _pesag.QuantidadeFinos;
					}

					// The material is marked so that later loads of it add no weighed fines again.
					materiaisComFinos[_cargaminerio.MaterialCargaMinerio.AutoId] = true;
					InserirLinhaMineiro(dr, dt, _cargaminerio, quantidadetotal, 1, "Minério", totalProducaoPeriodo, finosproducao);
				}
				else
				{
					decimal consumototalreal = Convert.ToDecimal(aux[0][COLUNA_CONSUMOREAL]);
					decimal consumototalbruto = Convert.ToDecimal(aux[0]["ConsumoBrutoEspec"]);

					// For example, a first load of quantity 10 over 3 loads gives 30; a second
					// load of 10 over 2 loads makes it 50.
					consumototalreal += _cargaminerio.QuantidadeCargaMinerio * quantidadetotal;
					aux[0][COLUNA_CONSUMOREAL] = consumototalreal;

					aux[0][COLUNA_CONSUMOREALESPEC] = totalProducaoPeriodo != 0 ? Decimal.Round(Convert.ToDecimal(aux[0][COLUNA_CONSUMOREAL]) / totalProducaoPeriodo, 4) : 0;

					// Later loads add their own fines times the load count, and the weighed fines
					// of a material not counted yet.
					decimal finosMaterial = FinosPesadosUmaVez(materiaisComFinos, _cargaminerio.MaterialCargaMinerio.AutoId, pesagemFinos, _producoesgusa, _cargaminerio.MaterialCargaMinerio);
					// For example, material A with fine 0.5 over 3 loads and 4 weighed fines
					// starts at 1.5 + 4 = 5.5. A later A load with fine 0.5 over 2 loads adds 1.0
					// and no weighed fines, giving 6.5.
					consumototalbruto = Decimal.Round(_cargaminerio.FinoMinerio * quantidadetotal, 4) + Convert.ToDecimal(aux[0]["ConsumoBruto"]) + finosMaterial;
					aux[0]["ConsumoBruto"] = consumototalbruto;

					aux[0]["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? Decimal.Round(Convert.ToDecimal(aux[0]["ConsumoBruto"]) / totalProducaoPeriodo, 4) : 0;


				}
			}

			
			// After this clear, a material already counted in the ore group still gets its weighed
			// fines counted in this group.
			materiaisComFinos.Clear();
			foreach (CargaMateriaPrimaFundente _cargamateria in _cargascomposicao)
			{
				//O total da quantidade de cargas
				decimal quantidadetotal = _cargamateria.CargaMatFund.CargaFinal - _cargamateria.CargaMatFund.CargaInicial + 1;

				// The rows are grouped under one fixed description, as in the ore loop, so all
				// raw-material loads add into one row.
				DataRow[] aux = dt.Select("Forno = 1 and Descricao = 'Matéria Prima e Fundentes' ");

				if (aux.Length <= 0)
				{
					dr = dt.NewRow();
					Materiais _material = new Materiais(telosPb);
					_material.FilterByDescricao(_cargamateria.MaterialCargaMatPrimFund.Descricao);
					_material.LoadSet();

					pesagemFinos.Clear();
					pesagemFinos.FilterByProducaoPesagem(_producoesgusa);
					pesagemFinos.FilterByMaterialPesagem(_material.CurrentObject);
					pesagemFinos.LoadSet();

					//recuperando todos os finos da produção

					decimal finosproducao = 0;

					foreach (PesagemFinos _pesag in pesagemFinos)
					{
						finosproducao += _pesag.QuantidadeFinos;
					}
					materiaisComFinos[_cargamateria.MaterialCargaMatPrimFund.AutoId] = true;
					InserirLinhaMateriaPrima(dr, dt, _cargamateria, quantidadetotal, 1, "Matéria Prima e Fundentes", totalProducaoPeriodo, finosproducao);
				}
				else
				{

					decimal consumototalreal = Convert.ToDecimal(aux[0][COLUNA_CONSUMOREAL]);
					decimal consumototalbruto = Convert.ToDecimal(aux[0]["ConsumoBrutoEspec"]);

					consumototalreal += _cargamateria.Quantidade * quantidadetotal;

					aux[0][COLUNA_CONSUMOREAL] = consumototalreal;
					aux[0][COLUNA_CONSUMOREALESPEC] = totalProducaoPeriodo != 0 ? Decimal.Round(Convert.ToDecimal(aux[0][COLUNA_CONSUMOREAL]) / totalProducaoPeriodo, 4) : 0;

					decimal finosMaterial = FinosPesadosUmaVez(materiaisComFinos, _cargamateria.MaterialCargaMatPrimFund.AutoId, pesagemFinos, _producoesgusa, _cargamateria.MaterialCargaMatPrimFund);
					// Per-load fines come from FinosMatPrim. Here they are rounded to 4 places,
					// while the first row rounds them to 3.
					consumototalbruto = Decimal.Round(_cargamateria.FinosMatPrim * quantidadetotal, 4) + Convert.ToDecimal(aux[0]["ConsumoBruto"]) + finosMaterial;
					aux[0]["ConsumoBruto"] = consumototalbruto;

					aux[0]["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? Decimal.Round(Convert.ToDecimal(aux[0]["ConsumoBruto"]) / totalProducaoPeriodo, 4) : 0;

				}
			}

			ds.Tables.Add(dt);
			ds.Tables.Add(dtTotalProducao);

			return ds;
		}

		/// <summary>
		/// Fills dr, a fresh row from dt, as the first row of the ore group and then appends it.
		/// Real consumption is quantity times load count. Gross is per-load fines times count plus
		/// the weighed fines, each rounded to 4 places. Both figures are divided by ProducaoTotal,
		/// and a zero total gives 0. For example, quantity 10 over 3 loads with a total of 250
		/// gives 30 and 0.12. The unit and the furnace come only from this first load.
		/// </summary>
		private void InserirLinhaMineiro(DataRow dr, DataTable dt, CargaMinerio _cargaminerio, decimal quantidadetotal, int numeroForno, string descricao, decimal ProducaoTotal, decimal finos)
		{
			dr.BeginEdit();
			dr["Descricao"] = descricao;
			dr[COLUNA_CONSUMOREAL] = _cargaminerio.QuantidadeCargaMinerio * quantidadetotal;

			if (ProducaoTotal != 0)
			{
				dr[COLUNA_CONSUMOREALESPEC] = Decimal.Round(Convert.ToDecimal(dr[COLUNA_CONSUMOREAL]) / ProducaoTotal, 4);
			}
			else
			{
				dr[COLUNA_CONSUMOREALESPEC] = Decimal.Round(0, 4);
			}
			dr["CodForno"] = _cargaminerio.CargaCargaMinerio.ProducaoCarga.FornoProducao.Descricao;
			dr["Forno"] = numeroForno;
			dr["Unidade"] = _cargaminerio.MaterialCargaMinerio.UnidadeEstoque.Codigo;
			dr["ConsumoBruto"] = Decimal.Round(_cargaminerio.FinoMinerio * quantidadetotal, 4) + Decimal.Round(finos, 4);

			if (ProducaoTotal != 0)
			{
				dr["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(dr["ConsumoBruto"]) / ProducaoTotal, 4);
			}
			else
			{
				dr["ConsumoBrutoEspec"] = Decimal.Round(0, 4);
			}
			dr.EndEdit();
			dt.Rows.Add(dr);
		}

		/// <summary>
		/// Works as InserirLinhaMineiro does, but for the raw-material group. Per-load fines use
		/// FinosMatPrim and are rounded to 3 places, and the weighed fines are rounded to 4.
		/// </summary>
		private void InserirLinhaMateriaPrima(DataRow dr, DataTable dt, CargaMateriaPrimaFundente _cargamateria, decimal quantidadetotal, int numeroforno, string descricao, decimal ProducaoTotal, decimal finos)
		{
			dr.BeginEdit();
			dr["Descricao"] = descricao;
			dr[COLUNA_CONSUMOREAL] = _cargamateria.Quantidade * quantidadetotal;
			if (ProducaoTotal != 0)
			{
				dr[COLUNA_CONSUMOREALESPEC] = Decimal.Round(Convert.ToDecimal(dr[COLUNA_CONSUMOREAL]) / ProducaoTotal, 4);
			}
			else
			{
				dr[COLUNA_CONSUMOREALESPEC] = Decimal.Round(0, 3);
			}
			dr["Forno"] = numeroforno;
			dr["CodForno"] = _cargamateria.CargaMatFund.ProducaoCarga.FornoProducao.Descricao;
			dr["Unidade"] = _cargamateria.MaterialCargaMatPrimFund.UnidadeEstoque.Codigo;
			dr["ConsumoBruto"] = Decimal.Round(_cargamateria.FinosMatPrim * quantidadetotal, 3) + Decimal.Round(finos, 4);

			if (ProducaoTotal != 0)
			{
				dr["ConsumoBrutoEspec"] = Decimal.Round(Convert.ToDecimal(dr["ConsumoBruto"]) / ProducaoTotal, 4);
			}
			else
			{
				dr["ConsumoBrutoEspec"] = Decimal.Round(0, 3);
			}

			dr.EndEdit();
			dt.Rows.Add(dr);
		}

		/// <summary>
		/// Weighed fines of a material in the given productions, counted once per key: 0 when the
		/// key is already in contados.
		/// </summary>
		private decimal FinosPesadosUmaVez(Hashtable contados, object chave, PesagensFinos pesagens, object producoes, Material material)
		{
			// The key is marked before loading, so a repeat call with the same key returns 0 even
			// when the first call found no weighings.
			if (contados.ContainsKey(chave))
				return 0;
			contados[chave] = true;
			// pesagens is the caller's shared collection; it is cleared before the new filters are
			// applied, as the caller does before its own queries.
			pesagens.Clear();
			pesagens.FilterByProducaoPesagem(producoes);
			pesagens.FilterByMaterialPesagem(material);
			pesagens.LoadSet();
			decimal finos = 0;
			foreach (PesagemFinos pesagem in pesagens)
				finos += pesagem.QuantidadeFinos;
			return finos;
		}

		//Colhe todos os dados de carvão
		private void Carvao(ref decimal quantidadebrutokg, ref decimal quantidaderealkg, ref decimal quantidaderealm3, ref decimal quantidadebrutom3, CargasCarvao _cargascarvao)
		{
			
			foreach (CargaCarvao _carga in _cargascarvao)
			{
				
					// Each item's figures are multiplied by its inclusive load count and rounded
					// to 4 places, then added to the caller's running totals. For example, loads 5
					// to 8 with Quantidade 2.5 add 10 to quantidaderealkg.
					decimal quantidadetotal = (_carga.CargaCargaCarvao.CargaFinal - _carga.CargaCargaCarvao.CargaInicial + 1);
					quantidadebrutokg = quantidadebrutokg + Decimal.Round(_carga.FinoCarvao * quantidadetotal, 4);
					quantidaderealkg = quantidaderealkg + Decimal.Round(_carga.Quantidade * quantidadetotal, 4);
					quantidaderealm3 = quantidaderealm3 + Decimal.Round((_carga.QuantidadeMetro * quantidadetotal), 4);
					quantidadebrutom3 = quantidadebrutom3 + Decimal.Round((_carga.FinoM3 * quantidadetotal), 4);
								
			}
		}

		/// <summary>
		/// forno must hold a boxed int and periodoinicio a boxed DateTime. A forno of 0 leaves
		/// fornos unfiltered before it restricts the Corrida records.
		/// </summary>
		public DataSet RelatorioCorrida(Object periodoinicio, Object periodofim, Object forno)
		{
			DataSet ds = new DataSet();
			DataTable dt = new DataTable(TABELA_RESULT);

			Empresa empresa = new Empresa(telosPb);

			empresa.LoadByEKey(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());

			Fornos fornos = new Fornos(telosPb);
			Corridas _corridas = new Corridas(telosPb);
			PesagensCorridas _pesagenscorridas = new PesagensCorridas(telosPb);

			if ((int)forno != 0)
			{
				fornos.FilterByAutoId((int)forno);
			}

			_corridas.FilterByDataCorrida(">=", (DateTime)periodoinicio);
			// As in the production report, an end date of DateTime(1,1,1) means no upper bound.
			if (!Convert.ToDateTime(periodofim).Equals(new DateTime(1, 1, 1)))
			{
				_corridas.FilterByDataCorrida("<=", (DateTime)periodofim);
			}

			_corridas.FilterByFornoCorrida(fornos);
			_corridas.LoadSet();

			dt.Columns.Add("Forno");
			dt.Columns.Add("DataCorrida");
			dt.Columns.Add("HoraCorrida");
			dt.Columns.Add("Reforma");
			dt.Columns.Add("Pesagem");
			dt.Columns.Add("Recipiente");
			dt.Columns.Add("PesoBruto");
			dt.Columns.Add(COLUNA_TARA);
			dt.Columns.Add("PesoLiquido");
			dt.Columns.Add("TotalCorrida");
			dt.Columns.Add("CodForno");
			dt.Columns.Add("NCorrida");
			dt.Columns.Add("DataPesagem");
			dt.Columns.Add("HoraEntrada");
			dt.Columns.Add(COLUNA_PLACA);
			dt.Columns.Add(COLUNA_MOTORISTA);



			// There is one row per weighing, so Corrida fields, including TotalCorrida, repeat on
			// every weighing row of the same Corrida. The weighing collection is cleared and
			// reloaded for each Corrida.
			foreach (Corrida _corrida in _corridas)
			{
				_pesagenscorridas.Clear();
				_pesagenscorridas.FilterByCorridaPesagem(_corrida);
				_pesagenscorridas.LoadSet();

				foreach (PesagemCorrida _pesagem in _pesagenscorridas)
				{
					DataRow dr = dt.NewRow();
					dr.BeginEdit();
					dr["Forno"] = _corrida.FornoCorrida.AutoId;
					dr["CodForno"] = _corrida.FornoCorrida.Descricao;
					dr["DataCorrida"] = _corrida.DataCorrida;
					dr["HoraCorrida"] = _corrida.HoraCorrida;
					dr["Reforma"] = _corrida.ReformaCorrida.AutoId;
					dr["Pesagem"] = _pesagem.NumeroPesagem;
					dr["Recipiente"] = _pesagem.RecipientePesagem.DescricaoRecipiente;
					dr["PesoBruto"] = _pesagem.PesoBruto;
					dr[COLUNA_TARA] = _pesagem.TaraPesagem;
					dr["PesoLiquido"] = _pesagem.PesoLiquido;
					dr["TotalCorrida"] = _corrida.TotalPesoLiquido;
					dr["NCorrida"] = _corrida.NumeroControle;
					// ToShortDateString formats with the current culture, so this column is text.
					dr["DataPesagem"] = _pesagem.DataPesagem.ToShortDateString();
					dr["HoraEntrada"] = _pesagem.HoraPesagem;
					dr["Placa"] = _pesagem.VeiculoPesagem.Placa;
					dr["Motorista"] = _pesagem.MotoristaPesagem.PessoaMotorista.Nome;
					dr.EndEdit();
					dt.Rows.Add(dr);
				}
			}

			ds.Tables.Add(dt);

			// The logo for the current company goes in a second table after the weighings.
			DataTable dt1 = ObterLogotipo(new ControleEmpresa(telosPb).EmpresaCorrente);
			ds.Tables.Add(dt1);

			return ds;
		}
	}
}
