/*
 * Maps a stored schedule with a company, a furnace, a code, a decimal quantity and two dates. A
 * collection type filters by company, by furnace or by either date. Each date has two filter
 * overloads: one fixes the operator at "=" and the other takes it from the caller.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Programação de produção de um forno.</summary>
	public class ProgramacaoProducao : TelosPersistentObject
	{
		public ProgramacaoProducao(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaProgramacao { get { return (Empresa)GetReference("EmpresaProgramacao", typeof(Empresa)); } set { SetProperty("EmpresaProgramacao", value); } }
		public decimal QuantidadeGerar { get { return GetDecimal("QuantidadeGerar"); } set { SetProperty("QuantidadeGerar", value); } }
		/// <summary>
		/// The reference is fetched by type and cast, so a stored reference of another type would
		/// fail the cast rather than return null.
		/// </summary>
		public Forno FornoProgramacao { get { return (Forno)GetReference("FornoProgramacao", typeof(Forno)); } set { SetProperty("FornoProgramacao", value); } }
		public string CodigoProgramacao { get { return GetString("CodigoProgramacao"); } set { SetProperty("CodigoProgramacao", value); } }
		public DateTime DataInicial { get { return GetDateTime("DataInicial"); } set { SetProperty("DataInicial", value); } }
		public DateTime DataFinal { get { return GetDateTime("DataFinal"); } set { SetProperty("DataFinal", value); } }
	}

	/// <summary>Coleção: Programação de produção de um forno.</summary>
	public class ProgramacoesProducoes : TelosPersistentCollection<ProgramacaoProducao>
	{
		public ProgramacoesProducoes(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaProgramacao(object valor) { TelosFilterBy("EmpresaProgramacao", "=", valor); }
		public void FilterByFornoProgramacao(object valor) { TelosFilterBy("FornoProgramacao", "=", valor); }
		public void FilterByDataInicial(object valor) { TelosFilterBy("DataInicial", "=", valor); }
		/// <summary>
		/// The operador string is passed through with no check here, so its accepted values are
		/// whatever TelosFilterBy accepts.
		/// </summary>
		public void FilterByDataInicial(string operador, object valor) { TelosFilterBy("DataInicial", operador, valor); }
		public void FilterByDataFinal(object valor) { TelosFilterBy("DataFinal", "=", valor); }
		public void FilterByDataFinal(string operador, object valor) { TelosFilterBy("DataFinal", operador, valor); }
	}
}
