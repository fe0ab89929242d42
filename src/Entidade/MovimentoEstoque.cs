using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Saldo do almoxarifado e material depois de um documento de estoque.</summary>
	public class MovimentoEstoque : TelosPersistentObject
	{
		public MovimentoEstoque(TelosPersistenceBroker pb) : base(pb) {}

		public decimal Saldo { get { return GetDecimal("Saldo"); } set { SetProperty("Saldo", value); } }
	}
}
