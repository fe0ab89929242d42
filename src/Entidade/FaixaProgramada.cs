/*
 * Stores a planned minimum and maximum quantity for one chemical element. The record is linked to
 * a ProgramacaoProducao, not to a DetalheProgramacao. The collection filters by programme and
 * sorts ascending by element.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Laboratorio.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Faixa programada de um elemento num detalhe da programação.</summary>
	public class FaixaProgramada : TelosPersistentObject
	{
		public FaixaProgramada(TelosPersistenceBroker pb) : base(pb) {}

		public ProgramacaoProducao ProgramacaoFaixa { get { return (ProgramacaoProducao)GetReference("ProgramacaoFaixa", typeof(ProgramacaoProducao)); } set { SetProperty("ProgramacaoFaixa", value); } }
		public ElementoQuimico ElementoFaixa { get { return (ElementoQuimico)GetReference("ElementoFaixa", typeof(ElementoQuimico)); } set { SetProperty("ElementoFaixa", value); } }
		/// <summary>
		/// QtdMinima and QtdMaxima are independent decimals; nothing here keeps the minimum at or
		/// below the maximum.
		/// </summary>
		public decimal QtdMinima { get { return GetDecimal("QtdMinima"); } set { SetProperty("QtdMinima", value); } }
		public decimal QtdMaxima { get { return GetDecimal("QtdMaxima"); } set { SetProperty("QtdMaxima", value); } }
	}

	/// <summary>Coleção: Faixa programada de um elemento num detalhe da programação.</summary>
	public class FaixasProgramadas : TelosPersistentCollection<FaixaProgramada>
	{
		public FaixasProgramadas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByProgramacaoFaixa(object valor) { TelosFilterBy("ProgramacaoFaixa", "=", valor); }
		/// <summary>
		/// The descending flag is fixed as false.
		/// </summary>
		public void SortByElementoFaixa() { TelosSortBy("ElementoFaixa", false); }
	}
}
