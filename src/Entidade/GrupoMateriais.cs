using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Grupo de materiais.</summary>
	public class GrupoMateriais : TelosPersistentObject
	{
		public GrupoMateriais(TelosPersistenceBroker pb) : base(pb) {}

	}
}
