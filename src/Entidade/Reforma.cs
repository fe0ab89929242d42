using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Reforma (campanha) de um forno.</summary>
	public class Reforma : TelosPersistentObject
	{
		public Reforma(TelosPersistenceBroker pb) : base(pb) {}

	}

	/// <summary>Coleção: Reforma (campanha) de um forno.</summary>
	public class Reformas : TelosPersistentCollection<Reforma>
	{
		public Reformas(TelosPersistenceBroker pb) : base(pb) {}
	}
}
