using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Ticket de pesagem de produto acabado.</summary>
	public class TicketPA : TelosPersistentObject
	{
		public TicketPA(TelosPersistenceBroker pb) : base(pb) {}

		public LoteProducao Lote { get { return (LoteProducao)GetReference("Lote", typeof(LoteProducao)); } set { SetProperty("Lote", value); } }
		public int PesoLiquido { get { return GetInt("PesoLiquido"); } set { SetProperty("PesoLiquido", value); } }
	}
}
