/*
 * Maps an evaluated item identified by CodigoItemAvaliacao and described by Descricao. The
 * collection filters these items by that code.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Item avaliado nas performances.</summary>
	public class ItemAvaliacaoPerformance : TelosPersistentObject
	{
		public ItemAvaliacaoPerformance(TelosPersistenceBroker pb) : base(pb) {}

		public string CodigoItemAvaliacao { get { return GetString("CodigoItemAvaliacao"); } set { SetProperty("CodigoItemAvaliacao", value); } }
		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
	}

	/// <summary>Coleção: Item avaliado nas performances.</summary>
	public class ItensAvaliacaoPerformance : TelosPersistentCollection<ItemAvaliacaoPerformance>
	{
		public ItensAvaliacaoPerformance(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Only an operator form exists, so an exact match must pass "=" explicitly: ("=", v) gives
		/// CodigoItemAvaliacao = v.
		/// </summary>
		public void FilterByCodigoItemAvaliacao(string operador, object valor) { TelosFilterBy("CodigoItemAvaliacao", operador, valor); }
	}
}
