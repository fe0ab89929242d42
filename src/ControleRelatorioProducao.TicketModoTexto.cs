/*
 * Writes a weighing ticket for a furnace heat as fixed-width text inside an HTML PRE block and
 * returns the generated file name. The rest of the file holds query helpers for production
 * reports: monthly and daily slag analysis averages, flux totals for two material selections,
 * per-heat weight, temperature and silicon values, weight-weighted temperature and silicon
 * averages, and scrap totals. GravarCampo lays out every ticket line in fixed columns. All queries
 * go through telosPb, and the ticket's output folder and file name come from the current session.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using Telos.Server;
using Telos.Server.Persistence;
using Telos.Server.Persistence.Sql;
using Telos.Context;
using Telos.Server.Control;
using PelsaZa.SGE.ControleSv;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        public String GerarTicketModoTexto(int idTicket, bool doisPorPagina)
        {
            // Only the first row of the result table is used, so the ticket always describes a
            // single weighing.
            DataRow dr = this.GerarTicketPesagemCorrida(idTicket).Tables[TABELA_RESULT].Rows[0];

            // The name depends only on the user id, and the writer below opens it with append set
            // to false. Each new ticket from the same user overwrites the previous file.
            string NomeArquivo = "Ticket" + this.Thread.Session.UserId + ".html";
            String strPathArquivo = ((TelosApplicationContext)(this.Thread.Session.Application)).FullOnlineRptExpPath + NomeArquivo;
            StreamWriter sw = new StreamWriter(strPathArquivo, false, System.Text.Encoding.UTF8);
            try
            {
                sw.WriteLine("<PRE>");

                // The separator is 40 characters wide: '+', 38 dashes and '+'. Field widths below
                // are kept at or under that width.
                StringBuilder separador = new StringBuilder(40);
                separador.Append('+');
                separador.Append('-', 38);
                separador.Append('+');

                // Starting at 0 prints two copies and starting at 1 prints one. The cut line below
                // also sets doisPorPagina to false, so it appears only after the first copy.
                for (int i = (doisPorPagina ? 0 : 1); i < 2; i++)
                {
                    StringBuilder tituloTicket = new StringBuilder();
                    tituloTicket.Append("       TICKET DE CORRIDA ");
                    sw.WriteLine(tituloTicket);
                    sw.WriteLine("    " + dr[COLUNA_CORRIDA].ToString());

                    sw.WriteLine(separador);

                    // The company name comes from the current company, not from the ticket row.
                    this.GravarCampo(sw, 1, 12, 24, true, "Empresa:", new ControleEmpresa(this.telosPb).EmpresaCorrente.Pessoa.Nome);
                    this.GravarCampo(sw, 1, 12, 24, true, "CNPJ: ", dr[COLUNA_CNPJ]);
                    this.GravarCampo(sw, 1, 12, 24, true, "Insc.Est:", dr[COLUNA_IE]);
                    this.GravarCampo(sw, 1, 12, 24, true, "Telefone:", dr[COLUNA_TELEFONE]);

                    sw.WriteLine(separador);

                    // This call writes no line break, so the entry weighing on the next call lands
                    // on the same line. The widths give 1+9+10 = 20 characters, then 1+0+9 = 10
                    // more. N0 rounds to whole numbers with the current culture's group separator,
                    // so 12345.6 prints as "12,346" under the invariant culture.
                    this.GravarCampo(sw, 1, 9, 10, false, "Bruto:", Convert.ToDecimal(dr[COLUNA_BRUTO]).ToString("N0"));
                    this.GravarCampo(sw, 1, 0, 9, true, "", Convert.ToString(dr[COLUNA_PESAGEMENTRADA]));
                    this.GravarCampo(sw, 1, 9, 10, false, "Tara:", Convert.ToDecimal(dr[COLUNA_TARA]).ToString("N0"));
                    this.GravarCampo(sw, 1, 0, 9, true, "", Convert.ToString(dr[COLUNA_PESAGEMSAIDA]));
                    this.GravarCampo(sw, 1, 9, 20, true, "Liquido:", Convert.ToDecimal(dr[COLUNA_LIQUIDO]).ToString("N0"));

                    sw.WriteLine(separador);

                    this.GravarCampo(sw, 1, 16, 24, true, "Motorista:", dr[COLUNA_MOTORISTA]);

                    this.GravarCampo(sw, 1, 16, 24, true, "Placa:", dr[COLUNA_PLACA]);
                    this.GravarCampo(sw, 1, 16, 24, true, "Cidade:", dr[COLUNA_CIDADE]);
                    // The label " _______________" is exactly 16 characters, so it fills the label
                    // column and leaves an empty value field as a signature line.
                    this.GravarCampo(sw, 1, 16, 34, true, " _______________", "");
                    this.GravarCampo(sw, 1, 16, 24, true, "Data Entrada:", dr[COLUNA_DATA]);
                    this.GravarCampo(sw, 1, 16, 24, true, "Hora :", dr[COLUNA_HORA]);
                    this.GravarCampo(sw, 1, 16, 24, true, "Bal. Entrada:", dr[COLUNA_BALANCEIRO]);

                    sw.WriteLine(separador);

                    if (doisPorPagina)
                    {
                        sw.WriteLine(">>>>>>>>>>>>>>>CORTE AQUI<<<<<<<<<<<<<<<");
                        sw.WriteLine(separador);
                        doisPorPagina = false;
                    }
                }
                sw.WriteLine("</PRE>");

                return (NomeArquivo);
            }
            catch (Exception ex)
            {
                // The message is reported through the thread's exception service and then thrown
                // again. The finally block still closes the writer, so a partly written file can
                // stay on disk.
                this.Thread.Exception.Raise("ControlesGerais", (int)eException.MensagemFormato, ex.Message);
                throw ex;
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Builds a line of padding + tamanhoRotulo + tamanhoCampo spaces, then overwrites the
        /// label at column padding and the value at column padding + tamanhoRotulo. Text longer
        /// than its column is cut to fit. With padding 1, label width 12 and field width 24,
        /// "Empresa:" starts at column 1, the name starts at column 13, and the line is 37
        /// characters long.
        /// </summary>
        private void GravarCampo(StreamWriter sw, int padding, int tamanhoRotulo, int tamanhoCampo,
                                 bool quebrarLinha, string rotulo, object valorCampo)
        {
            int inicioRotulo = padding;
            int inicioCampo = inicioRotulo + tamanhoRotulo;
            StringBuilder linha = new StringBuilder(padding + tamanhoRotulo + tamanhoCampo);
            // Fills the builder with spaces up to its requested capacity, so Remove and Insert
            // below always act on existing positions.
            linha.Append(' ', linha.Capacity);
            int tamRotulo = Math.Min(tamanhoRotulo, rotulo.Length);
            if (rotulo.Length > tamRotulo)
            {
                rotulo = rotulo.Substring(0, tamRotulo);
            }
            if (rotulo.Length > 0)
            {
                // Removing exactly tamRotulo spaces before inserting the same number of characters
                // keeps the line length fixed. Later columns therefore do not shift.
                linha.Remove(inicioRotulo, tamRotulo);
                linha.Insert(inicioRotulo, rotulo);
            }

            // A DBNull column value turns into an empty string, which leaves the field as blanks.
            String valor = valorCampo.ToString();
            int tamCampo = Math.Min(tamanhoCampo, valor.Length);
            if (valor.Length > tamCampo)
            {
                valor = valor.Substring(0, tamCampo);
            }
            if (valor.Length > 0)
            {
                linha.Remove(inicioCampo, tamCampo);
                linha.Insert(inicioCampo, valor);
            }

            if (quebrarLinha)
            {
                sw.WriteLine(linha);
            }
            else
            {
                sw.Write(linha);
            }
        }

        /// <summary>
        /// Loads the relevant production stock materials of the current company, ordered by AutoId.
        /// </summary>
        private MateriaisRelevantesEstoquesProducao RecuperarMateriaisRelevantesProducao()
        {
            ControleEmpresa cEmp = new ControleEmpresa(this.telosPb);

            MateriaisRelevantesEstoquesProducao mreep = new MateriaisRelevantesEstoquesProducao(this.telosPb);
            mreep.FilterByEmpresaMaterialRelevante(cEmp.EmpresaCorrente);
            mreep.SortByAutoId();
            mreep.LoadSet();

            return mreep;
        }

        /// <summary>
        /// Returns a one-row table with a byte[] column. When the company has no logo, the cell is
        /// left as DBNull. Otherwise the Base64 text of the image is decoded into bytes.
        /// </summary>
        private static DataTable ObterLogotipo(PelsaZa.SGE.Entidade.Empresa empresa)
        {
            byte[] emptyByteArray = new byte[0];
            DataTable dt = new DataTable("Logotipo");
            dt.Columns.Add("Logotipo", emptyByteArray.GetType());
            DataRow row = dt.NewRow();

            if (empresa.Logotipo != null)
            {
                row[0] = Convert.FromBase64String(empresa.Logotipo.DadosImagem);
            }
            dt.Rows.Add(row);
            return dt;
        }

        /// <summary>
        /// Sums the Hashtable values and returns 0 when the table is empty. Each value must be a
        /// boxed decimal, or the cast in foreach fails.
        /// </summary>
        private decimal CalcularTotal(System.Collections.Hashtable ht)
        {
            decimal total = 0;
            foreach(decimal valor in ht.Values)
            {
                total += valor;
            }
            return total;
        }
        /// <summary>
        /// The month query averages slag element values per furnace and element from the first day
        /// of the month up to data. The day query averages per element for data alone. Rows are
        /// added only when the month query returns something.
        /// </summary>
        private void RecuperarAnaliseEscoria(DataTable dtAnaliseEscoria, Forno forno, DateTime data, decimal producaoDia, decimal producaoMes)
        {
            //mes
            AnalisesEscoria aed = new AnalisesEscoria(this.telosPb);
            aed.SelectFornoAnalise();
            aed.FilterByFornoAnalise(forno);
            aed.FilterByData(">=", new DateTime(data.Year, data.Month, 1));
            aed.FilterByData("<=", data);

            ElementosAvaliadosEscorias eaed = new ElementosAvaliadosEscorias(this.telosPb);
            eaed.SelectElementoEscoria();
            eaed.TelosSelect(ElementoAvaliadoEscoria.Valor_Name, TELOS_AGGREGATE_TYPE.AVG, false, "Media");
            eaed.FilterByAnaliseItem(aed);
            eaed.TelosGroupBy(AnaliseEscoria.FornoAnalise_Name + ", " + ElementoAvaliadoEscoria.ElementoEscoria_Name);
            eaed.SortByElementoEscoria();
            eaed.LoadSet();

            //dia
            if (eaed.HasObjects)
            {
                AnalisesEscoria aem = new AnalisesEscoria(this.telosPb);
                aem.FilterByFornoAnalise(forno);
                aem.FilterByData(data);

                ElementosAvaliadosEscorias eaem = new ElementosAvaliadosEscorias(this.telosPb);
                eaem.SelectElementoEscoria();
                eaem.TelosSelect(ElementoAvaliadoEscoria.Valor_Name, TELOS_AGGREGATE_TYPE.AVG, false, "Media");
                eaem.FilterByAnaliseItem(aem);
                eaem.TelosGroupBy(ElementoAvaliadoEscoria.ElementoEscoria_Name);
                eaem.SortByElementoEscoria();
                eaem.LoadSet();

                DataRow[] drAnaliseEscoria = new DataRow[eaed.ObjectsCount];
                int index = 0;

                //CaO / MgO 
                decimal CaODia = 0;
                decimal MgODia = 0;
                decimal CaOMes = 0;
                decimal MgOMes = 0;

                foreach (ElementoAvaliadoEscoria eae in eaed)
                {
                    DataRow post = dtAnaliseEscoria.NewRow();
                    post["idForno"] = eae.GetSProperty(AnaliseEscoria.FornoAnalise_Name);
                    post["Elemento"] = eae.ElementoEscoria.Codigo;
                    // Both result sets are sorted by element, so a single cursor walks the day
                    // results in step with the month results. An element with no day reading gets
                    // 0 and leaves the cursor where it is.
                    if (!eaem.IsAfterLast && eae.ElementoEscoria.AutoId == eaem.CurrentObject.ElementoEscoria.AutoId)
                    {
                        post["Dia"] = eaem.CurrentObject.GetSProperty("Media");
                        eaem.MoveNext();
                    }
                    else
                    {
                        post["Dia"] = 0M;
                    }
                    post["Mes"] = eae.GetSProperty("Media");

                    // CaO and MgO values are kept for the slag volume row. Comparing in upper case
                    // matches codes in any letter case.
                    switch (eae.ElementoEscoria.Codigo.ToUpper())
                    {
                        case "CAO":
                            {
                                CaODia = (decimal)post["Dia"];
                                CaOMes = (decimal)post["Mes"];
                                break;
                            }
                        case "MGO":
                            {
                                MgODia = (decimal)post["Dia"];
                                MgOMes = (decimal)post["Mes"];
                                break;
                            }
                    }

                    // Rows are only collected here. They are added after the volume row, so the
                    // volume row comes first in the table.
                    drAnaliseEscoria[index++] = post;
                }

                // Converts percentages to fractions: CaO 40 and MgO 8 give 0.48.
                decimal totalDia = (CaODia + MgODia) / 100;
                decimal totalMes = (CaOMes + MgOMes) / 100;
                if (totalMes > 0)
                {
                    DataRow post = dtAnaliseEscoria.NewRow();
                    post["idForno"] = forno.AutoId;
                    post["Elemento"] = "Vol. escória (kg/ton)";
                    // When there is no daily CaO and MgO, Dia is left as DBNull. Example:
                    // limestone 10000 and dolomite 0 with producaoDia 500 give 10000/500*1000*0.52
                    // = 10400, and 10400/0.48 ≈ 21666.67.
                    if (totalDia > 0)
                    {
                        post["Dia"] = ((this.RecuperarTotalCalcario(forno, data, data) / producaoDia) * 1000 * 0.52M + (this.RecuperarTotalDolomita(forno, data, data) / producaoDia) * 1000 * 0.52M) / totalDia;
                    }
                    if (totalMes > 0)
                    {
                        post["Mes"] = ((this.RecuperarTotalCalcario(forno, new DateTime(data.Year, data.Month, 1), data) / producaoMes) * 1000 * 0.52M + (this.RecuperarTotalDolomita(forno, new DateTime(data.Year, data.Month, 1), data) / producaoMes) * 1000 * 0.52M) / totalMes;
                    }
                    dtAnaliseEscoria.Rows.Add(post);
                }

                foreach (DataRow dr in drAnaliseEscoria)
                {
                    dtAnaliseEscoria.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Finds the processed pig-iron productions of the furnace between the two dates, then
        /// their charges, then the flux entries of those charges for materials matched by the two
        /// AutoId filters.
        /// </summary>
        private decimal RecuperarTotalCalcario(Forno forno, DateTime dataInicio, DateTime dataFim)
        {
            Materiais m = new Materiais(this.telosPb);
            m.FilterByAutoId((short)0, "and", (short)1, "=", 802, (short)0);
            m.FilterByAutoId((short)0, "or", (short)0, "=", 820, (short)1);

            ProducoesGusa pgs = new ProducoesGusa(this.telosPb);
            pgs.FilterByFornoProducao(forno);
            pgs.FilterByDataProducao(">=", dataInicio);
            pgs.FilterByDataProducao("<=", dataFim);
            pgs.FilterByProcessado(true);

            Cargas cs = new Cargas(this.telosPb);
            cs.FilterByProducaoCarga(pgs);

            CargasMateriasPrimasFundentes cmpfs = new CargasMateriasPrimasFundentes(this.telosPb);
            cmpfs.FilterByCargaMatFund(cs);
            cmpfs.FilterByMaterialCargaMatPrimFund(m);
            cmpfs.LoadSet();

            decimal total = 0;

            foreach (CargaMateriaPrimaFundente cmpf in cmpfs)
            {
                // The charge range is inclusive, so charges 5 to 8 count as 4. Those 4 charges
                // with a quantity of 250 add 1000.
                decimal totalCarga = cmpf.CargaMatFund.CargaFinal - cmpf.CargaMatFund.CargaInicial + 1;
                total += totalCarga * cmpf.Quantidade;
            }

            return total;
        }

        /// <summary>
        /// Uses the same steps as RecuperarTotalCalcario, except that the material filter holds a
        /// single AutoId.
        /// </summary>
        private decimal RecuperarTotalDolomita(Forno forno, DateTime dataInicio, DateTime dataFim)
        {
            Materiais m = new Materiais(this.telosPb);
            m.FilterByAutoId((short)0, "and", (short)0, "=", 2444, (short)0);

            ProducoesGusa pgs = new ProducoesGusa(this.telosPb);
            pgs.FilterByFornoProducao(forno);
            pgs.FilterByDataProducao(">=", dataInicio);
            pgs.FilterByDataProducao("<=", dataFim);
            pgs.FilterByProcessado(true);

            Cargas cs = new Cargas(this.telosPb);
            cs.FilterByProducaoCarga(pgs);

            CargasMateriasPrimasFundentes cmpfs = new CargasMateriasPrimasFundentes(this.telosPb);
            cmpfs.FilterByCargaMatFund(cs);
            cmpfs.FilterByMaterialCargaMatPrimFund(m);
            cmpfs.LoadSet();

            decimal total = 0;

            foreach (CargaMateriaPrimaFundente cmpf in cmpfs)
            {
                decimal totalCarga = cmpf.CargaMatFund.CargaFinal - cmpf.CargaMatFund.CargaInicial + 1;
                total += totalCarga * cmpf.Quantidade;
            }

            return total;
        }

        /// <summary>
        /// Fills at most 12 heats into the numbered columns PesoCorrida1..12,
        /// TemperaturaCorrida1..12 and SiRealCorrida1..12, in load order. When a day has fewer
        /// heats, the higher-numbered columns keep whatever values they already had.
        /// </summary>
        private void PreencherInformacoesCorridas(DataRow drForno, Forno forno, DateTime data)
        {
            Corridas corridas = new Corridas(this.telosPb);
            corridas.FilterByFornoCorrida(forno);
            corridas.FilterByDataCorrida(data);
            corridas.LoadSet();

            int tamanho = 12;
            if (corridas.ObjectsCount < 12)
            {
                tamanho = corridas.ObjectsCount;
            }

            for (int i = 1; i <= tamanho; i++)
            {
                drForno["PesoCorrida" + i] = corridas.CurrentObject.TotalPesoLiquido;
                drForno["TemperaturaCorrida" + i] = corridas.CurrentObject.TemperaturaGusa;
                // Each heat runs its own silicon query.
                drForno["SiRealCorrida" + i] = this.RecuperarSilicio(corridas.CurrentObject);

                corridas.MoveNext();
            }
        }
        /// <summary>
        /// Averages temperature and silicon weighted by each heat's net weight. For example, 1450
        /// at 100 and 1500 at 300 give (145000 + 450000)/400 = 1487.5.
        /// </summary>
        private void RecuperarTemperaturaESilicio(out decimal temperaturaTotal, out decimal percSilicioTotal, Forno forno, DateTime dataInicio, DateTime dataFim)
        {
            Corridas corridas = new Corridas(this.telosPb);
            corridas.FilterByFornoCorrida(forno);
            corridas.FilterByDataCorrida(">=", dataInicio);
            corridas.FilterByDataCorrida("<=", dataFim);
            corridas.LoadSet();

            temperaturaTotal = 0;
            percSilicioTotal = 0;
            decimal totalPeso = 0;

            foreach (Corrida corrida in corridas)
            {
                temperaturaTotal = temperaturaTotal + (corrida.TemperaturaGusa * corrida.TotalPesoLiquido);
                // Silicon is divided by 100 here and multiplied by 100 at the end, so the result
                // is still a weighted percentage.
                percSilicioTotal = percSilicioTotal + ((this.RecuperarSilicio(corrida) / 100) * corrida.TotalPesoLiquido);
                totalPeso += corrida.TotalPesoLiquido;
            }

            // With no heats, or a total weight of zero, both outputs are 0.
            if (totalPeso > 0)
            {
                temperaturaTotal = temperaturaTotal / totalPeso;
                percSilicioTotal = (percSilicioTotal * 100) / totalPeso;
            }
            else
            {
                temperaturaTotal = 0;
                percSilicioTotal = 0;
            }
        }

        /// <summary>
        /// Averages the valid Si values over every chemical analysis of the heat. The aggregate is
        /// aliased to Valor, so it can be read through CurrentObject.Valor. Returns 0 when there is
        /// no row.
        /// </summary>
        private decimal RecuperarSilicio(Corrida corrida)
        {
            AnalisesQuimicas aq = new AnalisesQuimicas(this.telosPb);
            aq.FilterByCorridaAnalise(corrida);

            ElementosQuimicos elSi = new ElementosQuimicos(this.telosPb);
            elSi.FilterByCodigo("Si");

            ElementosAnalisadosGusa eas = new ElementosAnalisadosGusa(this.telosPb);
            eas.TelosSelect(ElementoAnalisadoGusa.Valor_Name, TELOS_AGGREGATE_TYPE.AVG, false, ElementoAnalisadoGusa.Valor_Name);
            eas.FilterByValida(true);
            eas.FilterByAnaliseElemento(aq);
            eas.FilterByElemento(elSi);

            eas.LoadSet();

            if (eas.HasObjects)
            {
                return eas.CurrentObject.Valor;
            }

            return 0;
        }

        /// <summary>
        /// Adds up the scrap generated by the processed productions of the furnace in the inclusive
        /// date range. Returns 0 when nothing matches.
        /// </summary>
        private decimal RecuperarTotalSucata(Forno forno, DateTime dataInicio, DateTime dataFim)
        {
            ProducoesGusa pg = new ProducoesGusa(this.telosPb);
            pg.FilterByFornoProducao(forno);
            pg.FilterByDataProducao(">=", dataInicio);
            pg.FilterByDataProducao("<=", dataFim);
            pg.FilterByProcessado(true);
            pg.LoadSet();

            decimal total = 0;
            foreach (ProducaoGusa prodGusa in pg)
            {
                total += prodGusa.SucataGerada;
            }
            return total;
        }
    }
}
