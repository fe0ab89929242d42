/*
 * Exposes one text field, Codigo, read with GetString and written with SetProperty under that
 * name.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Unidade de medida.</summary>
	public class Unidade : TelosPersistentObject
	{
		public Unidade(TelosPersistenceBroker pb) : base(pb) {}

		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
	}
}
