/*
 * Links a tap (Corrida) to a production lot and records the quantity requested for that lot. The
 * collection can filter by either side of the link with "=", or by QuantidadeSolicitada with a
 * caller-chosen operator.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Ligação de uma corrida a um lote, com a quantidade solicitada.</summary>
	public class CorridaLote : TelosPersistentObject
	{
		public CorridaLote(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// Keep in step with the literal in CorridaCorridaLote, which names the same field.
		/// </summary>
		public const string CorridaCorridaLote_Name = "CorridaCorridaLote";

		public Corrida CorridaCorridaLote { get { return (Corrida)GetReference("CorridaCorridaLote", typeof(Corrida)); } set { SetProperty("CorridaCorridaLote", value); } }
		public LoteProducao LoteCorridaLote { get { return (LoteProducao)GetReference("LoteCorridaLote", typeof(LoteProducao)); } set { SetProperty("LoteCorridaLote", value); } }
		public decimal QuantidadeSolicitada { get { return GetDecimal("QuantidadeSolicitada"); } set { SetProperty("QuantidadeSolicitada", value); } }
	}

	/// <summary>Coleção: Ligação de uma corrida a um lote, com a quantidade solicitada.</summary>
	public class CorridasLotes : TelosPersistentCollection<CorridaLote>
	{
		public CorridasLotes(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCorridaCorridaLote(object valor) { TelosFilterBy("CorridaCorridaLote", "=", valor); }
		public void FilterByLoteCorridaLote(object valor) { TelosFilterBy("LoteCorridaLote", "=", valor); }
		/// <summary>
		/// E.g. FilterByQuantidadeSolicitada("&gt;", 0m) forwards "QuantidadeSolicitada", "&gt;"
		/// and 0m unchanged.
		/// </summary>
		public void FilterByQuantidadeSolicitada(string operador, object valor) { TelosFilterBy("QuantidadeSolicitada", operador, valor); }
	}
}
