/*
 * Links a phone number to a Pessoa and declares a collection filterable by that person. DDD and
 * Numero are ints, so leading zeros are not kept: a DDD set from 031 comes back as 31.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.OfficeManager.Entidade
{
	/// <summary>Telefone de uma pessoa.</summary>
	public class Telefone : TelosPersistentObject
	{
		public Telefone(TelosPersistenceBroker pb) : base(pb) {}

		public Pessoa PessoaTelefone { get { return (Pessoa)GetReference("PessoaTelefone", typeof(Pessoa)); } set { SetProperty("PessoaTelefone", value); } }
		public int DDD { get { return GetInt("DDD"); } set { SetProperty("DDD", value); } }
		public int Numero { get { return GetInt("Numero"); } set { SetProperty("Numero", value); } }
	}

	/// <summary>Coleção: Telefone de uma pessoa.</summary>
	public class Telefones : TelosPersistentCollection<Telefone>
	{
		public Telefones(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByPessoaTelefone(object valor) { TelosFilterBy("PessoaTelefone", "=", valor); }
	}
}
