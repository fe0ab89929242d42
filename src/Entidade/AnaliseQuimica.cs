using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Análise química de uma corrida.</summary>
	public class AnaliseQuimica : TelosPersistentObject
	{
		public AnaliseQuimica(TelosPersistenceBroker pb) : base(pb) {}

		public Corrida CorridaAnalise { get { return (Corrida)GetReference("CorridaAnalise", typeof(Corrida)); } set { SetProperty("CorridaAnalise", value); } }
		public DateTime Data { get { return GetDateTime("Data"); } set { SetProperty("Data", value); } }
	}

	/// <summary>Coleção: Análise química de uma corrida.</summary>
	public class AnalisesQuimicas : TelosPersistentCollection<AnaliseQuimica>
	{
		public AnalisesQuimicas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCorridaAnalise(object valor) { TelosFilterBy("CorridaAnalise", "=", valor); }
		public void SortByData(bool decrescente) { TelosSortBy("Data", decrescente); }
	}
}
