/*
 * Assembles the management production report as a DataSet of named tables, which a report layer
 * reads by table and column name. The method first declares every table, adds the company logo and
 * fills the stock balances of the relevant materials. When only the day-by-day view is asked for,
 * it returns at that point. Otherwise it loads the furnaces and, for each furnace whose loaded
 * production ends exactly on the report day, it writes the run, day-by-day, consumption,
 * performance, slag and other-information rows, each tagged with the furnace's IdForno. Most
 * per-furnace figures are divided by the day and month pig iron quantities of the report day's
 * day-by-day row, so that row is built first. If no furnace row results, the method raises a
 * system error instead of returning.
 */
using System;
using System.Collections;
using System.Data;
using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.ControleSv;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Telos.Context;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : Telos.Server.Control.TelosControlSv
    {


        /// <summary>
        /// Builds every table of the management production report for one furnace, or for all
        /// furnaces of the current company when idForno is zero or negative. The whole report is
        /// for the day "data". The dataInicial..dataFinal range only drives the day-by-day
        /// production rows.
        /// </summary>
        public DataSet GerarDadosRelGerencialProducao(int idForno, DateTime data, bool mostrarProducaoDiaDia, bool soMostrarProducaoDiaDia, DateTime dataInicial, DateTime dataFinal)
        {
            // With the day-by-day view off, the range collapses to the report day, so
            // RecuperarProducoes loads only that day's productions. The range must then end on
            // data, which the test further down needs.
            if (!mostrarProducaoDiaDia)
            {
                dataInicial = dataFinal = data;
            }
            DataSet dset = new DataSet();

            // TABELA_RESULT names the main table, which holds one row per furnace reported. The
            // per-run columns come in twelve numbered slots each. This method writes none of them
            // directly: the row is handed to PreencherInformacoesCorridas before it is added.
            DataTable tab = new DataTable(TABELA_RESULT);
            tab.Columns.Add("IdForno", Type.GetType("System.Int32"));
            tab.Columns.Add("Descricao", Type.GetType("System.String"));
            tab.Columns.Add("EspectativaMinerio", Type.GetType("System.Decimal"));
            tab.Columns.Add("EspectativaVazao", Type.GetType("System.Decimal"));
            tab.Columns.Add("ConsumoAr", Type.GetType("System.Decimal"));
            tab.Columns.Add("Observacoes", Type.GetType("System.String"));
            tab.Columns.Add("PesoCorrida1", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida2", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida3", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida4", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida5", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida6", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida7", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida8", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida9", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida10", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida11", Type.GetType("System.Decimal"));
            tab.Columns.Add("PesoCorrida12", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida1", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida2", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida3", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida4", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida5", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida6", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida7", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida8", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida9", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida10", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida11", Type.GetType("System.Decimal"));
            tab.Columns.Add("TemperaturaCorrida12", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida1", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida2", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida3", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida4", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida5", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida6", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida7", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida8", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida9", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida10", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida11", Type.GetType("System.Decimal"));
            tab.Columns.Add("SiRealCorrida12", Type.GetType("System.Decimal"));
            dset.Tables.Add(tab);


            // Holds one row per loaded production of a furnace, with the month, year and campaign
            // totals accumulated up to that production's date.
            DataTable tabProducaoDiaDia = new DataTable("ProducaoDiaDiaPeriodo");
            tabProducaoDiaDia.Columns.Add("IdForno", Type.GetType("System.Int32"));
            tabProducaoDiaDia.Columns.Add(COLUNA_DATA, Type.GetType("System.DateTime"));
            tabProducaoDiaDia.Columns.Add("QuantidadeGusaDia", Type.GetType("System.Decimal"));
            tabProducaoDiaDia.Columns.Add("QuantidadeGusaMes", Type.GetType("System.Decimal"));
            tabProducaoDiaDia.Columns.Add("QuantidadeGusaAno", Type.GetType("System.Decimal"));
            tabProducaoDiaDia.Columns.Add("QuantidadeGusaCampanha", Type.GetType("System.Decimal"));
            tabProducaoDiaDia.Columns.Add("RitimoMensalGusa", Type.GetType("System.Decimal"));
            tabProducaoDiaDia.Columns.Add("RitimoAnualGusa", Type.GetType("System.Decimal"));
            tabProducaoDiaDia.Columns.Add("QuantidadeGusaCampanhaAnterior", Type.GetType("System.Decimal"));
            dset.Tables.Add(tabProducaoDiaDia);


            // Rows of this table are added positionally through rows.Add, so this column order
            // fixes the meaning of each value: description, day value, month value, furnace id.
            DataTable tabPerformance = new DataTable("Performance");
            tabPerformance.Columns.Add("DescricaoItemPerformance", Type.GetType("System.String"));
            tabPerformance.Columns.Add("ValorDia", Type.GetType("System.String"));
            tabPerformance.Columns.Add("ValorMes", Type.GetType("System.String"));
            tabPerformance.Columns.Add("IdForno", Type.GetType("System.Int32"));
            dset.Tables.Add(tabPerformance);

            // Receives the metallic-load rows and the flux rows for each furnace. Classificacao
            // tells the two groups apart, and the specific and gross columns stay DBNull when the
            // matching pig iron quantity is zero.
            DataTable tabConsumo = new DataTable("Consumo");
            tabConsumo.Columns.Add("IdForno", Type.GetType("System.Int32"));
            tabConsumo.Columns.Add("DescricaoGrupo", Type.GetType("System.String"));
            tabConsumo.Columns.Add("Dia", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("Mes", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("EspecificoDia", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("EspecificoMes", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("BrutoDia", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("BrutoMes", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("EspecificoBrutoDia", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("EspecificoBrutoMes", Type.GetType("System.Decimal"));
            tabConsumo.Columns.Add("Classificacao", Type.GetType("System.String"));
            dset.Tables.Add(tabConsumo);

            // Takes the charcoal rows, written by column name, and the other-information rows,
            // added positionally with six values. Those six values land in IdForno, Descricao,
            // Dia, Mes, EspecificoDia and EspecificoMes in that order, so the Bruto columns stay
            // empty for them.
            DataTable tabOutrasInformacoes = new DataTable("OutrasInformacoes");
            tabOutrasInformacoes.Columns.Add("IdForno", Type.GetType("System.Int32"));
            tabOutrasInformacoes.Columns.Add("Descricao", Type.GetType("System.String"));
            tabOutrasInformacoes.Columns.Add("Dia", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("Mes", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("EspecificoDia", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("EspecificoMes", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("BrutoDia", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("BrutoMes", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("EspecificoBrutoDia", Type.GetType("System.Decimal"));
            tabOutrasInformacoes.Columns.Add("EspecificoBrutoMes", Type.GetType("System.Decimal"));
            dset.Tables.Add(tabOutrasInformacoes);



            // Filled before the furnace loop and never narrowed by idForno. It covers every
            // relevant material of the current company, one row per stock document or per lot.
            DataTable tabSaldoMateriais = new DataTable("SaldoMateriais");
            tabSaldoMateriais.Columns.Add(ALMOXARIFADO, Type.GetType("System.String"));
            tabSaldoMateriais.Columns.Add("Lote", Type.GetType("System.String"));
            tabSaldoMateriais.Columns.Add("Material", Type.GetType("System.String"));
            tabSaldoMateriais.Columns.Add("SaldoAnterior", Type.GetType("System.Decimal"));
            tabSaldoMateriais.Columns.Add("TotalEntradasDia", Type.GetType("System.Decimal"));
            tabSaldoMateriais.Columns.Add("TotalSaidasDia", Type.GetType("System.Decimal"));
            tabSaldoMateriais.Columns.Add("TotalEntradasMes", Type.GetType("System.Decimal"));
            tabSaldoMateriais.Columns.Add("TotalSaidasMes", Type.GetType("System.Decimal"));
            tabSaldoMateriais.Columns.Add("Saldo", Type.GetType("System.Decimal"));
            tabSaldoMateriais.Columns.Add("Grupo", Type.GetType("System.String"));
            dset.Tables.Add(tabSaldoMateriais);


            // Filled by RecuperarAnaliseEscoria, which receives the table itself together with the
            // furnace's day and month pig iron quantities.
            DataTable tabAnaliseEscoria = new DataTable("AnaliseEscoria");
            tabAnaliseEscoria.Columns.Add("IdForno", Type.GetType("System.Int32"));
            tabAnaliseEscoria.Columns.Add("Elemento", Type.GetType("System.String"));
            tabAnaliseEscoria.Columns.Add("Dia", Type.GetType("System.Decimal"));
            tabAnaliseEscoria.Columns.Add("Mes", Type.GetType("System.Decimal"));
            dset.Tables.Add(tabAnaliseEscoria);

            // Gives each ore's share of the day's metallic load, written only for ores with a
            // non-zero day consumption.
            DataTable tabLeitoUsado = new DataTable("LeitoUsado");
            tabLeitoUsado.Columns.Add("IdForno", Type.GetType("System.Int32"));
            tabLeitoUsado.Columns.Add("Minerio", Type.GetType("System.String"));
            tabLeitoUsado.Columns.Add("Percentual", Type.GetType("System.Decimal"));
            dset.Tables.Add(tabLeitoUsado);

            ControleEmpresa cEmpr = new ControleEmpresa(telosPb);


            // The logo table is built for the company the session currently works in and goes into
            // the DataSet alongside the report tables.
            DataTable tabLogo = ObterLogotipo(cEmpr.EmpresaCorrente);
            dset.Tables.Add(tabLogo);


            // These production settings are loaded once and read through CurrentObject throughout.
            // They supply the finished-product group, the CaminhoArquivoPLC text used for the
            // residue test, and the two charcoal materials.
            ConfiguracoesProducao configuracoes = new ConfiguracoesProducao(telosPb);
            configuracoes.LoadSet();

            ControleEmpresa contrEmp = new ControleEmpresa(telosPb);
            ControleEstoqueProducao controleEstoqueProducao = new ControleEstoqueProducao(telosPb);
            DataRow dr;

            // Each relevant material gets a single group label, and that label is copied onto
            // every balance row the material produces.
            MateriaisRelevantesEstoquesProducao mRelEstoProds = RecuperarMateriaisRelevantesProducao();
            foreach (MaterialRelevanteEstoqueProducao mateRelEstoProd in mRelEstoProds)
            {
                // A new document collection is built per material, limited to the session's
                // current company and to that material. All filters are set before LoadSet(false)
                // runs the query.
                DocumentosEstoqueProducao estoqueDocs = new DocumentosEstoqueProducao(telosPb);
                estoqueDocs.SelectAlmoxarifadoDocumento();
                estoqueDocs.SelectMaterialMovimento();
                estoqueDocs.FilterByFiltroEmpresa(Thread.Session.CustomValue["EmpresaCorrente"]);
                estoqueDocs.FilterByMaterialMovimento(mateRelEstoProd.MaterialRelevante);
                estoqueDocs.LoadSet(false);
                string grupo = "";
                // The two group AutoIds are compared as text. A material in the configured default
                // group is labelled as finished product, and this test is made before the residue
                // test, so it takes priority.
                bool eGrupoProdutoAcabado = configuracoes.CurrentObject.GrupoMaterialPadrao.GetSProperty(GrupoMateriais.AutoId_Name).Equals(mateRelEstoProd.MaterialRelevante.Grupo.GetSProperty(GrupoMateriais.AutoId_Name));
                if (eGrupoProdutoAcabado)
                {
                    grupo = "PRODUTO ACABADO";
                }
                else
                {
                    // A material counts as residue when its AutoId stands as a whole number in the
                    // CaminhoArquivoPLC setting, so an id such as 12 does not match inside 123.
                    if (System.Text.RegularExpressions.Regex.IsMatch(configuracoes.CurrentObject.CaminhoArquivoPLC, @"(?<!\d)" + mateRelEstoProd.MaterialRelevante.AutoId + @"(?!\d)"))
                    {
                        // Reached only for materials outside the default group whose AutoId is
                        // found in the setting as described above.
                        grupo = "RESÍDUOS";
                    }
                    else
                    {
                        // Every other relevant material falls into the inputs group.
                        grupo = "INSUMOS";
                    }
                }
                // Each loaded document adds its own rows, so a warehouse and material pair that
                // occurs in several documents gives one set of rows per document.
                foreach (DocumentoEstoqueProducao docEstoqueProd in estoqueDocs)
                {
                    LotesProducao lotes;
                    lotes = new LotesProducao(telosPb);
                    lotes.FilterByEmpresaLote(contrEmp.EmpresaCorrente);
                    lotes.FilterByAlmoxarifadoLote(docEstoqueProd.AlmoxarifadoDocumento);
                    lotes.FilterByMaterialLote(docEstoqueProd.MaterialMovimento);
                    lotes.LoadSet();
                    // With more than one lot of the material in the document's warehouse, balances
                    // are read per lot. With one lot or none, the warehouse-and-material overloads
                    // are used instead, and the warehouse code fills the Lote column as well.
                    if (lotes.ObjectsCount > 1)
                    {
                        foreach (LoteProducao lote in lotes)
                        {
                            dr = tabSaldoMateriais.NewRow();
                            dr[ALMOXARIFADO] = docEstoqueProd.AlmoxarifadoDocumento.Codigo;
                            dr["Lote"] = lote.NumeroLote;
                            dr["Material"] = mateRelEstoProd.MaterialRelevante.Abreviatura;
                            // The opening balance is read at the end of the day before data. For a
                            // report day on the 10th, it is read at the 9th, the day totals span
                            // the 10th alone and the month totals run from the 1st to the 10th.
                            // "E" and "S" select the two movement directions passed to
                            // RecuperarTotal.
                            dr["SaldoAnterior"] = controleEstoqueProducao.RecuperarSaldo(lote, data.AddDays(-1));
                            dr["TotalEntradasDia"] = controleEstoqueProducao.RecuperarTotal(lote, "E", data, data);
                            dr["TotalSaidasDia"] = controleEstoqueProducao.RecuperarTotal(lote, "S", data, data);
                            dr["TotalEntradasMes"] = controleEstoqueProducao.RecuperarTotal(lote, "E", new DateTime(data.Year, data.Month, 1), data);
                            dr["TotalSaidasMes"] = controleEstoqueProducao.RecuperarTotal(lote, "S", new DateTime(data.Year, data.Month, 1), data);
                            dr["Saldo"] = controleEstoqueProducao.RecuperarSaldo(lote, data);
                            dr["Grupo"] = grupo;
                            tabSaldoMateriais.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        dr = tabSaldoMateriais.NewRow();
                        dr[ALMOXARIFADO] = docEstoqueProd.AlmoxarifadoDocumento.Codigo;
                        dr["Lote"] = docEstoqueProd.AlmoxarifadoDocumento.Codigo;
                        dr["Material"] = mateRelEstoProd.MaterialRelevante.Abreviatura;
                        // These are the same five figures as in the per-lot branch, computed over
                        // the whole warehouse for this material rather than per lot.
                        dr["SaldoAnterior"] = controleEstoqueProducao.RecuperarSaldo(docEstoqueProd.AlmoxarifadoDocumento, mateRelEstoProd.MaterialRelevante, data.AddDays(-1));
                        dr["TotalEntradasDia"] = controleEstoqueProducao.RecuperarTotal(docEstoqueProd.AlmoxarifadoDocumento, mateRelEstoProd.MaterialRelevante, "E", data, data);
                        dr["TotalSaidasDia"] = controleEstoqueProducao.RecuperarTotal(docEstoqueProd.AlmoxarifadoDocumento, mateRelEstoProd.MaterialRelevante, "S", data, data);
                        dr["TotalEntradasMes"] = controleEstoqueProducao.RecuperarTotal(docEstoqueProd.AlmoxarifadoDocumento, mateRelEstoProd.MaterialRelevante, "E", new DateTime(data.Year, data.Month, 1), data);
                        dr["TotalSaidasMes"] = controleEstoqueProducao.RecuperarTotal(docEstoqueProd.AlmoxarifadoDocumento, mateRelEstoProd.MaterialRelevante, "S", new DateTime(data.Year, data.Month, 1), data);
                        dr["Saldo"] = controleEstoqueProducao.RecuperarSaldo(docEstoqueProd.AlmoxarifadoDocumento, mateRelEstoProd.MaterialRelevante, data);
                        dr["Grupo"] = grupo;
                        tabSaldoMateriais.Rows.Add(dr);
                    }
                }
            }
            // Returns with only the logo and stock-balance tables filled. Every production table
            // comes back empty, and the no-furnace check at the end is never reached.
            if (soMostrarProducaoDiaDia)
                return dset;

            // Takes the furnaces of the current company, cut down to one furnace when idForno is
            // positive. Sorting by description sets the order of the furnace rows in every table.
            Fornos fornos = new Fornos(telosPb);
            fornos.FilterByEmpresaForno(cEmpr.EmpresaCorrente);
            if (idForno > 0)
                fornos.FilterByAutoId(idForno);
            fornos.SortByDescricao();

            // Selects the report day's processed productions of the selected furnaces. This
            // collection is not loaded here: it only serves as the filter for the occurrences.
            ProducoesGusa producoesProducoesDiaDia = new ProducoesGusa(telosPb);
            producoesProducoesDiaDia.FilterByFornoProducao(fornos);
            producoesProducoesDiaDia.FilterByDataProducao(data);
            producoesProducoesDiaDia.FilterByProcessado(true);

            // The occurrences are loaded once for all furnaces. The occurrence loop inside each
            // furnace therefore adds a row for every loaded occurrence, each tagged with the
            // occurrence's own furnace id.
            OcorrenciasProducao ocorrencias = new OcorrenciasProducao(telosPb);
            ocorrencias.FilterByProducaoGusaOcorrencia(producoesProducoesDiaDia);

            fornos.LoadSet();
            ocorrencias.LoadSet();
            // Loaded once and shared by all furnaces, in AutoId order. That order is the order of
            // the performance rows.
            ItensAvaliacaoPerformance avaliacoesPerformance = new ItensAvaliacaoPerformance(telosPb);
            avaliacoesPerformance.SortByAutoId();
            avaliacoesPerformance.LoadSet();

            foreach (Forno forno in fornos)
            {
                // The row is only added to the table when the furnace passes the production test
                // below. Otherwise it is dropped and the furnace is left out of every table.
                dr = tab.NewRow();
                dr["IdForno"] = forno.AutoId;
                dr["Descricao"] = forno.Descricao;

                // A furnace is reported only if its last loaded production falls exactly on data.
                // The dates are compared as full DateTime values, so a time part on either side
                // makes them unequal. With a range from the 1st to the 10th and data on the 10th,
                // a furnace whose latest production is on the 9th is skipped entirely.
                ProducoesGusa producoesDiaDia = RecuperarProducoes(forno, dataInicial, dataFinal);
                if (producoesDiaDia.HasObjects && producoesDiaDia[producoesDiaDia.ObjectsCount - 1].DataProducao == data)
                {
                    // After the loop, drPerfProd holds the last row built, which is the one for
                    // data. Every later section reads its day and month quantities from this row.
                    DataRow drPerfProd = null;
                    producoesDiaDia.MoveFirst();
                    foreach (ProducaoGusa producao in producoesDiaDia)
                    {
                        // Each production looks up the reform in force on its date and the one
                        // before it. These two reforms bound the campaign totals.
                        Reforma reformaData = RecuperarReformaData(forno, producao.DataProducao);
                        Reforma reformaAnterior = RecuperarReformaAnteriorData(forno, producao.DataProducao);
                        drPerfProd = tabProducaoDiaDia.NewRow();
                        drPerfProd["IdForno"] = forno.AutoId;
                        drPerfProd[COLUNA_DATA] = producao.DataProducao;
                        drPerfProd["QuantidadeGusaDia"] = producao.ProducaoTotal;
                        // The month total runs from the 1st of the production's month to its date,
                        // and the year total from 1 January to its date.
                        drPerfProd["QuantidadeGusaMes"] = this.RecuperarQuantidadeTotalProducao(forno, new DateTime(producao.DataProducao.Year, producao.DataProducao.Month, 1), producao.DataProducao);
                        drPerfProd["QuantidadeGusaAno"] = this.RecuperarQuantidadeTotalProducao(forno, new DateTime(producao.DataProducao.Year, 1, 1), producao.DataProducao);
                        // The campaign total counts from the current reform's date to the
                        // production date, and is 0 when no reform is found.
                        drPerfProd["QuantidadeGusaCampanha"] = reformaData != null ? this.RecuperarQuantidadeTotalProducao(forno, reformaData.DataReforma, producao.DataProducao) : 0;
                        // Projects the month-to-date total over the whole month. The length of the
                        // month is the day number of the last day, found as the 1st of the next
                        // month minus one day. For example, 300 t by the 10th of a 30-day month
                        // gives 300 / 10 * 30 = 900.
                        drPerfProd["RitimoMensalGusa"] = (decimal)drPerfProd["QuantidadeGusaMes"] / producao.DataProducao.Day * new DateTime(producao.DataProducao.Year, producao.DataProducao.Month, 1).AddMonths(1).AddDays(-1).Day; ;
                        // Projects the year-to-date total over a fixed 365 days, leap year or not.
                        // For example, 500 t by day 50 gives 500 / 50 * 365 = 3650.
                        drPerfProd["RitimoAnualGusa"] = (decimal)drPerfProd["QuantidadeGusaAno"] / producao.DataProducao.DayOfYear * 365;
                        // The previous campaign runs from the earlier reform's date up to the day
                        // before the current reform.
                        drPerfProd["QuantidadeGusaCampanhaAnterior"] = reformaAnterior != null ? this.RecuperarQuantidadeTotalProducao(forno, reformaAnterior.DataReforma,reformaData.DataReforma.AddDays(-1)) : 0;

                        tabProducaoDiaDia.Rows.Add(drPerfProd);
                    }
                    Corridas corridas = new Corridas(telosPb);
                    corridas.FilterByFornoCorrida(forno);
                    corridas.FilterByDataCorrida(data);
                    corridas.FilterByEmpresaCorrida(cEmpr.EmpresaCorrente);
                    corridas.LoadSet();
                    // The run figures are read for the furnace and the report day. ConsumoAr on
                    // the row is the value configured on the furnace.
                    PreencherInformacoesCorridas(dr, forno, data);
                    dr["ConsumoAr"] = forno.ConsumoAr;
                    dr["Observacoes"] = RecuperarObservacoes(forno, data);

                    // The row is added before EspectativaMinerio and EspectativaVazao are set.
                    // Because dr is the same DataRow object, those later assignments still show in
                    // the table.
                    tab.Rows.Add(dr);
                    // The descriptions of the two configured charcoal materials serve as the keys
                    // into the dictionaries that CalcularConsumoCarvao returns.
                    string[] carvao = new string[2];
                    carvao[0] = configuracoes.CurrentObject.CodigoCarvaoKilograma.Descricao;
                    carvao[1] = configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao;
                    Hashtable dicDiaComCarvao;
                    Hashtable dicDiaSemCarvao;
                    // Each call yields two dictionaries keyed by material description. The day
                    // call covers data to data, and the month call covers the 1st of the month to
                    // data.
                    CalcularConsumoCarvao(forno, data, data, out dicDiaComCarvao, out dicDiaSemCarvao);
                    Hashtable dicMesComCarvao;
                    Hashtable dicMesSemCarvao;
                    CalcularConsumoCarvao(forno, new DateTime(data.Year, data.Month, 1), data, out dicMesComCarvao, out dicMesSemCarvao);
                    // The cubic-metre charcoal amounts are saved now, before the dictionary
                    // variables are reused for ore. The direct cast means that key must be present
                    // in the second dictionary of both calls. The amounts are passed on to
                    // CalcularOutrasInformacoes.
                    decimal quantidadeConsumidaMetroCubicoDia = (decimal)dicDiaSemCarvao[configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao];
                    decimal quantidadeConsumidaMetroCubicoMes = (decimal)dicMesSemCarvao[configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao];
                    foreach (string curCarvao in carvao)
                    {
                        DataRow drConsumo = tabOutrasInformacoes.NewRow();
                        drConsumo["IdForno"] = forno.AutoId;
                        drConsumo["Descricao"] = curCarvao;
                        // The day value falls back to 0 when this charcoal has no day entry. The
                        // month value is read without a fallback.
                        drConsumo["Dia"] = dicDiaComCarvao.ContainsKey(curCarvao) ? dicDiaComCarvao[curCarvao] : 0;
                        drConsumo["Mes"] = dicMesComCarvao[curCarvao];
                        // Per-tonne values are computed only for a non-zero day quantity. For
                        // example, 50 consumed against 100 t of pig iron gives 0.5.
                        if ((decimal)drPerfProd["QuantidadeGusaDia"] != 0)
                        {
                            drConsumo["EspecificoDia"] = (decimal)drConsumo["Dia"] / (decimal)drPerfProd["QuantidadeGusaDia"];
                            // The gross figure adds the second dictionary's amount, and only when
                            // the first dictionary has the key. For example, 40 + 10 = 50, which
                            // gives 0.5 per tonne at 100 t.
                            drConsumo["BrutoDia"] = (decimal)drConsumo["Dia"] + (dicDiaComCarvao.ContainsKey(curCarvao) ? (decimal)dicDiaSemCarvao[curCarvao] : 0);
                            drConsumo["EspecificoBrutoDia"] = (decimal)drConsumo["BrutoDia"] / (decimal)drPerfProd["QuantidadeGusaDia"];
                        }
                        if ((decimal)drPerfProd["QuantidadeGusaMes"] != 0)
                        {
                            drConsumo["EspecificoMes"] = (decimal)dicMesComCarvao[curCarvao] / (decimal)drPerfProd["QuantidadeGusaMes"];
                            drConsumo["BrutoMes"] = (decimal)dicMesComCarvao[curCarvao] + (decimal)dicMesSemCarvao[curCarvao];
                            drConsumo["EspecificoBrutoMes"] = (decimal)drConsumo["BrutoMes"] / (decimal)drPerfProd["QuantidadeGusaMes"];
                        }
                        tabOutrasInformacoes.Rows.Add(drConsumo);
                    }

                    // The same variables now receive ore consumption. Their charcoal contents are
                    // no longer needed, because the cubic-metre amounts were saved above.
                    CalcularConsumoMinerio(forno, data, data, out dicDiaComCarvao, out dicDiaSemCarvao);
                    CalcularConsumoMinerio(forno, new DateTime(data.Year, data.Month, 1), data, out dicMesComCarvao, out dicMesSemCarvao);
                    // The sum of the first day dictionary becomes the denominator for the ore
                    // shares and the ore yield. totalMes plays the same role for the month.
                    decimal total = CalcularTotal(dicDiaComCarvao);
                    decimal totalMes = CalcularTotal(dicMesComCarvao);
                    // The expected ore figure is 62 percent of the day's ore total plus 78 percent
                    // of the day's scrap. For example, 100 of ore and 10 of scrap give 62 + 7.8 =
                    // 69.8.
                    dr["EspectativaMinerio"] = (total * (decimal)62 / 100) + (RecuperarTotalSucata(forno, data, data) * (decimal)78 / 100);

                    ConfiguracaoProducao configProducao = new ConfiguracaoProducao(telosPb);
                    configProducao.EmpresaConfiguracao = Thread.Session.CustomValue["EmpresaCorrente"].ToString();
                    configProducao.Load();

                    // The expected flow comes from the performance item coded VZ: its day average
                    // times 24, divided by the furnace's ConsumoAr. For example, an average of
                    // 1200 and ConsumoAr of 2000 give 1200 * 24 / 2000 = 14.4. A zero ConsumoAr
                    // aborts the whole report with an exception, while a missing VZ item just
                    // writes 0.
                    ItemAvaliacaoPerformance itemPerfoVazao = new ItemAvaliacaoPerformance(telosPb);
                    itemPerfoVazao.CodigoItemAvaliacao = "VZ";
                    if (itemPerfoVazao.Exists())
                    {
                        decimal consumoAr = forno.ConsumoAr;
                        if (consumoAr != 0)
                        {
                            dr["EspectativaVazao"] = this.RecuperarMediaPerformance(forno, itemPerfoVazao, data, data) * 24 / forno.ConsumoAr;
                        }
                        else
                        {
                            throw new Exception("Cadastre a Expectativa de Vazão no Forno!!");
                        }
                    }
                    else
                    {
                        dr["EspectativaVazao"] = 0;
                    }

                    #region Consumo
                    // Rows follow the keys of the month dictionary, so an ore consumed earlier in
                    // the month but not on data still appears, with a day value of 0.
                    foreach (string minerio in dicMesComCarvao.Keys)
                    {
                        DataRow drConsumo = tabConsumo.NewRow();
                        drConsumo["Classificacao"] = "CARGA METÁLICA";
                        drConsumo["IdForno"] = forno.AutoId;
                        drConsumo["DescricaoGrupo"] = minerio;
                        drConsumo["Dia"] = dicDiaComCarvao.ContainsKey(minerio) ? dicDiaComCarvao[minerio] : 0;
                        // An ore's share of the day load is its day consumption over the day ore
                        // total, times 100. For example, 30 out of a total of 120 gives 25.
                        if (Convert.ToDecimal(drConsumo["Dia"]) != 0)
                        {
                            DataRow drLeitoUsado = tabLeitoUsado.NewRow();
                            drLeitoUsado["idForno"] = forno.AutoId;
                            drLeitoUsado["Minerio"] = minerio;
                            drLeitoUsado["Percentual"] = Convert.ToDecimal(drConsumo["Dia"]) * 100 /total;
                            tabLeitoUsado.Rows.Add(drLeitoUsado);
                        }
                        drConsumo["Mes"] = dicMesComCarvao[minerio];
                        if ((decimal)drPerfProd["QuantidadeGusaDia"] != 0)
                        {
                            drConsumo["EspecificoDia"] = (decimal)drConsumo["Dia"] / (decimal)drPerfProd["QuantidadeGusaDia"];
                            drConsumo["BrutoDia"] = (decimal)drConsumo["Dia"] + (dicDiaComCarvao.ContainsKey(minerio) ? (decimal)dicDiaSemCarvao[minerio] : 0);
                            drConsumo["EspecificoBrutoDia"] = (decimal)drConsumo["BrutoDia"] / (decimal)drPerfProd["QuantidadeGusaDia"];
                        }
                        if ((decimal)drPerfProd["QuantidadeGusaMes"] != 0)
                        {
                            drConsumo["EspecificoMes"] = (decimal)dicMesComCarvao[minerio] / (decimal)drPerfProd["QuantidadeGusaMes"];
                            drConsumo["BrutoMes"] = (decimal)dicMesComCarvao[minerio] + (decimal)dicMesSemCarvao[minerio];
                            drConsumo["EspecificoBrutoMes"] = (decimal)drConsumo["BrutoMes"] / (decimal)drPerfProd["QuantidadeGusaMes"];
                        }
                        tabConsumo.Rows.Add(drConsumo);
                    }
                    // The fluxes follow the same row pattern as the ores, reusing the dictionary
                    // variables once more, but they add no LeitoUsado rows.
                    CalcularConsumoMatPrimaFund(forno, data, data, out dicDiaComCarvao, out dicDiaSemCarvao);
                    CalcularConsumoMatPrimaFund(forno, new DateTime(data.Year, data.Month, 1), data, out dicMesComCarvao, out dicMesSemCarvao);
                    foreach (string matPrimaFund in dicMesComCarvao.Keys)
                    {
                        DataRow drConsumo = tabConsumo.NewRow();
                        drConsumo["Classificacao"] = "FUNDENTES";
                        drConsumo["IdForno"] = forno.AutoId;
                        drConsumo["DescricaoGrupo"] = matPrimaFund;
                        drConsumo["Dia"] = dicDiaComCarvao.ContainsKey(matPrimaFund) ? dicDiaComCarvao[matPrimaFund] : 0;
                        drConsumo["Mes"] = dicMesComCarvao[matPrimaFund];
                        if ((decimal)drPerfProd["QuantidadeGusaDia"] != 0)
                        {
                            drConsumo["EspecificoDia"] = (decimal)drConsumo["Dia"] / (decimal)drPerfProd["QuantidadeGusaDia"];
                            drConsumo["BrutoDia"] = (decimal)drConsumo["Dia"] + (dicDiaComCarvao.ContainsKey(matPrimaFund) ? (decimal)dicDiaSemCarvao[matPrimaFund] : 0);
                            drConsumo["EspecificoBrutoDia"] = (decimal)drConsumo["BrutoDia"] / (decimal)drPerfProd["QuantidadeGusaDia"];
                        }
                        if ((decimal)drPerfProd["QuantidadeGusaMes"] != 0)
                        {
                            drConsumo["EspecificoMes"] = (decimal)dicMesComCarvao[matPrimaFund] / (decimal)drPerfProd["QuantidadeGusaMes"];
                            drConsumo["BrutoMes"] = (decimal)dicMesComCarvao[matPrimaFund] + (decimal)dicMesSemCarvao[matPrimaFund];
                            drConsumo["EspecificoBrutoMes"] = (decimal)drConsumo["BrutoMes"] / (decimal)drPerfProd["QuantidadeGusaMes"];
                        }
                        tabConsumo.Rows.Add(drConsumo);
                    }
                    #endregion
                    #region Avaliacoes de performance
                    // From here on, rows are added positionally: description, day value, month
                    // value, furnace id.
                    DataRowCollection rows = tabPerformance.Rows;
                    rows.Add("Nº Cargas", RecuperarNumeroCargas(forno, data, data), RecuperarNumeroCargas(forno, new DateTime(data.Year, data.Month, 1), data), forno.AutoId);
                    // Ore yield is pig iron minus 0.8 times scrap, divided by the ore total, times
                    // 100, rounded to three places. It is 0 when the ore total is zero. For
                    // example, 100 t of iron, 10 of scrap and 150 of ore give (100 - 8) / 150 *
                    // 100 = 61.333.
                    rows.Add("Rend. Minério (%)",
                             total == 0 ? 0 : decimal.Round(((decimal)drPerfProd["QuantidadeGusaDia"] - (RecuperarTotalSucata(forno, data, data) * 0.8m)) / total * 100, 3),
                             totalMes == 0 ? 0 : decimal.Round((((decimal)drPerfProd["QuantidadeGusaMes"] - (RecuperarTotalSucata(forno, new DateTime(data.Year, data.Month, 1), data) * 0.8m)) / totalMes) * 100, 3), forno.AutoId);

                    // The item collection is shared by all furnaces, so it is rewound before each
                    // furnace iterates over it.
                    avaliacoesPerformance.MoveFirst();
                    foreach (ItemAvaliacaoPerformance itemAvaliaPerfo in avaliacoesPerformance)
                    {
                        // Each performance item gives its average over the report day and over the
                        // month to date, both rounded to three places.
                        rows.Add(
                            itemAvaliaPerfo.Descricao,
                            decimal.Round(RecuperarMediaPerformance(forno, itemAvaliaPerfo, data, data), 3),
                            decimal.Round(RecuperarMediaPerformance(forno, itemAvaliaPerfo, new DateTime(data.Year, data.Month, 1), data), 3),
                            forno.AutoId
                        );
                    }
                    decimal temperatura = 0;
                    decimal silicio = 0;
                    decimal temperaturaMes = 0;
                    decimal silicioMes = 0;
                    // Temperature and silicon come back through out parameters, first for the
                    // report day and then for the month to date.
                    this.RecuperarTemperaturaESilicio(out temperatura, out silicio, forno, data, data);
                    this.RecuperarTemperaturaESilicio(out temperaturaMes, out silicioMes, forno, new DateTime(data.Year, data.Month, 1), data);
                    rows.Add("TEMP. GUSA (oC)(mp)", decimal.Round(temperatura, 3), decimal.Round(temperaturaMes, 3), forno.AutoId);
                    rows.Add("Si (mp)", decimal.Round(silicio, 3), decimal.Round(silicioMes, 3), forno.AutoId);
                    // Hours stopped are counted for the day and for the month to date, in the same
                    // positional layout.
                    rows.Add("Horas Paradas", RecuperarNumeroHorasParadas(forno, data, data),
                             RecuperarNumeroHorasParadas(forno, new DateTime(data.Year, data.Month, 1), data),
                             forno.AutoId);


                    foreach (OcorrenciaProducao ocorrencia in ocorrencias)
                    {
                        // ValorDia is the quantity recorded on the occurrence itself. ValorMes
                        // counts month-to-date occurrences of the same type on the occurrence's
                        // own furnace.
                        DataRow drPerfProd2 = tabPerformance.NewRow();
                        drPerfProd2["DescricaoItemPerformance"] = ocorrencia.TipoOcorrenciaOcorrencia.DescricaoTipoOcorrencia;
                        drPerfProd2["ValorDia"] = ocorrencia.QuantidadeOcorrencia;
                        drPerfProd2["ValorMes"] = RecuperarNumeroOcorencias(ocorrencia.ProducaoGusaOcorrencia.FornoProducao, ocorrencia.TipoOcorrenciaOcorrencia, new DateTime(data.Year, data.Month, 1), data);
                        drPerfProd2["IdForno"] = ocorrencia.ProducaoGusaOcorrencia.FornoProducao.AutoId;
                        tabPerformance.Rows.Add(drPerfProd2);
                    }
                    #endregion
                    RecuperarAnaliseEscoria(tabAnaliseEscoria, forno, data, (decimal)drPerfProd["QuantidadeGusaDia"], (decimal)drPerfProd["QuantidadeGusaMes"]);
                    #region OutrasInformacoes

                    Hashtable dicOutrasInformacoesDia;
                    Hashtable dicOutrasInformacoesMes;
                    // Each call fills a dictionary keyed by the DESCRICAO_ constants. Only the day
                    // dictionary is tested with ContainsKey; the month value is read by the same
                    // key directly.
                    CalcularOutrasInformacoes(forno, data, data, out dicOutrasInformacoesDia, (decimal)drPerfProd["QuantidadeGusaDia"], quantidadeConsumidaMetroCubicoDia);
                    CalcularOutrasInformacoes(forno, new DateTime(data.Year, data.Month, 1), data, out dicOutrasInformacoesMes, (decimal)drPerfProd["QuantidadeGusaMes"], quantidadeConsumidaMetroCubicoMes);

                    // For the measured items, the value goes into Dia and Mes and the specific
                    // columns are left as DBNull.
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_UMIDADE))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_UMIDADE, dicOutrasInformacoesDia[DESCRICAO_UMIDADE], dicOutrasInformacoesMes[DESCRICAO_UMIDADE], System.DBNull.Value, System.DBNull.Value);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_DENCIDADE_UMIDO))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_DENCIDADE_UMIDO, dicOutrasInformacoesDia[DESCRICAO_DENCIDADE_UMIDO], dicOutrasInformacoesMes[DESCRICAO_DENCIDADE_UMIDO], System.DBNull.Value, System.DBNull.Value);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_DENCIDADE_SECO))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_DENCIDADE_SECO, dicOutrasInformacoesDia[DESCRICAO_DENCIDADE_SECO], dicOutrasInformacoesMes[DESCRICAO_DENCIDADE_SECO], System.DBNull.Value, System.DBNull.Value);
                    // The carbon rates go in the specific columns: total carbon per tonne of day
                    // or month pig iron, minus 0.8 times the day's or month's scrap.
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_CARBONO_TOTAL))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_CARBONO_TOTAL, System.DBNull.Value, System.DBNull.Value, (decimal)dicOutrasInformacoesDia[DESCRICAO_CARBONO_TOTAL] / (decimal)drPerfProd["QuantidadeGusaDia"] - (RecuperarTotalSucata(forno, data, data) * 0.8m), (decimal)dicOutrasInformacoesMes[DESCRICAO_CARBONO_TOTAL] / (decimal)drPerfProd["QuantidadeGusaMes"] - (this.RecuperarTotalSucata(forno, new DateTime(data.Year, data.Month, 1), data) * 0.8m));
                    // Carbon without scrap is carbon per tonne of the day's or month's pig iron,
                    // with no scrap term.
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_CARBONO_SEM_SUCATA))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_CARBONO_SEM_SUCATA, System.DBNull.Value, System.DBNull.Value, (decimal)dicOutrasInformacoesDia[DESCRICAO_CARBONO_SEM_SUCATA] / (decimal)drPerfProd["QuantidadeGusaDia"], (decimal)dicOutrasInformacoesMes[DESCRICAO_CARBONO_SEM_SUCATA] / (decimal)drPerfProd["QuantidadeGusaMes"]);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_PERCENTUAL_MOINHA))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_PERCENTUAL_MOINHA, dicOutrasInformacoesDia[DESCRICAO_PERCENTUAL_MOINHA], dicOutrasInformacoesMes[DESCRICAO_PERCENTUAL_MOINHA], System.DBNull.Value, System.DBNull.Value);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_METRO_CUBICO_MOINHA))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_METRO_CUBICO_MOINHA, dicOutrasInformacoesDia[DESCRICAO_METRO_CUBICO_MOINHA], dicOutrasInformacoesMes[DESCRICAO_METRO_CUBICO_MOINHA], System.DBNull.Value, System.DBNull.Value);
                    // This is the only other-information row added without a ContainsKey test, so
                    // the scrap key is read from both dictionaries unconditionally.
                    tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_SUCATA_GERADA, dicOutrasInformacoesDia[DESCRICAO_SUCATA_GERADA], dicOutrasInformacoesMes[DESCRICAO_SUCATA_GERADA], System.DBNull.Value, System.DBNull.Value);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_VOLATEIS))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_VOLATEIS, dicOutrasInformacoesDia[DESCRICAO_VOLATEIS], dicOutrasInformacoesMes[DESCRICAO_VOLATEIS], System.DBNull.Value, System.DBNull.Value);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_CINZA))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_CINZA, dicOutrasInformacoesDia[DESCRICAO_CINZA], dicOutrasInformacoesMes[DESCRICAO_CINZA], System.DBNull.Value, System.DBNull.Value);
                    if (dicOutrasInformacoesDia.ContainsKey(DESCRICAO_CARBONO_FIXO))
                        tabOutrasInformacoes.Rows.Add(forno.AutoId, DESCRICAO_CARBONO_FIXO, dicOutrasInformacoesDia[DESCRICAO_CARBONO_FIXO], dicOutrasInformacoesMes[DESCRICAO_CARBONO_FIXO], System.DBNull.Value, System.DBNull.Value);

                    #endregion

                }
            }

            // An empty main table means no furnace of the current company had production ending on
            // data. The framework error is raised first, so that its full description can be
            // thrown.
            if (tab.Rows.Count < 1)
            {
                Thread.Exception.Raise("ControleProducao", ExceptionTypes.Sistema);
                throw new Exception(Thread.Exception.FullDescription);
            }
            // Every table in the returned DataSet can be located by the name given when it was
            // created.
            return dset;

        }

    }
}
