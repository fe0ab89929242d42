/*
 * AnaliseQuimica refers to both a PesagemCorrida and a Corrida, has a date, and exposes its
 * analysed elements as a child collection. AnalisesQuimicas filters by either reference and sorts
 * by date in a direction the caller picks.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Análise química de uma corrida.</summary>
	public class AnaliseQuimica : TelosPersistentObject
	{
		public AnaliseQuimica(TelosPersistenceBroker pb) : base(pb) {}

		public PesagemCorrida PesagemAnalise { get { return (PesagemCorrida)GetReference("PesagemAnalise", typeof(PesagemCorrida)); } set { SetProperty("PesagemAnalise", value); } }
		public Corrida CorridaAnalise { get { return (Corrida)GetReference("CorridaAnalise", typeof(Corrida)); } set { SetProperty("CorridaAnalise", value); } }
		public DateTime Data { get { return GetDateTime("Data"); } set { SetProperty("Data", value); } }
		/// <summary>
		/// The children are loaded by the base class through the relation name AnaliseElemento each
		/// time the property is read.
		/// </summary>
		public ElementosAnalisadosGusa ElementosAnalisados { get { return GetChildren<ElementosAnalisadosGusa>("AnaliseElemento"); } }
	}

	/// <summary>Coleção: Análise química de uma corrida.</summary>
	public class AnalisesQuimicas : TelosPersistentCollection<AnaliseQuimica>
	{
		public AnalisesQuimicas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByPesagemAnalise(object valor) { TelosFilterBy("PesagemAnalise", "=", valor); }
		public void FilterByCorridaAnalise(object valor) { TelosFilterBy("CorridaAnalise", "=", valor); }
		/// <summary>
		/// This overload fixes the field to CorridaAnalise and passes the connector, its text, the
		/// abre and fecha values and the operator straight to TelosFilterBy. That lets the caller
		/// combine this condition with earlier ones instead of using plain equality.
		/// </summary>
		public void FilterByCorridaAnalise(short conector, string textoConector, short abre, string operador, object valor, short fecha) { TelosFilterBy(conector, textoConector, abre, "CorridaAnalise", operador, valor, fecha); }
		/// <summary>
		/// With decrescente true the newest analysis comes first.
		/// </summary>
		public void SortByData(bool decrescente) { TelosSortBy("Data", decrescente); }
	}
}
