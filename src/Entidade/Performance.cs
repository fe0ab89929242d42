/*
 * Maps a daily performance record for an Empresa and a Forno with its launch date. It exposes the
 * MedicaoPerformance rows whose PerformanceMedicao field points to it, and each of those
 * measurements in turn holds its Avaliacoes children. The collection narrows records by company,
 * by furnace, or by date with or without an operator.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Performance (medição de desempenho) de um forno num dia.</summary>
	public class Performance : TelosPersistentObject
	{
		public Performance(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaPerformance { get { return (Empresa)GetReference("EmpresaPerformance", typeof(Empresa)); } set { SetProperty("EmpresaPerformance", value); } }
		public Forno FornoPerformance { get { return (Forno)GetReference("FornoPerformance", typeof(Forno)); } set { SetProperty("FornoPerformance", value); } }
		public DateTime DataLancamento { get { return GetDateTime("DataLancamento"); } set { SetProperty("DataLancamento", value); } }
		/// <summary>
		/// The string names the field on MedicaoPerformance that references this Performance, which
		/// is the same field MedicoesPerformance.FilterByPerformanceMedicao filters on.
		/// </summary>
		public MedicoesPerformance MedicaoPerformance { get { return GetChildren<MedicoesPerformance>("PerformanceMedicao"); } }
	}

	/// <summary>Coleção: Performance (medição de desempenho) de um forno num dia.</summary>
	public class Performances : TelosPersistentCollection<Performance>
	{
		public Performances(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaPerformance(object valor) { TelosFilterBy("EmpresaPerformance", "=", valor); }
		public void FilterByFornoPerformance(object valor) { TelosFilterBy("FornoPerformance", "=", valor); }
		public void FilterByDataLancamento(object valor) { TelosFilterBy("DataLancamento", "=", valor); }
		/// <summary>
		/// Passes operador unchanged, for example ("&gt;=", d) selects DataLancamento &gt;= d. The
		/// overload above always uses "=".
		/// </summary>
		public void FilterByDataLancamento(string operador, object valor) { TelosFilterBy("DataLancamento", operador, valor); }
	}
}
