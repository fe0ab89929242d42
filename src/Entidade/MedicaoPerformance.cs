/*
 * Maps a measurement belonging to a Performance, with its time and a list of Avaliacoes children.
 * The collection finds the measurements of one Performance, and Performance.MedicaoPerformance
 * reaches the same rows through the PerformanceMedicao field.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Valor medido de um item numa performance.</summary>
	public class MedicaoPerformance : TelosPersistentObject
	{
		public MedicaoPerformance(TelosPersistenceBroker pb) : base(pb) {}

		public Performance PerformanceMedicao { get { return (Performance)GetReference("PerformanceMedicao", typeof(Performance)); } set { SetProperty("PerformanceMedicao", value); } }
		/// <summary>
		/// Held as text rather than as a DateTime, so its format is whatever callers write.
		/// </summary>
		public string HoraMedicao { get { return GetString("HoraMedicao"); } set { SetProperty("HoraMedicao", value); } }
		/// <summary>
		/// Read-only child list fetched by the field name MedicaoAvaliacao.
		/// </summary>
		public Avaliacoes AvaliacaoMedicao { get { return GetChildren<Avaliacoes>("MedicaoAvaliacao"); } }
	}

	/// <summary>Coleção: Valor medido de um item numa performance.</summary>
	public class MedicoesPerformance : TelosPersistentCollection<MedicaoPerformance>
	{
		public MedicoesPerformance(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByPerformanceMedicao(object valor) { TelosFilterBy("PerformanceMedicao", "=", valor); }
	}
}
