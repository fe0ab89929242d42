/*
 * Builds the monthly production bulletin as a DataSet with one result table and one logo table.
 * Every row of the result table uses the same columns, and its Ordem text says which of seven
 * sections it belongs to: pig iron output, scrap, charcoal received per warehouse, charcoal used
 * per furnace, ore used, main raw materials used, and open pig iron lots. The period runs from the
 * first day of the movement date's month through the movement date. Opening stock is read on the
 * day before the month starts and current stock on the movement date. All queries are filtered to
 * the company in the current session.
 */
using System;
using System.Data;

using Telos.Server.Control;
using Telos.Server.Persistence;


using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

using PelsaZa.SGE.ControleSv;

using PelsaZa.SGE.Siderurgia.Producao.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    /// <summary>
    /// Classe com as regras que implementam o caso de uso Relatórios-Produção
    /// </summary>
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        /// <summary>
        /// Nome da Tabela de Resultados
        /// </summary>



        /// <summary>
        /// Método que gera o Boletim Mensal da Produção
        /// </summary>
        /// <param name="dataMovimento">Data do Movimento</param>
        /// <returns>Um dataset com os dados do Boletim Mensal</returns>
        public DataSet GerarBoletimMensal(DateTime dataMovimento)
        {
            // The table is built in memory, with its name taken from the TABELA_RESULT constant,
            // and is added to the DataSet only after all rows are filled.
            DataSet dataSet = new DataSet();
            DataTable tableResult = new DataTable(TABELA_RESULT);

            // The numeric columns are shared by all sections, so each row's meaning comes from its
            // Ordem text and its four Label columns.
            tableResult.Columns.Add("Ordem", System.Type.GetType("System.String"));
            tableResult.Columns.Add(IDPRODUTO, System.Type.GetType("System.String"));
            tableResult.Columns.Add(IDALMOXARIFADO, System.Type.GetType("System.String"));
            tableResult.Columns.Add(ALMOXARIFADO, System.Type.GetType("System.String"));
            tableResult.Columns.Add(IDALMOXARIFADOORIGEM, System.Type.GetType("System.String"));
            tableResult.Columns.Add(ALMOXARIFADOORIGEM, System.Type.GetType("System.String"));
            tableResult.Columns.Add(QUANTIDADE, System.Type.GetType("System.Decimal"));
            tableResult.Columns.Add("EstoqueAtual", System.Type.GetType("System.Decimal"));
            tableResult.Columns.Add("EstoqueAnterior", System.Type.GetType("System.Decimal"));
            tableResult.Columns.Add("Entrada", System.Type.GetType("System.Decimal"));
            tableResult.Columns.Add("Saida", System.Type.GetType("System.Decimal"));

            // The Label columns hold each row's captions for opening stock, inflow, outflow and
            // current stock. A blank label marks a column the section does not use.
            tableResult.Columns.Add("LabelEstoque", System.Type.GetType("System.String"));
            tableResult.Columns.Add("LabelEntrada", System.Type.GetType("System.String"));
            tableResult.Columns.Add("LabelSaida", System.Type.GetType("System.String"));
            tableResult.Columns.Add("LabelEstoqueAtual", System.Type.GetType("System.String"));

            //-----------------------------------------------------------------------
            DateTime dtaInicialMes = new DateTime(dataMovimento.Year, dataMovimento.Month, 1);
            // For a movement date on the 15th of a month, dtaInicialMes is the 1st of that month
            // and dataMovimentoSelecao is the last day of the month before, which is the cut-off
            // for the opening stock.
            DateTime dataMovimentoSelecao =  dtaInicialMes.AddDays(-1);
            //-----------------------------------------------------------------------
            // Obtem tickets do periodo
            //-----------------------------------------------------------------------
            Tickets tickets = new Tickets(telosPb);
            tickets.FilterByEmpresaTicket((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));

            TicketsMPS ticketsMPS = new TicketsMPS(telosPb);
            ticketsMPS.FilterByEmpresaTicket((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));
            ticketsMPS.FilterByDataSaida(">=", dtaInicialMes);
            ticketsMPS.FilterByDataSaida("<=", dataMovimento);
            ticketsMPS.FilterByCancelado("=", null);

            TicketsPAs Ticketspas = new TicketsPAs(telosPb);
            Ticketspas.FilterByEmpresaTicket((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));
            Ticketspas.FilterByDataSaida(">=", dataMovimento);
            Ticketspas.FilterByDataSaida("<=", dataMovimento);
            Ticketspas.FilterByCancelado("=", null);

            //-----------------------------------------------------------------------
            // Configuração do carvão
            //-----------------------------------------------------------------------
            ControleConfiguracaoCarvao cCarvao = new ControleConfiguracaoCarvao(telosPb);
            // The carvão configuration supplies the CarvaoVolume material, which section 3 uses to
            // read charcoal stock per warehouse.
            ConfiguracaoCarvao configCarvao = cCarvao.ObterConfiguracaoEmpresaCorrente();

            //-----------------------------------------------------------------------
            // Configurações da produção gusa
            //-----------------------------------------------------------------------
            ConfiguracoesProducao config = new ConfiguracoesProducao(telosPb);
            // The company filter here reads the session value "EmpresaCorrente" as text. The other
            // queries pass the EmpresaCorrente object from ControleEmpresa instead.
            config.FilterByEmpresaConfiguracao(this.Thread.Session.CustomValue["EmpresaCorrente"].ToString());
            config.LoadSet();

            Almoxarifado almoxarifado = new Almoxarifado(telosPb);
            CargasCarvao cargasCarvao = new CargasCarvao(telosPb);
            Fornos fornos = new Fornos(telosPb);
            ProducoesGusa producoes = new ProducoesGusa(telosPb);
            Cargas cargas = new Cargas(telosPb);
            CargasCarvao carvao = new CargasCarvao(telosPb);
            CargasMinerios carvaoMineriosCarga = new CargasMinerios(telosPb);
            CargasMateriasPrimasFundentes carvaoFundentesCarga = new CargasMateriasPrimasFundentes(telosPb);
            ControleEmpresa controleEmpresa = new ControleEmpresa(telosPb);
            MateriasPrimasFundentesPrincipais materiasPrincipaisFundentes = new MateriasPrimasFundentesPrincipais(telosPb);
            // This filter only prepares the main raw materials list. It is loaded later, before
            // the consumption loop.
            materiasPrincipaisFundentes.FilterByEmpresaMateriaPrima((PelsaZa.SGE.Entidade.Empresa)controleEmpresa.EmpresaCorrente);

            DataRow row;

            decimal producaoTotal = 0;
            decimal sucataGerada = 0;

            // The furnace list is cleared before it is filtered and loaded, because the same
            // collection is loaded again for the consumption section.
            fornos.Clear();
            fornos.FilterByEmpresaForno((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));
            fornos.LoadSet();
            foreach (Forno forno in fornos)
            {
                // The production query is cleared and filtered again for each furnace, so each
                // pass covers only that furnace's productions within the month.
                producoes.Clear();
                producoes.FilterByDataProducao(">=", dtaInicialMes);
                producoes.FilterByDataProducao("<=", dataMovimento);
                producoes.FilterByFornoProducao(forno);
                producoes.LoadSet();

                foreach (ProducaoGusa producao in producoes)
                {
                    // Both totals are never reset inside the loop, so they sum every furnace's
                    // productions for the month into the single rows of sections 1 and 2.
                    sucataGerada += producao.SucataGerada;
                    producaoTotal += producao.ProducaoTotal;
                }
            }

            row = tableResult.NewRow();

            row[IDPRODUTO] = "";
            // Section 1 describes the configured default lot. Its opening and current stock are
            // read for the lot's material in the lot's own warehouse, once as of the day before
            // the month and once as of the movement date.
            row[IDALMOXARIFADO] = config.CurrentObject.LotePadrao.AutoId;
            row[ALMOXARIFADO] = config.CurrentObject.LotePadrao.MaterialLote.Descricao;
            row["Ordem"] = "1 - Produção de Gusa";
            row["EstoqueAnterior"] = LerEstoque(config.CurrentObject.LotePadrao.MaterialLote, config.CurrentObject.LotePadrao.AlmoxarifadoLote, dataMovimentoSelecao);
            row["EstoqueAtual"] = LerEstoque(config.CurrentObject.LotePadrao.MaterialLote, config.CurrentObject.LotePadrao.AlmoxarifadoLote, dataMovimento);
            // Inflow and Quantidade both carry the month's total output, and Saida is fixed at
            // zero.
            row["Entrada"] = producaoTotal;
            row["Saida"] = 0;
            row[QUANTIDADE] = producaoTotal;

            row["LabelEstoque"] = "Est.Anterior";
            row["LabelEntrada"] = "Produção";
            row["LabelSaida"] = "Saída";
            row["LabelEstoqueAtual"] = "Est.Atual";

            tableResult.Rows.Add(row);
            //-----------------------------------------------------------------------
            row = tableResult.NewRow();

            row[IDPRODUTO] = "";
            row[IDALMOXARIFADO] = 1;
            row[ALMOXARIFADO] = "Sucata gerada";
            row["Ordem"] = "2 - Produção de Sucata";
            // The scrap row reads stock for the default lot's material, but in the configuration's
            // AlmoxarifadoPadrao warehouse instead of the lot's warehouse.
            row["EstoqueAnterior"] = LerEstoque(config.CurrentObject.LotePadrao.MaterialLote, config.CurrentObject.AlmoxarifadoPadrao, dataMovimentoSelecao);
            row["EstoqueAtual"] = LerEstoque(config.CurrentObject.LotePadrao.MaterialLote, config.CurrentObject.AlmoxarifadoPadrao, dataMovimento);
            row["Entrada"] = sucataGerada;
            row["Saida"] = 0;
            row[QUANTIDADE] = sucataGerada;

            row["LabelEstoque"] = "Est.Anterior";
            row["LabelEntrada"] = "Produção";
            row["LabelSaida"] = "Saída";
            row["LabelEstoqueAtual"] = "Est.Atual";

            tableResult.Rows.Add(row);
            //-----------------------------------------------------------------------
            decimal metragemTickets = 0m;
            // Warehouses are sorted by description, so section 3 rows come out in that order.
            Almoxarifados almoxarifados = new Almoxarifados(telosPb);
            almoxarifados.SortByDescricao();
            almoxarifados.LoadSet();
            foreach (Almoxarifado a in almoxarifados)
            {
                // The ticket query is cleared before it is filtered for each warehouse, so the
                // company filter is applied again together with the warehouse and date filters.
                tickets.Clear();
                tickets.FilterByEmpresaTicket((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));
                tickets.FilterByAlmoxarifadoDestino(a);
                tickets.FilterByDataSaida(">=", dtaInicialMes);
                tickets.FilterByDataSaida("<=", dataMovimento);
                // Tickets whose Situacao is "C" are left out of the sum.
                tickets.FilterBySituacao("<>", "C");
                tickets.LoadSet();

                // The volume is reset for each warehouse, and a row is added only when the total
                // is above zero. A warehouse with no tickets, or only zero volumes, therefore gets
                // no section 3 row.
                metragemTickets = 0;
                foreach (Ticket ticket in tickets)
                {
                    metragemTickets += ticket.Metragem;
                }
                if (metragemTickets > 0)
                {
                    row = tableResult.NewRow();

                    row[IDPRODUTO] = "";
                    row[IDALMOXARIFADO] = a.AutoId;
                    row[ALMOXARIFADO] = a.Descricao;
                    row["Ordem"] = "3 - Entrada de Carvão (m3)";
                    // Charcoal stock is read by volume, using the CarvaoVolume material from the
                    // charcoal configuration.
                    row["EstoqueAnterior"] = LerEstoque(configCarvao.CarvaoVolume, a, dataMovimentoSelecao);
                    row["EstoqueAtual"] = LerEstoque(configCarvao.CarvaoVolume, a, dataMovimento);
                    row["Entrada"] = metragemTickets;
                    row["Saida"] = 0;
                    row[QUANTIDADE] = metragemTickets;

                    row["LabelEstoque"] = "Est.Anterior";
                    row["LabelEntrada"] = "Entrada";
                    row["LabelSaida"] = "";
                    row["LabelEstoqueAtual"] = "Est.Atual";

                    tableResult.Rows.Add(row);
                }
            }
            //-----------------------------------------------------------------------
            fornos.Clear();
            fornos.FilterByEmpresaForno((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));
            fornos.LoadSet();
            // totalCarvao and totalKg are reset for each furnace below, but totalMinerio is not,
            // so the section 5 row sums ore across all furnaces.
            decimal totalCarvao = 0;
            decimal totalKg = 0;
            decimal totalMinerio = 0;

            // The names and totals are arrays indexed by each material's position in the main
            // materials list. The same index is used when these values are filled and when the
            // section 6 rows are written.
            string[] nomeFundentes = new string[20];
            decimal[] totalFundentes = new decimal[20];
            materiasPrincipaisFundentes.LoadSet();
            // Only the slots used by the current list of main materials are cleared, once, so
            // that section 6 sums every furnace.
            for (int i = 0, count = materiasPrincipaisFundentes.ObjectsCount; i < count; i++)
            {
                nomeFundentes[i] = "";
                totalFundentes[i] = 0;
            }
            foreach (Forno forno in fornos)
            {
                // Resetting these two totals here makes each furnace's 4a and 4b rows show only
                // that furnace's consumption.
                totalCarvao = 0;
                totalKg = 0;

                producoes.Clear();
                producoes.FilterByDataProducao(">=", dtaInicialMes);
                producoes.FilterByDataProducao("<=", dataMovimento);
                producoes.FilterByFornoProducao(forno);
                producoes.SortByDataProducao(false);
                producoes.LoadSet();
                foreach (ProducaoGusa producao in producoes)
                {
                    cargas.Clear();
                    // The loads in this pass are selected by passing this cargas collection,
                    // filtered to the current production, as the filter for the charcoal, ore and
                    // raw material queries.
                    cargas.FilterByProducaoCarga(producao);

                    carvao.Clear();
                    carvao.FilterByCargaCargaCarvao(cargas);
                    carvao.LoadSet();
                    foreach (CargaCarvao carva in carvao)
                    {
                        totalCarvao += carva.QuantidadeMetro;
                        // Each quantity is divided by 1000 and summed, and the total is multiplied
                        // by 1000 again when the 4b row is written. For example, a load of 2500
                        // adds 2.5 to totalKg, and the row shows 2500.
                        totalKg += carva.Quantidade / 1000m;
                    }

                    carvaoMineriosCarga.Clear();
                    carvaoMineriosCarga.FilterByCargaCargaMinerio(cargas);
                    carvaoMineriosCarga.LoadSet();
                    foreach (CargaMinerio minerio in carvaoMineriosCarga)
                    {
                        totalMinerio += minerio.QuantidadeCargaMinerio;
                    }

                    // nIndice starts at zero for every production, so the i-th main material
                    // always adds to slot i, whichever production is being read.
                    int nIndice = 0;
                    materiasPrincipaisFundentes.MoveFirst();
                    foreach (MateriaPrimaFundentePrincipal materiaPrima in materiasPrincipaisFundentes)
                    {
                        // A one-material filter is built from the main material's AutoId, so that
                        // the raw material loads are limited to that material and to this
                        // production's loads.
                        Materiais materiais = new Materiais(telosPb);
                        materiais.FilterByAutoId(materiaPrima.MateriaPrimasFundentes.AutoId);

                        carvaoFundentesCarga.Clear();
                        carvaoFundentesCarga.FilterByMaterialCargaMatPrimFund(materiais);
                        carvaoFundentesCarga.FilterByCargaMatFund(cargas);
                        carvaoFundentesCarga.LoadSet();

                        foreach (CargaMateriaPrimaFundente materiaPrimaFundente in carvaoFundentesCarga)
                        {
                            totalFundentes[nIndice] += materiaPrimaFundente.Quantidade;
                        }
                        // Names are written only while the loop runs. If no furnace had any
                        // production in the month, section 6 rows have an empty name and a zero
                        // total.
                        nomeFundentes[nIndice] = materiaPrima.MateriaPrimasFundentes.Descricao;
                        nIndice++;
                    }
                }
                
                //----------------------------------------
                row = tableResult.NewRow();

                row[IDPRODUTO] = "";
                row[IDALMOXARIFADO] = forno.AutoId;
                row[ALMOXARIFADO] = forno.Descricao;
                // Furnace rows put the furnace's AutoId and description in the warehouse columns
                // and leave stock and inflow at zero. Only Saida and Quantidade carry the
                // consumption.
                row["Ordem"] = "4a - Consumo de Carvão m3";
                row["EstoqueAnterior"] = 0;
                row["EstoqueAtual"] = 0;
                row["Entrada"] = 0;
                row["Saida"] = totalCarvao;
                row[QUANTIDADE] = totalCarvao;

                row["LabelEstoque"] = "";
                row["LabelEntrada"] = "";
                row["LabelSaida"] = "Consumo";
                row["LabelEstoqueAtual"] = "";

                tableResult.Rows.Add(row);
                //----------------------------------------
                row = tableResult.NewRow();

                row[IDPRODUTO] = "";
                row[IDALMOXARIFADO] = forno.AutoId;
                row[ALMOXARIFADO] = forno.Descricao;
                row["Ordem"] = "4b - Consumo de Carvão kg";
                row["EstoqueAnterior"] = 0;
                row["EstoqueAtual"] = 0;
                row["Entrada"] = 0;
                row["Saida"] = totalKg * 1000m;
                row[QUANTIDADE] = totalKg * 1000m;

                row["LabelEstoque"] = "";
                row["LabelEntrada"] = "";
                row["LabelSaida"] = "Consumo";
                row["LabelEstoqueAtual"] = "";

                tableResult.Rows.Add(row);
            }

            // The single ore row is added after the furnace loop, using totals collected from
            // every furnace and production.
            row = tableResult.NewRow();

            row[IDPRODUTO] = "";
            row[IDALMOXARIFADO] = 0;
            row[ALMOXARIFADO] = "Minério";
            row["Ordem"] = "5 - Consumo de Minério";
            row["EstoqueAnterior"] = 0;
            row["EstoqueAtual"] = 0;
            row["Entrada"] = 0;
            row["Saida"] = totalMinerio;
            row[QUANTIDADE] = totalMinerio;

            row["LabelEstoque"] = "";
            row["LabelEntrada"] = "";
            row["LabelSaida"] = "Consumo";
            row["LabelEstoqueAtual"] = "";

            tableResult.Rows.Add(row);

            // One section 6 row is written for each main material, in the order of the list, using
            // the totals summed across all furnaces.
            for (int i = 0; i < materiasPrincipaisFundentes.ObjectsCount; i++)
            {
                row = tableResult.NewRow();

                row[IDPRODUTO] = "";
                row[IDALMOXARIFADO] = 0;
                row[ALMOXARIFADO] = nomeFundentes[i];
                row["Ordem"] = "6 - Consumo de Matéria Prima";
                row["EstoqueAnterior"] = 0;
                row["EstoqueAtual"] = 0;
                row["Entrada"] = 0;
                row["Saida"] = totalFundentes[i];
                row[QUANTIDADE] = totalFundentes[i];

                row["LabelEstoque"] = "";
                row["LabelEntrada"] = "";
                row["LabelSaida"] = "Consumo";
                row["LabelEstoqueAtual"] = "";

                tableResult.Rows.Add(row);
            }

            LotesProducao lotes = new LotesProducao(telosPb);
            lotes.FilterByEmpresaLote((PelsaZa.SGE.Entidade.Empresa)(new ControleEmpresa(telosPb).EmpresaCorrente));
            lotes.FilterByLotePA(true);
            // The two closing-date filters are joined with "OR", so the query keeps production
            // lots closed on or after the first of the month as well as lots with no closing date.
            lotes.FilterByDataFechamento((short)0, "", (short)1, ">=", dtaInicialMes, (short)0);
            lotes.FilterByDataFechamento((short)0, "OR", (short)0, "=", null, (short)1);
            lotes.LoadSet();
            foreach(LoteProducao lote in lotes)
            {
                // The default lot is skipped because its output is already reported in section 1.
                if (lote.NumeroLote != config.CurrentObject.LotePadrao.NumeroLote)
                {
                    row = tableResult.NewRow();

                    row[IDPRODUTO] = "";
                    row[IDALMOXARIFADO] = lote.AutoId;
                    row[ALMOXARIFADO] = lote.NumeroLote;
                    row["Ordem"] = "7 - Lotes de Gusa";
                    // Section 7 reuses the numeric columns with different meanings:
                    // EstoqueAnterior holds the lot's maximum weight ("Peso do Lote"), Entrada
                    // holds the weight produced and Saida holds the weight shipped, while
                    // EstoqueAtual and Quantidade stay zero.
                    row["EstoqueAnterior"] = lote.PesoMaximo;
                    row["Entrada"] = lote.PesoLote;
                    row["Saida"] = lote.PesoExpedido;
                    row["EstoqueAtual"] = 0;
                    row[QUANTIDADE] = 0;

                    row["LabelEstoque"] = "Peso do Lote";
                    row["LabelEntrada"] = "Produzido";
                    row["LabelSaida"] = "Expedido";
                    row["LabelEstoqueAtual"] = "";

                    tableResult.Rows.Add(row);
                }
            }

            // The result table is added first and the logo table second, so they sit at positions
            // 0 and 1 of the DataSet.
            dataSet.Tables.Add(tableResult);
            DataTable tableLogotipo = ObterLogotipo(new ControleEmpresa(telosPb).EmpresaCorrente);
            dataSet.Tables.Add(tableLogotipo);

            return dataSet;
        }
    }
}
