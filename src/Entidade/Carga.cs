/*
 * Carga records the minério quantity for a range of cargas, CargaInicial to CargaFinal, that
 * belongs to one ProducaoGusa. Cargas filters by production and sorts by CargaFinal.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Cargas (de CargaInicial a CargaFinal) de uma produção.</summary>
	public class Carga : TelosPersistentObject
	{
		public Carga(TelosPersistenceBroker pb) : base(pb) {}

		public decimal QuantidadeMinerio { get { return GetDecimal("QuantidadeMinerio"); } set { SetProperty("QuantidadeMinerio", value); } }
		public ProducaoGusa ProducaoCarga { get { return (ProducaoGusa)GetReference("ProducaoCarga", typeof(ProducaoGusa)); } set { SetProperty("ProducaoCarga", value); } }
		/// <summary>
		/// The range bounds are stored as independent ints; nothing here checks that CargaInicial
		/// is at most CargaFinal.
		/// </summary>
		public int CargaInicial { get { return GetInt("CargaInicial"); } set { SetProperty("CargaInicial", value); } }
		public int CargaFinal { get { return GetInt("CargaFinal"); } set { SetProperty("CargaFinal", value); } }
	}

	/// <summary>Coleção: Cargas (de CargaInicial a CargaFinal) de uma produção.</summary>
	public class Cargas : TelosPersistentCollection<Carga>
	{
		public Cargas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByProducaoCarga(object valor) { TelosFilterBy("ProducaoCarga", "=", valor); }
		/// <summary>
		/// With decrescente true the carga with the highest CargaFinal comes first after loading.
		/// </summary>
		public void SortByCargaFinal(bool decrescente) { TelosSortBy("CargaFinal", decrescente); }
	}
}
