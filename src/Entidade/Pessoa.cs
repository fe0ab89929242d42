/*
 * Exposes three text fields, CNP, InscrEstadual and Nome, each read with GetString and written
 * with SetProperty under a key equal to its property name.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.OfficeManager.Entidade
{
	/// <summary>Pessoa física ou jurídica.</summary>
	public class Pessoa : TelosPersistentObject
	{
		public Pessoa(TelosPersistenceBroker pb) : base(pb) {}

		public string CNP { get { return GetString("CNP"); } set { SetProperty("CNP", value); } }
		public string InscrEstadual { get { return GetString("InscrEstadual"); } set { SetProperty("InscrEstadual", value); } }
		public string Nome { get { return GetString("Nome"); } set { SetProperty("Nome", value); } }
	}
}
