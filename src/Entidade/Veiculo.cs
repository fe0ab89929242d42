/*
 * Holds a text Placa and a Cidade reference; the reference property shares its type's name, and
 * GetReference loads it and casts the result.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Veículo pesado na balança.</summary>
	public class Veiculo : TelosPersistentObject
	{
		public Veiculo(TelosPersistenceBroker pb) : base(pb) {}

		public string Placa { get { return GetString("Placa"); } set { SetProperty("Placa", value); } }
		public Cidade Cidade { get { return (Cidade)GetReference("Cidade", typeof(Cidade)); } set { SetProperty("Cidade", value); } }
	}
}
