/*
 * Builds a consumption report as a DataSet for the company stored under the session key
 * EmpresaCorrente. RelatorioProducaoGusa filters production records by company, start date, an
 * optional end date and an optional furnace, and first sums each furnace's output for the period.
 * It then walks the productions again and accumulates, per furnace and material, real and gross
 * consumption in the Result table: charcoal as a kilogram row and a cubic-metre row, then ores,
 * fluxes and treatments. Each figure is also divided by that furnace's output to give a per-tonne
 * value. A final pass sums output per furnace into the Gusa table.
 */
using System;
using Telos.Server;
using Telos.Server.Control;
using Telos.Server.Persistence;
using Telos.Context;

using PelsaZa.SGE.Siderurgia.Entidade;
using PelsaZa.SGE.Entidade;
using System.Data;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
    public partial class ControleRelatorioProducao : TelosControlSv
    {
        #region Constantes
        /// <summary>
        /// Private label strings for report rows. RelatorioProducaoGusa does not read them; the row
        /// descriptions it writes come from configuration and material records.
        /// </summary>
        private const string DESCRICAO_PERCENTUAL_MOINHA = "Moinha (%)";
        private const string DESCRICAO_METRO_CUBICO_MOINHA = "Moinha (m3)";
        private const string DESCRICAO_UMIDADE = "Umidade(mp)(%)";
        private const string DESCRICAO_VOLATEIS = "Voláteis(mp)(%)";
        private const string DESCRICAO_CARBONO_FIXO = "Carbono Fixo(mp)(%)";
        private const string DESCRICAO_CINZA = "Cinza(mp)(%)";
        private const string DESCRICAO_SUCATA_GERADA = "Sucata Gerada(%)";
        private const string DESCRICAO_DENCIDADE_SECO = "Densidade Seca(mp)(Kg/m3)";
        private const string DESCRICAO_DENCIDADE_UMIDO = "Densidade Umida(mp)(Kg/m3)";
        private const string DESCRICAO_CARBONO_TOTAL = "Carbono Total(Kg/ton)";
        private const string DESCRICAO_CARBONO_SEM_SUCATA = "Carbono S/ Sucata(Kg/ton)";
        private const string IDALMOXARIFADOORIGEM = "IdAlmoxarifadoOrigem";
        private const string ALMOXARIFADOORIGEM = "AlmoxarifadoOrigem";

        // Vai de 0 a 6 (sessao de elementos quimicos do gusa)
        public const int NUMERO_MAXIMO_ELEMENTOS = 6;

        // colunas tabela result
        public const string TABELA_RESULT = "Result";
        public const string COLUNA_DESCRICAO = "Descricao";
        /// <summary>
        /// Net consumption column. RelatorioProducaoGusa stores it as a running sum per furnace and
        /// material.
        /// </summary>
        public const string COLUNA_CONSUMOREAL = "ConsumoReal";
        /// <summary>
        /// Per-tonne column, recomputed from ConsumoReal divided by the furnace's output every time
        /// ConsumoReal changes.
        /// </summary>
        public const string COLUNA_CONSUMOREALESPEC = "ConsumoRealEspec";

        public const string COLUNA_CNPJ = "CNPJ";
        public const string COLUNA_IE = "IE";

        public const string COLUNA_TELEFONE = "Telefone";
        public const string COLUNA_BRUTO = "Bruto";
        public const string COLUNA_TARA = "Tara";
        public const string COLUNA_LIQUIDO = "Liquido";
        public const string COLUNA_PLACA = "Placa";
        public const string COLUNA_CIDADE = "Cidade";
        public const string COLUNA_MOTORISTA = "Motorista";
        public const string COLUNA_DATA = "Data";
        public const string COLUNA_HORA = "Hora";

        public const string COLUNA_CORRIDA = "Corrida";
        public const string COLUNA_NROPESAGEM = "NroPesagem";
        public const string COLUNA_BALANCEIRO = "Balanceiro";
        public const string COLUNA_PESAGEMENTRADA = "TipoPesagemENTRADA";
        public const string COLUNA_PESAGEMSAIDA = "TipoPesagemSAIDA";

        /// <summary>
        /// Private field-name keys. The shown method does not read them.
        /// </summary>
        private const string ID = "Id";
        private const string ALMOXARIFADO = "Almoxarifado";
        private const string DESCRICAO = "Descricao";
        private const string IDALMOXARIFADO = "IdAlmoxarifado";
        private const string IDPRODUTO = "IdProduto";
        private const string QUANTIDADE = "Quantidade";
        #endregion

        /// <summary>
        /// The broker goes to the base class; every persistence collection in this class is built
        /// with the inherited telosPb.
        /// </summary>
        public ControleRelatorioProducao(TelosPersistenceBroker telosPbk) : base(telosPbk) { }

        /// <summary>
        /// periodoinicio must box a DateTime and forno must box an int, because both are unboxed
        /// with direct casts. periodofim goes through Convert.ToDateTime. The result holds the
        /// Result and Gusa tables, in that order.
        /// </summary>
        public DataSet RelatorioProducaoGusa(Object periodoinicio, Object periodofim, Object forno)
        {
            // Both tables are filled completely before they are added to this set near the end.
            DataSet retorno = new DataSet();

            // Columns are added without a type, so they hold strings; every later sum reads the
            // stored value back through Convert.ToDecimal.
            DataTable tabela = new DataTable("Result");
            DataTable tabelaTotalPeriodo = new DataTable("Gusa");

            // The session's CustomValue is cast to a Hashtable; its EmpresaCorrente entry, as
            // text, is the key used to load the company.
            Empresa empresaCorrente = new Empresa(telosPb);
            empresaCorrente.LoadByEKey(((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());

            ConfiguracoesProducao configuracoes = new ConfiguracoesProducao(telosPb);
            // Production settings for the same company. CurrentObject supplies the PesagemFinos
            // flag and the two charcoal material codes used to name and find the charcoal rows.
            configuracoes.FilterByEmpresaConfiguracao(((System.Collections.Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
            configuracoes.LoadSet();

            // When true, gross charcoal and the first row of each ore or flux also include fines
            // taken from fines weighings.
            bool finos = configuracoes.CurrentObject.PesagemFinos;

            // Adiciona colunas da tabela dados
            tabela.Columns.Add("Codigo");
            tabela.Columns.Add("Descricao");
            tabela.Columns.Add(ControleRelatorioProducao.COLUNA_CONSUMOREAL);
            tabela.Columns.Add("Forno");
            tabela.Columns.Add("CodForno");
            tabela.Columns.Add("Unidade");
            tabela.Columns.Add(ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC);
            tabela.Columns.Add("ConsumoBruto");
            tabela.Columns.Add("ConsumoBrutoEspec");

            DataRow linha, linhaEquipamento;

            // One row per furnace and material description; every Rows.Find below relies on this
            // key. Adding a second row with the same pair would raise a constraint error, so each
            // block looks the row up before creating one.
            tabela.PrimaryKey = new DataColumn[] {tabela.Columns["Forno"], tabela.Columns["Descricao"]};

            tabelaTotalPeriodo.Columns.Add("TotalPeriodo");
            tabelaTotalPeriodo.Columns.Add("Forno");

            // Keyed by furnace alone, so the Gusa table holds one total per furnace.
            tabelaTotalPeriodo.PrimaryKey = new DataColumn[] { tabelaTotalPeriodo.Columns["Forno"] };

            // One collection shared by every fines lookup in the loop, which is why it is cleared
            // before each new filter.
            PesagensFinos pesagensFinos = new PesagensFinos(telosPb);

            ProducoesGusa producoesGusa = new ProducoesGusa(telosPb);
            producoesGusa.FilterByEmpresaProducao(empresaCorrente);
            // The start date is always applied and includes the boundary day value itself (>=).
            producoesGusa.FilterByDataProducao(">=", (DateTime)periodoinicio);

            //checa se o usuario enviou um periodo final sem ter limite maximo
            DateTime dataMaxima = Convert.ToDateTime(periodofim);
            // The default DateTime (year 1, January 1) means no end date was sent, so no upper
            // bound is applied.
            if (!dataMaxima.Equals(new DateTime(0001, 01, 01)))
            {
                producoesGusa.FilterByDataProducao("<=", (DateTime)periodofim);
            }

            // A furnace id of 0 means all furnaces; any other value loads that furnace and
            // restricts the productions to it.
            if ((int)forno != 0)
            {
                Forno fornoPesquisa = new Forno(telosPb);
                fornoPesquisa.Load((int)forno);
                producoesGusa.FilterByFornoProducao(fornoPesquisa);
            }

            // These load collections are created once and cleared and refiltered for each
            // production inside the loop.
            Cargas cargas = new Cargas(telosPb);

            CargasCarvao cargasCarvao = new CargasCarvao(telosPb);
            CargasMinerios cargasMinerios = new CargasMinerios(telosPb);
            CargasMateriasPrimasFundentes cargasMateriasPrimasFundentes = new CargasMateriasPrimasFundentes(telosPb);
            TratamentosCargas tratamentoCargas = new TratamentosCargas(telosPb);

            producoesGusa.LoadSet();
            // Output of each furnace in the period: every per-tonne figure divides the furnace's
            // accumulated consumption by it.
            System.Collections.Hashtable producaoPorForno = new System.Collections.Hashtable();
            foreach (ProducaoGusa producao in producoesGusa)
                producaoPorForno[producao.FornoProducao.AutoId] = Convert.ToDecimal(producaoPorForno[producao.FornoProducao.AutoId]) + producao.ProducaoTotal;
            // Rewinds the collection so the second foreach starts from the first production again.
            if (producoesGusa.HasObjects)
                producoesGusa.MoveFirst();
            foreach (ProducaoGusa producao in producoesGusa)
            {
                // Every furnace of a loaded production received an entry in the first pass, so the
                // cast cannot meet a missing key.
                decimal producaoForno = (decimal)producaoPorForno[producao.FornoProducao.AutoId];
                cargas.Clear();
                // cargas is only filtered here, never loaded; it serves as the criterion for the
                // four child queries below.
                cargas.FilterByProducaoCarga(producao);

                cargasCarvao.Clear();
                cargasCarvao.FilterByCargaCargaCarvao(cargas);
                cargasCarvao.LoadSet();

                cargasMinerios.Clear();
                cargasMinerios.FilterByCargaCargaMinerio(cargas);
                cargasMinerios.LoadSet();

                cargasMateriasPrimasFundentes.Clear();
                cargasMateriasPrimasFundentes.FilterByCargaMatFund(cargas);
                cargasMateriasPrimasFundentes.LoadSet();

                tratamentoCargas.Clear();
                tratamentoCargas.FilterByCargaTratada(cargas);
                tratamentoCargas.LoadSet();

                // verifica se a linha ja existe
                DataRow linhaMetroCubico = tabela.Rows.Find(new object[] { producao.FornoProducao.AutoId, configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao });
                // Both charcoal rows are created together, so only the cubic-metre lookup is
                // tested below, and the kilogram row is assumed to exist whenever that one does.
                DataRow linhaKilograma = tabela.Rows.Find(new object[] { producao.FornoProducao.AutoId, configuracoes.CurrentObject.CodigoCarvaoKilograma.Descricao });

                // Reset for each production, so each holds only this production's charcoal.
                decimal consumoBrutoKilograma = 0;
                decimal consumoRealKilograma = 0;
                decimal consumoRealMetroCubico = 0;
                decimal consumoBrutoMetroCubico = 0;
                decimal finoKilograma = 0;
                decimal finoMetroCubico = 0;

                foreach (CargaCarvao carga in cargasCarvao)
                {
                    // The load range is inclusive, so CargaInicial 5 and CargaFinal 8 count 4
                    // loads, and each quantity below is multiplied by 4.
                    decimal diferencaPeriodoCarregamento = carga.CargaCargaCarvao.CargaFinal - carga.CargaCargaCarvao.CargaInicial + 1;

                    // Gross kilograms accumulate FinoCarvao, not Quantidade; every product is
                    // rounded to 4 places before it is added.
                    consumoBrutoKilograma += decimal.Round(carga.FinoCarvao * diferencaPeriodoCarregamento, 4);
                    consumoRealKilograma += decimal.Round(carga.Quantidade * diferencaPeriodoCarregamento, 4);
                    consumoRealMetroCubico += decimal.Round(carga.QuantidadeMetro * diferencaPeriodoCarregamento, 4);
                    consumoBrutoMetroCubico += decimal.Round(carga.FinoM3 * diferencaPeriodoCarregamento, 4);
                }

                // The foreach above leaves the cursor at the end. Rewinding it makes CurrentObject
                // the first charcoal load again; the furnace and its output below are read from
                // the production itself, so a production without charcoal loads is reported too.
                cargasCarvao.MoveFirst();

                // Verificando consumoReal
                if (linhaMetroCubico == null)
                {
                    // First production seen for this furnace: the kilogram row is created, then
                    // the cubic-metre row.
                    linha = tabela.NewRow();
                    linha.BeginEdit();
                    linha["Descricao"] = configuracoes.CurrentObject.CodigoCarvaoKilograma.Descricao;
                    // Net value rounded to 3 places; the per-tonne value below reads it back from
                    // the row.
                    linha[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = decimal.Round(consumoRealKilograma, 3);
                    if (producaoForno != 0)
                    {
                        // For example, 25000 kg over a furnace output of 50 gives 500.0000.
                        linha[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round(Convert.ToDecimal(linha[ControleRelatorioProducao.COLUNA_CONSUMOREAL])
                        / producaoForno, 4);
                    }
                    else
                    {
                        // With no output for the furnace, the per-tonne value is 0 instead of a
                        // division by zero.
                        linha[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round(0, 4);
                    }
                    linha["CodForno"] = producao.FornoProducao.Descricao;
                    linha["Forno"] = producao.FornoProducao.AutoId;
                    linha["Unidade"] = "KG";

                    // se o parametro esta setado para pesagens de finos
                    if (!finos)
                    {
                        linha["ConsumoBruto"] = decimal.Round(consumoBrutoKilograma, 3);
                    }
                    else
                    {
                        Materiais materialCarvao;
                        // inclui o finoKilograma retornado das pesagens					
                        materialCarvao = new Materiais(telosPb);
                        // The charcoal material is found by its description so the fines weighings
                        // can be filtered by that material.
                        materialCarvao.FilterByDescricao(configuracoes.CurrentObject.CodigoCarvaoKilograma.Descricao);
                        materialCarvao.LoadSet();

                        // The shared pesagensFinos collection is cleared first, as the ore and
                        // flux lookups do, so no earlier filter carries into this one.
                        pesagensFinos.Clear();
                        pesagensFinos.FilterByProducaoPesagem(producao);
                        pesagensFinos.FilterByMaterialPesagem(materialCarvao.CurrentObject);
                        pesagensFinos.LoadSet();

                        // Only the first matching weighing is read. With none, both fines values
                        // stay 0. The cubic-metre value read here is added to the cubic-metre row
                        // below, so this block must run before that one.
                        if (pesagensFinos.HasObjects)
                        {
                            finoKilograma = pesagensFinos.CurrentObject.QuantidadeFinos;
                            finoMetroCubico = pesagensFinos.CurrentObject.QuantidadeM3;
                        }

                        // The fines are added to the rounded gross kilograms without further
                        // rounding.
                        linha["ConsumoBruto"] = finoKilograma + decimal.Round(consumoBrutoKilograma, 3);
                    }

					if (producaoForno != 0)
					{
						// The per-tonne gross value is computed from the just-stored ConsumoBruto
						// string, rounded to 4 places.
						linha["ConsumoBrutoEspec"] = decimal.Round((Convert.ToDecimal(linha["ConsumoBruto"])
						/ producaoForno), 4);
					}
					else
					{
						linha["ConsumoBrutoEspec"] = decimal.Round(0, 4);
					}
                    linha.EndEdit();
                    tabela.Rows.Add(linha);

                    linha = tabela.NewRow();
                    linha.BeginEdit();
                    // Same steps as the kilogram row, using the cubic-metre material description
                    // and totals.
                    linha["Descricao"] = configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao;
                    linha[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = decimal.Round(consumoRealMetroCubico, 3);

                    if (producaoForno != 0)
                    {
                        linha[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round(Convert.ToDecimal(linha[ControleRelatorioProducao.COLUNA_CONSUMOREAL])
                        / producaoForno, 4);
                    }
                    else
                    {
                        linha[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round(0, 4);
                    }
                    linha["CodForno"] = producao.FornoProducao.Descricao;
                    linha["Forno"] = producao.FornoProducao.AutoId;
                    linha["Unidade"] = "M3";

                    if (!finos)
                    {
                        linha["ConsumoBruto"] = decimal.Round(consumoBrutoMetroCubico, 3);
                    }
                    else
                    {
                        Materiais materialCarvao;
                        materialCarvao = new Materiais(telosPb);
                        materialCarvao.FilterByDescricao(configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao);
                        materialCarvao.LoadSet();

                        // finoMetroCubico was set by the kilogram weighing lookup above; no
                        // separate weighing is read for the cubic-metre material.
                        linha["ConsumoBruto"] = finoMetroCubico + decimal.Round(consumoBrutoMetroCubico, 3);
                    }
					if (producaoForno != 0)
					{
						linha["ConsumoBrutoEspec"] = decimal.Round((Convert.ToDecimal(linha["ConsumoBruto"]) / producaoForno), 4);
					}
					else
					{
						linha["ConsumoBrutoEspec"] = decimal.Round(0, 4);
					}
                    linha.EndEdit();
                    tabela.Rows.Add(linha);
                }
                else
                {
                    // An existing row: this production's net kilograms are added to the stored
                    // sum, here rounded to 4 places rather than the 3 used on creation.
                    linhaKilograma[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = decimal.Round(Convert.ToDecimal(linhaKilograma[ControleRelatorioProducao.COLUNA_CONSUMOREAL]) + consumoRealKilograma, 4);
					// With zero output, the per-tonne value keeps whatever the row already holds.
					if (producaoForno != 0)
					{
						linhaKilograma[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round((Convert.ToDecimal(linhaKilograma[ControleRelatorioProducao.COLUNA_CONSUMOREAL]) / producaoForno), 4);
					}

                    if (!finos)
                    {
                        linhaKilograma["ConsumoBruto"] = decimal.Round(Convert.ToDecimal(linhaKilograma["ConsumoBruto"]) + consumoBrutoKilograma, 3);
                    }
                    else
                    {
                        Materiais materialCarvao;
                        // inclui o finoKilograma retornado das pesagens
                        materialCarvao = new Materiais(telosPb);
                        materialCarvao.FilterByDescricao(configuracoes.CurrentObject.CodigoCarvaoKilograma.Descricao);
                        materialCarvao.LoadSet();

                        pesagensFinos.Clear();
                        pesagensFinos.FilterByProducaoPesagem(producao);
                        pesagensFinos.FilterByMaterialPesagem(materialCarvao.CurrentObject);
                        pesagensFinos.LoadSet();

                        if (pesagensFinos.HasObjects)
                        {
                            finoKilograma = pesagensFinos.CurrentObject.QuantidadeFinos;
                            finoMetroCubico = pesagensFinos.CurrentObject.QuantidadeM3;
                        }
                        
                        // Previous gross plus weighed fines plus this production's gross
                        // kilograms, rounded to 3 places.
                        linhaKilograma["ConsumoBruto"] = decimal.Round(Convert.ToDecimal(linhaKilograma["ConsumoBruto"]) + finoKilograma + consumoBrutoKilograma, 3);
                    }

					if (producaoForno != 0)
					{
						linhaKilograma["ConsumoBrutoEspec"] = decimal.Round((Convert.ToDecimal(linhaKilograma["ConsumoBruto"])) / producaoForno, 4);
					}
                   
                    // The cubic-metre row is updated the same way, rounded to 4 places.
                    linhaMetroCubico[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = decimal.Round(Convert.ToDecimal(linhaMetroCubico[ControleRelatorioProducao.COLUNA_CONSUMOREAL]) + consumoRealMetroCubico, 4);
					if (producaoForno != 0)
					{
						linhaMetroCubico[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round((Convert.ToDecimal(linhaMetroCubico[ControleRelatorioProducao.COLUNA_CONSUMOREAL]) / producaoForno), 4);
					}

                    if (!finos)
                    {
                        linhaMetroCubico["ConsumoBruto"] = decimal.Round(Convert.ToDecimal(linhaMetroCubico["ConsumoBruto"]) + consumoBrutoMetroCubico, 4);
                    }
                    else
                    {
                        Materiais materialCarvao;
                        materialCarvao = new Materiais(telosPb);
                        materialCarvao.FilterByDescricao(configuracoes.CurrentObject.CodigoCarvaoMetroCubico.Descricao);
                        materialCarvao.LoadSet();

                        // Adds finoMetroCubico from this branch's kilogram lookup; the sum is not
                        // rounded as a whole.
                        linhaMetroCubico["ConsumoBruto"] = Convert.ToDecimal(linhaMetroCubico["ConsumoBruto"]) + finoMetroCubico + decimal.Round(consumoBrutoMetroCubico, 4);
                    }

					if (producaoForno != 0)
					{
						linhaMetroCubico["ConsumoBrutoEspec"] = decimal.Round(Convert.ToDecimal(linhaMetroCubico["ConsumoBruto"]) / producaoForno, 4);
					}
                }
                // Cleared before the ore and flux loops, which set their own filters.
                pesagensFinos.Clear();

                #region Minerios

                //por MINEIRO 
                foreach (CargaMinerio carga in cargasMinerios)
                {

                    // calcula o periodoCorrente de carregamento da produção
                    decimal diferencaPeriodoCarregamento = carga.CargaCargaMinerio.CargaFinal - carga.CargaCargaMinerio.CargaInicial + 1;

                    // Procura pela linha somente pela descricao do mineiro
                    linhaEquipamento = tabela.Rows.Find(new object[] { carga.CargaCargaMinerio.ProducaoCarga.FornoProducao.AutoId, carga.MaterialCargaMinerio.Descricao });

                    // Verificando ConsumoReal
                    if (linhaEquipamento == null)
                    {
                        // New row for an ore not yet seen for this furnace. Its fields are filled
                        // by InserirLinhaMineiro.
                        linha = tabela.NewRow();

                        Materiais material = new Materiais(telosPb);

                        // The ore material is looked up by the load's description to find its
                        // fines weighing for this production.
                        material.FilterByDescricao(carga.MaterialCargaMinerio.Descricao);
                        material.LoadSet();

                        pesagensFinos.Clear();
                        pesagensFinos.FilterByProducaoPesagem(producao);
                        pesagensFinos.FilterByMaterialPesagem(material.CurrentObject);
                        pesagensFinos.LoadSet();

                        // Passes the row, the load count, furnace id, description, the furnace's
                        // output, and the first weighing's QuantidadeFinos, or 0 when the
                        // production has none for this ore.
                        InserirLinhaMineiro(linha, tabela, carga, diferencaPeriodoCarregamento, carga.CargaCargaMinerio.ProducaoCarga.FornoProducao.AutoId, carga.MaterialCargaMinerio.Descricao, producaoForno, pesagensFinos.HasObjects ? pesagensFinos.CurrentObject.QuantidadeFinos : 0);
                    }
                    else
                    {
                        // Verificando consumo realespec
                        decimal consumoReal = Convert.ToDecimal(linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL]);
                        decimal consumoBruto = Convert.ToDecimal(linhaEquipamento["ConsumoBrutoEspec"]);
                        // Net ore consumption is the load quantity times the load count, added
                        // without rounding, unlike charcoal.
                        consumoReal += carga.QuantidadeCargaMinerio * diferencaPeriodoCarregamento;
                        linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = consumoReal;
						// Uses the same furnace output as the creation path, so every row of a
						// furnace shares one divisor.
						if (producaoForno != 0)
						{
							// The per-tonne figure is recomputed from the cumulative net value
							// divided by the furnace's output in the period and rounded to 3
							// places. It is not a running sum.
							linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round((Convert.ToDecimal(linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL])
							/ producaoForno), 3);
						}
						else
						{
							linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round(0, 4);
						}

                        // Gross adds FinoMinerio times the load count, rounded to 4 places.
                        // Weighed fines enter only when the row is first created, not on these
                        // updates.
                        consumoBruto = decimal.Round(carga.FinoMinerio * diferencaPeriodoCarregamento, 4) + Convert.ToDecimal(linhaEquipamento["ConsumoBruto"])
                            ;
                        linhaEquipamento["ConsumoBruto"] = consumoBruto;
						if (producaoForno != 0)
						{
							// Per-tonne gross, recomputed from the new total and rounded to 3
							// places.
							linhaEquipamento["ConsumoBrutoEspec"] = decimal.Round((Convert.ToDecimal(linhaEquipamento["ConsumoBruto"]) / producaoForno), 3);
						}
						else
						{
							// Zero output gives 0 rather than a division by zero.
							linhaEquipamento["ConsumoBrutoEspec"] = decimal.Round(0, 4);
						}
					}
                }
                #endregion

                #region Fundentes
                // Flux loads follow the same pattern as ores, using Quantidade and FinosMatPrim.
                foreach (CargaMateriaPrimaFundente carga in cargasMateriasPrimasFundentes)
                {

                    // calcula o periodoCorrente de carregamento da produção
                    decimal diferencaPeriodoCarregamento = carga.CargaMatFund.CargaFinal - carga.CargaMatFund.CargaInicial + 1;

                    // Procura pela linha somente pela descricao do material
                    linhaEquipamento = tabela.Rows.Find(new object[] { carga.CargaMatFund.ProducaoCarga.FornoProducao.AutoId, carga.MaterialCargaMatPrimFund.Descricao });

                    // Verificando ConsumoReal
                    if (linhaEquipamento == null)
                    {
                        // insere a linha de fundentes se nao existir
                        linha = tabela.NewRow();

                        // The flux material is looked up by description for its fines weighing in
                        // this production.
                        Materiais material = new Materiais(telosPb);

                        material.FilterByDescricao(carga.MaterialCargaMatPrimFund.Descricao);
                        material.LoadSet();

                        pesagensFinos.Clear();
                        pesagensFinos.FilterByProducaoPesagem(producao);
                        pesagensFinos.FilterByMaterialPesagem(material.CurrentObject);
                        pesagensFinos.LoadSet();

                        // InserirLinhaMateriaPrima fills the new row; the fines argument is the
                        // first weighing's QuantidadeFinos, or 0.
                        InserirLinhaMateriaPrima(linha, tabela, carga, diferencaPeriodoCarregamento, carga.CargaMatFund.ProducaoCarga.FornoProducao.AutoId, carga.MaterialCargaMatPrimFund.Descricao, producaoForno, pesagensFinos.HasObjects ? pesagensFinos.CurrentObject.QuantidadeFinos : 0);
                    }
                    else
                    {
                        // Verificando consumo realespec
                        decimal consumoReal = Convert.ToDecimal(linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL]);
                        decimal consumoBruto = Convert.ToDecimal(linhaEquipamento["ConsumoBrutoEspec"]);

                        // Net flux consumption is the quantity times the inclusive load count,
                        // without rounding.
                        consumoReal += carga.Quantidade * diferencaPeriodoCarregamento;
                        linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = consumoReal;
                        if (producaoForno != 0)
                        {
                            // For example, 900 over a furnace output of 300 gives 3.000.
                            linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round((Convert.ToDecimal(linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL])
                            / producaoForno), 3);
                        }
                        else
                        {
                            linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = decimal.Round(0, 3);
                        }

                        // Gross adds FinosMatPrim times the load count, rounded to 4 places; no
                        // weighed fines are added on updates.
                        consumoBruto = decimal.Round(carga.FinosMatPrim * diferencaPeriodoCarregamento, 4) + Convert.ToDecimal(linhaEquipamento["ConsumoBruto"])
                            ;
                        linhaEquipamento["ConsumoBruto"] = consumoBruto;

                        if (producaoForno != 0)
                        {
                            // Rounded to 3 places, as on the other ore and flux updates.
                            linhaEquipamento["ConsumoBrutoEspec"] = decimal.Round((Convert.ToDecimal(linhaEquipamento["ConsumoBruto"]) / producaoForno), 3);
                        }
                        else
                        {
                            linhaEquipamento["ConsumoBrutoEspec"] = decimal.Round(0, 3);
                        }
                    }

                }
                #endregion

                #region Tratamentos
                // Treatment quantities are used as they are, not multiplied by a load count, and
                // no fines weighing is read.
                foreach (TratamentoCarga carga in tratamentoCargas)
                {
                    // Procura pela linha somente pela descricao
                    linhaEquipamento = tabela.Rows.Find(new object[] { carga.CargaTratada.ProducaoCarga.FornoProducao.AutoId, "(*)" + carga.MaterialTratamento.Descricao });

                    // Verificando ConsumoReal
                    if (linhaEquipamento == null)
                    {
                        linha = tabela.NewRow();
                        // The stored description carries the same prefix, so later lookups for
                        // this material find this row.
                        linha["Descricao"] = "(*)" + carga.MaterialTratamento.Descricao;
                        linha[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = carga.QuantidadeTratamento;
                        // The per-tonne columns divide by the furnace's output, 0 when it has none.
                        linha[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = producaoForno != 0 ? decimal.Round(carga.QuantidadeTratamento / producaoForno, 3) : 0;
                        linha["Forno"] = carga.CargaTratada.ProducaoCarga.FornoProducao.AutoId;
                        linha["CodForno"] = carga.CargaTratada.ProducaoCarga.FornoProducao.Descricao;
                        // The unit comes from the treatment material's stock unit code, not a
                        // fixed KG or M3.
                        linha["Unidade"] = carga.MaterialTratamento.UnidadeEstoque.Codigo;
                        // On creation, gross equals net, since treatments have no fines.
                        linha["ConsumoBruto"] = carga.QuantidadeTratamento;
                        linha["ConsumoBrutoEspec"] = producaoForno != 0 ? decimal.Round(carga.QuantidadeTratamento / producaoForno, 3) : 0;
                        tabela.Rows.Add(linha);
                    }
                    else
                    {
                        // Verificando consumo realespec
                        decimal consumoReal = Convert.ToDecimal(linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL]);
                        decimal consumoBruto = Convert.ToDecimal(linhaEquipamento["ConsumoBrutoEspec"]);
                        consumoReal += carga.QuantidadeTratamento;
                        linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL] = consumoReal;
                        // Per-tonne net, recomputed from the new cumulative total and rounded to 3
                        // places; 0 when the furnace has no output.
                        linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREALESPEC] = producaoForno != 0 ? decimal.Round((Convert.ToDecimal(linhaEquipamento[ControleRelatorioProducao.COLUNA_CONSUMOREAL])
                        / producaoForno), 3) : 0;

                        // The treatment quantity is rounded to 4 places before being added to the
                        // stored gross value.
                        consumoBruto = decimal.Round(carga.QuantidadeTratamento, 4) + Convert.ToDecimal(linhaEquipamento["ConsumoBruto"]);
                        linhaEquipamento["ConsumoBruto"] = consumoBruto;

                        // Per-tonne gross is rebuilt the same way as the net value above.
                        linhaEquipamento["ConsumoBrutoEspec"] = producaoForno != 0 ? decimal.Round(Convert.ToDecimal(linhaEquipamento["ConsumoBruto"]) / producaoForno, 3) : 0;

                    }

                }
                #endregion
            }

            #region TotalPeriodo

            // Result is added first, so it is table 0 of the returned set.
            retorno.Tables.Add(tabela);

            // The consumption loop left the cursor at the end; rewinding lets this pass read the
            // productions again.
            if(producoesGusa.HasObjects)
                producoesGusa.MoveFirst();

            foreach(ProducaoGusa producao in producoesGusa)
            {
                // Looks up by furnace id alone, matching the Gusa table's single-column key.
                DataRow linhaTotal = tabelaTotalPeriodo.Rows.Find(producao.FornoProducao.AutoId);
                if (linhaTotal == null)
                {
                    linha = tabelaTotalPeriodo.NewRow();
                    linha.BeginEdit();
                    linha["TotalPeriodo"] = producao.ProducaoTotal;
                    linha["Forno"] = producao.FornoProducao.AutoId;
                    linha.EndEdit();
                    tabelaTotalPeriodo.Rows.Add(linha);
                }
                else
                {
                    // Stored as a string in the untyped column, so the total is parsed back before
                    // adding.
                    decimal totalPeriodo = Convert.ToDecimal(linhaTotal["TotalPeriodo"]);
                    totalPeriodo += producao.ProducaoTotal;
                    linhaTotal["TotalPeriodo"] = totalPeriodo;
                }
            }

            // Gusa is added second, after every furnace total has been accumulated.
            retorno.Tables.Add(tabelaTotalPeriodo);


            #endregion


            // Returns the Result and Gusa tables; with no matching productions, both tables are
            // empty.
            return retorno;
        }
    }

}
