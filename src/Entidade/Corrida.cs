using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Corrida de gusa de um forno.</summary>
	public class Corrida : TelosPersistentObject
	{
		public Corrida(TelosPersistenceBroker pb) : base(pb) {}

		public decimal SaldoALancar { get { return GetDecimal("SaldoALancar"); } set { SetProperty("SaldoALancar", value); } }
	}
}
