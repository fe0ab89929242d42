using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Credor (fornecedor).</summary>
	public class Credor : TelosPersistentObject
	{
		public Credor(TelosPersistenceBroker pb) : base(pb) {}

	}
}
