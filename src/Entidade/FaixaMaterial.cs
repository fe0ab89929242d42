/*
 * Stores a minimum and maximum for one chemical element on a Material, despite the Lote wording in
 * the field names. The collection filters by material only.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Faixa de um elemento para um material.</summary>
	public class FaixaMaterial : TelosPersistentObject
	{
		public FaixaMaterial(TelosPersistenceBroker pb) : base(pb) {}

		public Material MaterialFaixaLote { get { return (Material)GetReference("MaterialFaixaLote", typeof(Material)); } set { SetProperty("MaterialFaixaLote", value); } }
		public ElementoQuimico ElementoFaixaLote { get { return (ElementoQuimico)GetReference("ElementoFaixaLote", typeof(ElementoQuimico)); } set { SetProperty("ElementoFaixaLote", value); } }
		/// <summary>
		/// Minimo and Maximo are set independently; their order is not checked here.
		/// </summary>
		public decimal Minimo { get { return GetDecimal("Minimo"); } set { SetProperty("Minimo", value); } }
		public decimal Maximo { get { return GetDecimal("Maximo"); } set { SetProperty("Maximo", value); } }
	}

	/// <summary>Coleção: Faixa de um elemento para um material.</summary>
	public class FaixasMaterial : TelosPersistentCollection<FaixaMaterial>
	{
		public FaixasMaterial(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByMaterialFaixaLote(object valor) { TelosFilterBy("MaterialFaixaLote", "=", valor); }
	}
}
