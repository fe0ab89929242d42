using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Nota fiscal de saída.</summary>
	public class NotaFiscalSaida : TelosPersistentObject
	{
		public NotaFiscalSaida(TelosPersistenceBroker pb) : base(pb) {}

	}
}
