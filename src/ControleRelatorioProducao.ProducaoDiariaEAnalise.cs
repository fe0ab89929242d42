/*
 * Builds the DataSets behind two production reports for the current company's furnaces. The first
 * is a daily listing of heat weighings with chemical analysis values and the lots each heat fed.
 * The second marks each weighing approved or rejected and computes an approval percentage per
 * furnace. Both methods chain persistence filters from furnaces to heats to weighings, load only
 * the weighings, and then query analyses and elements once per weighing to fill one result row
 * each. Each analysed element gets a fixed numbered column the first time its description is met,
 * and that mapping goes back to the caller through the out Hashtable.
 */
using System;
using System.Data;
using System.Collections;

using Telos.Server.Control;
using Telos.Server.Persistence;
using Telos.Server.Persistence.Sql;

using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;


namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        /// <summary>
        /// Zero ids and DateTime.MinValue dates switch their filters off. The out Hashtable maps
        /// element description to its 1-based column index, matching both ElementoN and MetodoN.
        /// </summary>
        public DataSet GerarDadosRelProducaoDiaria(int idForno, int idProduto, int idLote, DateTime dataInical, DateTime dataFinal, out Hashtable elementos)
        {
            DataSet relProducao = new DataSet();

            // One row per distinct pair of furnace and heat date. Its sequential ID is what each
            // result row stores in IdFornoDia, so report rows can be grouped by furnace and day.
            DataTable dtFornoData = new DataTable("FornoDia");
            dtFornoData.Columns.Add(ID, Type.GetType("System.Int32"));
            dtFornoData.Columns.Add("IdForno", Type.GetType("System.Int32"));
            dtFornoData.Columns.Add("DescricaoForno", Type.GetType("System.String"));
            dtFornoData.Columns.Add(COLUNA_DATA, Type.GetType("System.DateTime"));

            // A legend of every evaluation method, each with IdFornoData set to 0. The MetodoN
            // codes in the result rows can be resolved through this table.
            DataTable dtMetodos = new DataTable("LegendaMetodos");
            dtMetodos.Columns.Add("IdFornoData", Type.GetType("System.Int32"));
            dtMetodos.Columns.Add("Codigo", Type.GetType("System.String"));
            dtMetodos.Columns.Add("Descricao", Type.GetType("System.String"));

            // ElementoN and MetodoN share the same index N, so a value and the code of the method
            // that produced it always land in paired columns.
            DataTable tabela = new DataTable(TABELA_RESULT);
            tabela.Columns.Add("Elemento1", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento2", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento3", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento4", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento5", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento6", Type.GetType("System.Decimal"));
            tabela.Columns.Add("IdFornoDia", Type.GetType("System.Int32"));
            tabela.Columns.Add(COLUNA_HORA, Type.GetType("System.DateTime"));
            tabela.Columns.Add("Reforma", Type.GetType("System.Int32"));
            tabela.Columns.Add("Pesagem", Type.GetType("System.String"));
            tabela.Columns.Add("Recipiente", Type.GetType("System.String"));
            tabela.Columns.Add(COLUNA_BRUTO, Type.GetType("System.Decimal"));
            tabela.Columns.Add(COLUNA_TARA, Type.GetType("System.Decimal"));
            tabela.Columns.Add(COLUNA_LIQUIDO, Type.GetType("System.Decimal"));
            tabela.Columns.Add("TotalLiquido", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Temperatura", Type.GetType("System.Decimal"));
            tabela.Columns.Add("DataAnalise", Type.GetType("System.DateTime"));
            tabela.Columns.Add("Produto", Type.GetType("System.String"));
            tabela.Columns.Add(ALMOXARIFADO, Type.GetType("System.String"));
            tabela.Columns.Add(COLUNA_CORRIDA, Type.GetType("System.String"));
            tabela.Columns.Add("Destino", Type.GetType("System.String"));
            tabela.Columns.Add("Metodo1", Type.GetType("System.String"));
            tabela.Columns.Add("Metodo2", Type.GetType("System.String"));
            tabela.Columns.Add("Metodo3", Type.GetType("System.String"));
            tabela.Columns.Add("Metodo4", Type.GetType("System.String"));
            tabela.Columns.Add("Metodo5", Type.GetType("System.String"));
            tabela.Columns.Add("Metodo6", Type.GetType("System.String"));

            tabela.Columns.Add("TratamentoGusa", Type.GetType("System.String"));

            MetodosAvaliacao metodos = new MetodosAvaliacao(this.telosPb);
            metodos.LoadSet();
            foreach (MetodoAvaliacao metodo in metodos)
            {
                DataRow newRowMetodo = dtMetodos.NewRow();
                newRowMetodo["IdFornoData"] = 0;
                newRowMetodo["Codigo"] = metodo.Codigo;
                newRowMetodo["Descricao"] = metodo.Descricao;
                dtMetodos.Rows.Add(newRowMetodo);
            }

            // Furnaces are narrowed to the current company and optionally to one id. The
            // collection is never loaded here; it only serves as the filter that restricts the
            // heats.
            Fornos forno = new Fornos(this.telosPb);
            ControleEmpresa controleEmpresa = new ControleEmpresa(this.telosPb);
            forno.FilterByEmpresaForno(controleEmpresa.EmpresaCorrente);

            forno.SortByDescricao();

            if (idForno > 0)
            {
                forno.FilterByAutoId(idForno);
            }

            Corridas corridas = new Corridas(this.telosPb);
            corridas.FilterByFornoCorrida(forno);

            // Builds a lot query for the current company, optionally narrowed by lot id and by
            // product. The product is represented by a Material carrying only its AutoId. The
            // inner join on the heat-lot link then keeps only heats tied to a matching lot.
            if (idLote != 0 || idProduto != 0)
            {
                LotesProducao lote = new LotesProducao(this.telosPb);
                lote.FilterByEmpresaLote(controleEmpresa.EmpresaCorrente);

                if (idLote != 0)
                {
                    lote.FilterByAutoId(idLote);
                }
                if (idProduto != 0)
                {
                    Material material = new Material(this.telosPb);
                    material.AutoId = idProduto;
                    lote.FilterByMaterialLote(material);
                }

                CorridasLotes clote = new CorridasLotes(this.telosPb);
                clote.FilterByLoteCorridaLote(lote);
                corridas.TelosFilterBy(0, "and", 0, Corrida.AutoId_Name, "=", Sql.TELOS_JOIN_TYPE.INNER_JOIN, clote, CorridaLote.CorridaCorridaLote_Name, 0);
            }

            corridas.SortByNumeroControle();

            // Both date bounds are inclusive and each one applies only when it is later than
            // MinValue.
            if (dataInical > DateTime.MinValue)
            {
                corridas.FilterByDataCorrida(">=", dataInical);
            }
            if (dataFinal > DateTime.MinValue)
            {
                corridas.FilterByDataCorrida("<=", dataFinal);
            }

            // Weighings are the only collection in this chain that gets loaded. Heats and furnaces
            // are reached afterwards through each weighing's CorridaPesagem. Rows come out ordered
            // by weighing date, then hour.
            PesagensCorridas pesagens = new PesagensCorridas(this.telosPb);
            pesagens.FilterByCorridaPesagem(corridas);
            pesagens.SortByDataPesagem();
            pesagens.SortByHoraPesagem();
            pesagens.LoadSet();

            elementos = new Hashtable();

            int idcontagem = 0;
            foreach (PesagemCorrida pesagem in pesagens)
            {
                // Finds the FornoDia row for this weighing's furnace and heat date. For example,
                // the first weighing of furnace 3 on a given day creates row 1, a later weighing
                // of that furnace and date reuses 1, and a new furnace or date gets 2.
                DataRow[] dfd = dtFornoData.Select("IdForno = '" + pesagem.CorridaPesagem.FornoCorrida.AutoId + "' and Data = '" + pesagem.CorridaPesagem.DataCorrida + "'");
                if (dfd.Length < 1)
                {
                    // Rows are only ever added, so Rows.Count + 1 yields consecutive ids starting
                    // at 1.
                    idcontagem = dtFornoData.Rows.Count + 1;
                    dtFornoData.Rows.Add(new object[] { idcontagem, pesagem.CorridaPesagem.FornoCorrida.AutoId, pesagem.CorridaPesagem.FornoCorrida.Descricao, pesagem.CorridaPesagem.DataCorrida });
                }
                else
                {
                    idcontagem = (int)dfd[0][ID];
                }

                DataRow newRow = tabela.NewRow();
                newRow["IdFornoDia"] = idcontagem;
                newRow[COLUNA_HORA] = pesagem.HoraPesagem;
                newRow["Reforma"] = pesagem.CorridaPesagem.ReformaCorrida.AutoId;
                newRow["Pesagem"] = pesagem.NumeroPesagem;
                newRow["Recipiente"] = pesagem.RecipientePesagem.CodigoRecipiente;
                // The per-weighing weights are divided by 1000, so a gross weight of 25400 becomes
                // 25.4. The heat's total net weight is copied unscaled.
                newRow[COLUNA_BRUTO] = Convert.ToDecimal(pesagem.PesoBruto) / 1000;
                newRow[COLUNA_TARA] = Convert.ToDecimal(pesagem.TaraPesagem) / 1000;
                newRow[COLUNA_LIQUIDO] = Convert.ToDecimal(pesagem.PesoLiquido) / 1000;
                newRow["TotalLiquido"] = pesagem.CorridaPesagem.TotalPesoLiquido;
                newRow["Temperatura"] = pesagem.CorridaPesagem.TemperaturaGusa;
                // A heat without a treatment gets an empty string rather than a null.
                newRow["TratamentoGusa"] = (pesagem.CorridaPesagem.TratamentoCorrida != null) ? pesagem.CorridaPesagem.TratamentoCorrida.CodigoTratamento : "";

                // Selects analyses tied either to this weighing or to its heat. DataAnalise comes
                // from the object the loaded collection is positioned on and stays DBNull when
                // nothing matched.
                AnalisesQuimicas analises = new AnalisesQuimicas(this.telosPb);
                analises.FilterByPesagemAnalise(pesagem);
                analises.FilterByCorridaAnalise(0, "OR", 0, "=", pesagem.CorridaPesagem, 0);
                analises.LoadSet();
                if (analises.HasObjects)
                {
                    newRow["DataAnalise"] = analises.CurrentObject.Data;
                }

                newRow[COLUNA_CORRIDA] = pesagem.CorridaPesagem.NumeroControle;

                // Destino lists the numbers of all lots linked to the heat, each followed by a
                // dash. The cell starts as DBNull, which concatenates as an empty string, so lots
                // L1 and L2 give "L1-L2-". A heat with no lots gets " - ".
                CorridasLotes corridalote = new CorridasLotes(this.telosPb);
                corridalote.FilterByCorridaCorridaLote(pesagem.CorridaPesagem);
                corridalote.LoadSet();
                if (corridalote.HasObjects)
                {
                    foreach (CorridaLote cl in corridalote)
                    {
                        newRow["Destino"] += cl.LoteCorridaLote.NumeroLote + "-";
                    }
                }
                else
                {
                    newRow["Destino"] = " - ";
                }

                // Elements are taken from all loaded analyses, keeping only those flagged valid.
                ElementosAnalisadosGusa elementosAnalisados = new ElementosAnalisadosGusa(this.telosPb);
                elementosAnalisados.FilterByAnaliseElemento(analises);
                elementosAnalisados.FilterByValida(true);
                elementosAnalisados.LoadSet();
                foreach (ElementoAnalisadoGusa elemento in elementosAnalisados)
                {
                    // The first time a description is seen, it takes the next free slot, and it
                    // keeps that slot for the whole report. For example, C and Si on the first
                    // weighing become 1 and 2, and a later Mn becomes 3. Once
                    // NUMERO_MAXIMO_ELEMENTOS descriptions are mapped, new ones are skipped, while
                    // known ones are still written. A description repeated within one weighing
                    // overwrites the earlier value.
                    if (!elementos.ContainsKey(elemento.Elemento.Descricao))
                    {
                        if (elementos.Count == NUMERO_MAXIMO_ELEMENTOS)
                        {
                            continue;
                        }
                        elementos.Add(elemento.Elemento.Descricao, elementos.Count + 1);
                    }
                    newRow["Elemento" + (int)elementos[elemento.Elemento.Descricao]] = elemento.Valor;
                    newRow["Metodo" + (int)elementos[elemento.Elemento.Descricao]] = elemento.Metodo.Codigo;
                }

                tabela.Rows.Add(newRow);
            }

            // Tables are added in this order: result, FornoDia, method legend, then the current
            // company's logo.
            relProducao.Tables.Add(tabela);
            relProducao.Tables.Add(dtFornoData);
            relProducao.Tables.Add(dtMetodos);

            DataTable logotipo = ObterLogotipo(new ControleEmpresa(this.telosPb).EmpresaCorrente);
            relProducao.Tables.Add(logotipo);

            return relProducao;
        }

        /// <summary>
        /// Covers one date, or every date when data is MinValue, and optionally one furnace. Here
        /// the out Hashtable maps each element description straight to its column name string,
        /// "ElementoN", rather than to an index.
        /// </summary>
        public DataSet GerarDadosRelAnaliseProducao(int idForno, DateTime data, out Hashtable elementos)
        {
            DataSet relProducao = new DataSet();

            // ID is the primary key so that each weighing can update its furnace's
            // PercentualAcerto through Rows.Find.
            DataTable tabelaBase = new DataTable("Forno");
            DataTable tabela = new DataTable(TABELA_RESULT);

            DataColumn[] pk = new DataColumn[1];
            pk[0] = tabelaBase.Columns.Add(ID, Type.GetType("System.Int32"));

            tabelaBase.PrimaryKey = pk;
            tabelaBase.Columns.Add("Descricao", Type.GetType("System.String"));
            tabelaBase.Columns.Add("Programacao", Type.GetType("System.String"));
            tabelaBase.Columns.Add("PercentualAcerto", Type.GetType("System.Decimal"));

            tabela.Columns.Add("Elemento1", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento2", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento3", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento4", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento5", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Elemento6", Type.GetType("System.Decimal"));
            tabela.Columns.Add("IdForno", Type.GetType("System.Int32"));
            // Unlike the daily report, the hour is stored as a string here.
            tabela.Columns.Add(COLUNA_HORA, Type.GetType("System.String"));
            tabela.Columns.Add("Reforma", Type.GetType("System.Int32"));
            tabela.Columns.Add("Pesagem", Type.GetType("System.String"));
            tabela.Columns.Add("Recipiente", Type.GetType("System.String"));
            tabela.Columns.Add(COLUNA_BRUTO, Type.GetType("System.Decimal"));
            tabela.Columns.Add(COLUNA_TARA, Type.GetType("System.Decimal"));
            tabela.Columns.Add(COLUNA_LIQUIDO, Type.GetType("System.Decimal"));
            tabela.Columns.Add("TotalLiquido", Type.GetType("System.Decimal"));
            tabela.Columns.Add("Temperatura", Type.GetType("System.Decimal"));
            tabela.Columns.Add("DataAnalise", Type.GetType("System.DateTime"));
            tabela.Columns.Add("Resultado", Type.GetType("System.String"));
            tabela.Columns.Add(COLUNA_CORRIDA, Type.GetType("System.String"));

            Fornos forno = new Fornos(this.telosPb);
            ControleEmpresa controleEmpresa = new ControleEmpresa(this.telosPb);
            forno.FilterByEmpresaForno(controleEmpresa.EmpresaCorrente);

            if (idForno > 0)
            {
                forno.FilterByAutoId(idForno);
            }

            Corridas corridas = new Corridas(this.telosPb);
            corridas.FilterByFornoCorrida(forno);
            corridas.SortByFornoCorrida();

            PesagensCorridas pesagens = new PesagensCorridas(this.telosPb);
            pesagens.FilterByCorridaPesagem(corridas);

            if (data != DateTime.MinValue)
            {
                pesagens.FilterByDataPesagem(data);
            }

            // Furnaces are loaded so that every selected furnace gets a Forno row, even one with
            // no weighings. Such a furnace's PercentualAcerto stays null.
            forno.LoadSet();
            pesagens.LoadSet();

            foreach (Forno f in forno)
            {
                // Programacao holds the text built from the furnace and the report date, and
                // PercentualAcerto is filled in later.
                tabelaBase.Rows.Add(new object[] { f.AutoId, f.Descricao, this.MontarExibicaoFaixasProgramacao(f, data) });
            }

            elementos = new Hashtable();

            int contador = 0, totAprovados = 0, fornoAtual = 0;
            foreach (PesagemCorrida pesagem in pesagens)
            {
                // Counters reset when the furnace changes between consecutive weighings; the heats
                // are sorted by furnace, so the weighings arrive grouped by furnace and the rate is
                // per furnace.
                if (fornoAtual != pesagem.CorridaPesagem.FornoCorrida.AutoId)
                {
                    contador = 0;
                    totAprovados = 0;
                }
                fornoAtual = pesagem.CorridaPesagem.FornoCorrida.AutoId;
                // The count includes weighings without any analysis. Those raise the denominator
                // but can never be approved.
                contador++;

                DataRow newRow = tabela.NewRow();
                newRow["IdForno"] = pesagem.CorridaPesagem.FornoCorrida.AutoId;
                newRow[COLUNA_HORA] = pesagem.HoraPesagem;
                newRow["Reforma"] = pesagem.CorridaPesagem.ReformaCorrida.AutoId;
                newRow["Pesagem"] = pesagem.NumeroPesagem;
                newRow["Recipiente"] = pesagem.RecipientePesagem.CodigoRecipiente;
                // Weights are kept unscaled here, and the heat total is multiplied by 1000 so it
                // sits on the same scale as the weighings.
                newRow[COLUNA_BRUTO] = pesagem.PesoBruto;
                newRow[COLUNA_TARA] = pesagem.TaraPesagem;
                newRow[COLUNA_LIQUIDO] = pesagem.PesoLiquido;
                newRow["TotalLiquido"] = pesagem.CorridaPesagem.TotalPesoLiquido * 1000;
                newRow["Temperatura"] = pesagem.CorridaPesagem.TemperaturaGusa;

                AnalisesQuimicas analises = new AnalisesQuimicas(this.telosPb);
                analises.FilterByPesagemAnalise(pesagem);
                analises.FilterByCorridaAnalise(0, "OR", 0, "=", pesagem.CorridaPesagem, 0);
                analises.LoadSet();
                if (analises.HasObjects)
                {
                    newRow["DataAnalise"] = analises.CurrentObject.Data;
                }

                newRow[COLUNA_CORRIDA] = pesagem.CorridaPesagem.NumeroControle;
                if (analises.HasObjects)
                {
                    ElementosAnalisadosGusa elementosAnalisados = new ElementosAnalisadosGusa(this.telosPb);
                    elementosAnalisados.FilterByAnaliseElemento(analises);
                    elementosAnalisados.FilterByValida(true);
                    elementosAnalisados.SortByElemento();
                    elementosAnalisados.LoadSet();

                    // Validation receives the furnace, the report date and the valid elements
                    // sorted by element. Its result decides the approval count for the percentage.
                    if (this.ValidarPesagem(pesagem.CorridaPesagem.FornoCorrida, data, elementosAnalisados))
                    {
                        newRow["Resultado"] = "Aprovado";
                        totAprovados++;
                    }
                    else
                    {

                        newRow["Resultado"] = "Reprovado";
                    }

                    // The element collection is rewound after validation has used it, so the loop
                    // below starts from its first element.
                    if (elementosAnalisados.HasObjects)
                    {
                        elementosAnalisados.MoveFirst();
                    }

                    foreach (ElementoAnalisadoGusa elemento in elementosAnalisados)
                    {
                        if (!elementos.ContainsKey(elemento.Elemento.Descricao))
                        {
                            if (elementos.Count == NUMERO_MAXIMO_ELEMENTOS)
                            {
                                continue;
                            }
                            // Slots are assigned in first-seen order, as in the daily report, but
                            // each one is stored as its column name.
                            elementos.Add(elemento.Elemento.Descricao, "Elemento" + (elementos.Count + 1));
                        }
                        newRow[(string)elementos[elemento.Elemento.Descricao]] = elemento.Valor;
                    }
                }
                else
                {
                    // A weighing with no analysis is marked as lacking one and is left out of the
                    // element columns.
                    newRow["Resultado"] = "S/ Análise";
                }

                tabela.Rows.Add(newRow);
                // Integer arithmetic, recomputed after every weighing, so the furnace's last
                // weighing sets the final figure. For example, 2 approved out of 3 gives 200 / 3 =
                // 66. The divisor is at least 1 because it is incremented earlier in the loop.
                tabelaBase.Rows.Find(pesagem.CorridaPesagem.FornoCorrida.AutoId)["PercentualAcerto"] = totAprovados * 100 / contador;
            }

            // Only the result and furnace tables are returned; this report carries no logo table.
            relProducao.Tables.Add(tabela);
            relProducao.Tables.Add(tabelaBase);

            return relProducao;
        }
    }
}
