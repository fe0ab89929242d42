/*
 * Maps a production lot with its number, Empresa, Material and Almoxarifado, its opening and
 * closing dates with a Responsavel for each, planned transport dates, weights and balances, two
 * flags, and a child collection of FaixasLote. Every value is only stored and read through the
 * broker, and none is derived here, so PesoLote, SaldodoLote, PesoExpedido and the other weights
 * change only when a caller sets each one. LotesProducao narrows lots by flag, closing date,
 * responsible person, number, material, warehouse, company or balance, and sorts them by number or
 * planned transport start.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Lote de produção.</summary>
	public class LoteProducao : TelosPersistentObject
	{
		public LoteProducao(TelosPersistenceBroker pb) : base(pb) {}

		public DateTime DataFechamento { get { return GetDateTime("DataFechamento"); } set { SetProperty("DataFechamento", value); } }
		public Responsavel ResponsavelFechamento { get { return (Responsavel)GetReference("ResponsavelFechamento", typeof(Responsavel)); } set { SetProperty("ResponsavelFechamento", value); } }
		public DateTime DataPrevisaoInicioTransporte { get { return GetDateTime("DataPrevisaoInicioTransporte"); } set { SetProperty("DataPrevisaoInicioTransporte", value); } }
		public DateTime DataPrevisaoFimTransporte { get { return GetDateTime("DataPrevisaoFimTransporte"); } set { SetProperty("DataPrevisaoFimTransporte", value); } }
		public string NumeroLote { get { return GetString("NumeroLote"); } set { SetProperty("NumeroLote", value); } }
		public Empresa EmpresaLote { get { return (Empresa)GetReference("EmpresaLote", typeof(Empresa)); } set { SetProperty("EmpresaLote", value); } }
		public Material MaterialLote { get { return (Material)GetReference("MaterialLote", typeof(Material)); } set { SetProperty("MaterialLote", value); } }
		public Almoxarifado AlmoxarifadoLote { get { return (Almoxarifado)GetReference("AlmoxarifadoLote", typeof(Almoxarifado)); } set { SetProperty("AlmoxarifadoLote", value); } }
		/// <summary>
		/// StatusLote and LotePA are stored booleans. The collection can filter only on LotePA,
		/// either by equality or with an operator the caller supplies.
		/// </summary>
		public bool StatusLote { get { return GetBool("StatusLote"); } set { SetProperty("StatusLote", value); } }
		public bool LotePA { get { return GetBool("LotePA"); } set { SetProperty("LotePA", value); } }
		public DateTime DataAbertura { get { return GetDateTime("DataAbertura"); } set { SetProperty("DataAbertura", value); } }
		public Responsavel ResponsavelAbertura { get { return (Responsavel)GetReference("ResponsavelAbertura", typeof(Responsavel)); } set { SetProperty("ResponsavelAbertura", value); } }
		public decimal PesoLote { get { return GetDecimal("PesoLote"); } set { SetProperty("PesoLote", value); } }
		public decimal PesoMaximo { get { return GetDecimal("PesoMaximo"); } set { SetProperty("PesoMaximo", value); } }
		/// <summary>
		/// SaldodoLote is stored rather than computed from PesoLote, PesoExpedido or
		/// PesoTransferidoLotes, so it changes only when it is set directly.
		/// </summary>
		public decimal SaldodoLote { get { return GetDecimal("SaldodoLote"); } set { SetProperty("SaldodoLote", value); } }
		public decimal PesoExpedido { get { return GetDecimal("PesoExpedido"); } set { SetProperty("PesoExpedido", value); } }
		public decimal PesoTransferidoLotes { get { return GetDecimal("PesoTransferidoLotes"); } set { SetProperty("PesoTransferidoLotes", value); } }
		public decimal QuantidadeTransportada { get { return GetDecimal("QuantidadeTransportada"); } set { SetProperty("QuantidadeTransportada", value); } }
		/// <summary>
		/// Read-only: returns the FaixasLote children fetched by the field name LoteFaixa. It is
		/// not a stored property of the lot, so it has no setter.
		/// </summary>
		public FaixasLote FaixaMediaLote { get { return GetChildren<FaixasLote>("LoteFaixa"); } }
	}

	/// <summary>Coleção: Lote de produção.</summary>
	public class LotesProducao : TelosPersistentCollection<LoteProducao>
	{
		public LotesProducao(TelosPersistenceBroker pb) : base(pb) {}

		public class LotesProducaoEnumerator : Enumerator
		{
			public LotesProducaoEnumerator(LotesProducao c) : base(c) {}
		}

		/// <summary>
		/// Hides the base GetEnumerator with new, so only a foreach over a variable typed
		/// LotesProducao gets the typed enumerator.
		/// </summary>
		public new LotesProducaoEnumerator GetEnumerator() { return new LotesProducaoEnumerator(this); }

		public void FilterByLotePA(object valor) { TelosFilterBy("LotePA", "=", valor); }
		public void FilterByLotePA(string operador, object valor) { TelosFilterBy("LotePA", operador, valor); }
		/// <summary>
		/// This is the only filter here that uses the extended TelosFilterBy overload. It passes
		/// conector, textoConector, abre, operador, valor and fecha straight to the broker, placing
		/// "DataFechamento" between abre and operador.
		/// </summary>
		public void FilterByDataFechamento(short conector, string textoConector, short abre, string operador, object valor, short fecha) { TelosFilterBy(conector, textoConector, abre, "DataFechamento", operador, valor, fecha); }
		/// <summary>
		/// Operator form on the closing Responsavel reference. Nothing is fixed here, so the caller
		/// chooses the comparison.
		/// </summary>
		public void FilterByResponsavelFechamento(string operador, object valor) { TelosFilterBy("ResponsavelFechamento", operador, valor); }
		public void FilterByNumeroLote(object valor) { TelosFilterBy("NumeroLote", "=", valor); }
		public void FilterByMaterialLote(object valor) { TelosFilterBy("MaterialLote", "=", valor); }
		public void FilterByAlmoxarifadoLote(object valor) { TelosFilterBy("AlmoxarifadoLote", "=", valor); }
		public void FilterByEmpresaLote(object valor) { TelosFilterBy("EmpresaLote", "=", valor); }
		/// <summary>
		/// Operator form only, for example ("&gt;", 0m) becomes the condition SaldodoLote &gt; 0.
		/// </summary>
		public void FilterBySaldodoLote(string operador, object valor) { TelosFilterBy("SaldodoLote", operador, valor); }
		public void SortByNumeroLote() { TelosSortBy("NumeroLote", false); }
		/// <summary>
		/// Passes false as the second argument to TelosSortBy, as every sort method in these
		/// collections does.
		/// </summary>
		public void SortByDataPrevisaoInicioTransporte() { TelosSortBy("DataPrevisaoInicioTransporte", false); }
	}
}
