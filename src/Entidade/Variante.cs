/*
 * Declares a persistent type with only the broker constructor and no properties of its own.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Variante de classificação.</summary>
	public class Variante : TelosPersistentObject
	{
		public Variante(TelosPersistenceBroker pb) : base(pb) {}

	}
}
