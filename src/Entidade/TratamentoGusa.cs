/*
 * Exposes one text field, CodigoTratamento, read with GetString and written with SetProperty under
 * the same name; there is no collection type.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Tratamento aplicado ao gusa de uma corrida.</summary>
	public class TratamentoGusa : TelosPersistentObject
	{
		public TratamentoGusa(TelosPersistenceBroker pb) : base(pb) {}

		public string CodigoTratamento { get { return GetString("CodigoTratamento"); } set { SetProperty("CodigoTratamento", value); } }
	}
}
