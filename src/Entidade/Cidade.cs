/*
 * Stores a city with one text field, Nome, which is read and written under that same field name.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Cidade.</summary>
	public class Cidade : TelosPersistentObject
	{
		public Cidade(TelosPersistenceBroker pb) : base(pb) {}

		public string Nome { get { return GetString("Nome"); } set { SetProperty("Nome", value); } }
	}
}
