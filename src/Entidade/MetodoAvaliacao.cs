using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Método de avaliação de uma análise.</summary>
	public class MetodoAvaliacao : TelosPersistentObject
	{
		public MetodoAvaliacao(TelosPersistenceBroker pb) : base(pb) {}

		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
	}

	/// <summary>Coleção: Método de avaliação de uma análise.</summary>
	public class MetodosAvaliacao : TelosPersistentCollection<MetodoAvaliacao>
	{
		public MetodosAvaliacao(TelosPersistenceBroker pb) : base(pb) {}
	}
}
