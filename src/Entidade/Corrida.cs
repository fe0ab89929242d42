using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Corrida de gusa de um forno.</summary>
	public class Corrida : TelosPersistentObject
	{
		public Corrida(TelosPersistenceBroker pb) : base(pb) {}

		public decimal SaldoALancar { get { return GetDecimal("SaldoALancar"); } set { SetProperty("SaldoALancar", value); } }
		public decimal TotalPesoLiquido { get { return GetDecimal("TotalPesoLiquido"); } set { SetProperty("TotalPesoLiquido", value); } }
		public int NumeroPesagens { get { return GetInt("NumeroPesagens"); } set { SetProperty("NumeroPesagens", value); } }
		public string StatusCorrida { get { return GetString("StatusCorrida"); } set { SetProperty("StatusCorrida", value); } }
		public DateTime DataCorrida { get { return GetDateTime("DataCorrida"); } set { SetProperty("DataCorrida", value); } }
		public Empresa EmpresaCorrida { get { return (Empresa)GetReference("EmpresaCorrida", typeof(Empresa)); } set { SetProperty("EmpresaCorrida", value); } }
	}

	/// <summary>Coleção: Corrida de gusa de um forno.</summary>
	public class Corridas : TelosPersistentCollection<Corrida>
	{
		public Corridas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByDataCorrida(string operador, object valor) { TelosFilterBy("DataCorrida", operador, valor); }
		public void FilterByEmpresaCorrida(object valor) { TelosFilterBy("EmpresaCorrida", "=", valor); }
		public void FilterBySaldoALancar(string operador, object valor) { TelosFilterBy("SaldoALancar", operador, valor); }
	}
}
