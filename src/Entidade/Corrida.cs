/*
 * Records a pig-iron tap from a furnace: its treatment, Reforma link, temperature, control number,
 * weighing totals, status, date and company. The collection filters by furnace, company and date.
 * It also filters by SaldoALancar with a chosen operator and sorts ascending by control number or
 * furnace. Each property reads and writes a same-named field through the inherited typed
 * accessors.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Producao.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Corrida de gusa de um forno.</summary>
	public class Corrida : TelosPersistentObject
	{
		public Corrida(TelosPersistenceBroker pb) : base(pb) {}

		public TratamentoGusa TratamentoCorrida { get { return (TratamentoGusa)GetReference("TratamentoCorrida", typeof(TratamentoGusa)); } set { SetProperty("TratamentoCorrida", value); } }
		public Forno FornoCorrida { get { return (Forno)GetReference("FornoCorrida", typeof(Forno)); } set { SetProperty("FornoCorrida", value); } }
		public decimal TemperaturaGusa { get { return GetDecimal("TemperaturaGusa"); } set { SetProperty("TemperaturaGusa", value); } }
		public string NumeroControle { get { return GetString("NumeroControle"); } set { SetProperty("NumeroControle", value); } }
		/// <summary>
		/// The time is kept as text, separate from the DateTime in DataCorrida; no code here
		/// combines or validates the two.
		/// </summary>
		public string HoraCorrida { get { return GetString("HoraCorrida"); } set { SetProperty("HoraCorrida", value); } }
		public Reforma ReformaCorrida { get { return (Reforma)GetReference("ReformaCorrida", typeof(Reforma)); } set { SetProperty("ReformaCorrida", value); } }
		public decimal SaldoALancar { get { return GetDecimal("SaldoALancar"); } set { SetProperty("SaldoALancar", value); } }
		public decimal TotalPesoLiquido { get { return GetDecimal("TotalPesoLiquido"); } set { SetProperty("TotalPesoLiquido", value); } }
		/// <summary>
		/// Stored as an int, unlike the decimal weight totals around it.
		/// </summary>
		public int NumeroPesagens { get { return GetInt("NumeroPesagens"); } set { SetProperty("NumeroPesagens", value); } }
		public string StatusCorrida { get { return GetString("StatusCorrida"); } set { SetProperty("StatusCorrida", value); } }
		public DateTime DataCorrida { get { return GetDateTime("DataCorrida"); } set { SetProperty("DataCorrida", value); } }
		public Empresa EmpresaCorrida { get { return (Empresa)GetReference("EmpresaCorrida", typeof(Empresa)); } set { SetProperty("EmpresaCorrida", value); } }
	}

	/// <summary>Coleção: Corrida de gusa de um forno.</summary>
	public class Corridas : TelosPersistentCollection<Corrida>
	{
		public Corridas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFornoCorrida(object valor) { TelosFilterBy("FornoCorrida", "=", valor); }
		/// <summary>
		/// This overload fixes "=" as the operator; the next one takes the operator, e.g.
		/// FilterByDataCorrida("&gt;=", inicio) forwards "DataCorrida", "&gt;=" and inicio.
		/// </summary>
		public void FilterByDataCorrida(object valor) { TelosFilterBy("DataCorrida", "=", valor); }
		public void FilterByDataCorrida(string operador, object valor) { TelosFilterBy("DataCorrida", operador, valor); }
		public void FilterByEmpresaCorrida(object valor) { TelosFilterBy("EmpresaCorrida", "=", valor); }
		/// <summary>
		/// Takes the operator from the caller, e.g. FilterBySaldoALancar("&gt;", 0m) forwards
		/// "SaldoALancar", "&gt;" and 0m to TelosFilterBy.
		/// </summary>
		public void FilterBySaldoALancar(string operador, object valor) { TelosFilterBy("SaldoALancar", operador, valor); }
		/// <summary>
		/// The descending flag is fixed as false, and no direction parameter is offered here or in
		/// SortByFornoCorrida.
		/// </summary>
		public void SortByNumeroControle() { TelosSortBy("NumeroControle", false); }
		public void SortByFornoCorrida() { TelosSortBy("FornoCorrida", false); }
	}
}
