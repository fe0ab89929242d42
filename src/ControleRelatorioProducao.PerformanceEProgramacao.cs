/*
 * Builds two report DataSets for production control: a per-furnace performance listing and a
 * listing of production-schedule details with minimum and maximum element ranges. The performance
 * report reads the current company from the session and loads the chosen furnaces. For each
 * furnace it queries performance records in a date range, then either averages evaluation values
 * per evaluated item or emits one row per evaluation. The schedule report chains filters from
 * furnaces to schedules to schedule details. It spreads each schedule's programmed ranges over at
 * most seven element column pairs and returns that mapping through an out parameter.
 */
using System;
using System.Data;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using PelsaZa.SGE.Entidade;
using System.Collections;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    /*
     * Telos Server
     */

    /// <summary>
    /// Controla o acesso a partir do objeto Stub e delega a cada objeto que o controle é responsável.
    /// </summary>
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        #region Propriedades
        /// <summary>
        /// Passing "0" as forno selects every furnace. The returned DataSet holds the result table
        /// plus a one-row "Data" table with the effective date range.
        /// </summary>
        public DataSet GerarListagemPerformance(string forno, DateTime dataInicial, DateTime dataFinal, string parTipoDeRelatorio)
        {
            Performances listaPerformances = new Performances(telosPb);
            Empresa empresaCorrente = new Empresa(telosPb);
            // The session's CustomValue must be a Hashtable holding "EmpresaCorrente". A missing
            // key yields null, and calling ToString on it throws.
            empresaCorrente.Codigo = ((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            empresaCorrente.Load();

            Fornos listaFornos = new Fornos(telosPb);
            // Any value other than "0" is passed as text to the furnace id filter.
            if (!forno.Equals("0"))
            {
                listaFornos.FilterByAutoId(forno);
            }
            listaFornos.LoadSet();

            DataSet retorno = new DataSet();
            DataTable tabela = new DataTable(TABELA_RESULT);
            // Both report modes share this schema. Summary rows leave Hora empty and ValorItem
            // zero, and detail rows leave both averages zero.
            tabela.Columns.Add("IdForno", System.Type.GetType("System.Int32"));
            tabela.Columns.Add("Forno", System.Type.GetType("System.String"));
            tabela.Columns.Add("ItemAvaliado", System.Type.GetType("System.String"));
            tabela.Columns.Add("MediaDia", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("MediaMes", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("Hora", System.Type.GetType("System.String"));
            tabela.Columns.Add("ValorItem", System.Type.GetType("System.Decimal"));

            DataTable tabelaData = new DataTable("Data");
            tabelaData.Columns.Add("DataInicial", System.Type.GetType("System.DateTime"));
            tabelaData.Columns.Add("DataFinal", System.Type.GetType("System.DateTime"));

            // These tables map an evaluated item's AutoId to a running sum or a count; each
            // average is the sum divided by its count. They are cleared for every furnace so
            // totals never mix between furnaces.
            Hashtable totalMensal = new Hashtable();
            Hashtable totalMensalCount = new Hashtable();
            Hashtable totalDiario = new Hashtable();
            Hashtable totalDiarioCount = new Hashtable();

            Hashtable totalHora = new Hashtable();

            DataRow row = tabelaData.NewRow();

            // DateTime.MinValue means "not given". In that case DataInicial stays DBNull in the
            // date table.
            if (DateTime.Equals(dataInicial, DateTime.MinValue) == false)
            {
                row["DataInicial"] = dataInicial;
            }

            if (DateTime.Equals(dataFinal, DateTime.MinValue) == false)
            {
                row["DataFinal"] = dataFinal;
            }
            else
            {
                // Shows today's date when no end date is given, matching the default the query
                // loop applies below.
                row["DataFinal"] = DateTime.Now.Date;
            }

            tabelaData.Rows.Add(row);

            foreach (Forno forno1 in listaFornos)
            {
                // Cleared before each furnace's filters are added, so every iteration builds its
                // query from scratch.
                listaPerformances.Clear();

                listaPerformances.FilterByEmpresaPerformance(empresaCorrente);
                // A missing start date is passed unchanged as DateTime.MinValue for the lower
                // bound.
                listaPerformances.FilterByDataLancamento(">=", dataInicial);
                // This reassigns the parameter itself, so later furnaces and the daily check below
                // also see today's date.
                if (dataFinal.Equals(DateTime.MinValue))
                    dataFinal = DateTime.Today;

                listaPerformances.FilterByDataLancamento("<=", dataFinal);
                listaPerformances.FilterByFornoPerformance(forno1);
                listaPerformances.LoadSet();

                totalMensal.Clear();
                totalMensalCount.Clear();
                totalDiario.Clear();
                totalDiarioCount.Clear();
                totalHora.Clear();
                // Only the exact string "S" selects summary mode. Any other value, lowercase "s"
                // included, produces detail rows, and null throws.
                if (parTipoDeRelatorio.Equals("S") == true)
                {
                    foreach (Performance per in listaPerformances)
                    {
                        foreach (MedicaoPerformance med in per.MedicaoPerformance)
                        {
                            foreach (Avaliacao ava in med.AvaliacaoMedicao)
                            {
                                // The "monthly" sums cover every record in the queried range, not
                                // a calendar month.
                                if (totalMensal.ContainsKey(ava.ItemAvaliadoAvaliacao.AutoId) == false)
                                {
                                    totalMensal.Add(ava.ItemAvaliadoAvaliacao.AutoId, ava.ValordoItem);
                                    totalMensalCount.Add(ava.ItemAvaliadoAvaliacao.AutoId, 1);
                                }
                                else
                                {
                                    decimal total = (decimal)totalMensal[ava.ItemAvaliadoAvaliacao.AutoId];
                                    totalMensal[ava.ItemAvaliadoAvaliacao.AutoId] = total + ava.ValordoItem;
                                    int count = (int)totalMensalCount[ava.ItemAvaliadoAvaliacao.AutoId];
                                    totalMensalCount[ava.ItemAvaliadoAvaliacao.AutoId] = count + 1;
                                }

                                // Daily sums count only records whose launch date exactly equals
                                // dataFinal, ticks included. A dataFinal carrying a time of day
                                // therefore matches only records launched at that same instant.
                                if (DateTime.Equals(per.DataLancamento, dataFinal))
                                {
                                    if (totalDiario.ContainsKey(ava.ItemAvaliadoAvaliacao.AutoId) == false)
                                    {
                                        totalDiario.Add(ava.ItemAvaliadoAvaliacao.AutoId, ava.ValordoItem);
                                        totalDiarioCount.Add(ava.ItemAvaliadoAvaliacao.AutoId, 1);
                                    }
                                    else
                                    {
                                        decimal total = (decimal)totalDiario[ava.ItemAvaliadoAvaliacao.AutoId];
                                        totalDiario[ava.ItemAvaliadoAvaliacao.AutoId] = total + ava.ValordoItem;
                                        int totalDiaCount = (int)totalDiarioCount[ava.ItemAvaliadoAvaliacao.AutoId];
                                        totalDiarioCount[ava.ItemAvaliadoAvaliacao.AutoId] = totalDiaCount + 1;
                                    }
                                }
                            }
                        }
                    }

                    // Rows are emitted only for items evaluated at least once in the range, in
                    // Hashtable key order, which is unordered.
                    foreach (int itemAvaliado in totalMensal.Keys)
                    {  
                        DataRow rowRetorno = tabela.NewRow();
                        rowRetorno["IdForno"] = forno1.AutoId;
                        rowRetorno["Forno"] = forno1.Descricao;
                        ItemAvaliacaoPerformance item = new ItemAvaliacaoPerformance(telosPb);
                        // Each item description needs its own Load call, one per output row.
                        item.Load(itemAvaliado);
                        rowRetorno["ItemAvaliado"] = item.Descricao;
                        // Example: values 4 and 6 on the final day give a daily average of 10 / 2
                        // = 5. If the item has no value that day, the average is 0.
                        rowRetorno["MediaDia"] = (totalDiario.ContainsKey(itemAvaliado) == true ? (decimal)totalDiario[itemAvaliado] / ((int)totalDiarioCount[itemAvaliado]) : 0);
                        // The count is at least 1 for every key here, so this division cannot be
                        // by zero.
                        rowRetorno["MediaMes"] = (decimal)totalMensal[itemAvaliado] / ((int)totalMensalCount[itemAvaliado]);
                        rowRetorno["Hora"] = "";
                        rowRetorno["ValorItem"] = 0;
                        tabela.Rows.Add(rowRetorno);
                    }
                }
                else
                {
                    // Detail mode writes one row per evaluation, in load order, with both averages
                    // set to zero.
                    foreach (Performance per in listaPerformances)
                    {
                        foreach (MedicaoPerformance med in per.MedicaoPerformance)
                        {
                            foreach (Avaliacao ava in med.AvaliacaoMedicao)
                            {
                                DataRow rowRetorno = tabela.NewRow();
                                rowRetorno["IdForno"] = forno1.AutoId;
                                rowRetorno["Forno"] = forno1.Descricao;
                                ItemAvaliacaoPerformance item = new ItemAvaliacaoPerformance(telosPb);
                                item.Load(ava.ItemAvaliadoAvaliacao.AutoId);
                                rowRetorno["ItemAvaliado"] = item.Descricao;
                                // The hour comes from the measurement the evaluation refers to,
                                // not from the loop variable med.
                                rowRetorno["Hora"] = ava.MedicaoAvaliacao.HoraMedicao;
                                rowRetorno["MediaDia"] = 0;
                                rowRetorno["MediaMes"] = 0;
                                rowRetorno["ValorItem"] = ava.ValordoItem;
                                tabela.Rows.Add(rowRetorno);
                            }
                        }
                    }
                }
            }
            // The result table is added first and the date table second, so they sit at positions
            // 0 and 1.
            retorno.Tables.Add(tabela);
            retorno.Tables.Add(tabelaData);

            return retorno;
        }
        /// <summary>
        /// The out parameter maps an element description to the column suffix "ElementoN", with N
        /// from 1 to 7, so callers can label the Minimo/Maximo columns.
        /// </summary>
        public DataSet GerarDadosRelListagemProgramacaoProducao(int idForno, DateTime dataInical, DateTime dataFinal, out Hashtable elementos)
        {
            DataSet retorno = new DataSet();
            DataTable tabelaForno = new DataTable("Forno");

            tabelaForno.Columns.Add(ID, System.Type.GetType("System.Int32"));
            tabelaForno.Columns.Add("Descricao", System.Type.GetType("System.String"));

            DataTable dtResult = new DataTable(TABELA_RESULT);

            dtResult.Columns.Add("Data", System.Type.GetType("System.DateTime"));
            dtResult.Columns.Add("CodigoProgramacao", System.Type.GetType("System.String"));
            dtResult.Columns.Add("MinimoElemento1", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento1", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MinimoElemento2", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento2", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MinimoElemento3", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento3", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MinimoElemento4", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento4", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MinimoElemento5", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento5", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MinimoElemento6", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento6", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MinimoElemento7", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("MaximoElemento7", System.Type.GetType("System.Decimal"));
            dtResult.Columns.Add("IdForno", System.Type.GetType("System.Int32"));

            Fornos fornos = new Fornos(telosPb);
            // Supplies the current company for the furnace filter.
            PelsaZa.SGE.ControleSv.ControleEmpresa empresaCorrente = new PelsaZa.SGE.ControleSv.ControleEmpresa(telosPb);


            fornos.FilterByEmpresaForno(empresaCorrente.EmpresaCorrente);


            // An idForno of zero or less keeps every furnace of the current company.
            if (idForno > 0)
            {
                fornos.FilterByAutoId(idForno);
            }

            ProgramacoesProducoes programacoesProducoesFornos = new ProgramacoesProducoes(telosPb);

            // The schedule query is filtered by the furnace collection and itself only serves as a
            // filter for the details. Neither collection is loaded on its own path.
            programacoesProducoesFornos.FilterByFornoProgramacao(fornos);

            // The start bound applies to a schedule's start date and the end bound to its end
            // date, so only schedules lying inside the range are kept. DateTime.MinValue skips a
            // bound.
            if (dataInical != DateTime.MinValue)
            {
                programacoesProducoesFornos.FilterByDataInicial(">=", dataInical);
            }

            if (dataFinal != DateTime.MinValue)
            {
                programacoesProducoesFornos.FilterByDataFinal("<=", dataFinal);
            }

            DetalhesProgramacao detalhesProgamacao = new DetalhesProgramacao(telosPb);

            detalhesProgamacao.FilterByProgramacaoDetalhe(programacoesProducoesFornos);

            fornos.LoadSet();
            // Sorting is set before LoadSet so the result rows come out ordered by detail date.
            detalhesProgamacao.SortByDataDetalhe();
            detalhesProgamacao.LoadSet();

            foreach (Forno forn1 in fornos)
            {
                // Every loaded furnace is listed, even one without schedule details.
                tabelaForno.Rows.Add(forn1.AutoId, forn1.Descricao);
            }
            // One mapping spans all detail rows, so a given element always lands in the same
            // column pair.
            elementos = new Hashtable();
            foreach (DetalheProgramacao det1 in detalhesProgamacao)
            {
                DataRow linha = dtResult.NewRow();
                linha["Data"] = det1.DataDetalhe;
                linha["CodigoProgramacao"] = det1.ProgramacaoDetalhe.CodigoProgramacao;
                linha["IdForno"] = det1.ProgramacaoDetalhe.FornoProgramacao.AutoId;
                // Ranges are queried once per detail, so several details of one schedule reload
                // the same ranges.
                FaixasProgramadas f = new FaixasProgramadas(telosPb);
                f.FilterByProgramacaoFaixa(det1.ProgramacaoDetalhe);
                f.LoadSet();
                foreach (FaixaProgramada fx in f)
                {
                    if (!elementos.ContainsKey(fx.ElementoFaixa.Descricao))
                    {
                        // After seven distinct elements, any new one is skipped and its range is
                        // dropped from every row. Elements already mapped are still written.
                        if (elementos.Count == 7)
                        {
                            continue;
                        }
                        else
                        {
                            // Count + 1 is evaluated before Add: the first element gets
                            // "Elemento1" and the seventh "Elemento7".
                            elementos.Add(fx.ElementoFaixa.Descricao, "Elemento" + (elementos.Count + 1).ToString());
                        }
                    }
                    // Builds names such as "MinimoElemento3". If an element appears twice for one
                    // schedule, the later range overwrites the earlier one.
                    linha["Minimo" + elementos[fx.ElementoFaixa.Descricao].ToString()] = fx.QtdMinima;
                    linha["Maximo" + elementos[fx.ElementoFaixa.Descricao].ToString()] = fx.QtdMaxima;
                }
                // Columns for elements absent from this schedule stay DBNull.
                dtResult.Rows.Add(linha);

            }

            // The result table comes first, followed by the "Forno" table.
            retorno.Tables.Add(dtResult);
            retorno.Tables.Add(tabelaForno);

            return retorno;
        }

        #endregion
    }
}
