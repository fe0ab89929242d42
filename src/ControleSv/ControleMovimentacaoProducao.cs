using System;
using Telos.Server.Control;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.ControleSv
{
	/// <summary>
	/// Classe controladora da Movimentação da Produção
	/// </summary>
	public class ControleMovimentacaoProducao : TelosControlSv
	{
		public ControleMovimentacaoProducao(TelosPersistenceBroker pb) : base(pb)
		{}
	}
}
