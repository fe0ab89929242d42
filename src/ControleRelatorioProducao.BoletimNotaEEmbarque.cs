/*
 * Builds report data for production control: a shipment bulletin that pairs each outgoing invoice
 * with the chemical analyses of the heats and lots it shipped, and a lot-shipment listing that
 * also carries the company logo table. The remaining private helpers each query one furnace's
 * records for a date or date range and reduce them to a total, an average, a formatted string or a
 * single record. Every query follows the same pattern: a collection bound to telosPb is created,
 * narrowed with FilterBy/SortBy calls, loaded with LoadSet, and then iterated or read through
 * CurrentObject. Some collections are passed to another collection's FilterBy without being loaded
 * and serve only as the criterion for that relation.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
using Telos.Server.Control;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    /// <summary>
    /// Controle responsavel por carregar os dados gerais do módulo, sem a preocupação com
    /// requisitos de cliente/servidor
    /// </summary>
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        /* Métodos/Funções de Relatórios */

        public DataSet GerarDadosRelBoletimAnaliseNota(int idNota, int idCliente, DateTime dataInicio, DateTime dataFim, out Hashtable elementos)
        {
            // Returns a DataSet with two tables linked by IdNota: TABELA_RESULT has one row per
            // invoice, and "Analise" has one row per heat or lot served by that invoice's items.
            // Zero ids and DateTime.MinValue dates skip their filter, so passing all of them loads
            // every invoice. The out table maps element descriptions to the generic column names
            // Elemento1 to Elemento8, so the caller can label those columns.
            DataSet resultado = new DataSet();
            //criando tabelas
            DataTable tabela = new DataTable(TABELA_RESULT);
            //Adicionando colunas graficas
            tabela.Columns.Add(COLUNA_DATA);
            // Columns added without a type are string columns, so the dates, numbers and ids
            // stored below are held as text.
            tabela.Columns.Add("Cliente");
            tabela.Columns.Add("Tranportador");
            tabela.Columns.Add("Peso");
            tabela.Columns.Add("Pedidos");
            tabela.Columns.Add("NotaFiscal");
            tabela.Columns.Add("PlacaVeiculo");
            tabela.Columns.Add("IdNota");
            resultado.Tables.Add(tabela);

            // Detail table; its IdNota and Peso repeat per heat or lot so each analysis row can be
            // grouped under its invoice row.
            DataTable tabelaItens = new DataTable("Analise");
            tabelaItens.Columns.Add("CorridaLote");
            tabelaItens.Columns.Add("Elemento1");
            tabelaItens.Columns.Add("Elemento2");
            tabelaItens.Columns.Add("Elemento3");
            tabelaItens.Columns.Add("Elemento4");
            tabelaItens.Columns.Add("Elemento5");
            tabelaItens.Columns.Add("Elemento6");
            tabelaItens.Columns.Add("Elemento7");
            tabelaItens.Columns.Add("Elemento8");
            tabelaItens.Columns.Add("IdNota");
            tabelaItens.Columns.Add("Peso");
            resultado.Tables.Add(tabelaItens);

            NotasFiscaisSaida filtroNotas = new NotasFiscaisSaida(telosPb);
            // Filters combine, so an id together with a date range returns the invoice only if its
            // issue date also falls in the range.
            if (idNota != 0)
                filtroNotas.FilterByAutoId(idNota);
            if (idCliente != 0)
            {
                Cliente cli = new Cliente(telosPb);
                cli.AutoId = idCliente;
                filtroNotas.FilterByClienteNota(cli);
            }
            if (dataInicio != DateTime.MinValue)
                filtroNotas.FilterByDataEmissao(">=", dataInicio);
            if (dataFim != DateTime.MinValue)
                filtroNotas.FilterByDataEmissao("<=", dataFim);
            filtroNotas.LoadSet();
            // Created before the loop so the out parameter is set even when no invoice matches. It
            // is shared by all invoices, so one element keeps the same column in every row of the
            // report.
            elementos = new Hashtable();
            foreach (NotaFiscalSaida nota in filtroNotas)
            {
                DataRow linha = tabela.NewRow();
                linha[COLUNA_DATA] = nota.DataEmissao;
                linha["Cliente"] = nota.ClienteNota.PessoaCliente.Nome;
                // Invoices without a carrier get an empty name instead of a null dereference.
                linha["Tranportador"] = (nota.TransportadorNota != null ? nota.TransportadorNota.PessoaCredor.Nome : "");
                // Seeding the cell with "" is what lets the string cast below succeed on the first
                // order. Orders 12 and 15 end as "12, 15".
                linha["Pedidos"] = "";
                // Sums the quantities of every heat and lot served by this invoice. It is written
                // to the row only after both inner loops finish.
                decimal pesoNota = 0;
                foreach (PedidoNotaFiscalSaida ped in nota.PedidoDaNFS)
                {
                    linha["Pedidos"] = (((string)linha["Pedidos"]).Equals("") ? "" : ((string)linha["Pedidos"]) + ", ") + ped.PedidoFaturado.NumeroString;
                }
                linha["NotaFiscal"] = nota.Numero;
                linha["PlacaVeiculo"] = nota.Placa;
                linha["IdNota"] = nota.AutoId;
                // The row is added before its weight is known. Peso is set at the end of the loop
                // on this same row object.
                tabela.Rows.Add(linha);


                foreach (ItemNFSProduto itemNota in nota.NotaFiscalDoItem)
                {
                    foreach (AtendimentoCorrida itemCorrida in itemNota.AtendimentoDoItemCorrida)
                    {
                        DataRow linhaItem = tabelaItens.NewRow();
                        linhaItem["CorridaLote"] = itemCorrida.CorridaAtendimento.NumeroControle;
                        linhaItem["IdNota"] = nota.AutoId;
                        linhaItem["Peso"] = itemCorrida.QuantidadeAtendida;
                        pesoNota += itemCorrida.QuantidadeAtendida;
                        // One analysis query runs per served heat, so the cost grows with the
                        // number of heats shipped.
                        AnalisesQuimicas anaQui = new AnalisesQuimicas(telosPb);
                        anaQui.FilterByCorridaAnalise(itemCorrida.CorridaAtendimento);
                        anaQui.LoadSet();
                        // CurrentObject is the first analysis loaded for the heat; if a heat has
                        // several analyses, only that one is shown, and a heat without one gets a
                        // row with no element values.
                        if (anaQui.CurrentObject != null)
                        foreach (ElementoAnalisadoGusa elemento in anaQui.CurrentObject.ElementosAnalisados)
                        {
                            // Columns are assigned in the order elements are first met across all
                            // invoices. For example, a heat with Si and Mn takes Elemento1 and
                            // Elemento2, and a later lot with Mn and P reuses Elemento2 for Mn and
                            // gives P Elemento3.
                            if (!elementos.ContainsKey(elemento.Elemento.Descricao))
                            {
                                // Once eight elements are mapped, an unmapped element is skipped,
                                // while mapped ones are still written. Elements a heat lacks leave
                                // their cell empty.
                                if (elementos.Count == 8)
                                    continue;
                                elementos.Add(elemento.Elemento.Descricao, "Elemento" + (elementos.Count + 1));
                            }
                            linhaItem[elementos[elemento.Elemento.Descricao] as String] = elemento.Valor;
                        }
                        tabelaItens.Rows.Add(linhaItem);
                    }
                    // Lots fill the same row layout as heats, but their values are the lot's
                    // average ranges (MediaElemento) rather than an analysis. They share the same
                    // element-to-column map.
                    foreach (AtendimentoLote itemLote in itemNota.AtendimentosDoItemLote)
                    {
                        DataRow linhaItem = tabelaItens.NewRow();
                        linhaItem["CorridaLote"] = itemLote.LoteAtendimento.NumeroLote;
                        linhaItem["IdNota"] = nota.AutoId;
                        linhaItem["Peso"] = itemLote.QuantidadeAtendida;
                        pesoNota += itemLote.QuantidadeAtendida;
                        foreach (FaixaLote faixaMedia in itemLote.LoteAtendimento.FaixaMediaLote)
                        {
                            if (!elementos.ContainsKey(faixaMedia.ElementoQuimicoFaixaLote.Descricao))
                            {
                                if (elementos.Count == 8)
                                    continue;
                                elementos.Add(faixaMedia.ElementoQuimicoFaixaLote.Descricao, "Elemento" + (elementos.Count + 1));
                            }
                            linhaItem[elementos[faixaMedia.ElementoQuimicoFaixaLote.Descricao] as String] = faixaMedia.MediaElemento;
                        }
                        tabelaItens.Rows.Add(linhaItem);
                    }
                }
                linha["Peso"] = pesoNota;
            }
            return resultado;
        }

        /// <summary>
        /// Lists lot transports of the current company, optionally narrowed by lot id (values above
        /// zero), port code (a non-empty string) and an inclusive transport date range (MinValue
        /// skips a bound). The result table comes first in the DataSet and the logo table second.
        /// </summary>
        public DataSet EmbarqueLote(DateTime parDataInicial, DateTime parDataFinal, int parLote, string parPorto)
        {
            DataSet dataSet = new DataSet();

            DataTable tabela = new DataTable(TABELA_RESULT);
            tabela.Columns.Add("DataTransporte", Type.GetType("System.String"));
            tabela.Columns.Add("Lote", Type.GetType("System.String"));
            tabela.Columns.Add("Porto", Type.GetType("System.String"));
            tabela.Columns.Add("QuantExpedida", Type.GetType("System.Decimal"));
            tabela.Columns.Add("QuantTransportada", Type.GetType("System.Decimal"));
            tabela.Columns.Add("DataInicioTransporte", Type.GetType("System.String"));
            tabela.Columns.Add("DataFimTransporte", Type.GetType("System.String"));

            LotesProducao filtroLote = new LotesProducao(telosPb);
            // This company restriction only takes effect when a lot id is given, because
            // filtroLote is applied to the transport filter only inside the parLote check.
            filtroLote.FilterByEmpresaLote( new ControleEmpresa(telosPb).EmpresaCorrente);

            Portos filtroPorto = new Portos(telosPb);


            TransportesLotes filtroTransporte = new TransportesLotes(telosPb);
            // The transport filter takes the current company from the session's CustomValue table
            // under the key "EmpresaCorrente".
            filtroTransporte.FilterByFiltroEmpresa(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"]);

            if (parLote > 0)
            {
                filtroLote.FilterByAutoId(parLote);
                filtroTransporte.FilterByLoteTransportado(filtroLote);
            }

            if (parPorto != "")
            {
                filtroPorto.FilterByCodigo(parPorto);
                filtroTransporte.FilterByPortoTransporte(filtroPorto);
            }

            if (parDataInicial != DateTime.MinValue)
                filtroTransporte.FilterByDataTransporte(">=", parDataInicial);

            if (parDataFinal != DateTime.MinValue)
                filtroTransporte.FilterByDataTransporte("<=", parDataFinal);

            filtroTransporte.LoadSet();

            foreach (TransporteLote transporte in filtroTransporte)
            {
                DataRow linha = tabela.NewRow();
                // Dates are stored as short-date strings in the current culture, matching the
                // string column types declared above.
                linha["DataTransporte"] = transporte.DataTransporte.ToShortDateString();
                linha["Lote"] = transporte.LoteTransportado.NumeroLote;
                linha["Porto"] = transporte.PortoTransporte.Nome;
                linha["QuantExpedida"] = transporte.LoteTransportado.PesoExpedido;
                linha["QuantTransportada"] = transporte.QuantidadeTransportada;
                // MinValue marks a lot without a forecast start; it is shown as an empty cell
                // instead of the minimum date.
                if (transporte.LoteTransportado.DataPrevisaoInicioTransporte != DateTime.MinValue)
                    linha["DataInicioTransporte"] = transporte.LoteTransportado.DataPrevisaoInicioTransporte.ToShortDateString();
                else
                    linha["DataInicioTransporte"] = "";
                if (transporte.LoteTransportado.DataPrevisaoFimTransporte != DateTime.MinValue)
                    linha["DataFimTransporte"] = transporte.LoteTransportado.DataPrevisaoFimTransporte.ToShortDateString();
                else
                    linha["DataFimTransporte"] = "";
                tabela.Rows.Add(linha);
            }

            dataSet.Tables.Add(tabela);

            // The logo table is built for the same current company and appended after the result
            // table.
            DataTable tabelaLogo = ObterLogotipo(new ControleEmpresa(telosPb).EmpresaCorrente);
            dataSet.Tables.Add(tabelaLogo); 

            return dataSet;
        }

        /// <summary>
        /// Finds the furnace's programming detail for the given date, then lists the programmed
        /// ranges of that detail's programming, sorted by element. For example, Si 0.4 to 0.9
        /// becomes "Si: (0.4 a 0.9) ", with a trailing space after each range.
        /// </summary>
        private String MontarExibicaoFaixasProgramacao(Forno forno, DateTime data)
        {
            ProgramacoesProducoes filtroProgramacao = new ProgramacoesProducoes(telosPb);
            filtroProgramacao.FilterByFornoProgramacao(forno);

            DetalhesProgramacao filtroDetalhe = new DetalhesProgramacao(telosPb);
            filtroDetalhe.FilterByProgramacaoDetalhe(filtroProgramacao);
            filtroDetalhe.FilterByDataDetalhe(data);
            filtroDetalhe.LoadSet();

            FaixasProgramadas filtroFaixa = new FaixasProgramadas(telosPb);
            // The range set is loaded only when a programming detail exists for that date. Only
            // the first loaded detail's programming is used.
            if(filtroDetalhe.HasObjects)
            {
                filtroFaixa.FilterByProgramacaoFaixa(filtroDetalhe.CurrentObject.ProgramacaoDetalhe);
                filtroFaixa.SortByElementoFaixa();
                filtroFaixa.LoadSet();
            }
            String exibicao = "";
            foreach(FaixaProgramada faixa in filtroFaixa)
            {
                exibicao += faixa.ElementoFaixa.Codigo + ": (" + faixa.QtdMinima + " a " + faixa.QtdMaxima + ") ";
            }
            return exibicao;
        }
        /// <summary>
        /// Checks analysed element values against the furnace's programmed ranges for the date,
        /// with inclusive bounds. It returns false when ranges exist but there are no analysed
        /// elements, or when any value falls outside its range. Elements without a programmed range
        /// are ignored, and ranges whose element was not analysed are never checked.
        /// </summary>
        private bool ValidarPesagem(Forno forno, DateTime data, ElementosAnalisadosGusa elementos)
        {
            ProgramacoesProducoes filtroProgramacao = new ProgramacoesProducoes(telosPb);
            filtroProgramacao.FilterByFornoProgramacao(forno);

            DetalhesProgramacao filtroDetalhe = new DetalhesProgramacao(telosPb);
            filtroDetalhe.FilterByProgramacaoDetalhe(filtroProgramacao);
            filtroDetalhe.FilterByDataDetalhe(data);
            filtroDetalhe.LoadSet();

            FaixasProgramadas filtroFaixa = new FaixasProgramadas(telosPb);
            if(filtroDetalhe.HasObjects)
            {
                filtroFaixa.FilterByProgramacaoFaixa(filtroDetalhe.CurrentObject.ProgramacaoDetalhe);
                filtroFaixa.SortByElementoFaixa();
                filtroFaixa.LoadSet();
                if (filtroFaixa.HasObjects && !elementos.HasObjects)
                    return false;
            }
            Hashtable limites = new Hashtable();
            foreach(FaixaProgramada faixa in filtroFaixa)
                limites.Add(faixa.ElementoFaixa.AutoId, new decimal[] {faixa.QtdMinima, faixa.QtdMaxima});

            foreach(ElementoAnalisadoGusa elemento in elementos)
            {
                // The Hashtable indexer returns null for an element with no range, which the check
                // below treats as unconstrained. For example, Si 0.95 against 0.4 to 0.9 returns
                // false.
                decimal [] limite = (decimal[]) limites[elemento.Elemento.AutoId];
                if(limite != null)
                {
                    if (elemento.Valor < limite[0] || elemento.Valor > limite[1])
                        return false;
                }
            }            
            return true;
        }

        /// <summary>
        /// Sums ProducaoTotal of the furnace's processed productions within an inclusive date
        /// range. Both bounds are always applied here.
        /// </summary>
        private decimal RecuperarQuantidadeTotalProducao(Forno forno, DateTime dataInicial, DateTime dataFinal)
        {
            ProducoesGusa filtro = new ProducoesGusa(telosPb);
            filtro.FilterByFornoProducao(forno);
            filtro.FilterByDataProducao(">=", dataInicial);
            filtro.FilterByDataProducao("<=", dataFinal);
            filtro.FilterByProcessado(true);
            filtro.LoadSet();
            decimal resultado = 0;
            foreach (ProducaoGusa producao in filtro)
            {
                resultado += producao.ProducaoTotal;
            }
            return resultado;
        }
        /// <summary>
        /// Unlike the total above, a MinValue bound is skipped, productions with zero or less total
        /// are excluded, and the set comes back loaded and sorted by date for the caller to
        /// iterate.
        /// </summary>
        private ProducoesGusa RecuperarProducoes(Forno forno, DateTime dataInicial, DateTime dataFinal)
        {
            ProducoesGusa filtro = new ProducoesGusa(telosPb);
            filtro.FilterByFornoProducao(forno);
            if (dataInicial != DateTime.MinValue)
                filtro.FilterByDataProducao(">=", dataInicial);
            if (dataFinal != DateTime.MinValue)
                filtro.FilterByDataProducao("<=", dataFinal);
            filtro.FilterByProcessado(true);
            filtro.SortByDataProducao();
            filtro.FilterByProducaoTotal(">", 0);
            filtro.LoadSet();
            return filtro;
        }
        /// <summary>
        /// Returns the furnace's most recent reline on or before the date, loading at most one
        /// record.
        /// </summary>
        private Reforma RecuperarReformaData(Forno forno, DateTime data)
        {
            Reformas filtroReforma = new Reformas(telosPb);
            filtroReforma.FilterByFornoReforma(forno);
            filtroReforma.FilterByDataReforma("<=", data);
            filtroReforma.SortByDataReforma(true);
            filtroReforma.LoadSet(false, 1);
            return filtroReforma.CurrentObject;
        }
        private Reforma RecuperarReformaAnteriorData(Forno forno, DateTime data)
        {
            Reformas filtroReforma = new Reformas(telosPb);
            filtroReforma.FilterByFornoReforma(forno);
            filtroReforma.FilterByDataReforma("<=", data);
            filtroReforma.SortByDataReforma(true);
            // Sorted newest first and capped to two rows; the second is the reline before the
            // latest, or none if the furnace has only one.
            filtroReforma.LoadSet(false, 2);
            // Advances from the newest record to the second one.
            filtroReforma.MoveNext();
            return filtroReforma.CurrentObject;
        }
        /// <summary>
        /// Adds up QuantidadeOcorrencia rather than counting records, so two occurrences of the
        /// type with quantities 3 and 1 give 4. The production filter is never loaded; it only
        /// restricts occurrences to the furnace's processed productions in the range.
        /// </summary>
        private int RecuperarNumeroOcorencias(Forno forno, TipoOcorrencia tipo, DateTime dataInicial, DateTime dataFinal)
        {
            int resultado = 0;
            ProducoesGusa filtroProducoes = new ProducoesGusa(telosPb);
            filtroProducoes.FilterByFornoProducao(forno);
            filtroProducoes.FilterByDataProducao(">=", dataInicial);
            filtroProducoes.FilterByDataProducao("<=", dataFinal);
            filtroProducoes.FilterByProcessado(true);
            OcorrenciasProducao filtroOcorrencias = new OcorrenciasProducao(telosPb);
            filtroOcorrencias.FilterByTipoOcorrenciaOcorrencia(tipo);
            filtroOcorrencias.FilterByProducaoGusaOcorrencia(filtroProducoes);
            filtroOcorrencias.LoadSet();
            foreach (OcorrenciaProducao ocorrencia in filtroOcorrencias)
            {
                resultado += ocorrencia.QuantidadeOcorrencia;
            }
            return resultado;
        }
        /// <summary>
        /// For each processed production, only the charge with the highest CargaFinal is read, and
        /// those values are summed. For example, productions whose largest final charges are 55 and
        /// 30 give 85. One charge query runs per production.
        /// </summary>
        private decimal RecuperarNumeroCargas(Forno forno,DateTime dataInicial, DateTime dataFinal)
        {
            ProducoesGusa filtroProducao = new ProducoesGusa(telosPb);
            filtroProducao.FilterByFornoProducao(forno);
            filtroProducao.FilterByDataProducao(">=", dataInicial);
            filtroProducao.FilterByDataProducao("<=", dataFinal);
            filtroProducao.FilterByProcessado(true);
            filtroProducao.LoadSet();
            decimal resultado = 0;
            foreach (ProducaoGusa producao in filtroProducao)
            {
                Cargas filtroCargas = new Cargas(telosPb);
                filtroCargas.FilterByProducaoCarga(producao);
                filtroCargas.SortByCargaFinal(true);
                filtroCargas.LoadSet(false, 1);
                if (filtroCargas.HasObjects)
                    resultado += filtroCargas.CurrentObject.CargaFinal;
            }
            return resultado;
        }
        /// <summary>
        /// Adds up the stopped-time strings of the processed productions and returns the total as
        /// hours and minutes.
        /// </summary>
        private String RecuperarNumeroHorasParadas(Forno forno, DateTime dataInicial, DateTime dataFinal)
        {
            ProducoesGusa filtroProducao = new ProducoesGusa(telosPb);
            filtroProducao.FilterByFornoProducao(forno);
            filtroProducao.FilterByDataProducao(">=", dataInicial);
            filtroProducao.FilterByDataProducao("<=", dataFinal);
            filtroProducao.FilterByProcessado(true);
            filtroProducao.LoadSet();
            TimeSpan resultado = TimeSpan.Zero;
            foreach (ProducaoGusa producao in filtroProducao)
            {
                // Empty strings are skipped. Any other text must be accepted by TimeSpan.Parse or
                // a FormatException is thrown; for example, "1:45" and "0:30" add up to 02:15.
                if(!producao.HorasParadas.Equals(""))
                    resultado += TimeSpan.Parse(producao.HorasParadas);
            }
            // Whole hours are kept past 24 h, for example 26:30.
            return ((int)resultado.TotalHours).ToString("00") + ":" + resultado.Minutes.ToString("00");
        }
        /// <summary>
        /// Averages ValordoItem for one evaluation item over every measurement of the furnace's
        /// performances launched within the inclusive range. For example, values 8, 9 and 10 give
        /// 9.
        /// </summary>
        private decimal RecuperarMediaPerformance(Forno forno, ItemAvaliacaoPerformance item, DateTime dataInicio, DateTime dataFim)
        {
            Performances filtroPerformance = new Performances(telosPb);
            filtroPerformance.FilterByFornoPerformance(forno);
            filtroPerformance.FilterByDataLancamento(">=", dataInicio);
            filtroPerformance.FilterByDataLancamento("<=", dataFim);
            MedicoesPerformance filtroMedicao = new MedicoesPerformance(telosPb);
            filtroMedicao.FilterByPerformanceMedicao(filtroPerformance);
            Avaliacoes filtroItem = new Avaliacoes(telosPb);
            filtroItem.FilterByMedicaoAvaliacao(filtroMedicao);
            filtroItem.FilterByItemAvaliadoAvaliacao(item);
            filtroItem.LoadSet();
            decimal somaValores = 0;
            foreach(Avaliacao aval in filtroItem)
            {
                somaValores += aval.ValordoItem;
            }
            // With no evaluations it returns 0 instead of dividing by zero.
            if(filtroItem.ObjectsCount <= 0)
                return 0;
            return somaValores / filtroItem.ObjectsCount;
        }

        /// <summary>
        /// Returns the observation recorded for the furnace on that date, or an empty string if
        /// there is none. When several are loaded, only CurrentObject is returned.
        /// </summary>
        private String RecuperarObservacoes(Forno forno, DateTime data)
        {
            ObservacoesFornos filtroObs = new ObservacoesFornos(telosPb);
            filtroObs.FilterByFornoObs(forno);
            filtroObs.FilterByDataLancamento(data);
            filtroObs.LoadSet();
            if (!filtroObs.HasObjects)
                return "";
            return filtroObs.CurrentObject.Observacao;
        }
    }
}
