/*
 * Rebuilds the stock movements of production runs from what their loads consumed.
 * ProcessarProducao picks the runs and, for each one, first calls ExcluirMovimentos on the shared
 * ControleEstoqueProducao. It then sums charcoal, ore, flux, treatment and fines-weighing
 * quantities into a table keyed by lot, material and movement type, built by GerarTabelaMateriais.
 * GerarMovimentosCargas sends one movement per table row, after which the run is flagged processed
 * and committed. Charcoal loads must be summed before the fines weighings, because a weighing
 * without its own density falls back on the run's charcoal kg and m3 totals.
 */
using System;
using System.Collections;
using System.Data;
using Telos.Context;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.ControleSv;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public class ControleProducao : TelosControlSv
    {
        /// <summary>
        /// Stock controller built on the same persistence broker; ProcessarProducao calls its
        /// ExcluirMovimentos once per run, and GerarMovimentosCargas calls its AtualizarMovimento
        /// once per summed row.
        /// </summary>
        private ControleEstoqueProducao controleEP;
        public ControleProducao(TelosPersistenceBroker pb) : base(pb)
        {
            controleEP = new ControleEstoqueProducao(telosPb);
        }

        /// <summary>
        /// Processa as produções e gera os movimentos de estoque das cargas.
        /// </summary>
        /// <param name="idProducao">int</param>
        public void ProcessarProducao(int idProducao)
        {
            // The transaction is opened before the runs are loaded and is closed in the finally
            // block whatever the outcome.
            telosPb.BeginTransaction();
            ProducoesGusa producoes = new ProducoesGusa(this.telosPb);
            // Only runs produced on or after a fixed start date are considered, even when a
            // specific id is given.
            producoes.FilterByDataProducao(">=", Convert.ToDateTime("01/01/2006"));
            // A given id processes only that run; 0 processes every run.
            if (idProducao > 0)
                producoes.FilterByAutoId(idProducao);
            // Runs are processed in production-date order.
            producoes.SortByDataProducao();
            producoes.LoadSet();
            try
            {
                ConfiguracaoProducao Config = new ConfiguracaoProducao(this.telosPb);
                Config.EmpresaConfiguracao = ((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();

                // Holds a fines difference (fines minus loaded quantity per charge); it is reused
                // for both charcoal kg and flux.
                decimal outroqueimador = 0M;
                decimal kilocarvao = 0M;
                decimal resultado = 0M;
                decimal carvaoFino = 0M;
                decimal metrocarvao = 0M;
                decimal qtdCargas = 0M;
                int idCarga = 0;
                // Maps each load's AutoId to the number of charges it spans, so that per-charge
                // quantities can be multiplied up.
                Hashtable cargas = new Hashtable();
                decimal densidadeFino = 0M;
                DataRow linha;
                Cargas carg = new Cargas(this.telosPb);
                // One table is reused for every run and is cleared at the start of each.
                DataTable tbGeral = GerarTabelaMateriais();
                CargasCarvao cCarvao = new CargasCarvao(this.telosPb);
                CargasMinerios cMinerio = new CargasMinerios(this.telosPb);
                TratamentosCargas cTrat = new TratamentosCargas(this.telosPb);
                CargasMateriasPrimasFundentes cFund = new CargasMateriasPrimasFundentes(this.telosPb);
                PesagensFinos pesFinos = new PesagensFinos(this.telosPb);

                // When there is no configuration, the else branch throws inside the try, so the
                // catch rolls back and wraps that message a second time under code 2.
                if (Config.Exists())
                {
                    foreach (ProducaoGusa producao in producoes)
                    {
                        // ExcluirMovimentos is called for the run before its table is rebuilt,
                        // ahead of any AtualizarMovimento call for that run.
                        controleEP.ExcluirMovimentos(producao);
                        tbGeral.Clear();
                        // The charcoal totals restart at zero for each run; they feed only the
                        // density fallback used by this run's fines weighings.
                        kilocarvao = 0M;
                        metrocarvao = 0M;
                        // The collection objects are cleared and refiltered for each run; carg
                        // then serves as the filter for the charcoal, ore, flux and treatment
                        // queries below.
                        carg.Clear();
                        carg.FilterByProducaoCarga(producao);
                        carg.SortByAutoId(false, 1);
                        carg.LoadSet();
                        cargas.Clear();
                        foreach (Carga crg in carg)
                        {
                            // A load records an inclusive charge range: CargaInicial 3 and
                            // CargaFinal 7 give 5 charges. Hashtable.Add throws if the same AutoId
                            // appears twice.
                            qtdCargas = crg.CargaFinal - crg.CargaInicial + 1;
                            cargas.Add(crg.AutoId, qtdCargas);
                        }
                        cCarvao.Clear();
                        cCarvao.FilterByCargaCargaCarvao(carg);
                        cCarvao.SortByLoteCargaCarvao(false, 2);
                        cCarvao.LoadSet();

                        if (cCarvao.HasObjects)
                        {
                            foreach (CargaCarvao cCarv in cCarvao)
                            {
                                // The load id is read from the stored reference property rather
                                // than through the loaded object, and then used as the key into
                                // cargas.
                                idCarga = Convert.ToInt32(cCarv.GetSProperty(CargaCarvao.CargaCargaCarvao_Name));
                                // If the id is not in cargas, the lookup yields null and
                                // Convert.ToInt32 turns it into 0, so every quantity on that line
                                // counts as zero.
                                qtdCargas = Convert.ToInt32(cargas[idCarga]);
                                // These totals span all lots of the run and are used later as kg
                                // over m3 when a fines weighing has no density of its own.
                                kilocarvao += cCarv.Quantidade * qtdCargas;
                                metrocarvao += cCarv.QuantidadeMetro * qtdCargas;

                                //kg do carvao utilizado
                                linha = tbGeral.Rows.Find(new object[] { cCarv.LoteCargaCarvao.AutoId, Config.CodigoCarvaoKilograma.AutoId, Config.DocSaidaMateriaPrima.AutoId });
                                // Each (lot, material, type) combination has one row: an existing
                                // row accumulates, otherwise a new row starts with this amount.
                                if (linha != null)
                                {
                                    linha["Qtd"] = (decimal)linha["Qtd"] + cCarv.Quantidade * qtdCargas;
                                }
                                else
                                {
                                    linha = tbGeral.NewRow();
                                    linha["idLote"] = cCarv.LoteCargaCarvao.AutoId;
                                    linha["idMaterial"] = Config.CodigoCarvaoKilograma.AutoId;
                                    linha["idTipo"] = Config.DocSaidaMateriaPrima.AutoId;
                                    linha["Qtd"] = cCarv.Quantidade * qtdCargas;
                                    tbGeral.Rows.Add(linha);
                                }

                                //kg do carvao finos
                                outroqueimador = cCarv.FinoCarvao - cCarv.Quantidade;
                                // The fines row receives FinoCarvao minus Quantidade, times the
                                // charge count, so 120 fines against 100 loaded over 3 charges
                                // adds 60. A negative difference is added as a negative amount,
                                // and zero adds nothing. Loads written by
                                // ControlePLC.GerarProducaoSistema set fines equal to quantity, so
                                // they contribute nothing here.
                                if (outroqueimador != 0)
                                {
                                    linha = tbGeral.Rows.Find(new object[] { cCarv.LoteCargaCarvao.AutoId, Config.CodigoCarvaoKilograma.AutoId, Config.DocSaidaMateriaPrimaFino.AutoId });
                                    if (linha != null)
                                    {
                                        linha["Qtd"] = (decimal)linha["Qtd"] + outroqueimador * qtdCargas;
                                    }
                                    else
                                    {
                                        linha = tbGeral.NewRow();
                                        linha["idLote"] = cCarv.LoteCargaCarvao.AutoId;
                                        linha["idMaterial"] = Config.CodigoCarvaoKilograma.AutoId;
                                        linha["idTipo"] = Config.DocSaidaMateriaPrimaFino.AutoId;
                                        linha["Qtd"] = outroqueimador * qtdCargas;
                                        tbGeral.Rows.Add(linha);
                                    }
                                }

                                //m3 do carvao
                                linha = tbGeral.Rows.Find(new object[] { cCarv.LoteCargaCarvao.AutoId, Config.CodigoCarvaoMetroCubico.AutoId, Config.DocSaidaMateriaPrima.AutoId });
                                if (linha != null)
                                {
                                    linha["Qtd"] = (decimal)linha["Qtd"] + cCarv.QuantidadeMetro * qtdCargas;
                                }
                                else
                                {
                                    linha = tbGeral.NewRow();
                                    linha["idLote"] = cCarv.LoteCargaCarvao.AutoId;
                                    linha["idMaterial"] = Config.CodigoCarvaoMetroCubico.AutoId;
                                    linha["idTipo"] = Config.DocSaidaMateriaPrima.AutoId;
                                    linha["Qtd"] = cCarv.QuantidadeMetro * qtdCargas;
                                    tbGeral.Rows.Add(linha);
                                }

                                //m3 do carvao finos
                                carvaoFino = cCarv.FinoM3 - cCarv.QuantidadeMetro;
                                // The same rule applies to volume: FinoM3 minus QuantidadeMetro,
                                // times the charge count, filed under the fines type of the m3
                                // charcoal material.
                                if (carvaoFino != 0)
                                {
                                    linha = tbGeral.Rows.Find(new object[] { cCarv.LoteCargaCarvao.AutoId, Config.CodigoCarvaoMetroCubico.AutoId, Config.DocSaidaMateriaPrimaFino.AutoId });
                                    if (linha != null)
                                    {
                                        linha["Qtd"] = (decimal)linha["Qtd"] + carvaoFino * qtdCargas;
                                    }
                                    else
                                    {
                                        linha = tbGeral.NewRow();
                                        linha["idLote"] = cCarv.LoteCargaCarvao.AutoId;
                                        linha["idMaterial"] = Config.CodigoCarvaoMetroCubico.AutoId;
                                        linha["idTipo"] = Config.DocSaidaMateriaPrimaFino.AutoId;
                                        linha["Qtd"] = carvaoFino * qtdCargas;
                                        tbGeral.Rows.Add(linha);
                                    }
                                }
                            }
                        }
                        // Ore lines use the material recorded on each line rather than a
                        // configured code, so different materials of one lot stay in separate
                        // rows.
                        cMinerio.Clear();
                        cMinerio.FilterByCargaCargaMinerio(carg);
                        cMinerio.SortByLoteCargaMinerio(false, 2);
                        cMinerio.SortByMaterialCargaMinerio(false, 3);
                        cMinerio.LoadSet();
                        if (cMinerio.HasObjects)
                        {
                            foreach (CargaMinerio cMin in cMinerio)
                            {
                                idCarga = Convert.ToInt32(cMin.GetSProperty(CargaMinerio.CargaCargaMinerio_Name));
                                qtdCargas = Convert.ToInt32(cargas[idCarga]);

                                linha = tbGeral.Rows.Find(new object[] { cMin.LoteCargaMinerio.AutoId, cMin.MaterialCargaMinerio.AutoId, Config.DocSaidaMateriaPrima.AutoId });
                                if (linha != null)
                                {
                                    linha["Qtd"] = (decimal)linha["Qtd"] + cMin.QuantidadeCargaMinerio * qtdCargas;
                                }
                                else
                                {
                                    linha = tbGeral.NewRow();
                                    linha["idLote"] = cMin.LoteCargaMinerio.AutoId;
                                    linha["idMaterial"] = cMin.MaterialCargaMinerio.AutoId;
                                    linha["idTipo"] = Config.DocSaidaMateriaPrima.AutoId;
                                    linha["Qtd"] = cMin.QuantidadeCargaMinerio * qtdCargas;
                                    tbGeral.Rows.Add(linha);
                                }
                                // As with charcoal, only a nonzero fines difference, times the
                                // charge count, goes to the fines movement type.
                                resultado = cMin.FinoMinerio - cMin.QuantidadeCargaMinerio;
                                if (resultado != 0)
                                {
                                    linha = tbGeral.Rows.Find(new object[] { cMin.LoteCargaMinerio.AutoId, cMin.MaterialCargaMinerio.AutoId, Config.DocSaidaMateriaPrimaFino.AutoId });
                                    if (linha != null)
                                    {
                                        linha["Qtd"] = (decimal)linha["Qtd"] + resultado * qtdCargas;
                                    }
                                    else
                                    {
                                        linha = tbGeral.NewRow();
                                        linha["idLote"] = cMin.LoteCargaMinerio.AutoId;
                                        linha["idMaterial"] = cMin.MaterialCargaMinerio.AutoId;
                                        linha["idTipo"] = Config.DocSaidaMateriaPrimaFino.AutoId;
                                        linha["Qtd"] = resultado * qtdCargas;
                                        tbGeral.Rows.Add(linha);
                                    }
                                }
                            }
                        }
                        // Flux lines follow the ore pattern: the loaded quantity goes under the
                        // raw-material type and any nonzero fines difference under the fines type,
                        // both multiplied by the charge count.
                        cFund.Clear();
                        cFund.FilterByCargaMatFund(carg);
                        cFund.SortByLoteCargaMatPrimFund(false, 2);
                        cFund.SortByMaterialCargaMatPrimFund(false, 3);
                        cFund.LoadSet();
                        if (cFund.HasObjects)
                        {
                            foreach (CargaMateriaPrimaFundente cMat in cFund)
                            {
                                idCarga = Convert.ToInt32(cMat.GetSProperty(CargaMateriaPrimaFundente.CargaMatFund_Name));
                                qtdCargas = Convert.ToInt32(cargas[idCarga]);
                                linha = tbGeral.Rows.Find(new object[] { cMat.LoteCargaMatPrimFund.AutoId, cMat.MaterialCargaMatPrimFund.AutoId, Config.DocSaidaMateriaPrima.AutoId });
                                if (linha != null)
                                {
                                    linha["Qtd"] = (decimal)linha["Qtd"] + cMat.Quantidade * qtdCargas;
                                }
                                else
                                {
                                    linha = tbGeral.NewRow();
                                    linha["idLote"] = cMat.LoteCargaMatPrimFund.AutoId;
                                    linha["idMaterial"] = cMat.MaterialCargaMatPrimFund.AutoId;
                                    linha["idTipo"] = Config.DocSaidaMateriaPrima.AutoId;
                                    linha["Qtd"] = cMat.Quantidade * qtdCargas;
                                    tbGeral.Rows.Add(linha);
                                }
                                outroqueimador = cMat.FinosMatPrim - cMat.Quantidade;
                                if (outroqueimador != 0)
                                {
                                    linha = tbGeral.Rows.Find(new object[] { cMat.LoteCargaMatPrimFund.AutoId, cMat.MaterialCargaMatPrimFund.AutoId, Config.DocSaidaMateriaPrimaFino.AutoId });
                                    if (linha != null)
                                    {
                                        linha["Qtd"] = (decimal)linha["Qtd"] + outroqueimador * qtdCargas;
                                    }
                                    else
                                    {
                                        linha = tbGeral.NewRow();
                                        linha["idLote"] = cMat.LoteCargaMatPrimFund.AutoId;
                                        linha["idMaterial"] = cMat.MaterialCargaMatPrimFund.AutoId;
                                        linha["idTipo"] = Config.DocSaidaMateriaPrimaFino.AutoId;
                                        linha["Qtd"] = outroqueimador * qtdCargas;
                                        tbGeral.Rows.Add(linha);
                                    }
                                }
                            }
                        }
                        // Treatment lines are not multiplied by any charge count and have no fines
                        // part; each quantity is added once under the raw-material type.
                        cTrat.Clear();
                        cTrat.FilterByCargaTratada(carg);
                        cTrat.SortByLoteTratamento(false, 2);
                        cTrat.SortByMaterialTratamento(false, 3);
                        cTrat.LoadSet();
                        if (cTrat.HasObjects)
                        {
                            foreach (TratamentoCarga cTra in cTrat)
                            {
                                linha = tbGeral.Rows.Find(new object[] { cTra.LoteTratamento.AutoId, cTra.MaterialTratamento.AutoId, Config.DocSaidaMateriaPrima.AutoId });
                                if (linha != null)
                                {
                                    linha["Qtd"] = (decimal)linha["Qtd"] + cTra.QuantidadeTratamento;
                                }
                                else
                                {
                                    linha = tbGeral.NewRow();
                                    linha["idLote"] = cTra.LoteTratamento.AutoId;
                                    linha["idMaterial"] = cTra.MaterialTratamento.AutoId;
                                    linha["idTipo"] = Config.DocSaidaMateriaPrima.AutoId;
                                    linha["Qtd"] = cTra.QuantidadeTratamento;
                                    tbGeral.Rows.Add(linha);
                                }

                            }
                        }
                        // Fines weighings are filtered by the run itself, not by its loads, and
                        // their whole quantity goes to the fines movement type.
                        pesFinos.Clear();
                        pesFinos.FilterByProducaoPesagem(producao);
                        pesFinos.LoadSet();
                        if (pesFinos.HasObjects)
                        {
                            foreach (PesagemFinos pF in pesFinos)
                            {
                                linha = tbGeral.Rows.Find(new object[] { pF.LotePesagem.AutoId, pF.MaterialPesagem.AutoId, Config.DocSaidaMateriaPrimaFino.AutoId });
                                if (linha != null)
                                {
                                    linha["Qtd"] = (decimal)linha["Qtd"] + pF.QuantidadeFinos;
                                }
                                else
                                {
                                    linha = tbGeral.NewRow();
                                    linha["idLote"] = pF.LotePesagem.AutoId;
                                    linha["idMaterial"] = pF.MaterialPesagem.AutoId;
                                    linha["idTipo"] = Config.DocSaidaMateriaPrimaFino.AutoId;
                                    linha["Qtd"] = pF.QuantidadeFinos;
                                    tbGeral.Rows.Add(linha);
                                }

                                //m3 do carvao finos
                                if (pF.LotePesagem.MaterialLote.AutoId == Config.CodigoCarvaoKilograma.AutoId)
                                {
                                    // A weighing with no density takes the density of the run's
                                    // charcoal loads: their kg over their m3.
                                    if (pF.DensidadeFino == 0)
                                    {
                                        // For example, 50000 kg over 200 m3 gives 250 kg per m3.
                                        // If this run loaded no charcoal m3, metrocarvao is zero
                                        // and the decimal division throws, which the catch turns
                                        // into a rollback.
                                        densidadeFino = kilocarvao / metrocarvao;
                                    }
                                    else
                                    {
                                        densidadeFino = pF.DensidadeFino;
                                    }

                                    // Converts the weighed kg to m3, rounded to three decimals
                                    // with to-even midpoint rounding: 1000 kg at 250 kg per m3
                                    // adds 4.000 to the lot's m3 fines row. This applies only when
                                    // the lot's material is the configured kg charcoal code.
                                    carvaoFino = Math.Round(Convert.ToDecimal(pF.QuantidadeFinos) / densidadeFino, 3);
                                    linha = tbGeral.Rows.Find(new object[] { pF.LotePesagem.AutoId, Config.CodigoCarvaoMetroCubico.AutoId, Config.DocSaidaMateriaPrimaFino.AutoId });
                                    if (linha != null)
                                    {
                                        linha["Qtd"] = (decimal)linha["Qtd"] + carvaoFino;
                                    }
                                    else
                                    {
                                        linha = tbGeral.NewRow();
                                        linha["idLote"] = pF.LotePesagem.AutoId;
                                        linha["idMaterial"] = Config.CodigoCarvaoMetroCubico.AutoId;
                                        linha["idTipo"] = Config.DocSaidaMateriaPrimaFino.AutoId;
                                        linha["Qtd"] = carvaoFino;
                                        tbGeral.Rows.Add(linha);
                                    }
                                }
                            }
                        }
                        // This runs only after all sources are summed, so each row reaches the
                        // stock controller once, carrying its final total.
                        GerarMovimentosCargas(tbGeral, producao, Config);

                        // The run is flagged as processed only after its movements are written.
                        producao.Edit();
                        producao.Processado = true;
                        producao.Update();

                        // Commits once per run, after that run's movements and its processed flag.
                        telosPb.Transaction.Commit();
                    }
                }
                else
                {
                    Thread.Exception.Raise("ControleProducao", 1, "Favor Definir os Parâmetros do Sistema");
                    throw new Exception(Thread.Exception.FullDescription);
                }
            }
            catch (Exception ex)
            {
                // Rolls back on any error raised inside the try, raises code 2 with the inner
                // message, and throws a new exception carrying Thread.Exception's full
                // description.
                telosPb.Transaction.RollBack();
                Thread.Exception.Raise("ControleProducao", 2, ex.Message);
                throw new Exception(Thread.Exception.FullDescription);
            }
            finally
            {
                telosPb.CloseTransaction();
            }
        }

        private DataTable GerarTabelaMateriais()
        {
            // Accumulation table for one run; its columns are typed, so the (decimal) casts on Qtd
            // and the Int32 ids in Find keys match.
            DataTable aTabela = new DataTable("EstoqueProd");
            aTabela.Columns.Add("idLote", Type.GetType("System.Int32"));
            aTabela.Columns.Add("idMaterial", Type.GetType("System.Int32"));
            aTabela.Columns.Add("idTipo", Type.GetType("System.Int32"));
            aTabela.Columns.Add("Qtd", Type.GetType("System.Decimal"));
            // The composite key lets Rows.Find locate a row by lot, material and type ids, in that
            // order, so repeated combinations add to one row instead of duplicating it.
            aTabela.PrimaryKey = new DataColumn[] { aTabela.Columns["idLote"], aTabela.Columns["idMaterial"], aTabela.Columns["idTipo"] };
            return aTabela;
        }

        private void GerarMovimentosCargas(DataTable tabela, ProducaoGusa producao, ConfiguracaoProducao config)
        {
            foreach (DataRow linha in tabela.Rows)
            {
                // Makes one AtualizarMovimento call per accumulated row, passing the run, lot,
                // material, movement type and summed quantity.
                controleEP.AtualizarMovimento(producao, Convert.ToInt32(linha["idLote"]), Convert.ToInt32(linha["idMaterial"]), Convert.ToInt32(linha["idTipo"]), Convert.ToDecimal(linha["Qtd"]));
            }
        }
    }
}
