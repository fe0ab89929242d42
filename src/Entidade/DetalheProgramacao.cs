/*
 * Stores one dated detail row of a ProgramacaoProducao. The collection filters by parent programme
 * or by exact date with "=", and sorts by that date.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Detalhe (período) de uma programação de produção.</summary>
	public class DetalheProgramacao : TelosPersistentObject
	{
		public DetalheProgramacao(TelosPersistenceBroker pb) : base(pb) {}

		public ProgramacaoProducao ProgramacaoDetalhe { get { return (ProgramacaoProducao)GetReference("ProgramacaoDetalhe", typeof(ProgramacaoProducao)); } set { SetProperty("ProgramacaoDetalhe", value); } }
		public DateTime DataDetalhe { get { return GetDateTime("DataDetalhe"); } set { SetProperty("DataDetalhe", value); } }
	}

	/// <summary>Coleção: Detalhe (período) de uma programação de produção.</summary>
	public class DetalhesProgramacao : TelosPersistentCollection<DetalheProgramacao>
	{
		public DetalhesProgramacao(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByProgramacaoDetalhe(object valor) { TelosFilterBy("ProgramacaoDetalhe", "=", valor); }
		public void FilterByDataDetalhe(object valor) { TelosFilterBy("DataDetalhe", "=", valor); }
		/// <summary>
		/// The direction flag is fixed as false, so callers cannot choose descending order through
		/// this method.
		/// </summary>
		public void SortByDataDetalhe() { TelosSortBy("DataDetalhe", false); }
	}
}
