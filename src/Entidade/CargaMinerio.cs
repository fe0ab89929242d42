/*
 * Stores one ore line of a charge, with its lot, material, quantity and fines, and provides a
 * collection type to query such lines. The collection can filter only by the parent charge, with
 * "=" fixed as the operator. It sorts by lot or by material, and each sort takes a direction and a
 * position that are passed on unchanged.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Carga de minério.</summary>
	public class CargaMinerio : TelosPersistentObject
	{
		public CargaMinerio(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// Must keep the same spelling as the literal in CargaCargaMinerio, or lookups that use
		/// this constant miss the field.
		/// </summary>
		public const string CargaCargaMinerio_Name = "CargaCargaMinerio";

		public Carga CargaCargaMinerio { get { return (Carga)GetReference("CargaCargaMinerio", typeof(Carga)); } set { SetProperty("CargaCargaMinerio", value); } }
		public LoteProducao LoteCargaMinerio { get { return (LoteProducao)GetReference("LoteCargaMinerio", typeof(LoteProducao)); } set { SetProperty("LoteCargaMinerio", value); } }
		public Material MaterialCargaMinerio { get { return (Material)GetReference("MaterialCargaMinerio", typeof(Material)); } set { SetProperty("MaterialCargaMinerio", value); } }
		/// <summary>
		/// The field name carries the CargaMinerio suffix, unlike Quantidade in
		/// CargaMateriaPrimaFundente, so the two types cannot share field-name literals.
		/// </summary>
		public decimal QuantidadeCargaMinerio { get { return GetDecimal("QuantidadeCargaMinerio"); } set { SetProperty("QuantidadeCargaMinerio", value); } }
		public decimal FinoMinerio { get { return GetDecimal("FinoMinerio"); } set { SetProperty("FinoMinerio", value); } }
	}

	/// <summary>Coleção: Carga de minério.</summary>
	public class CargasMinerios : TelosPersistentCollection<CargaMinerio>
	{
		public CargasMinerios(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCargaCargaMinerio(object valor) { TelosFilterBy("CargaCargaMinerio", "=", valor); }
		public void SortByLoteCargaMinerio(bool decrescente, int posicao) { TelosSortBy("LoteCargaMinerio", decrescente, posicao); }
		public void SortByMaterialCargaMinerio(bool decrescente, int posicao) { TelosSortBy("MaterialCargaMinerio", decrescente, posicao); }
	}
}
