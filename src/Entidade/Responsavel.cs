/*
 * Exposes a single text field, Usuario, read with GetString and written with SetProperty under the
 * same name.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Responsável (usuário) da empresa.</summary>
	public class Responsavel : TelosPersistentObject
	{
		public Responsavel(TelosPersistenceBroker pb) : base(pb) {}

		public string Usuario { get { return GetString("Usuario"); } set { SetProperty("Usuario", value); } }
	}
}
