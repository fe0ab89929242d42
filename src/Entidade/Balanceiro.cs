/*
 * Balanceiro holds only a Codigo, stored under that name by the base class.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Operador da balança.</summary>
	public class Balanceiro : TelosPersistentObject
	{
		public Balanceiro(TelosPersistenceBroker pb) : base(pb) {}

		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
	}
}
