/*
 * Maps a driver record to one Pessoa from the OfficeManager entities. The driver adds no fields of
 * its own beyond that reference.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.OfficeManager.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Motorista de um veículo.</summary>
	public class Motorista : TelosPersistentObject
	{
		public Motorista(TelosPersistenceBroker pb) : base(pb) {}

		public Pessoa PessoaMotorista { get { return (Pessoa)GetReference("PessoaMotorista", typeof(Pessoa)); } set { SetProperty("PessoaMotorista", value); } }
	}
}
