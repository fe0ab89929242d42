using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Almoxarifado da empresa.</summary>
	public class Almoxarifado : TelosPersistentObject
	{
		public Almoxarifado(TelosPersistenceBroker pb) : base(pb) {}

	}
}
