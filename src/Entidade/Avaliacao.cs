/*
 * Avaliacao records a decimal value, ValordoItem, for one ItemAvaliacaoPerformance within one
 * MedicaoPerformance. Avaliacoes filters by either reference with equality. Each property is read
 * and written through the base class under its own name.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Avaliação de performance.</summary>
	public class Avaliacao : TelosPersistentObject
	{
		public Avaliacao(TelosPersistenceBroker pb) : base(pb) {}

		public MedicaoPerformance MedicaoAvaliacao { get { return (MedicaoPerformance)GetReference("MedicaoAvaliacao", typeof(MedicaoPerformance)); } set { SetProperty("MedicaoAvaliacao", value); } }
		public ItemAvaliacaoPerformance ItemAvaliadoAvaliacao { get { return (ItemAvaliacaoPerformance)GetReference("ItemAvaliadoAvaliacao", typeof(ItemAvaliacaoPerformance)); } set { SetProperty("ItemAvaliadoAvaliacao", value); } }
		/// <summary>
		/// The value is read with GetDecimal, so its precision is preserved on storage.
		/// </summary>
		public decimal ValordoItem { get { return GetDecimal("ValordoItem"); } set { SetProperty("ValordoItem", value); } }
	}

	/// <summary>Coleção: Avaliação de performance.</summary>
	public class Avaliacoes : TelosPersistentCollection<Avaliacao>
	{
		public Avaliacoes(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByMedicaoAvaliacao(object valor) { TelosFilterBy("MedicaoAvaliacao", "=", valor); }
		public void FilterByItemAvaliadoAvaliacao(object valor) { TelosFilterBy("ItemAvaliadoAvaliacao", "=", valor); }
	}
}
