/*
 * Represents a customer only as a link to a Pessoa record, stored as PessoaCliente and cast back
 * to Pessoa when read.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.OfficeManager.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Cliente.</summary>
	public class Cliente : TelosPersistentObject
	{
		public Cliente(TelosPersistenceBroker pb) : base(pb) {}

		public Pessoa PessoaCliente { get { return (Pessoa)GetReference("PessoaCliente", typeof(Pessoa)); } set { SetProperty("PessoaCliente", value); } }
	}
}
