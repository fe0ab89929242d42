/*
 * Stores the date from which a cost record applies to a material group within a company. The
 * collection filters by company and by group with "=", and orders by that date. Combining both
 * filters with SortByDataVigente lists one group's cost dates for one company in order.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Custo vigente de um grupo de materiais.</summary>
	public class CustoGrupoProduto : TelosPersistentObject
	{
		public CustoGrupoProduto(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaCusto { get { return (Empresa)GetReference("EmpresaCusto", typeof(Empresa)); } set { SetProperty("EmpresaCusto", value); } }
		public GrupoMateriais GrupoMaterialCusto { get { return (GrupoMateriais)GetReference("GrupoMaterialCusto", typeof(GrupoMateriais)); } set { SetProperty("GrupoMaterialCusto", value); } }
		/// <summary>
		/// DataVigente is the only date on the record and the only field the collection sorts by.
		/// </summary>
		public DateTime DataVigente { get { return GetDateTime("DataVigente"); } set { SetProperty("DataVigente", value); } }
	}

	/// <summary>Coleção: Custo vigente de um grupo de materiais.</summary>
	public class CustosGruposProdutos : TelosPersistentCollection<CustoGrupoProduto>
	{
		public CustosGruposProdutos(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaCusto(object valor) { TelosFilterBy("EmpresaCusto", "=", valor); }
		public void FilterByGrupoMaterialCusto(object valor) { TelosFilterBy("GrupoMaterialCusto", "=", valor); }
		/// <summary>
		/// decrescente is forwarded as the direction flag; true asks for the reverse of the default
		/// order used elsewhere with false.
		/// </summary>
		public void SortByDataVigente(bool decrescente) { TelosSortBy("DataVigente", decrescente); }
	}
}
