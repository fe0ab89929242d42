/*
 * Maps a pairing of an Empresa with one Material, which is held in the field
 * MateriaPrimasFundentes. The collection lists the pairings recorded for a given Empresa.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Matéria-prima ou fundente principal.</summary>
	public class MateriaPrimaFundentePrincipal : TelosPersistentObject
	{
		public MateriaPrimaFundentePrincipal(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaMateriaPrima { get { return (Empresa)GetReference("EmpresaMateriaPrima", typeof(Empresa)); } set { SetProperty("EmpresaMateriaPrima", value); } }
		public Material MateriaPrimasFundentes { get { return (Material)GetReference("MateriaPrimasFundentes", typeof(Material)); } set { SetProperty("MateriaPrimasFundentes", value); } }
	}

	/// <summary>Coleção: Matéria-prima ou fundente principal.</summary>
	public class MateriasPrimasFundentesPrincipais : TelosPersistentCollection<MateriaPrimaFundentePrincipal>
	{
		public MateriasPrimasFundentesPrincipais(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Matches with "=" only: pass the Empresa to narrow the collection to its rows.
		/// </summary>
		public void FilterByEmpresaMateriaPrima(object valor) { TelosFilterBy("EmpresaMateriaPrima", "=", valor); }
	}
}
