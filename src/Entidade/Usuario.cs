/*
 * Exposes one text field, Nome, read with GetString and written with SetProperty under that name.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Usuário do sistema.</summary>
	public class Usuario : TelosPersistentObject
	{
		public Usuario(TelosPersistenceBroker pb) : base(pb) {}

		public string Nome { get { return GetString("Nome"); } set { SetProperty("Nome", value); } }
	}
}
