// Stand-in for the Telos server-side control base class.
using Telos.Context;
using Telos.Server.Persistence;

namespace Telos.Server.Control
{
	public class TelosControlSv
	{
		protected TelosPersistenceBroker telosPb;

		public TelosControlSv(TelosPersistenceBroker pb) { telosPb = pb; }

		public TelosThreadContext Thread { get { return TelosThreadContext.Current; } }
	}
}
