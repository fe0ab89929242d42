/*
 * Builds report DataSets for the production controller, each holding a single table named
 * TABELA_RESULT. The sinter report walks a date range one day at a time and adds a row per day
 * with the summed net weight of the chosen ore's material tickets that left on that day. The route
 * report starts from one corrida and loads its lot links. For each link it loads the production
 * stock documents tied to it and adds one row per document. A private helper reads the stock
 * balance of a material in a warehouse as of a date, taken from a matching stock document.
 */
using System;
using System.Data;

using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.ControleSv;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using Telos.Server.Control;
using Telos.Server.Persistence;
using DateTime = System.DateTime;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : TelosControlSv
    {

        #region [ Tabelas de Resultado ]

      

        #endregion

        #region [ ControlMethods ]

        /// <summary>
        /// Returns one table with a date column, the ore total and a block of columns for each of
        /// the three blast furnaces. Each row assigns only COLUNA_DATA and AFMinerio, so every
        /// other column reaches the caller as DBNull.
        /// </summary>
        public DataSet RelatorioSinterizacao(DateTime dataInicial, DateTime dataFinal, int CodigoMinerio)
        {
            DataSet relatorio = new DataSet();

            // Tabela de resultado
            DataTable tabela = new DataTable(TABELA_RESULT);
            #region [ Alto Forno 1 ]

            // Every column is declared before any row is created, because NewRow builds each row
            // from the schema the table has at that moment.
            tabela.Columns.Add(COLUNA_DATA, System.Type.GetType("System.String"));
            tabela.Columns.Add("AFMinerio", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("CvM3", System.Type.GetType("System.Decimal"));

            tabela.Columns.Add("AF1Producao", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1SI", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1CvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1CvKg", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1Ritmo", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1PC", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1ConsumoCvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1ConsumoCvKg", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1Sinter", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1PrevProducao", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1PrevSi", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1PrevCvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF1PrevCvKg", System.Type.GetType("System.Decimal"));

            #endregion

            #region [ Alto Forno 2 ]

            tabela.Columns.Add("AF2Producao", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2SI", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2CvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2CvKg", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2Ritmo", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2PC", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2ConsumoCvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2ConsumoCvKg", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2Sinter", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2PrevProducao", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2PrevSi", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2PrevCvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF2PrevCvKg", System.Type.GetType("System.Decimal"));
            
            #endregion

            #region [ Alto Forno 3 ]

            tabela.Columns.Add("AF3Producao", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3SI", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3CvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3CvKg", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3Ritmo", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3PC", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3ConsumoCvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3ConsumoCvKg", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3Sinter", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3PrevProducao", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3PrevSi", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3PrevCvM3", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("AF3PrevCvKg", System.Type.GetType("System.Decimal"));

            #endregion

            #region [ Instanciar Tabelas ]

            Tickets tickets = new Tickets(this.telosPb);
            {
                tickets.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
                tickets.FilterBySituacao("<>", "C");
            }
            Fornos fornos = new Fornos(this.telosPb);
            {
                fornos.FilterByEmpresaForno(new ControleEmpresa(this.telosPb).EmpresaCorrente);
            }
            ProgramacoesProducoes programacoes = new ProgramacoesProducoes(this.telosPb);
            {
                programacoes.FilterByEmpresaProgramacao(new ControleEmpresa(this.telosPb).EmpresaCorrente);
            }
            PesagensCorridas pcs = new PesagensCorridas(this.telosPb);
            {
                pcs.FilterByEmpresaPesagemCorrida(new ControleEmpresa(this.telosPb).EmpresaCorrente);
            }
            Corridas corridas = new Corridas(this.telosPb);
            {
                corridas.FilterByEmpresaCorrida(new ControleEmpresa(this.telosPb).EmpresaCorrente);
            }
            LotesProducao lotes = new LotesProducao(this.telosPb);
            {
                lotes.FilterByEmpresaLote(new ControleEmpresa(this.telosPb).EmpresaCorrente);
            }
            #endregion

            // Both ends are cut to midnight and the loop runs up to totalDias inclusive, so both
            // dates get a row. For example, the 1st to the 3rd gives Days = 2 and rows for offsets
            // 0, 1 and 2. If dataFinal is before dataInicial, totalDias is negative, no row is
            // added and an empty table is still returned.
            int totalDias = (dataFinal.Date - dataInicial.Date).Days;
            for (int diaAtual = 0; diaAtual <= totalDias; diaAtual++)
            {
                System.DateTime data = dataInicial.Date.AddDays(diaAtual);
                DataRow dr = tabela.NewRow();

                // The date is stored as text in the server's current culture, not as a DateTime,
                // so a consumer that sorts this column sorts strings.
                dr[COLUNA_DATA] = data.ToShortDateString();

                // The total restarts at zero for each day, so a day with no matching tickets still
                // gets a row with 0.
                decimal afmineiro = 0;
                
                // The ore material is queried again on every pass with the same CodigoMinerio, so
                // a long range repeats this lookup once per day.
                Materiais mineio = new Materiais(this.telosPb);
                mineio.FilterByAutoId(CodigoMinerio);
                mineio.LoadSet();

                // Minério AF 1, 2 e 3: os tickets do dia
                TicketsMPS ticketsMPs = new TicketsMPS(this.telosPb);
                {
                    ticketsMPs.FilterByEmpresaTicket(new ControleEmpresa(this.telosPb).EmpresaCorrente);
                    ticketsMPs.FilterByCancelado("=", null);
                }
                // This is a half-open window from data up to data plus one day. A ticket stamped
                // exactly at midnight falls only in the new day, so no weight is counted twice.
                ticketsMPs.FilterByDataSaida(">=", data);
                ticketsMPs.FilterByDataSaida("<", data.AddDays(1));
                ticketsMPs.FilterByProduto(mineio);
                ticketsMPs.LoadSet();
                foreach (TicketMP ticket in ticketsMPs)
                { 
                    // Each ticket's PesoLiquido is converted to decimal and added. The sum is the
                    // day's total for the ore, with no split by furnace.
                    afmineiro += Convert.ToDecimal(ticket.PesoLiquido);
                }
                
                dr["AFMinerio"] = afmineiro;

                // The row is added only after its values are set, because NewRow alone does not
                // put it in the table.
                tabela.Rows.Add(dr);
            }

            relatorio.Tables.Add(tabela);

            return relatorio;
        }

        /// <summary>
        /// Relatório do Percurso de uma corrida
        /// </summary>
        public DataSet GerarRelatorioPercursoCorrida(int parCorrida)
        {
            DataSet relatorio = new DataSet();

            // Column names and types come from GerarTabelaPercursoCorrida and must match the names
            // written in the loop below.
            DataTable tabela = this.GerarTabelaPercursoCorrida();

            Corrida corrida = new Corrida(this.telosPb);
            CorridasLotes corridasLotes = new CorridasLotes(this.telosPb);
            DocumentosEstoqueProducao documentosEstoqueProducao = new DocumentosEstoqueProducao(this.telosPb);

            // The corrida is loaded by its id and then used as the filter for its lot links.
            corrida.Load(parCorrida);
            corridasLotes.FilterByCorridaCorridaLote(corrida);
            corridasLotes.LoadSet();
            foreach (CorridaLote corridaLote in corridasLotes)
            {
                // The same collection serves every lot. Clearing it before applying the new filter
                // keeps each pass to the documents of the current lot.
                documentosEstoqueProducao.Clear();
                documentosEstoqueProducao.FilterByCorridaLoteDocumento(corridaLote);
                documentosEstoqueProducao.LoadSet();

                foreach (DocumentoEstoqueProducao documento in documentosEstoqueProducao)
                {
                    // Each document gives one row. A lot with no documents adds no row, and a
                    // corrida without lots yields an empty table.
                    DataRow dr = tabela.NewRow();

                    // Corrida fields are reached back through the document's lot link, so the key,
                    // weighing count and total net weight repeat on every row.
                    dr[COLUNA_CORRIDA] = documento.CorridaLoteDocumento.CorridaCorridaLote.EKey;
                    dr["Pesagens"] = documento.CorridaLoteDocumento.CorridaCorridaLote.NumeroPesagens;
                    dr["TotalPesoLiquido"] = documento.CorridaLoteDocumento.CorridaCorridaLote.TotalPesoLiquido;
                    dr["TipoDocumento"] = documento.Tipo.Codigo;
                    // Only the date part is kept, even though the column type is DateTime.
                    dr["DataDocumento"] = documento.Data.Date;
                    dr["QuantidadeDocumento"] = documento.Quantidade;
                    // The destination is the lot on the same link, so rows for one lot share this
                    // value.
                    dr["LoteDestino"] = documento.CorridaLoteDocumento.LoteCorridaLote.EKey;

                    tabela.Rows.Add(dr);
                }
            }

            relatorio.Tables.Add(tabela);

            return relatorio;
        }

        #endregion

        #region [ Gerar e Carregar Tabelas de Resultado ]

        /// <summary>
        /// This builds the route report schema. Pesagens is Int64 and DataDocumento is DateTime, so
        /// each assigned value must convert to its column's type or the assignment throws.
        /// </summary>
        private DataTable GerarTabelaPercursoCorrida()
        {
            DataTable tabela = new DataTable(TABELA_RESULT);

            tabela.Columns.Add(COLUNA_CORRIDA, System.Type.GetType("System.String"));
            tabela.Columns.Add("Pesagens", System.Type.GetType("System.Int64"));
            tabela.Columns.Add("TotalPesoLiquido", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("TipoDocumento", System.Type.GetType("System.String"));
            tabela.Columns.Add("DataDocumento", System.Type.GetType("System.DateTime"));
            tabela.Columns.Add("QuantidadeDocumento", System.Type.GetType("System.Decimal"));
            tabela.Columns.Add("LoteDestino", System.Type.GetType("System.String"));

            return tabela;
        }

        /// <summary>
        /// Lê o Saldo em estoque para o dia
        /// </summary>
        private decimal LerEstoque(Material material, Almoxarifado almoxarifado, DateTime dataRef)
        {
            // The query selects documents for this material in this warehouse dated up to dataRef.
            // They are ordered by Data and then by TelosUpDt, so documents sharing a date are
            // ranked by their update stamp.
            DocumentosEstoqueProducao documentosEstoque = new DocumentosEstoqueProducao(this.telosPb);

            documentosEstoque.FilterByAlmoxarifadoDocumento(almoxarifado);
            documentosEstoque.FilterByMaterialMovimento(material);
            documentosEstoque.FilterByData("<=", dataRef);
            documentosEstoque.SortByData(true);
            documentosEstoque.SortByTelosUpDt(true);
            documentosEstoque.LoadSet();

            // The balance is read from the Movimento of the collection's current object after
            // loading, so the result depends on the sort above putting the wanted document there.
            // When no document exists up to dataRef, the balance is 0.
            if (documentosEstoque.HasObjects)
            {
                return documentosEstoque.CurrentObject.Movimento.Saldo;
            }
            return 0;
        }

        #endregion
    }
}
