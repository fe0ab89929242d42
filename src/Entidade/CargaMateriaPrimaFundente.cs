/*
 * Stores one raw-material or flux line of a charge and provides a collection type for querying
 * such lines. Each property reads and writes a field of the same name through the inherited typed
 * accessors, so a getter and its setter stay linked only while both spell the field the same way.
 * The collection's FilterBy and SortBy methods pass those same field names to the inherited query
 * helpers. Renaming a field therefore means changing every literal that spells it.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Carga de matéria-prima e fundentes.</summary>
	public class CargaMateriaPrimaFundente : TelosPersistentObject
	{
		public CargaMateriaPrimaFundente(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// Repeats the literal that CargaMatFund uses; if one is changed without the other, code
		/// that names the field through this constant goes out of step with the property.
		/// </summary>
		public const string CargaMatFund_Name = "CargaMatFund";

		/// <summary>
		/// The cast throws InvalidCastException if the stored reference is of another type; a null
		/// reference comes back as null.
		/// </summary>
		public Carga CargaMatFund { get { return (Carga)GetReference("CargaMatFund", typeof(Carga)); } set { SetProperty("CargaMatFund", value); } }
		public LoteProducao LoteCargaMatPrimFund { get { return (LoteProducao)GetReference("LoteCargaMatPrimFund", typeof(LoteProducao)); } set { SetProperty("LoteCargaMatPrimFund", value); } }
		public Material MaterialCargaMatPrimFund { get { return (Material)GetReference("MaterialCargaMatPrimFund", typeof(Material)); } set { SetProperty("MaterialCargaMatPrimFund", value); } }
		public decimal Quantidade { get { return GetDecimal("Quantidade"); } set { SetProperty("Quantidade", value); } }
		public decimal FinosMatPrim { get { return GetDecimal("FinosMatPrim"); } set { SetProperty("FinosMatPrim", value); } }
	}

	/// <summary>Coleção: Carga de matéria-prima e fundentes.</summary>
	public class CargasMateriasPrimasFundentes : TelosPersistentCollection<CargaMateriaPrimaFundente>
	{
		public CargasMateriasPrimasFundentes(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByMaterialCargaMatPrimFund(object valor) { TelosFilterBy("MaterialCargaMatPrimFund", "=", valor); }
		public void FilterByCargaMatFund(object valor) { TelosFilterBy("CargaMatFund", "=", valor); }
		/// <summary>
		/// Both arguments go unchanged to TelosSortBy along with the field name, so any checks on
		/// decrescente or posicao happen there.
		/// </summary>
		public void SortByLoteCargaMatPrimFund(bool decrescente, int posicao) { TelosSortBy("LoteCargaMatPrimFund", decrescente, posicao); }
		public void SortByMaterialCargaMatPrimFund(bool decrescente, int posicao) { TelosSortBy("MaterialCargaMatPrimFund", decrescente, posicao); }
	}
}
