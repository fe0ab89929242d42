using System;
using Telos.Server.Persistence;

namespace PelsaZa.OfficeManager.Entidade
{
	/// <summary>Pessoa física ou jurídica.</summary>
	public class Pessoa : TelosPersistentObject
	{
		public Pessoa(TelosPersistenceBroker pb) : base(pb) {}

		public string Nome { get { return GetString("Nome"); } set { SetProperty("Nome", value); } }
	}
}
