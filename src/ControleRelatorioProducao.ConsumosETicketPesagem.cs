/*
 * Computes figures for a furnace production report over a date range, and builds a weighing ticket
 * for one PesagemCorrida record. Each consumption method first loads the production configuration.
 * It then selects the furnace's processed ProducoesGusa dated between the two bounds, both
 * inclusive, and takes the charges of those productions. It sums each charge's amount times the
 * number of charges that record covers, and returns one Hashtable of quantities and one of fines,
 * both keyed by material description. Fines weighed separately for the same productions are added
 * into the fines table, and CalcularOutrasInformacoes turns the same charcoal charges into
 * averages and ratios.
 */
using System;
using System.Data;
using System.Collections;
using Telos.Server;
using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Entidade;
using PelsaZa.OfficeManager.ControleGn;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;
using PelsaZa.OfficeManager.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : Telos.Server.Control.TelosControlSv
    {
        /// <summary>
        /// Charcoal totals always use exactly two keys, the descriptions of the configured kilogram
        /// and cubic-metre charcoal codes. Quantities sum the charged mass and volume. Fines start
        /// from the weighed fines and then add, per charge, the fines field minus the charged
        /// amount.
        /// </summary>
        private void CalcularConsumoCarvao(Forno forno, DateTime dataInicio, DateTime dataFim, out Hashtable quantidades, out Hashtable finos)
        {
            PelsaZa.SGE.Entidade.ConfiguracoesProducao configuracoesProducao = new PelsaZa.SGE.Entidade.ConfiguracoesProducao(telosPb);
            configuracoesProducao.LoadSet();

            ProducoesGusa producoesGusa = new ProducoesGusa(telosPb);
            // This one producoesGusa selection feeds both the charge filter and the fines-weighing
            // filter below, so every total covers the same productions.
            producoesGusa.FilterByFornoProducao(forno);
            producoesGusa.FilterByDataProducao(">=", dataInicio);
            producoesGusa.FilterByDataProducao("<=", dataFim);
            producoesGusa.FilterByProcessado(true);
            Cargas cargas = new Cargas(telosPb);
            cargas.FilterByProducaoCarga(producoesGusa);
            quantidades = new Hashtable();
            finos = new Hashtable();
            CargasCarvao cargasCarvao = new CargasCarvao(telosPb);
            cargasCarvao.FilterByCargaCargaCarvao(cargas);
            cargasCarvao.LoadSet();
            // Both keys are seeded with zero so the loop below can cast and add without checking
            // for the key. If the two codes share a description, Hashtable.Add throws on the
            // second key.
            quantidades.Add(configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao, new decimal(0));
            quantidades.Add(configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao, new decimal(0));
            finos.Add(configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao, new decimal(0));
            finos.Add(configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao, new decimal(0));

            PesagensFinos pesagensFinos = new PesagensFinos(telosPb);
            pesagensFinos.FilterByProducaoPesagem(producoesGusa);
            // Weighings are filtered by the kilogram charcoal code only, and the same records
            // supply both the mass total and the cubic-metre total.
            pesagensFinos.FilterByMaterialPesagem(configuracoesProducao.CurrentObject.CodigoCarvaoKilograma);
            pesagensFinos.LoadSet();
            decimal totalFinos = new decimal(0);
            decimal totalFinosM3 = new decimal(0);
            foreach (PesagemFinos pesagem in pesagensFinos)
            {
                totalFinos = totalFinos + pesagem.QuantidadeFinos;
                totalFinosM3 = totalFinosM3 + pesagem.QuantidadeM3;
            }
            finos[configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao] = totalFinos;
            finos[configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao] = totalFinosM3;

            foreach (CargaCarvao carga in cargasCarvao)
            {
                // One record stands for charges numbered CargaInicial to CargaFinal inclusive,
                // hence the +1. For 3 to 7 the frequency is 5, so a Quantidade of 100 adds 500 to
                // the kilogram total.
                decimal totalFrequencia = carga.CargaCargaCarvao.CargaFinal - carga.CargaCargaCarvao.CargaInicial + 1;
                quantidades[configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao] = (totalFrequencia * carga.Quantidade) + (decimal)quantidades[configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao];
                quantidades[configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao] = (totalFrequencia * carga.QuantidadeMetro) + (decimal)quantidades[configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao];
                // Per charge, fines are FinoCarvao minus Quantidade. With FinoCarvao 120,
                // Quantidade 100 and frequency 5 this adds 100, and it adds a negative amount when
                // FinoCarvao is below Quantidade.
                finos[configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao] = (totalFrequencia * (carga.FinoCarvao - carga.Quantidade)) + (decimal)finos[configuracoesProducao.CurrentObject.CodigoCarvaoKilograma.Descricao];
                finos[configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao] = (totalFrequencia * (carga.FinoM3 - carga.QuantidadeMetro)) + (decimal)finos[configuracoesProducao.CurrentObject.CodigoCarvaoMetroCubico.Descricao];
            }
        }


        /// <summary>
        /// Ore keys come from the charged materials, so the tables hold one entry per distinct
        /// material description among the charges, and both tables are empty when there are no
        /// charges.
        /// </summary>
        private void CalcularConsumoMinerio(Forno forno, DateTime dataInicio, DateTime dataFim, out Hashtable quantidades, out Hashtable finos)
        {
            PelsaZa.SGE.Entidade.ConfiguracoesProducao configuracoesProducao = new PelsaZa.SGE.Entidade.ConfiguracoesProducao(telosPb);
            configuracoesProducao.LoadSet();

            ProducoesGusa producoesGusa = new ProducoesGusa(telosPb);
            producoesGusa.FilterByFornoProducao(forno);
            producoesGusa.FilterByDataProducao(">=", dataInicio);
            producoesGusa.FilterByDataProducao("<=", dataFim);
            producoesGusa.FilterByProcessado(true);
            Cargas cargas = new Cargas(telosPb);
            cargas.FilterByProducaoCarga(producoesGusa);

            quantidades = new Hashtable();
            finos = new Hashtable();

            CargasMinerios cargasMinerios = new CargasMinerios(telosPb);
            cargasMinerios.FilterByCargaCargaMinerio(cargas);
            cargasMinerios.LoadSet();
            // Holds the AutoIds of materials whose weighings are already counted. The tables key
            // by description, so two materials that share a description both add their weighings
            // into that one entry.
            Hashtable materiaisPesados = new Hashtable();
            foreach (CargaMinerio carga in cargasMinerios)
            {
                decimal totalFrequencia = carga.CargaCargaMinerio.CargaFinal - carga.CargaCargaMinerio.CargaInicial + 1;
                // The first charge with a description creates the entry, and later ones accumulate
                // using the same frequency and difference scheme as charcoal.
                if (quantidades.ContainsKey(carga.MaterialCargaMinerio.Descricao))
                {
                    quantidades[carga.MaterialCargaMinerio.Descricao] = (totalFrequencia * carga.QuantidadeCargaMinerio) + (decimal)quantidades[carga.MaterialCargaMinerio.Descricao];
                    finos[carga.MaterialCargaMinerio.Descricao] = (totalFrequencia * (carga.FinoMinerio - carga.QuantidadeCargaMinerio)) + (decimal)finos[carga.MaterialCargaMinerio.Descricao];
                }
                else
                {
                    quantidades.Add(carga.MaterialCargaMinerio.Descricao, (totalFrequencia * carga.QuantidadeCargaMinerio));
                    finos.Add(carga.MaterialCargaMinerio.Descricao, (totalFrequencia * (carga.FinoMinerio - carga.QuantidadeCargaMinerio)));
                }
                // Weighed fines are added once per material, at its first charge, whatever the
                // order LoadSet returns charges in.
                if (!materiaisPesados.ContainsKey(carga.MaterialCargaMinerio.AutoId))
                {
                    // The entry for this description always exists at this point, because the
                    // branch above has just created or updated it for the current charge.
                    PesagensFinos pesagensFinos = new PesagensFinos(telosPb);
                    pesagensFinos.FilterByProducaoPesagem(producoesGusa);
                    pesagensFinos.FilterByMaterialPesagem(carga.MaterialCargaMinerio);
                    pesagensFinos.LoadSet();
                    decimal totalFinos = new decimal(0);
                    foreach (PesagemFinos pesagem in pesagensFinos)
                    {
                        totalFinos = totalFinos + pesagem.QuantidadeFinos;
                    }
                    // A material with weighings of 40 and 60 gets 100 added exactly once, however
                    // many charges it has.
                    finos[carga.MaterialCargaMinerio.Descricao] = (decimal)finos[carga.MaterialCargaMinerio.Descricao] + totalFinos;
                    materiaisPesados[carga.MaterialCargaMinerio.AutoId] = true;
                }
            }            
        }

        /// <summary>
        /// Same scheme as the ore version, applied to raw materials and flux charges, with weighed
        /// fines added once per material.
        /// </summary>
        private void CalcularConsumoMatPrimaFund(Forno forno, DateTime dataInicio, DateTime dataFim, out Hashtable quantidades, out Hashtable finos)
        {
            PelsaZa.SGE.Entidade.ConfiguracoesProducao configuracoesProducao = new PelsaZa.SGE.Entidade.ConfiguracoesProducao(telosPb);
            configuracoesProducao.LoadSet();

            ProducoesGusa producoesGusa = new ProducoesGusa(telosPb);
            producoesGusa.FilterByFornoProducao(forno);
            producoesGusa.FilterByDataProducao(">=", dataInicio);
            producoesGusa.FilterByDataProducao("<=", dataFim);
            producoesGusa.FilterByProcessado(true);
            Cargas cargas = new Cargas(telosPb);
            cargas.FilterByProducaoCarga(producoesGusa);
            quantidades = new Hashtable();
            finos = new Hashtable();

            CargasMateriasPrimasFundentes cargasMatFund = new CargasMateriasPrimasFundentes(telosPb);
            cargasMatFund.FilterByCargaMatFund(cargas);
            cargasMatFund.LoadSet();
            // Without this set, each further charge of a material would load and add its weighings
            // again.
            Hashtable materiaisPesados = new Hashtable();
            foreach (CargaMateriaPrimaFundente carga in cargasMatFund)
            {
                decimal totalFrequencia = carga.CargaMatFund.CargaFinal - carga.CargaMatFund.CargaInicial + 1;
                // The description picks the entry, so charges of different materials with the same
                // description merge into one quantity and one fines value.
                if (quantidades.ContainsKey(carga.MaterialCargaMatPrimFund.Descricao))
                {
                    quantidades[carga.MaterialCargaMatPrimFund.Descricao] = (totalFrequencia * carga.Quantidade) + (decimal)quantidades[carga.MaterialCargaMatPrimFund.Descricao];
                    finos[carga.MaterialCargaMatPrimFund.Descricao] = (totalFrequencia * (carga.FinosMatPrim - carga.Quantidade)) + (decimal)finos[carga.MaterialCargaMatPrimFund.Descricao];
                }
                else
                {
                    quantidades.Add(carga.MaterialCargaMatPrimFund.Descricao, (totalFrequencia * carga.Quantidade));
                    finos.Add(carga.MaterialCargaMatPrimFund.Descricao, (totalFrequencia * (carga.FinosMatPrim - carga.Quantidade)));
                }
                // Weighings for a material are loaded once, at its first charge.
                if (!materiaisPesados.ContainsKey(carga.MaterialCargaMatPrimFund.AutoId))
                {
                    PesagensFinos pesagensFinos = new PesagensFinos(telosPb);
                    pesagensFinos.FilterByProducaoPesagem(producoesGusa);
                    pesagensFinos.FilterByMaterialPesagem(carga.MaterialCargaMatPrimFund);
                    // Only weighings of this material within the selected productions are loaded.
                    pesagensFinos.LoadSet();
                    decimal totalFinos = new decimal(0);
                    foreach (PesagemFinos pesagem in pesagensFinos)
                    {
                        totalFinos = totalFinos + pesagem.QuantidadeFinos;
                    }
                    finos[carga.MaterialCargaMatPrimFund.Descricao] = (decimal)finos[carga.MaterialCargaMatPrimFund.Descricao] + totalFinos;
                    materiaisPesados[carga.MaterialCargaMatPrimFund.AutoId] = true;
				}
            }
        }

        /// <summary>
        /// Derives charcoal figures from the same charge selection, with producao and moinhaM3
        /// supplied by the caller. Most entries are ratios of totals weighted by charged mass, and
        /// every entry is keyed by a class constant.
        /// </summary>
        private void CalcularOutrasInformacoes(Forno forno, DateTime dataInicio, DateTime dataFim, out Hashtable outrasInformacoes, decimal producao, decimal moinhaM3)
        {
            PelsaZa.SGE.Entidade.ConfiguracoesProducao configuracoesProducao = new PelsaZa.SGE.Entidade.ConfiguracoesProducao(telosPb);
            configuracoesProducao.LoadSet();

            ProducoesGusa producoesGusa = new ProducoesGusa(telosPb);
            producoesGusa.FilterByFornoProducao(forno);
            producoesGusa.FilterByDataProducao(">=", dataInicio);
            producoesGusa.FilterByDataProducao("<=", dataFim);
            producoesGusa.FilterByProcessado(true);
            Cargas cargas = new Cargas(telosPb);
            cargas.FilterByProducaoCarga(producoesGusa);

            CargasCarvao cargasCarvao = new CargasCarvao(telosPb);
            cargasCarvao.FilterByCargaCargaCarvao(cargas);
            cargasCarvao.LoadSet();

            outrasInformacoes = new Hashtable();
            decimal totalCarvao = new decimal(0);
            decimal totalCarvaoSeco = new decimal(0);
            decimal totalCarvaoMetroCubico = new decimal(0);
            decimal totalUmidade = new decimal(0);
            decimal totalVolateis = new decimal(0);
            decimal totalCinza = new decimal(0);
            decimal totalCarbono = new decimal(0);
            decimal totalCarbonoSemSucata = new decimal(0);
            // Taken from the current object, when there are charcoal charges.
            decimal frequenciaTotal = cargasCarvao.HasObjects ? cargasCarvao.CurrentObject.CargaCargaCarvao.ProducaoCarga.ProducaoTotal : 0;
            int frequenciaCarvao = 0;
            foreach (CargaCarvao cargaCarvao in cargasCarvao)
            {
                // This is the same inclusive range count as in the consumption methods, held here
                // as an int, and quantidade is the mass of every charge in the range.
                int frequencia = cargaCarvao.CargaCargaCarvao.CargaFinal - cargaCarvao.CargaCargaCarvao.CargaInicial + 1;
                frequenciaCarvao = frequenciaCarvao + frequencia;
                decimal quantidade = cargaCarvao.Quantidade * frequencia;
                totalCarvao = totalCarvao + quantidade;
                totalCarvaoMetroCubico = totalCarvaoMetroCubico + (cargaCarvao.QuantidadeMetro * frequencia);
                // Percent fields are divided by 100, so each running total is a mass, and dividing
                // later by totalCarvao and multiplying by 100 gives a mass-weighted percentage.
                // For 500 kg at 10% and 500 kg at 20%: 50 + 100 = 150, and 150 * 100 / 1000 = 15.
                totalUmidade = totalUmidade + (quantidade * (cargaCarvao.UmidadeCarvao / 100));
                totalVolateis = totalVolateis + (quantidade * (cargaCarvao.Volateis / 100));
                totalCinza = totalCinza + (quantidade * (cargaCarvao.PercentualCinza / 100));
                // (100 - UmidadeCarvao) / 100 is the dry fraction. The dry mass is weighted by
                // CarbonoFixo here and the sum is divided by frequenciaTotal when stored.
                totalCarbono = totalCarbono + (quantidade * ((100 - cargaCarvao.UmidadeCarvao) / 100) * cargaCarvao.CarbonoFixo);
                // The same dry mass is scaled by the constant factor in the expression, and the
                // result is stored as an absolute total rather than a ratio.
                totalCarbonoSemSucata = totalCarbonoSemSucata + (quantidade * ((100 - cargaCarvao.UmidadeCarvao) / 100) * (decimal)0.7 / 100);
                // Dry mass is the quantity minus its moisture share, so 500 kg at 10% gives 450.
                totalCarvaoSeco = totalCarvaoSeco + (quantidade - (quantidade * (cargaCarvao.UmidadeCarvao / 100)));
            }
            // Charcoal entries are added only when charges exist, so the divisions by the totals
            // and by frequenciaTotal never run for an empty set.
            if (cargasCarvao.HasObjects)
            {
                // Total carbon uses the configured TeorCarbonoCarvao against the dry mass, not the
                // per-charge CarbonoFixo.
                outrasInformacoes.Add(DESCRICAO_CARBONO_TOTAL, totalCarvaoSeco * configuracoesProducao.CurrentObject.TeorCarbonoCarvao);
                outrasInformacoes.Add(DESCRICAO_UMIDADE, totalUmidade * 100 / totalCarvao);
                outrasInformacoes.Add(DESCRICAO_VOLATEIS, totalVolateis * 100 / totalCarvao);
                outrasInformacoes.Add(DESCRICAO_CINZA, totalCinza * 100 / totalCarvao);
                outrasInformacoes.Add(DESCRICAO_CARBONO_FIXO, (totalCarbono / frequenciaTotal));
                outrasInformacoes.Add(DESCRICAO_CARBONO_SEM_SUCATA, (totalCarbonoSemSucata));
                // The densities are mass per charged cubic metre, wet and dry, so 1000 kg over 4
                // m3 gives 250. The moinha percentage expresses moinhaM3 against the same charged
                // volume.
                outrasInformacoes.Add(DESCRICAO_DENCIDADE_UMIDO, totalCarvao / totalCarvaoMetroCubico);
                outrasInformacoes.Add(DESCRICAO_DENCIDADE_SECO, totalCarvaoSeco / totalCarvaoMetroCubico);
                outrasInformacoes.Add(DESCRICAO_PERCENTUAL_MOINHA, moinhaM3 * 100 / totalCarvaoMetroCubico);
            }
            // The scrap figure is RecuperarTotalSucata for the period divided by producao and
            // multiplied by 100, so 20 over 1000 gives 2. This entry and the moinha volume are
            // added even when there are no charcoal charges.
            outrasInformacoes.Add(DESCRICAO_SUCATA_GERADA, RecuperarTotalSucata(forno, dataInicio, dataFim) / producao * (decimal)100);
            outrasInformacoes.Add(DESCRICAO_METRO_CUBICO_MOINHA, moinhaM3);
        }

        /// <summary>
        /// Builds the empty ticket schema of 19 columns, named by class constants except the three
        /// print columns, which use literal names. COLUNA_BRUTO, COLUNA_TARA, COLUNA_LIQUIDO and
        /// COLUNA_NROPESAGEM are int, COLUNA_DATA is DateTime and the rest are strings.
        /// </summary>
        private DataTable MontarTabelaTicket()
        {
            DataTable dados = new DataTable(TABELA_RESULT);

            dados.Columns.Add(COLUNA_CNPJ, typeof(String));
            dados.Columns.Add(COLUNA_IE, typeof(String));
            dados.Columns.Add(COLUNA_TELEFONE, typeof(String));
            dados.Columns.Add(COLUNA_BRUTO, typeof(int));
            dados.Columns.Add(COLUNA_TARA, typeof(int));
            dados.Columns.Add(COLUNA_LIQUIDO, typeof(int));
            dados.Columns.Add(COLUNA_PLACA, typeof(String));
            dados.Columns.Add(COLUNA_CIDADE, typeof(String));
            dados.Columns.Add(COLUNA_MOTORISTA, typeof(String));
            dados.Columns.Add(COLUNA_DATA, typeof(DateTime));
            dados.Columns.Add(COLUNA_HORA, typeof(String));
            dados.Columns.Add(COLUNA_CORRIDA, typeof(String));
            dados.Columns.Add(COLUNA_NROPESAGEM, typeof(int));
            dados.Columns.Add(COLUNA_BALANCEIRO, typeof(String));
            dados.Columns.Add(COLUNA_PESAGEMENTRADA, typeof(String));
            dados.Columns.Add(COLUNA_PESAGEMSAIDA, typeof(String));
            dados.Columns.Add("DataImpressao", typeof(String));
            dados.Columns.Add("HoraImpressao", typeof(String));
            dados.Columns.Add("ResponsavelImpressao", typeof(String));

            return dados;
        }
        /// <summary>
        /// Returns a DataSet with one table that always holds exactly one row. When no
        /// PesagemCorrida has idPesagemCorrida, the row is still added, with every column left as
        /// DBNull.
        /// </summary>
        public DataSet GerarTicketPesagemCorrida(int idPesagemCorrida)
        {
            DataSet result = new DataSet();
            DataTable dados = MontarTabelaTicket();

            Empresa empresa = new Empresa(telosPb);
            PesagemCorrida pesagemCorrida = new PesagemCorrida(telosPb);
            pesagemCorrida.Load(idPesagemCorrida);

            // The company code is read from the session's CustomValue Hashtable under
            // "EmpresaCorrente". The company and its phones are loaded before the weighing's
            // existence is checked.
            empresa.Codigo = ((Hashtable)((Telos.Context.TelosSessionContext)Thread.Session).CustomValue)["EmpresaCorrente"].ToString();
            empresa.Load();

            PelsaZa.OfficeManager.Entidade.Telefones telefone = new PelsaZa.OfficeManager.Entidade.Telefones(telosPb);
            telefone.FilterByPessoaTelefone(empresa.Pessoa);
            telefone.LoadSet();

            DataRow dado = dados.NewRow();
            if (pesagemCorrida.Exists())
            {
               
                dado[COLUNA_CNPJ] = ControleFormatos.MascararCPF_CNPJ(empresa.Pessoa.CNP);
                dado[COLUNA_IE] = empresa.Pessoa.InscrEstadual;
                string numero = "";
                string ddd = "";
                // Only the set's current phone is used, and with no phone the column reads "() ".
                if (telefone.HasObjects)
                {
                    numero = telefone.CurrentObject.Numero.ToString();
                    ddd = telefone.CurrentObject.DDD.ToString();
                }
                dado[COLUNA_TELEFONE] = "(" + ddd + ") " + numero;
                // Gross weight passes through Convert.ToInt32 for the int column, which rounds a
                // fractional value to the nearest integer, with ties going to even. Tare and net
                // are assigned as they are and rely on the column's own conversion.
                dado[COLUNA_BRUTO] = System.Convert.ToInt32(pesagemCorrida.PesoBruto);
                dado[COLUNA_TARA] = pesagemCorrida.TaraPesagem;
                dado[COLUNA_LIQUIDO] = pesagemCorrida.PesoLiquido;
                dado[COLUNA_PLACA] = pesagemCorrida.VeiculoPesagem.Placa;
                // A vehicle without a Cidade gives an empty string instead of reading Nome from
                // null.
                dado[COLUNA_CIDADE] = pesagemCorrida.VeiculoPesagem.Cidade == null ? "" : pesagemCorrida.VeiculoPesagem.Cidade.Nome;
                dado[COLUNA_MOTORISTA] = pesagemCorrida.MotoristaPesagem.PessoaMotorista.Nome;
                dado[COLUNA_DATA] = pesagemCorrida.DataPesagem.Date;
                dado[COLUNA_HORA] = pesagemCorrida.HoraPesagem;
                // A furnace described as F1 with control number 12 gives "F1 - Nro(Controle):12".
                dado[COLUNA_CORRIDA] = pesagemCorrida.CorridaPesagem.FornoCorrida.Descricao + " - Nro(Controle):" + pesagemCorrida.CorridaPesagem.NumeroControle;
                dado[COLUNA_NROPESAGEM] = pesagemCorrida.NumeroPesagem;
                dado[COLUNA_BALANCEIRO] = pesagemCorrida.BalanceiroPesagem.Codigo;
                dado[COLUNA_PESAGEMENTRADA] = pesagemCorrida.PesagemAuto ? "Automática" : "Manual";
                dado[COLUNA_PESAGEMSAIDA] = pesagemCorrida.PesagemSaidaAuto ? "Automática" : "Manual";
                // The print date and time are taken when the ticket is generated, formatted by the
                // current culture and followed by a space.
                dado["DataImpressao"] = DateTime.Today.ToShortDateString() + " ";
                dado["HoraImpressao"] = DateTime.Now.ToShortTimeString() + " ";
                // The responsible user is written as the session's UserId, " - ", then UserName.
                dado["ResponsavelImpressao"] = ((Telos.Context.TelosSessionContext)Thread.Session).UserId + " - " + ((Telos.Context.TelosSessionContext)Thread.Session).UserName;
            }
            // The row is added whether or not the weighing was found.
            dados.Rows.Add(dado);
            result.Tables.Add(dados);
            return result;

        }
    }
}
