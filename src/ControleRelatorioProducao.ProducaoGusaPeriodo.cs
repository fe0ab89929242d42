/*
 * Builds an iron production report for a date range as a DataSet holding two tables. The company
 * and its production settings come from the session's current-company key. The productions that
 * match the company and dates are loaded first, and their output is summed into the "Gusa" table.
 * Their coal, ore, raw-material/flux and treatment charges are loaded next, through the charge
 * collection. Each charge kind then adds rows to the result table, scaled by its number of
 * charges, and the period total must exist before those rows are built because every per-unit
 * column divides by it.
 */
using System;
using System.Data;

using Telos.Server;
using Telos.Server.Control;
using Telos.Server.Persistence;

using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        /// <summary>
        /// Builds two tables: per-material consumption rows and a "Gusa" table holding the period's
        /// iron output. Every per-unit figure divides by that output, and is 0 for a period without
        /// output.
        /// </summary>
        public DataSet RelatorioProducaoGusa(object periodoinicio, object periodofim)
        {
            DataSet ds = new DataSet();

            DataTable dt = new DataTable(TABELA_RESULT);
            DataTable dtT = new DataTable("Gusa");

            Empresa emp = new Empresa(telosPb);
            // The session's CustomValue is cast to a Hashtable and read at "EmpresaCorrente". A
            // missing key yields null, and the ToString call then throws.
            emp.LoadByEKey(((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());

            PelsaZa.SGE.Entidade.ConfiguracoesProducao confprod =
                                new PelsaZa.SGE.Entidade.ConfiguracoesProducao(this.telosPb);
            // The settings are filtered by the same company key. The report reads CurrentObject
            // for the fines flag and for the two coal material codes, so a loaded settings object
            // is expected.
            confprod.FilterByEmpresaConfiguracao(((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
            confprod.LoadSet();

            bool exibeFinosNaoProcessado = confprod.CurrentObject.PesagemFinos;

            // Columns added by name alone have type String, so numbers stored in them are held as
            // text. That is why every read below goes through Convert.ToDecimal.
            dt.Columns.Add("Codigo");
            dt.Columns.Add("Descricao");
            dt.Columns.Add("ConsumoReal");
            dt.Columns.Add("Forno");
            dt.Columns.Add("CodForno");
            dt.Columns.Add("Unidade");
            dt.Columns.Add("ConsumoRealEspec");
            dt.Columns.Add("ConsumoBruto");
            dt.Columns.Add("ConsumoBrutoEspec");
            
            dtT.Columns.Add("TotalPeriodo");
            dtT.Columns.Add("Forno");

            DataRow nl;
            DataRow nlT;

            PesagensFinos pfinos = new PesagensFinos(telosPb);
            ProducoesGusa prod = new ProducoesGusa(telosPb);
            prod.FilterByEmpresaProducao(emp);
            // The start date is cast directly, so periodoinicio must be a boxed DateTime.
            prod.FilterByDataProducao(">=", (DateTime)periodoinicio);
            // A periodofim of DateTime.MinValue (1/1/1) means an open-ended period, and no upper
            // bound is applied.
            if (Convert.ToDateTime(periodofim).Equals(new DateTime(1,1,1)) == false)
            { 

                prod.FilterByDataProducao("<=", (DateTime)periodofim);
            }

            // crg gets no LoadSet of its own. It is filtered by the productions and only serves as
            // the filter argument for the four child collections.
            Cargas crg = new Cargas(telosPb);
            CargasCarvao cgcv = new CargasCarvao(telosPb);
            CargasMinerios cgmin = new CargasMinerios(telosPb);
            CargasMateriasPrimasFundentes cmpf = new CargasMateriasPrimasFundentes(telosPb);
            TratamentosCargas tc = new TratamentosCargas(telosPb);

            // The productions are loaded before the loop that totals their output. The charge
            // filters below are built from this set.
            prod.LoadSet();

            crg.Clear();
            crg.FilterByProducaoCarga(prod);
            cgcv.Clear();
            cgcv.FilterByCargaCargaCarvao(crg);
            cgcv.LoadSet();
            cgmin.Clear();
            cgmin.FilterByCargaCargaMinerio(crg);
            cgmin.LoadSet();
            cmpf.Clear();
            cmpf.FilterByCargaMatFund(crg);
            cmpf.LoadSet();
            tc.Clear();
            tc.FilterByCargaTratada(crg);
            tc.LoadSet();

            // Every production adds into a single row keyed Forno 1, whatever its furnace. For
            // example, productions of 100 and 150 leave TotalPeriodo at 250.
            foreach (ProducaoGusa pr in prod)
            {
                DataRow[] linhasTotal = dtT.Select("Forno = " + 1);
                if (linhasTotal.Length <= 0)
                {
                    nlT = dtT.NewRow();

                    nlT.BeginEdit();
                    nlT["TotalPeriodo"] = pr.ProducaoTotal;
                    nlT["Forno"] = 1;
                    nlT.EndEdit();

                    dtT.Rows.Add(nlT);
                }
                else
                {
                    decimal totalPeriodo = Convert.ToDecimal(linhasTotal[0]["TotalPeriodo"]);
                    totalPeriodo = totalPeriodo + pr.ProducaoTotal;
                    linhasTotal[0]["TotalPeriodo"] = totalPeriodo;
                }
            }

            // The period's output; with none, every per-unit figure below is 0.
            decimal totalProducaoPeriodo = dtT.Rows.Count > 0 ? Convert.ToDecimal(dtT.Rows[0]["TotalPeriodo"]) : 0;

            if (cgcv.HasObjects)
            {
                decimal quantidadeFino = new decimal(0);
                decimal quantidadeKg = new decimal(0);
                decimal quantidadeM3 = new decimal(0);
                decimal quantidadeFinoM3 = new decimal(0);
                
                foreach (CargaCarvao cc in cgcv)
                {
                    // The charge range is inclusive: CargaInicial 5 and CargaFinal 8 give 4
                    // charges. Each per-charge quantity is multiplied by that count and rounded to
                    // 4 decimals before it is added.
                    decimal numeroCargas = cc.CargaCargaCarvao.CargaFinal - cc.CargaCargaCarvao.CargaInicial + 1;
                    quantidadeFino = quantidadeFino + decimal.Round((cc.FinoCarvao * numeroCargas), 4);
                    quantidadeKg = quantidadeKg + decimal.Round((cc.Quantidade * numeroCargas), 4);
                    quantidadeM3 = quantidadeM3 + decimal.Round((cc.QuantidadeMetro * numeroCargas), 4);
                    quantidadeFinoM3 = quantidadeFinoM3 + decimal.Round((cc.FinoM3 * numeroCargas), 4);
                }

                // Rewinding makes CurrentObject the first coal charge. The CodForno of both coal
                // rows is taken from that charge's production furnace.
                cgcv.MoveFirst();
                nl = dt.NewRow();

                nl.BeginEdit();

                // Coal yields exactly two rows, one in kilograms and one in cubic metres. Their
                // descriptions come from the configured coal material codes.
                nl["Descricao"] = confprod.CurrentObject.CodigoCarvaoKilograma.Descricao;
                nl["ConsumoReal"] = decimal.Round(quantidadeKg, 4);
                nl["ConsumoRealEspec"] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(nl["ConsumoReal"]) / totalProducaoPeriodo : 0;
                nl["CodForno"] = cgcv.CurrentObject.CargaCargaCarvao.ProducaoCarga.FornoProducao.Descricao;
                nl["Forno"] = 1;
                nl["Unidade"] = "KG";

                decimal finoKilograma = new decimal(0);
                decimal finoMetroCubico = new decimal(0);
                // With the fines flag off, gross consumption is just the fines recorded on the
                // charges. With it on, fines weighed against the loaded productions are added as
                // well.
                if(!exibeFinosNaoProcessado)
                {
                    nl["ConsumoBruto"] = decimal.Round(quantidadeFino, 4);
                }
                else
                {
                    Materiais materialCarvao = new Materiais(this.telosPb);
                    // The material is found by matching its description against the configured
                    // kilogram coal code.
                    materialCarvao.FilterByDescricao(confprod.CurrentObject.CodigoCarvaoKilograma.Descricao);
                    materialCarvao.LoadSet();

                    // The weighed fines are filtered by every loaded production and by the matched
                    // material. The loop then sums both their kilograms and their cubic metres.
                    pfinos.FilterByProducaoPesagem(prod);
                    pfinos.FilterByMaterialPesagem(materialCarvao.CurrentObject);
                    pfinos.LoadSet();

                    foreach (PesagemFinos p in pfinos)
                    {
                        finoKilograma = finoKilograma + p.QuantidadeFinos;
                        finoMetroCubico = finoMetroCubico + p.QuantidadeM3;
                    }

                    // Example: weighed fines of 120 plus charge fines of 35.12345, rounded to 3
                    // decimals, give 155.123.
                    nl["ConsumoBruto"] = finoKilograma + decimal.Round(quantidadeFino, 3);
                }

                nl["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(nl["ConsumoBruto"]) / totalProducaoPeriodo : 0;

                nl.EndEdit();
                dt.Rows.Add(nl);

                nl = dt.NewRow();
                nl.BeginEdit();
                nl["Descricao"] = confprod.CurrentObject.CodigoCarvaoMetroCubico.Descricao;
                nl["ConsumoReal"] = decimal.Round(quantidadeM3, 4);
                nl["ConsumoRealEspec"] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(nl["ConsumoReal"]) / totalProducaoPeriodo : 0;
                nl["CodForno"] = cgcv.CurrentObject.CargaCargaCarvao.ProducaoCarga.FornoProducao.Descricao;
                nl["Forno"] = 1;
                nl["Unidade"] = "M3";
                if (!exibeFinosNaoProcessado)
                {
                    nl["ConsumoBruto"] = decimal.Round(quantidadeFinoM3, 3);
                }
                else
                {
                    Materiais materialCarvao = new Materiais(this.telosPb);
                    materialCarvao.FilterByDescricao(confprod.CurrentObject.CodigoCarvaoMetroCubico.Descricao);
                    materialCarvao.LoadSet();

                    // finoMetroCubico was filled by the fines loop in the kilogram row's branch; the
                    // cubic-metre row reuses it, so the kilogram row must be built first.
                    nl["ConsumoBruto"] = finoMetroCubico + decimal.Round(quantidadeFinoM3, 3);
                }
                nl["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? Convert.ToDecimal(nl["ConsumoBruto"]) / totalProducaoPeriodo : 0;
                nl.EndEdit();
                dt.Rows.Add(nl);
            }

            // Ore rows are keyed by description on furnace 1, so repeated ore materials merge into
            // one row.
            foreach (CargaMinerio cm in cgmin)
            {
                decimal numeroCargas = cm.CargaCargaMinerio.CargaFinal - cm.CargaCargaMinerio.CargaInicial + 1;
                // Quotes in the description are doubled, as in the treatment loop, so the Select
                // expression stays valid.
                DataRow[] dw = dt.Select("Forno = " + 1 + " and " + "Descricao = '" + cm.MaterialCargaMinerio.Descricao.Replace("'", "''") + "'");
                if (dw.Length <= 0)
                {
                    // The first charge of a material creates its row through InserirLinhaMineiro.
                    // That row receives the material's weighed fines, the period total and the
                    // charge count.
                    nl = dt.NewRow();
                    Materiais material = new Materiais(this.telosPb);
                    material.FilterByDescricao(cm.MaterialCargaMinerio.Descricao);
                    material.LoadSet();
                    // The fines collection is cleared and filtered again for each new material.
                    // Its sum therefore covers only that material.
                    pfinos.Clear();
                    pfinos.FilterByProducaoPesagem(prod);
                    pfinos.FilterByMaterialPesagem(material.CurrentObject);
                    pfinos.LoadSet();
                    decimal finoKilograma = new decimal(0);

                    foreach (PesagemFinos p in pfinos)
                    {
                        finoKilograma = finoKilograma + p.QuantidadeFinos;
                    }

                    InserirLinhaMineiro(nl, dt, cm, numeroCargas, 1, cm.MaterialCargaMinerio.Descricao, 
                                       totalProducaoPeriodo, finoKilograma);
                }
                else
                {
                    // Merge example: ConsumoReal 1000 plus a quantity of 200 over 3 charges gives
                    // 1600. With a period total of 400, ConsumoRealEspec becomes 4.
                    decimal consumoReal = Convert.ToDecimal(dw[0]["ConsumoReal"]);
                    decimal consumoBruto = Convert.ToDecimal(dw[0]["ConsumoBrutoEspec"]);
                    consumoReal = consumoReal + (cm.QuantidadeCargaMinerio * numeroCargas);
                    dw[0]["ConsumoReal"] = consumoReal;
                    dw[0]["ConsumoRealEspec"] = totalProducaoPeriodo != 0 ? decimal.Round((Convert.ToDecimal(dw[0]["ConsumoReal"]) / totalProducaoPeriodo), 4) : 0;
                    // The charge's fines times the charge count, rounded to 4 decimals, are added
                    // to the stored gross value. The per-unit gross ratio is then recomputed from
                    // the new sum.
                    consumoBruto = decimal.Round(cm.FinoMinerio * numeroCargas, 4) + Convert.ToDecimal(dw[0]["ConsumoBruto"]);
                    dw[0]["ConsumoBruto"] = consumoBruto;
                    dw[0]["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? decimal.Round(Convert.ToDecimal(dw[0]["ConsumoBruto"]) / totalProducaoPeriodo, 4) : 0;
                }
            }

            // Raw materials and fluxes follow the ore pattern. They are keyed by description on
            // furnace 1 and start through InserirLinhaMateriaPrima.
            foreach (CargaMateriaPrimaFundente mpf in cmpf)
            {
                decimal numeroCargas = mpf.CargaMatFund.CargaFinal - mpf.CargaMatFund.CargaInicial + 1;
                DataRow[] dw = dt.Select("Forno = " + 1 + " and " + "Descricao = '" + mpf.MaterialCargaMatPrimFund.Descricao.Replace("'", "''") + "'");
                if (dw.Length <= 0)
                {
                    nl = dt.NewRow();
                    Materiais material = new Materiais(this.telosPb);
                    material.FilterByDescricao(mpf.MaterialCargaMatPrimFund.Descricao);
                    material.LoadSet();
                    pfinos.Clear();
                    pfinos.FilterByProducaoPesagem(prod);
                    pfinos.FilterByMaterialPesagem(material.CurrentObject);
                    pfinos.LoadSet();
                    decimal finoKilograma = new decimal(0);
                    foreach (PesagemFinos p in pfinos)
                    {
                        finoKilograma = finoKilograma + p.QuantidadeFinos;
                    }
                    InserirLinhaMateriaPrima(nl, dt, mpf, numeroCargas, 1, mpf.MaterialCargaMatPrimFund.Descricao, totalProducaoPeriodo, finoKilograma);
                }
                else
                {
                    decimal consumoReal = Convert.ToDecimal(dw[0]["ConsumoReal"]);
                    decimal consumoBruto = Convert.ToDecimal(dw[0]["ConsumoBrutoEspec"]);
                    consumoReal = consumoReal + (mpf.Quantidade * numeroCargas);
                    dw[0]["ConsumoReal"] = consumoReal;
                    dw[0]["ConsumoRealEspec"] = totalProducaoPeriodo != 0 ? decimal.Round((Convert.ToDecimal(dw[0]["ConsumoReal"]) / totalProducaoPeriodo), 4) : 0;

                    consumoBruto = decimal.Round(mpf.FinosMatPrim * numeroCargas, 4) + Convert.ToDecimal(dw[0]["ConsumoBruto"]);
                    dw[0]["ConsumoBruto"] = consumoBruto;
                    dw[0]["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? decimal.Round(Convert.ToDecimal(dw[0]["ConsumoBruto"]) / totalProducaoPeriodo, 4) : 0;
                }
            }

            // Treatment rows are keyed by the furnace's AutoId and by the description prefixed
            // with "(*)". Treatments on different furnaces therefore stay on separate rows, unlike
            // ore and raw materials.
            foreach (TratamentoCarga tcr in tc)
            {
                DataRow[] dwt = dt.Select("Forno = " + tcr.CargaTratada.ProducaoCarga.FornoProducao.AutoId + " and Descricao = '" + ("(*)" + tcr.MaterialTratamento.Descricao).Replace("'", "''") + "'");
                DataRow dw = dwt.Length > 0 ? dwt[0] : null;
                if (dw == null)
                {
                    // A new treatment row starts with real and gross consumption both equal to the
                    // treatment quantity. Its unit is the material's stock unit, and its ratios
                    // are rounded to 3 decimals.
                    nl = dt.NewRow();
                    nl["Descricao"] = "(*)" + tcr.MaterialTratamento.Descricao;
                    nl["ConsumoReal"] = tcr.QuantidadeTratamento;
                    // The per-unit values are ratios to the period's iron output.
                    nl["ConsumoRealEspec"] = totalProducaoPeriodo != 0 ? decimal.Round(tcr.QuantidadeTratamento / totalProducaoPeriodo, 3) : 0;
                    nl["Forno"] = tcr.CargaTratada.ProducaoCarga.FornoProducao.AutoId;
                    nl["CodForno"] = tcr.CargaTratada.ProducaoCarga.FornoProducao.Descricao;
                    nl["Unidade"] = tcr.MaterialTratamento.UnidadeEstoque.Codigo;
                    nl["ConsumoBruto"] = tcr.QuantidadeTratamento;
                    nl["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? decimal.Round(tcr.QuantidadeTratamento / totalProducaoPeriodo, 3) : 0;

                    dt.Rows.Add(nl);
                }
                else
                {
                    decimal consumoReal = Convert.ToDecimal(dw[COLUNA_CONSUMOREAL]);
                    decimal consumoBruto = Convert.ToDecimal(dw["ConsumoBrutoEspec"]);
                    consumoReal = consumoReal + tcr.QuantidadeTratamento;
                    dw[COLUNA_CONSUMOREAL] = consumoReal;
                    // On merge, the per-unit value divides the running total by the period output.
                    dw[COLUNA_CONSUMOREALESPEC] = totalProducaoPeriodo != 0 ? decimal.Round((Convert.ToDecimal(dw[COLUNA_CONSUMOREAL]) / totalProducaoPeriodo), 3) : 0;
                    // The quantity, rounded to 4 decimals, is added to the stored gross value. The
                    // gross ratio is then rounded to 3 decimals, like the real one.
                    consumoBruto = decimal.Round(tcr.QuantidadeTratamento, 4) + Convert.ToDecimal(dw["ConsumoBruto"]);
                    dw["ConsumoBruto"] = consumoBruto;
                    dw["ConsumoBrutoEspec"] = totalProducaoPeriodo != 0 ? decimal.Round((Convert.ToDecimal(dw["ConsumoBruto"]) / totalProducaoPeriodo), 3) : 0;
                }
            }

            // The consumption table comes first and the "Gusa" totals table second. Callers can
            // reach both by position or by name.
            ds.Tables.Add(dt);
            ds.Tables.Add(dtT);

            return ds;
        }
    }
}
