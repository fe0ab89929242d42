/*
 * Maps a row marking one Material as relevant for one Empresa's production stock. The collection
 * lists those rows for a given Empresa through an equality filter on EmpresaMaterialRelevante.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Material relevante para o estoque da produção.</summary>
	public class MaterialRelevanteEstoqueProducao : TelosPersistentObject
	{
		public MaterialRelevanteEstoqueProducao(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Each row holds one Material and one Empresa, and nothing here blocks a second row for
		/// the same pair.
		/// </summary>
		public Material MaterialRelevante { get { return (Material)GetReference("MaterialRelevante", typeof(Material)); } set { SetProperty("MaterialRelevante", value); } }
		public Empresa EmpresaMaterialRelevante { get { return (Empresa)GetReference("EmpresaMaterialRelevante", typeof(Empresa)); } set { SetProperty("EmpresaMaterialRelevante", value); } }
	}

	/// <summary>Coleção: Material relevante para o estoque da produção.</summary>
	public class MateriaisRelevantesEstoquesProducao : TelosPersistentCollection<MaterialRelevanteEstoqueProducao>
	{
		public MateriaisRelevantesEstoquesProducao(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaMaterialRelevante(object valor) { TelosFilterBy("EmpresaMaterialRelevante", "=", valor); }
	}
}
