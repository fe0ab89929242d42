/*
 * Represents a creditor as a single reference to a Pessoa. The collection type adds no filters or
 * sorts of its own beyond the constructor that takes the broker.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.OfficeManager.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Credor (fornecedor).</summary>
	public class Credor : TelosPersistentObject
	{
		public Credor(TelosPersistenceBroker pb) : base(pb) {}

		public Pessoa PessoaCredor { get { return (Pessoa)GetReference("PessoaCredor", typeof(Pessoa)); } set { SetProperty("PessoaCredor", value); } }
	}

	/// <summary>Coleção: Credor (fornecedor).</summary>
	public class Credores : TelosPersistentCollection<Credor>
	{
		public Credores(TelosPersistenceBroker pb) : base(pb) {}
	}
}
