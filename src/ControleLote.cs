/*
 * Server-side production-lot logic: opening lots, listing heats or lots that may go into a lot or
 * a variant, moving heats and weighings into lots, transferring balance between lots, and posting
 * or removing stock movements for sales documents. Every method creates fresh entity and
 * collection objects on the inherited persistence broker `telosPb`. The configuration of the
 * session's current company (`EmpresaCorrente`) decides whether chemistry is checked and which
 * stock document types are posted. Methods that write several records open a transaction on the
 * broker, commit at the end and roll back on any exception. The listing methods return a
 * schema-bearing XML string, or "" when nothing qualifies.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.IO;
using System.Xml;
using Telos.Collections;
using Telos.Server;
using Telos.Server.Persistence;
using Telos.Server.Control;
using Telos.Server.Persistence.Sql;
using Telos.Context;

using PelsaZa.SGE;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;
using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Siderurgia.ControleSv;


namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    /// <summary>
    /// Holds no state of its own besides the broker received through the base constructor, so
    /// instances can be created per call; public helpers such as `CalcularFaixasLote` and
    /// `GerarEstoqueProducao` also run inside the transactions opened by `InserirCorridas`, because
    /// they share that broker.
    /// </summary>
    public class ControleLote : TelosControlSv
    { 
        /// <summary>
        /// Message package passed to `Thread.Exception.Raise` with a message number (1, 2, 3, 4 and
        /// 6 are used below); `FullDescription` is then thrown as the text of a plain `Exception`.
        /// </summary>
        private const string PACOTE_MENSAGENS_ERRO = @"ControleLote";  

        #region Construtor
        /// <summary>
        /// The broker given here is the `telosPb` used by every method, so all objects created by
        /// one instance share its connection and any transaction open on it.
        /// </summary>
        public ControleLote(TelosPersistenceBroker pb) : base(pb) { }
        #endregion

        #region "Autorizar Lote de Produção"
        /// <summary>
        /// Opens a production lot. It loads the lot, records the current responsible user and
        /// today's date, and sets `StatusLote` to true, which is what `LoteFechado` reads as
        /// "open". A failed load or update rolls the transaction back.
        /// </summary>
        public void AutorizarLote(int idLoteProducao)
        {
            telosPb.BeginTransaction();
            try
            {
                LoteProducao loteProducao = new LoteProducao(telosPb);
                ControleResponsavel controleResponsavel = new ControleResponsavel(telosPb);
                loteProducao.Load(idLoteProducao);
                loteProducao.Edit();
                // The cast requires `ResponsavelCorrente` to be a `Responsavel`; any other type
                // throws `InvalidCastException`, which the catch turns into a rollback.
                loteProducao.ResponsavelAbertura = (Responsavel)controleResponsavel.ResponsavelCorrente;
                // `.Date` drops the time part, so the stored opening date is midnight of the
                // current day.
                loteProducao.DataAbertura = DateTime.Now.Date;
                loteProducao.StatusLote = true;
                loteProducao.Update();
                telosPb.Transaction.Commit();
            }
            catch
            {
                telosPb.Transaction.RollBack();
                // A bare `throw` rethrows the original exception with its stack trace, unlike most
                // methods below, which wrap the message in a new `Exception`.
                throw;
            }
        }
        #endregion

        #region "Recupera Faixas Lote"
        /// <summary>
        /// Loads the lot only to reach its material, then returns the ranges defined for that
        /// material. The collection is returned even when empty, so callers must check
        /// `HasObjects`, as `RecuperarCorridasTransferencia` does.
        /// </summary>
        public FaixasMaterial RecuperarFaixasLote(int idLote)
        {
            LoteProducao loteProducao = new LoteProducao(telosPb);
            FaixasMaterial faixasLote = new FaixasMaterial(telosPb);
            loteProducao.Load(idLote);
            faixasLote.FilterByMaterialFaixaLote(loteProducao.MaterialLote);
            faixasLote.LoadSet();
            return faixasLote;
        }
        #endregion

        #region "Recupera Faixas Variante"
        /// <summary>
        /// Same pattern as `RecuperarFaixasLote`, but the ranges come from a variant.
        /// `RecuperarCorridasVariante` and `RecuperarLotesVariante` throw message 4 when the result
        /// is empty.
        /// </summary>
        public FaixasVariante RecuperarFaixasVariante(int idVariante)
        {
            Variante variante = new Variante(telosPb);
            FaixasVariante faixasVariante = new FaixasVariante(telosPb);
            variante.Load(idVariante);
            faixasVariante.FilterByVarianteFaixa(variante);
            faixasVariante.LoadSet();
            return faixasVariante;
        }
        #endregion

        #region "Recupera Corridas Para Lote Transferência"
        /// <summary>
        /// Lists the heats that can be moved into lot `idLoteProducao`. It reads the heat-lot links
        /// of the origin lot, or of the configured default lot when `idLoteOrigem` is 0, keeping
        /// only links with requested quantity above 0 and, if given, heats within the date bounds.
        /// When the configuration requires a reference analysis, each heat's valid analysed
        /// elements must fall inside the destination lot's fixed ranges, or the material's ranges
        /// when the lot has none. Each accepted link becomes a row (`Corrida` = heat key, `Saldo` =
        /// requested quantity), and the result is XML with schema.
        /// </summary>
        public string RecuperarCorridasTransferencia(int idLoteProducao, int idLoteOrigem, DateTime dataInicial, DateTime dataFinal)
        {
            // Becomes true once any row is added; the method uses it to return "" without
            // serializing.
            bool Adiciona = false;
            ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
            // The session custom value must be a `Hashtable` holding `EmpresaCorrente`; a missing
            // key gives null, and `ToString()` on it throws `NullReferenceException`.
            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load();

            DataRow linha;
            DataSet CorridasDataSet = new DataSet();
            DataTable Tabela = new DataTable("CorridasPossiveis");
            Tabela.Columns.Add("Corrida", System.Type.GetType("System.String"));
            Tabela.Columns.Add("Saldo", System.Type.GetType("System.Decimal"));
            // With `Corrida` as primary key, `Rows.Add` throws `ConstraintException` if the same
            // heat key is added twice.
            Tabela.PrimaryKey = new DataColumn[] { Tabela.Columns["Corrida"] };

            LoteProducao lote = new LoteProducao(telosPb);
            lote.Load(idLoteProducao);

            CorridasLotes CorridasLote = new CorridasLotes(telosPb);
            Corridas Corridas = new Corridas(telosPb);
            // `DateTime.MinValue` means "no bound". The heat date filter reaches the link query
            // only when at least one bound was given; otherwise heats of every date in the lot are
            // considered.
            bool flag = false;
            if (dataInicial != DateTime.MinValue)
            {
                Corridas.FilterByDataCorrida(">=", dataInicial);
                flag = true;
            }
            if (dataFinal != DateTime.MinValue)
            {
                Corridas.FilterByDataCorrida("<=", dataFinal);
                flag = true;
            }
            if (flag)
            {
                Corridas.LoadSet();
                CorridasLote.FilterByCorridaCorridaLote(Corridas);
            }
            // An origin of 0 selects the configured default lot (`LotePadrao`) as the source of
            // heats.
            if (idLoteOrigem == 0)
            {
                CorridasLote.FilterByLoteCorridaLote ( confProducao.LotePadrao);
            }
            else
            {
                LoteProducao loteOrig = new LoteProducao(telosPb);
                loteOrig.Load(idLoteOrigem);
                
                // A transfer needs origin and destination lots of the same material, compared by
                // material `AutoId`; a mismatch raises message 1 of "c-ProducaoSv" and aborts the
                // listing.
                if (loteOrig.MaterialLote.AutoId == lote.MaterialLote.AutoId)
                {
                    CorridasLote.FilterByLoteCorridaLote(loteOrig);
                }
                else
                {
                    Thread.Exception.Raise(@"c-ProducaoSv", 1, "Por favor, forneça Lotes que sejam de Produtos Iguais");
                    throw new Exception(Thread.Exception.FullDescription);
                }
            }
            // Drops links whose requested quantity is 0 or negative, so heats already fully drawn
            // from the source lot are not offered.
            CorridasLote.FilterByQuantidadeSolicitada(">", 0);
            CorridasLote.LoadSet();
            FaixasFixasLote faixaFixLote = new FaixasFixasLote(telosPb);
            faixaFixLote.FilterByLoteFaixaFixa(lote);
            faixaFixLote.LoadSet();
            // "FL" means the lot's own fixed ranges are used; "FM" means the material ranges are
            // used. The loop below chooses the element type to cast to from this flag.
            string tipoFaixa = "FL";
            Telos.Server.Persistence.TelosPersistentCollection faixasLote;
            // The lot's fixed ranges take precedence; the material's ranges are only a fallback
            // when the lot defines none.
            if (!faixaFixLote.HasObjects)
            {
                faixasLote = new FaixasMaterial(telosPb);
                faixasLote = RecuperarFaixasLote(idLoteProducao);
                tipoFaixa = "FM";
            }
            else
            {
                faixasLote = new FaixasFixasLote(telosPb);
                faixasLote = faixaFixLote;
            }
            // Without ranges no heat could pass the chemistry check, so the method raises message
            // 2 instead of returning an empty list.
            if (!faixasLote.HasObjects)
            {
                Thread.Exception.Raise("c-ProducaoSv", 2, "Para que Haja possibilidade de referência com Análise Quimica, o Lote, ou o Material do Lote deve conter Faixas");
                throw new Exception(Thread.Exception.FullDescription);
            }
            // Both collections are reused for every heat; the `Clear()` calls before each filter
            // keep the previous heat's filters and rows from leaking into the next query.
            AnalisesQuimicas analisequimica = new AnalisesQuimicas(telosPb);
            ElementosAnalisadosGusa elementoResultado = new ElementosAnalisadosGusa(telosPb);
            bool Valida = false;
            // Para cada Corrida do Lote pesquisado busca a Analise Referência e valida as faixas
            foreach (CorridaLote cl in CorridasLote)
            {
                // Each heat starts unchecked, so it never inherits the previous heat's result.
                Valida = false;
                // With reference analysis switched off, every link is listed without looking at
                // chemistry (see the else branch).
                if (confProducao.AnaliseReferencia)
                {
                    analisequimica.Clear();
                    analisequimica.FilterByCorridaAnalise(cl.CorridaCorridaLote);
                    analisequimica.LoadSet();
                    if (analisequimica.HasObjects)
                    {
                        elementoResultado.Clear();
                        // Only `CurrentObject`, the analysis the cursor is on after loading, is
                        // checked; other analyses of the same heat are ignored. A heat with no
                        // analysis, or with no valid elements, is never listed.
                        elementoResultado.FilterByAnaliseElemento(analisequimica.CurrentObject);
                        elementoResultado.FilterByValida(true);
                        elementoResultado.LoadSet();
                        if (elementoResultado.HasObjects)
                        {
                            // For each analysed element, the first range with the same element
                            // code decides `Valida`, and an element with no matching range leaves
                            // `Valida` unchanged. Example: elements C (in range) then Si (no
                            // range) gives true, then true, so the heat is accepted. If Si comes
                            // first, `Valida` is still false from the reset and the heat is
                            // rejected.
                            foreach (ElementoAnalisadoGusa el in elementoResultado)
                            {
                                // Puts the range collection back on its first object before
                                // scanning it again for the next element.
                                faixasLote.MoveFirst();
                                if (tipoFaixa == "FM")
                                {
                                    foreach (FaixaMaterial faixa in faixasLote)
                                    {
                                        if (el.Elemento.Codigo == faixa.ElementoFaixaLote.Codigo)
                                        {
                                            // Both bounds are inclusive: with minimum 3.5 and
                                            // maximum 4.5, a value of 4.5 passes and 4.51 fails.
                                            if (el.Valor >= faixa.Minimo && el.Valor <= faixa.Maximo)
                                            {
                                                Valida = true;
                                                break;
                                            }
                                            else
                                            {
                                                Valida = false;
                                                break;
                                            }
                                        }
                                    }
                                    // The first element that fails, or that leaves `Valida` false,
                                    // stops the scan of this heat's elements.
                                    if (!Valida)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    foreach (FaixaFixaLote faixa in faixasLote)
                                    {
                                        if (el.Elemento.Codigo == faixa.ElementoQuimico.Codigo)
                                        {
                                            // Fixed lot ranges expose the lower bound as `Minima`,
                                            // while material ranges use `Minimo`; the bounds are
                                            // inclusive as in the material branch.
                                            if (el.Valor >= faixa.Minima && el.Valor <= faixa.Maximo)
                                            {
                                                Valida = true;
                                                break;
                                            }
                                            else
                                            {
                                                Valida = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (!Valida)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (Valida)
                            {
                                Adiciona = true;
                                linha = Tabela.NewRow();
                                linha["Corrida"] = cl.CorridaCorridaLote.EKey;
                                // The offered balance is what the source lot still holds of this
                                // heat, not the heat's own overall balance.
                                linha["Saldo"] = cl.QuantidadeSolicitada;
                                Tabela.Rows.Add(linha);
                            }
                        }
                    }
                }
                else
                {
                    Adiciona = true;
                    linha = Tabela.NewRow();
                    linha["Corrida"] = cl.CorridaCorridaLote.EKey;
                    linha["Saldo"] = cl.QuantidadeSolicitada;
                    Tabela.Rows.Add(linha);
                }
            }
            CorridasDataSet.Tables.Add(Tabela);
            // An empty list returns "" rather than an XML document with no rows.
            if (!Adiciona)
            {
                return "";
            }
            else
            {
                StringBuilder xml = new StringBuilder();
                // `WriteSchema` embeds the table schema so a reader can rebuild typed columns with
                // `XmlReadMode.ReadSchema`.
                CorridasDataSet.WriteXml(new StringWriter(xml), XmlWriteMode.WriteSchema);
                string Resultado = Tabela.Rows.Count > 0 ? xml.ToString() : "";
                return Resultado;
            }
        }
        #endregion

        #region "Recupera Corridas Para Variante Classificação"
        /// <summary>
        /// Lists the current company's heats with `SaldoALancar` above 0, optionally within date
        /// bounds. When reference analysis is required, a heat needs an analysis. If `variante` is
        /// given, the heat must also share at least one element with the variant's ranges and have
        /// no shared element outside them. Rows hold the heat key and `SaldoALancar`; the result is
        /// XML with schema, or "" when no heat qualified.
        /// </summary>
        public string RecuperarCorridasVariante(Variante variante, DateTime dataInicial, DateTime dataFinal)
        {
            DataSet CorridasDataSet = new DataSet();
            DataRow linha;
            DataTable Tabela = new DataTable("CorridasPossiveis");
            Tabela.Columns.Add("CorridaOrigem", System.Type.GetType("System.String"));
            Tabela.Columns.Add("SaldoCorrida", System.Type.GetType("System.Decimal"));
            Tabela.PrimaryKey = new DataColumn[] { Tabela.Columns["Corrida"] };

            Corridas Corridas = new Corridas(telosPb);
            Corridas.FilterByEmpresaCorrida(((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
            Corridas.FilterBySaldoALancar(">", 0);

            if (dataInicial != DateTime.MinValue)
            {
                Corridas.FilterByDataCorrida(">=", dataInicial);
            }
            if (dataFinal != DateTime.MinValue)
            {
                Corridas.FilterByDataCorrida("<=", dataFinal);
            }

            // All heats are loaded once; analyses are then queried separately for each heat inside
            // the loop.
            Corridas.LoadSet();
            FaixasVariante faixaVariante = null;
            // A null variant skips the range checks. A variant without ranges raises message 4,
            // because nothing could be compared against it.
            if (variante != null)
            {
                faixaVariante = RecuperarFaixasVariante(variante.AutoID);
                if (!faixaVariante.HasObjects)
                {
                    Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 4);
                    throw new Exception(Thread.Exception.FullDescription);
                }
            }

            // Obter Configurações de Produção
            ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load ();

            bool Adiciona = false;
            bool comparadorDeElementos;
            foreach (Corrida corrida in Corridas)
            {
                // Each heat starts as accepted. `comparadorDeElementos` records whether any
                // element matched a variant range; if none matched, the heat is left out even
                // though nothing failed.
                Adiciona = true;
                comparadorDeElementos = false;
                if (confProducao.AnaliseReferencia)
                {
                    AnalisesQuimicas analise = new AnalisesQuimicas(telosPb);
                    analise.FilterByCorridaAnalise(corrida);
                    // Analyses are sorted by date, and only the one under the cursor after loading
                    // (`CurrentObject`) is compared.
                    analise.SortByData(true);
                    analise.LoadSet();
                    if (analise.HasObjects)
                    {
                        ElementosAnalisadosGusa elemento = new ElementosAnalisadosGusa(telosPb);
                        elemento.FilterByAnaliseElemento(analise.CurrentObject);
                        elemento.FilterByValida(true);
                        elemento.LoadSet();
                        
                        if (variante != null)      // se for diferente de null é pq foi informada uma variante como parametro ao metodo
                        {
                            if (faixaVariante.HasObjects)
                            {
                                faixaVariante.MoveFirst();
                            }
                            // For every variant range, all valid elements are scanned; a matching
                            // element outside the range rejects the heat and ends both loops.
                            foreach (FaixaVariante faixa in faixaVariante)
                            {
                                if (elemento.HasObjects)
                                {
                                    elemento.MoveFirst();
                                }
                                foreach (ElementoAnalisadoGusa el in elemento)
                                {
                                    if (el.Elemento.Codigo == faixa.ElementoFaixaVariante.Codigo)
                                    {
                                        comparadorDeElementos = true;

                                        // A value equal to `Minimo` or `Maximo` passes here.
                                        // Example: with range 3.0 to 4.0, values 3.0 and 4.0 pass
                                        // and 4.01 rejects the heat.
                                        if (el.Valor < faixa.Minimo || el.Valor > faixa.Maximo)
                                        {
                                            Adiciona = false;
                                            break;
                                        }
                                    }
                                }
                                if (!Adiciona)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            comparadorDeElementos = true;
                        }

                        // Needs both no failing element and at least one matched element; with a
                        // null variant the match flag is forced true, so any heat with an analysis
                        // is listed.
                        if (Adiciona)
                        {
                            if (comparadorDeElementos)
                            {
                                linha = Tabela.NewRow();
                                linha["CorridaOrigem"] = corrida.EKey;
                                linha["SaldoCorrida"] = corrida.SaldoALancar;
                                Tabela.Rows.Add(linha);
                            }
                        }
                    }
                }
                else
                {
                    // With reference analysis off, every loaded heat is listed, whether or not it
                    // has an analysis.
                    linha = Tabela.NewRow();
                    linha["CorridaOrigem"] = corrida.EKey;
                    linha["SaldoCorrida"] = corrida.SaldoALancar;
                    Tabela.Rows.Add(linha);
                }
            }

          
            CorridasDataSet.Tables.Add(Tabela);
            StringBuilder xml = new StringBuilder();
            CorridasDataSet.WriteXml(new StringWriter(xml), XmlWriteMode.WriteSchema);
            // The row count decides between XML and ""; no separate "added" flag is consulted in
            // this method.
            string Resultado = Tabela.Rows.Count > 0 ? xml.ToString() : "";
            return Resultado;


        }
        #endregion

        #region "Recupera Lotes Para Variante Classificação"
        /// <summary>
        /// Lists the current company's lots with `SaldodoLote` above 0 whose stored element
        /// averages (`FaixaLote.MediaElemento`, maintained by `CalcularFaixasLote`) fit the
        /// variant's ranges. A null variant lists every such lot. Rows hold the lot key and the
        /// balance rounded to two places; the result is XML with schema, or "".
        /// </summary>
        public string RecuperarLotesVariante(Variante variante)
        {
            bool comparadorDeElementos;
            bool Adiciona = false;
            DataSet LotesDataSet = new DataSet();
            DataRow linha;
            DataTable Tabela = new DataTable("LotesPossiveis");
            Tabela.Columns.Add("LoteOrigem", System.Type.GetType("System.String"));
            Tabela.Columns.Add("SaldoLote", System.Type.GetType("System.Decimal"));
            Tabela.PrimaryKey = new DataColumn[] { Tabela.Columns["Corrida"] };

            Empresa empresa = new Empresa(telosPb);
            empresa.Codigo = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            empresa.Load();

            LotesProducao Lotes = new LotesProducao(telosPb);
            // Lots with no remaining balance are excluded before any range comparison.
            Lotes.FilterBySaldodoLote(">", 0);
            Lotes.FilterByEmpresaLote(empresa);
            Lotes.LoadSet();
            FaixasVariante faixaVariante = null;
            if (variante != null)
            {
                faixaVariante = RecuperarFaixasVariante(variante.AutoID);
                if (!faixaVariante.HasObjects)
                {
                    Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 4);
                    throw new Exception(Thread.Exception.FullDescription);
                }
            }
            foreach (LoteProducao lote in Lotes)
            {
                Adiciona = true;
                comparadorDeElementos = false;
                // The lot's averaged ranges are loaded with one query per lot.
                FaixasLote faixa = new FaixasLote(telosPb);
                faixa.FilterByLoteFaixa(lote);
                faixa.LoadSet();
                // Compara Somente se houve erefrencia
                if (variante != null)
                {
                    if (faixaVariante.HasObjects)
                    {
                        faixaVariante.MoveFirst();
                    }
                    foreach (FaixaVariante faixaVA in faixaVariante)
                    {
                        if (faixa.HasObjects)
                        {
                            faixa.MoveFirst();
                        }
                        // As with heats, a lot must share at least one element with the variant
                        // and have no shared element out of range.
                        foreach (FaixaLote faixaL in faixa)
                        {
                            if (faixaL.ElementoQuimicoFaixaLote.Codigo == faixaVA.ElementoFaixaVariante.Codigo)
                            {
                                comparadorDeElementos = true;

                                // Here both bounds are exclusive: with range 3.0 to 4.0, an
                                // average of exactly 3.0 or 4.0 rejects the lot, while 3.01 and
                                // 3.99 pass.
                                if (faixaL.MediaElemento <= faixaVA.Minimo || faixaL.MediaElemento >= faixaVA.Maximo)
                                {
                                    Adiciona = false;
                                    break;
                                }
                            }
                        }
                        if (!Adiciona)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    comparadorDeElementos = true;
                }

                if (Adiciona)
                {
                    if (comparadorDeElementos)
                    {    
                        Adiciona = true;
                        linha = Tabela.NewRow();
                        linha["LoteOrigem"] = lote.EKey;
                        // `Math.Round(decimal, 2)` uses banker's rounding by default, so 10.125
                        // becomes 10.12 and 10.135 becomes 10.14.
                        linha["SaldoLote"] = Math.Round(lote.SaldodoLote, 2);
                        Tabela.Rows.Add(linha);
                    }
                }
            }
            LotesDataSet.Tables.Add(Tabela);
            if (Tabela.Rows.Count == 0)
            {
                return "";
            }
            else
            {
                StringBuilder xml = new StringBuilder();
                LotesDataSet.WriteXml(new StringWriter(xml), XmlWriteMode.WriteSchema);
                string Resultado = Tabela.Rows.Count > 0 ? xml.ToString() : "";
                return Resultado;
            }
        }
        #endregion

        #region "Método com controle de transação para atualizar Estoque Corrida, Faixas Lote, Atualiza Pesos do Bloco e do Lote, atulizar Saldo do Estoque
        /// <summary>
        /// Moves the selected heats into lot `idLote` inside one transaction. The rows (heat id in
        /// `Corrida`, amount in `QtdRetirar`) are read from the session value "Corridas que irão
        /// para o Lote". For each row it adds the amount to the heat-lot link and to a running lot
        /// weight that must stay within `PesoMaximo`. It then debits the default lot, reduces the
        /// heat's balance, posts stock movements and recalculates the ranges. Any failure rolls
        /// everything back and rethrows as message 1.
        /// </summary>
        public void InserirCorridas(int idLote)
        {
            telosPb.BeginTransaction();
            try
            {
                Empresa empresa = new Empresa(telosPb);
                empresa.Codigo = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                empresa.Load();

                LoteProducao lote = new LoteProducao(telosPb);
                lote.Load(idLote);

                ControleMovimentacaoProducao cmp = new ControleMovimentacaoProducao(telosPb);

                ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
                confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                confProducao.Load();

                CustosGruposProdutos custoProduto = new CustosGruposProdutos(telosPb);
                custoProduto.FilterByEmpresaCusto(empresa);
                custoProduto.FilterByGrupoMaterialCusto(lote.MaterialLote.Grupo);
                custoProduto.SortByDataVigente(true);
                // The insertion fails when the company has no cost record for the lot's material
                // group.
                custoProduto.LoadSet(true, 1);
                if (!custoProduto.HasObjects)
                    throw new Exception(@"Não Existe Custo Vigente para Este Grupo de Material");
                // The session must hold this key; if it is missing, `ToString()` on null throws,
                // and the catch converts that into a rollback and message 1.
                string TodasCorridas = ((System.Collections.Hashtable)Thread.Session.CustomValue)["Corridas que irão para o Lote"].ToString();
                decimal pesoLote = lote.PesoLote;

                DataSet CorridasSelecionadas = new DataSet();
                StringBuilder Nome = new StringBuilder();
                // DTDs are prohibited and no resolver is set, so the XML cannot pull in external
                // entities. `ReadSchema` rebuilds the columns from the embedded schema, and the
                // first table must have `Corrida` convertible to int and `QtdRetirar` convertible
                // to decimal.
                CorridasSelecionadas.ReadXml(XmlReader.Create(new StringReader(TodasCorridas), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }), XmlReadMode.ReadSchema);


                // These two objects are reused for every row; `Clear()` resets them before each
                // row is assigned and loaded.
                Corrida corrida = new Corrida(telosPb);
                CorridaLote corridaLote = new CorridaLote(telosPb);

                for (int i = 0; i < CorridasSelecionadas.Tables[0].Rows.Count; i++)
                {
                    corrida.Clear();
                    corrida.AutoId = Convert.ToInt32(CorridasSelecionadas.Tables[0].Rows[i]["Corrida"]);
                    corrida.Load();

                    corridaLote.Clear();
                    corridaLote.CorridaCorridaLote = corrida;
                    corridaLote.LoteCorridaLote = lote;

                    // An existing link has the amount added to its quantity rather than replaced,
                    // so inserting the same heat twice accumulates.
                    if (corridaLote.Exists())
                    {
                        corridaLote.Edit();
                        corridaLote.QuantidadeSolicitada += Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                    }
                    else
                    {
                        corridaLote.CreateNew();
                        corridaLote.CorridaCorridaLote = corrida;
                        corridaLote.LoteCorridaLote = lote;
                        corridaLote.QuantidadeSolicitada = Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                    }
                    // The link is saved before the weight check; when the maximum is exceeded, the
                    // rollback in the catch undoes it.
                    corridaLote.Update(true);
                    // Running total across rows. Example: `PesoLote` 20, `PesoMaximo` 30, rows of
                    // 6 and 5 give 26 (allowed) and then 31, which raises message 2 and rolls back
                    // both rows.
                    pesoLote += Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                    if (pesoLote <= lote.PesoMaximo)
                    {
                        // Only a heat that is linked to the default lot is debited there (link
                        // quantity, lot balance, transferred weight and an exit movement);
                        // otherwise only the heat's own balance is reduced below.
                        CorridaLote CorridaLoteOrigem = new CorridaLote(telosPb);
                        CorridaLoteOrigem.CorridaCorridaLote = corrida;
                        CorridaLoteOrigem.LoteCorridaLote = confProducao.LotePadrao;
                        if (CorridaLoteOrigem.Exists())
                        {
                            CorridaLoteOrigem.Edit();
                            CorridaLoteOrigem.QuantidadeSolicitada -= Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                            CorridaLoteOrigem.Update(true);

                            confProducao.LotePadrao.Edit();
                            // The default lot loses the amount from its balance and records the
                            // same amount as transferred, so balance plus transferred stays
                            // constant for it.
                            confProducao.LotePadrao.SaldodoLote -= Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                            confProducao.LotePadrao.PesoTransferidoLotes += Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                            confProducao.LotePadrao.Update(true);
                            GerarSaidaPASC(CorridaLoteOrigem, Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]));
                        }
                        RetirarSaldoCorrida(corrida, Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]));
                        // Posts the transfer-entry movement for the target link, which by now
                        // carries the accumulated quantity.
                        GerarEstoqueProducao(corridaLote);
                        if (confProducao.AnaliseReferencia)
                        {
                            // Range averaging runs only when chemistry is enforced; otherwise the
                            // lot's `FaixaLote` records are left unchanged.
                            CalcularFaixasLote(lote, corridaLote);
                        }

                    }
                    else
                    {
                        Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 2);
                        throw new Exception(Thread.Exception.FullDescription);
                    }
                }

                lote.Edit();
                lote.PesoLote = pesoLote;
                // The balance is derived rather than accumulated. Example: weight 26, shipped 4,
                // transferred to other lots 2 gives a balance of 20.
                lote.SaldodoLote = lote.PesoLote - lote.PesoExpedido - lote.PesoTransferidoLotes;
                lote.Update(true);

                telosPb.Transaction.Commit();
            }
            catch (Exception e)
            {
                telosPb.Transaction.RollBack();
                // The original exception type and stack are replaced by a new `Exception` that
                // carries only message 1 with the original text.
                Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 1, e.Message);
                throw new Exception(Thread.Exception.FullDescription);
            }

        }
        #endregion

        #region "Atualiza Saldo da Corrida"
        /// <summary>
        /// Subtracts the withdrawn quantity from the heat's `SaldoALancar` and saves it. There is
        /// no lower-bound check, so the balance can go negative if callers pass more than remains.
        /// </summary>
        private void RetirarSaldoCorrida(Corrida corrida, decimal QtdRetirada)
        {
            ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load();

            CorridaLote corridalote = new CorridaLote(telosPb);
            ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);
            corrida.Edit();

            corrida.SaldoALancar -= QtdRetirada;

            corrida.Update(true);
         }  
        #endregion
        #region "Métodos de Gerenciamento das Análises Químicas do Lote"
        /// <summary>
        /// Updates the lot's per-element record for every valid element of the heat's analyses. The
        /// average `MediaElemento` is weighted by `lot.SaldodoLote` against the link's requested
        /// quantity and rounded to 3 places. `MaximoLote` and `MinimoLote` are the maximum and
        /// minimum valid values of that element across all analyses of all heats linked to the lot.
        /// </summary>
        public void CalcularFaixasLote(LoteProducao lote, CorridaLote corridalote)
        {
            // Holds the ids of the heats linked to the lot; 100 is only the initial capacity.
            TelosArrayList corridas = new TelosArrayList(100);
            AnalisesQuimicas analises = new AnalisesQuimicas(telosPb);
            ElementosAnalisadosGusa elementosAnalisados = new ElementosAnalisadosGusa(telosPb);
            CorridasLotes corridasLote = new CorridasLotes(telosPb);
            AnalisesQuimicas analisesEnviadas = new AnalisesQuimicas(telosPb);
            FaixaLote faixaLote = new FaixaLote(telosPb);

            analisesEnviadas.FilterByCorridaAnalise(corridalote.CorridaCorridaLote);
            analisesEnviadas.LoadSet();

            ElementosAnalisadosGusa elementosEnviados = new ElementosAnalisadosGusa(telosPb);
            // Covers every analysis of the heat, so an element analysed twice is processed twice
            // and adjusts the average once per occurrence.
            elementosEnviados.FilterByAnaliseElemento(analisesEnviadas);
            elementosEnviados.FilterByValida(true);
            elementosEnviados.SortByElemento();
            elementosEnviados.LoadSet();
            decimal PesoLote = decimal.Round(lote.SaldodoLote, 4);
            decimal mediaElementoAtual = 0;
            decimal PesoSolicitadoCorrida = decimal.Round(corridalote.QuantidadeSolicitada, 4);
            decimal ValorAnaliseCorrida = 0;
            foreach (ElementoAnalisadoGusa el in elementosEnviados)
            {
                ValorAnaliseCorrida = decimal.Round(el.Valor, 4);
                faixaLote.Clear();
                faixaLote.LoteFaixa = lote;
                faixaLote.ElementoQuimicoFaixaLote = (ElementoQuimico)el.Elemento;
                if (faixaLote.Exists())
                {
                    mediaElementoAtual = decimal.Round(faixaLote.MediaElemento, 4);
                    faixaLote.Edit();
                    // Example: lot weight 100 with average 4.0, heat quantity 20 with value 4.6
                    // gives (400 + 92) / 120 = 4.1. A combined weight of 0 throws
                    // `DivideByZeroException`.
                    faixaLote.MediaElemento = Math.Round(((PesoLote * mediaElementoAtual) + (PesoSolicitadoCorrida * ValorAnaliseCorrida)) / (PesoLote + PesoSolicitadoCorrida), 3);
                }
                else
                {
                    faixaLote.CreateNew();
                    // The first value for an element is stored as it is, without the 4-place
                    // rounding applied to values that are averaged.
                    faixaLote.MediaElemento = el.Valor;
                }
                // The link list is reloaded for each element and includes the link the caller just
                // saved in the same transaction, so the new heat counts in the minimum and
                // maximum.
                corridasLote.Clear();
                corridasLote.FilterByLoteCorridaLote(lote);
                corridasLote.LoadSet();
                corridas.Clear();
                foreach (CorridaLote cl in corridasLote)
                {
                    corridas.Add(cl.CorridaCorridaLote.AutoId);
                }

                analises.Clear();
                analises.FilterByCorridaAnalise(corridas);
                analises.LoadSet();

                elementosAnalisados.Clear();
                elementosAnalisados.SelectElemento();
                elementosAnalisados.FilterByElemento(el.Elemento);
                // Computes the MAX and MIN of `Valor`, grouped by element and limited to this
                // element, so the loaded set holds a single aggregate row read through
                // `CurrentObject`.
                elementosAnalisados.TelosSelect(ElementoAnalisadoGusa.Valor_Name, TELOS_AGGREGATE_TYPE.MAX, false, "ValorMaximo");
                elementosAnalisados.TelosSelect(ElementoAnalisadoGusa.Valor_Name, TELOS_AGGREGATE_TYPE.MIN, false, "ValorMinimo");
                elementosAnalisados.FilterByAnaliseElemento(analises);
                elementosAnalisados.FilterByValida(true);
                elementosAnalisados.TelosGroupBy(ElementoAnalisadoGusa.Elemento_Name);
                elementosAnalisados.LoadSet();
                // The aggregates are unboxed straight to decimal, so the stored values must come
                // back as decimal.
                faixaLote.MaximoLote = (decimal)elementosAnalisados.CurrentObject.GetSProperty("ValorMaximo");

                faixaLote.MinimoLote = (decimal)elementosAnalisados.CurrentObject.GetSProperty("ValorMinimo");
                faixaLote.Update();
            }

        }
        #endregion
        #region "Atualiza Estoque Corrida"
        /// <summary>
        /// Posts the movement for the link using the configuration's transfer-entry document type.
        /// </summary>
        public void GerarEstoqueProducao(CorridaLote corridalote)
        {
            ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);
            ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load();


            cep.AtualizarMovimento(corridalote, confProducao.DocEntradaTransferencia);
        }
        /// <summary>
        /// Posts the exit from the source link for the explicit quantity using the transfer-exit
        /// document type; `InserirCorridas` calls it for the default lot's link.
        /// </summary>
        public void GerarSaidaPASC(CorridaLote corridalote, decimal Quantidade)
        {
            ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);
            ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load();

            cep.AtualizarMovimento(corridalote, confProducao.DocSaidaTransferencia, Quantidade);
        }
        #endregion
        #region "Verifica se o Lote está fechado"
        /// <summary>
        /// A lot is closed when `StatusLote` is false; `AutorizarLote` sets it to true and
        /// `TransferirSaldoLote` sets it to false when the lot becomes full. An unknown id raises
        /// message 3.
        /// </summary>
        public bool LoteFechado(int idLote)
        {
            LoteProducao lote = new LoteProducao(telosPb);
            if (lote.Exists(idLote))
            {
                return !lote.StatusLote;
            }
            else
            {
                Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 3, "");
                throw new Exception(Thread.Exception.FullDescription);
            }
        }
        #endregion
        #region "Retorna Produto do Lote"
        /// <summary>
        /// Returns the id of the lot's material, or raises message 3 when the lot does not exist.
        /// </summary>
        public int LeProdutoLote(int idLote)
        {
            LoteProducao lote = new LoteProducao(telosPb);
            if (lote.Exists(idLote))
            {
                return lote.MaterialLote.AutoId;
            }
            else
            {
                Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 3, "");
                throw new Exception(Thread.Exception.FullDescription);
            }

        }
        #endregion
        #region "Retorna Almoxarifado do Lote"
        /// <summary>
        /// Returns the key of the lot's warehouse, or raises message 3 when the lot does not exist.
        /// </summary>
        public string LeAlmoxarifadoLote(int idLote)
        {
            LoteProducao lote = new LoteProducao(telosPb);
            if (lote.Exists(idLote))
            {
                return lote.AlmoxarifadoLote.EKey;
            }
            else
            {
                Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 3, "");
                throw new Exception(Thread.Exception.FullDescription);
            }
        }
        #endregion

        #region "Estoca Corrida"
        /// <summary>
        /// Stores the net weight of weighing `idPesagem` in its destination lot: the link quantity,
        /// `PesoLote` and `SaldodoLote` each grow by (gross − tare) / 1000, for example (25400 −
        /// 5400) / 1000 = 20. It can close the heat and then posts a finished-product entry. No
        /// transaction is opened, and errors are returned as their message, "" meaning success.
        /// </summary>
        public string EstocarCorrida(int idPesagem, long pesotara)
        {
            string Retorno = "";
            try
            {
                Empresa empresa = new Empresa(telosPb);
                empresa.Codigo = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                empresa.Load();

                PesagemCorrida PesagemFinal = new PesagemCorrida(telosPb);
                ControleMovimentacaoProducao cmp = new ControleMovimentacaoProducao(telosPb);

                ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);

                CustosGruposProdutos custoProduto = new CustosGruposProdutos(telosPb);

                LoteProducao lote = new LoteProducao(telosPb);

                PesagemFinal.Load(idPesagem);

                confProducao.EmpresaConfiguracao = empresa.Codigo;
                confProducao.Load();

                lote.Load(PesagemFinal.LoteDestino.AutoId);
                int lotePA = Convert.ToInt32(lote.SaldodoLote);
                CorridaLote corridaLote = new CorridaLote(telosPb);
                corridaLote.CorridaCorridaLote = PesagemFinal.CorridaPesagem;
                corridaLote.LoteCorridaLote = PesagemFinal.LoteDestino;
                // An existing link is edited and a new one created; either way the net weight is
                // added to `QuantidadeSolicitada` rather than assigned.
                if (corridaLote.Exists())
                {
                    corridaLote.Edit();
                }
                else
                {
                    corridaLote.CreateNew();
                }
                corridaLote.CorridaCorridaLote = PesagemFinal.CorridaPesagem;
                corridaLote.LoteCorridaLote = PesagemFinal.LoteDestino;
                corridaLote.QuantidadeSolicitada += Convert.ToDecimal(PesagemFinal.PesoBruto - pesotara) / 1000;
                corridaLote.Update(true);

                lote.Edit();
                lote.PesoLote += Convert.ToDecimal(PesagemFinal.PesoBruto - pesotara) / 1000;
                lote.SaldodoLote += Convert.ToDecimal(PesagemFinal.PesoBruto - pesotara) / 1000;
                lote.Update(true);
                // Read from the thread's custom values, not the session's. A missing key unboxes
                // null to bool and throws; the catch then returns that message, after the link and
                // lot updates were already saved.
                bool fecharCorrida = (bool)((System.Collections.Hashtable)Thread.CustomValue)["FecharCorrida"];

                // Fechar Corrida
                if (fecharCorrida)
                {
                    corridaLote.CorridaCorridaLote.Edit();
                    // "F" marks the heat as closed; it is set only when the caller asked for it.
                    corridaLote.CorridaCorridaLote.StatusCorrida = "F";
                    corridaLote.CorridaCorridaLote.Update(true);
                }

                ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);
                cep.AtualizarMovimento(corridaLote, confProducao.DocEntradaProdutoAcabado);
            }
            catch (Exception e)
            {
                Retorno = e.Message;
            }
            return Retorno;
        }
        #endregion

        #region "Excluir Corrida: Deleta correspondente da CorridaLote, retira as referencias de CorridaLote na Tabela Documentos Estoque Produção, excluir Corrida"
        /// <summary>
        /// Handles a heat's lot links before deletion. More than one link means the heat was
        /// transferred, which raises message 3 of "FrmCorrida". A single link whose quantity is not
        /// 0 means weighings remain and is refused the same way. A single empty link has its stock
        /// documents detached and is then deleted. With no links the method changes nothing.
        /// </summary>
        public void ExcluirCorrida(Corrida corrida)
        {
            ConfiguracaoProducao config = new ConfiguracaoProducao(telosPb);
            config.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            config.Load();

            DocumentosEstoqueProducao documentos = new DocumentosEstoqueProducao(telosPb);
            CorridasLotes cl = new CorridasLotes(telosPb);

            cl.FilterByCorridaCorridaLote(corrida);
            cl.LoadSet();
            if (cl.HasObjects)
            {
                if (cl.ObjectsCount > 1)
                {
                    Thread.Exception.Raise("FrmCorrida", 3, "Não é possivel excluir esta corrida. Esta corrida já foi transferida para um Lote Classificado");
                    throw new Exception(Thread.Exception.FullDescription);
                }
                else
                {
                    if (cl.CurrentObject.QuantidadeSolicitada == 0)
                    {
                        documentos.FilterByCorridaLoteDocumento(cl.CurrentObject);
                        documentos.LoadSet();
                        // The documents are kept but their reference to the link is cleared, so no
                        // document still points at the link being deleted.
                        foreach (DocumentoEstoqueProducao docSaida in documentos)
                        {
                            docSaida.Edit();
                            docSaida.CorridaLoteDocumento = null;
                            docSaida.Update();
                        }
                        cl.CurrentObject.Delete();
                    }
                    else
                    {
                        Thread.Exception.Raise("FrmCorrida", 3, "Não é possivel excluir esta corrida. Esta corrida ainda possui pesagens. Apague estas pesagens.");
                        throw new Exception(Thread.Exception.FullDescription);
                    }
                }
            }
        }
        #endregion
        #region "Retira Pesagem"
        /// <summary>
        /// Reverses a weighing inside a transaction, but only while the heat's total net weight
        /// equals its `SaldoALancar`, that is, while none of it has been moved elsewhere. The net
        /// weight / 1000 is subtracted from the heat, the link and the lot, the weighing count is
        /// decremented, the stock movement is refreshed and the weighing is deleted. It returns
        /// true; any failure rolls back and rethrows the message only.
        /// </summary>
        public bool RetiraPesagem(int idPesagem)
        {
            telosPb.BeginTransaction();
            try
            {
                Empresa empresa = new Empresa(telosPb);
                PesagemCorrida PesagemFinal = new PesagemCorrida(telosPb);
                CorridaLote corridaLote = new CorridaLote(telosPb);
                ControleMovimentacaoProducao cmp = new ControleMovimentacaoProducao(telosPb);

                ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
                CustosGruposProdutos custoProduto = new CustosGruposProdutos(telosPb);

                empresa.Codigo = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                empresa.Load();

                confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                confProducao.Load();

                PesagemFinal.Load(idPesagem);

                corridaLote.LoteCorridaLote = PesagemFinal.LoteDestino;
                corridaLote.CorridaCorridaLote = PesagemFinal.CorridaPesagem;
                corridaLote.Load();

                // Example: total 20 and balance 20 allows the removal; a balance of 15 means 5 was
                // drawn elsewhere, so message 4 is raised.
                if (PesagemFinal.CorridaPesagem.TotalPesoLiquido == PesagemFinal.CorridaPesagem.SaldoALancar)
                {
                    PesagemFinal.CorridaPesagem.Edit();
                    PesagemFinal.CorridaPesagem.NumeroPesagens = PesagemFinal.CorridaPesagem.NumeroPesagens - 1;
                    PesagemFinal.CorridaPesagem.SaldoALancar -= Convert.ToDecimal(PesagemFinal.PesoLiquido) / 1000;
                    PesagemFinal.CorridaPesagem.TotalPesoLiquido -= Convert.ToDecimal(PesagemFinal.PesoLiquido) / 1000;
                    PesagemFinal.CorridaPesagem.Update(true);

                    corridaLote.Edit();
                    corridaLote.QuantidadeSolicitada -= Convert.ToDecimal(PesagemFinal.PesoLiquido) / 1000;
                    corridaLote.Update(true);

                    corridaLote.LoteCorridaLote.Edit();
                    corridaLote.LoteCorridaLote.PesoLote -= Convert.ToDecimal(PesagemFinal.PesoLiquido) / 1000;
                    corridaLote.LoteCorridaLote.SaldodoLote -= Convert.ToDecimal(PesagemFinal.PesoLiquido) / 1000;
                    corridaLote.LoteCorridaLote.Update(true);

                    ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);
                                        
                    confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                    confProducao.Load();

                    // Re-posts the finished-product entry for the link after its quantity was
                    // reduced.
                    cep.AtualizarMovimento(corridaLote, confProducao.DocEntradaProdutoAcabado);

                    PesagemFinal.Delete();
                }
                else
                {
                    Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 4, "Não é possivel retirar pesagem pois esta Corrida está anexada a outro lote");
                    throw new Exception(Thread.Exception.FullDescription);
                }

                telosPb.Transaction.Commit();
            }
            catch (Exception e)
            {
                telosPb.Transaction.RollBack();
                throw new Exception(e.Message);
            }
            return true;
        }
        #endregion

        #region "Retirar Saldo do Lote"
        /// <summary>
        /// Checks a ticket only when the configuration's `ControleSaldoLote` is "TPA": the ticket's
        /// net weight must be non-zero, and the lot balance must cover net / 1000 (balance 20
        /// against net 21000 fails). Failures are raised as message 1 and wrapped again with the
        /// "Erro ao Retirar Estoque do Lote: " prefix. In this method a passing check writes
        /// nothing.
        /// </summary>
        public void RetirarSaldoLote(TicketPA ticketpa)
        {
            try
            {
                ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
                confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                confProducao.Load();
                if (confProducao.ControleSaldoLote.Equals("TPA"))
                {
                    try
                    {
                        if (!ticketpa.PesoLiquido.Equals(0))
                        {
                            if (ticketpa.Lote.SaldodoLote < Convert.ToDecimal(ticketpa.PesoLiquido) / 1000)
                            {
                                throw new Exception("Peso atendido menor que peso líquido . Confira se a Pesagem Total deste Ticket foi realizada");
                            }
                        }
                        else
                        {
                            throw new Exception("O Ticket não possui peso Líquido. Confira se a Pesagem Total deste Ticket foi realizada");
                        }

                    }
                    catch (Exception te)
                    {
                        Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 1, te.Message);
                        throw new Exception(te.Message + " " + Thread.Exception.FullDescription);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao Retirar Estoque do Lote: " + e.Message);
            }
        }
        /// <summary>
        /// When `ControleSaldoLote` is "NFS", posts a finished-product exit for every lot
        /// attendance and then every heat attendance tied to the invoice's items. Errors are raised
        /// as message 1 and wrapped with the same prefix.
        /// </summary>
        public void RetirarSaldoLote(NotaFiscalSaida nfs)
        {
            try
            {
                AtendimentosLote atendimentosLote = new AtendimentosLote(telosPb);
                AtendimentosCorrida atendimentosCorrida = new AtendimentosCorrida(telosPb);
                ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
                ItensNFSProduto ItensNFS = new ItensNFSProduto(telosPb);
                ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);

                confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                confProducao.Load();

                confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
                confProducao.Load();
                if (confProducao.ControleSaldoLote.Equals("NFS"))
                {
                    try
                    {
                        // Obtém atendimento de Lote
                        ItensNFS.FilterByNFSItem(nfs);
                        // Both attendance queries filter on the invoice-items collection; the
                        // items themselves are never loaded here.
                        atendimentosCorrida.FilterByItemNFSAtendido(ItensNFS);
                        atendimentosLote.FilterByItemNFSAtendido(ItensNFS);
                        atendimentosCorrida.LoadSet();
                        atendimentosLote.LoadSet();
                        foreach (AtendimentoLote alote in atendimentosLote)
                        {
                            cep.AtualizarMovimento(alote, confProducao.DocSaidaProdutoAcabado);
                        }
                        foreach (AtendimentoCorrida acorrida in atendimentosCorrida)
                        {
                            cep.AtualizarMovimento(acorrida, confProducao.DocSaidaProdutoAcabado);
                        }
                    }
                    catch (Exception te)
                    {
                        Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 1, te.Message);
                        throw new Exception(te.Message + " " + Thread.Exception.FullDescription);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao Retirar Estoque do Lote: " + e.Message);
            }
        }
        #endregion
        #region "Recolocar Saldo do Lote"
        /// <summary>
        /// Mirror of the "NFS" branch of `RetirarSaldoLote`: for the invoice's lot and heat
        /// attendances it deletes the stock movements instead of posting them. Errors are raised as
        /// message 1 without the outer prefix.
        /// </summary>
        public void RecolocarSaldoLote(NotaFiscalSaida nfs)
        {
            AtendimentosLote atendimentosLote = new AtendimentosLote(telosPb);
            AtendimentosCorrida atendimentosCorrida = new AtendimentosCorrida(telosPb);
            ConfiguracaoProducao confProducao = new ConfiguracaoProducao(telosPb);
            ItensNFSProduto ItensNFS = new ItensNFSProduto(telosPb);
            ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);

            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load();

            confProducao.EmpresaConfiguracao = ((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString();
            confProducao.Load();
            if (confProducao.ControleSaldoLote.Equals("NFS"))
            {
                try
                {
                    // Obtém atendimento de Lote
                    ItensNFS.FilterByNFSItem(nfs);
                    atendimentosCorrida.FilterByItemNFSAtendido(ItensNFS);
                    atendimentosLote.FilterByItemNFSAtendido(ItensNFS);
                    atendimentosCorrida.LoadSet();
                    atendimentosLote.LoadSet();
                    foreach (AtendimentoLote alote in atendimentosLote)
                    {
                        cep.ExcluirMovimento(alote);
                    }
                    foreach (AtendimentoCorrida acorrida in atendimentosCorrida)
                    {
                        cep.ExcluirMovimento(acorrida);
                    }
                }
                catch (Exception te)
                {
                    Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 1, te.Message);
                    throw new Exception(te.Message + " " + Thread.Exception.FullDescription);
                }
            }
        }
        #endregion

        /// <summary>
        /// Moves heat quantities from one lot to another of the same material group inside a
        /// transaction; the rows (`Corrida`, `QtdRetirar`) come from `XMLCorridas`. With `quebra`
        /// as a loss fraction, quantity 10 and loss 0.02, the destination gains 9.8 while the
        /// origin link and balance lose 10. The origin posts exits of 9.8 and 0.2, and the
        /// destination posts an entry of 9.8 dated `Data`. It returns "" on success.
        /// </summary>
        public string TransferirSaldoLote(int idloteorigem, int idlotedestino, string XMLCorridas, decimal quebra, DateTime Data)
        {
            try
            {
                telosPb.BeginTransaction();
                ControlesGerais controle = new ControlesGerais (telosPb);
                ControleEstoqueProducao cep = new ControleEstoqueProducao(telosPb);

                LoteProducao LoteOrigem = new LoteProducao(telosPb);
                LoteOrigem.Load(idloteorigem);
                LoteProducao LoteDestino = new LoteProducao(telosPb);
                LoteDestino.Load(idlotedestino);
                // Lots of different material groups are rejected with message 6 before any row is
                // read.
                if (LoteOrigem.MaterialLote.Grupo.AutoId != LoteDestino.MaterialLote.Grupo.AutoId)
                {
                    Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 6, "Não é possível efetuar Tansferência. Os Lotes são de Grupo de Material Diferentes.");
                    throw new Exception(Thread.Exception.FullDescription);
                }
                DataSet CorridasSelecionadas = new DataSet();
                StringBuilder Nome = new StringBuilder();
                CorridasSelecionadas.ReadXml(XmlReader.Create(new StringReader(XMLCorridas), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }), XmlReadMode.ReadSchema);


                Corrida corrida = new Corrida(telosPb);
                CorridaLote corridaLote = new CorridaLote(telosPb);
                CorridaLote corridaLoteDestino = new CorridaLote(telosPb);
                decimal Quantidade = 0;
                decimal QuantidadeTotal = 0;
                for (int i = 0; i < CorridasSelecionadas.Tables[0].Rows.Count; i++)
                {
                    Quantidade = 0;
                    corrida.Clear();
                    corrida.AutoId = Convert.ToInt32(CorridasSelecionadas.Tables[0].Rows[i]["Corrida"]);
                    corrida.Load();

                    corridaLote.Clear();
                    corridaLote.CorridaCorridaLote = corrida;
                    corridaLote.LoteCorridaLote = LoteOrigem;

                    // A heat with no link to the origin lot is skipped without error, so its row
                    // has no effect.
                    if (corridaLote.Exists())
                    {
                        // Atualiza Saldo na CorridaLote (Reduz saldo do Lote Origem)
                        Quantidade = Convert.ToDecimal(CorridasSelecionadas.Tables[0].Rows[i]["QtdRetirar"]);
                        if (quebra != 0)
                        {
                            QuantidadeTotal = Quantidade - (Quantidade * quebra);
                        }
                        else
                        {
                            QuantidadeTotal = Quantidade;
                        }
                        corridaLoteDestino.Clear();
                        corridaLoteDestino.CorridaCorridaLote = corrida;
                        corridaLoteDestino.LoteCorridaLote = LoteDestino;
                        if (corridaLoteDestino.Exists())
                        {
                            corridaLoteDestino.Edit();
                        }
                        else
                        {
                            corridaLoteDestino.CreateNew();
                        }
                        corridaLoteDestino.CorridaCorridaLote = corrida;
                        corridaLoteDestino.LoteCorridaLote = LoteDestino;
                        corridaLoteDestino.QuantidadeSolicitada += QuantidadeTotal;
                        corridaLoteDestino.Update(true);


                        LoteDestino.Edit();
                        LoteDestino.PesoLote += QuantidadeTotal;
                        LoteDestino.SaldodoLote += QuantidadeTotal;
                        LoteDestino.Update(true);

                        // Checked after saving; exceeding `PesoMaximo` raises message 6, and the
                        // rollback undoes every row already moved.
                        if (LoteDestino.SaldodoLote > LoteDestino.PesoMaximo)
                        {
                            Thread.Exception.Raise(PACOTE_MENSAGENS_ERRO, 6, "A quantidade a ser transferida excede o peso máximo do Lote de Destino.");
                            throw new Exception(Thread.Exception.FullDescription);
                        }
                        // A destination filled exactly to `PesoMaximo` is closed by setting
                        // `StatusLote` to false.
                        if (LoteDestino.PesoMaximo == LoteDestino.SaldodoLote)
                        {
                            LoteDestino.Edit();
                            LoteDestino.StatusLote = false;
                            LoteDestino.Update(true);
                        }
                        
                        // Gera Entrada de Transferência no Lote Destino
                        cep.AtualizarMovimento(LoteDestino.AlmoxarifadoLote, LoteDestino.MaterialLote, controle.LeConfiguracaoProducao().DocEntradaTransferencia, QuantidadeTotal, Data);

                        corridaLote.Edit();
                        // The origin loses the full quantity, loss included, while the destination
                        // received only the net amount.
                        corridaLote.QuantidadeSolicitada -= Quantidade;
                        corridaLote.Update(true);

                        LoteOrigem.Edit();
                        LoteOrigem.PesoTransferidoLotes += Quantidade;
                        LoteOrigem.SaldodoLote -= Quantidade;
                        LoteOrigem.Update(true);

                        // Debita Lote Origem e existe Quebra Debita a Diferença 
                        cep.AtualizarMovimento(LoteOrigem.AlmoxarifadoLote, LoteOrigem.MaterialLote, controle.LeConfiguracaoProducao().DocSaidaTransferencia, QuantidadeTotal, Data);
                        if (quebra != 0)
                        {
                            // The loss portion gets its own exit movement, so the origin's total
                            // exits equal the full quantity.
                            cep.AtualizarMovimento(LoteOrigem.AlmoxarifadoLote, LoteOrigem.MaterialLote, controle.LeConfiguracaoProducao().DocSaidaTransferencia, Quantidade * quebra, Data);
                        }
                    }
                }
                telosPb.Transaction.Commit();
                return "";
            }
            catch (Exception e)
            {
                telosPb.Transaction.RollBack();
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the balance of an existing "PA" lot multiplied by 1000 (12.345 gives 12345). A
        /// non-positive id, a missing lot or a non-PA lot returns the initial value unchanged.
        /// </summary>
        public decimal ObterSaldoLote(int idLote)
        {
            decimal Retorno = 9999999;
            if (idLote > 0)
            {
                LoteProducao lote = new LoteProducao(telosPb);
                if (lote.Exists(idLote))
                {
                    if (lote.LotePA)
                    {
                        Retorno = lote.SaldodoLote * 1000;
                    }
                }
            }
            return Retorno;
        }

        /// <summary>
        /// For an existing "PA" lot, returns shipped weight minus quantity already transported,
        /// without scaling; all other cases return the same initial value as `ObterSaldoLote`.
        /// </summary>
        public decimal ObterSaldoATransportardoLote(int idLote)
        {
            decimal Retorno = 9999999;
            if (idLote > 0)
            {
                LoteProducao lote = new LoteProducao(telosPb);
                if (lote.Exists(idLote))
                {
                    if (lote.LotePA)
                    {
                        Retorno = lote.PesoExpedido - lote.QuantidadeTransportada;
                    }
                }
            }
            return Retorno;
        }

        /// <summary>
        /// Adds to or subtracts from the transported quantity of an existing "PA" lot and saves it;
        /// other ids are ignored silently, and no range check stops the total from going negative.
        /// </summary>
        public void AtualizarTransporte(int idLote, decimal Quantidade, bool Adicionar)
        {
            if (idLote > 0)
            {
                LoteProducao lote = new LoteProducao(telosPb);
                if (lote.Exists(idLote))
                {
                    if (lote.LotePA)
                    {
                        lote.Edit();
                        if (Adicionar)
                        {
                            lote.QuantidadeTransportada += Quantidade;
                        }
                        else
                        {
                            lote.QuantidadeTransportada -= Quantidade;
                        }
                        lote.Update();
                    }
                }
            }
            return;
        }

        /// <summary>
        /// A heat can be closed when none of its weighings has a null tare. Example: three
        /// weighings, one still without tare, gives false.
        /// </summary>
        public bool PodeFecharCorrida(int idCorrida)
        {
            Corrida corrida = new Corrida(telosPb);
            corrida.Load(idCorrida);
            PesagensCorridas pc = new PesagensCorridas(telosPb);
            pc.FilterByCorridaPesagem(corrida);
            pc.FilterByTaraPesagem("=", null);
            pc.LoadSet();
            if (!pc.HasObjects)
            {
                return true;
            }
            return false;
        }
    }
}
