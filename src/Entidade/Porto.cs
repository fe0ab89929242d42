/*
 * Holds a stored record's Codigo and Nome as text fields. A collection type has a single filter,
 * FilterByCodigo, which adds an equality condition on Codigo to the query.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Porto de embarque.</summary>
	public class Porto : TelosPersistentObject
	{
		public Porto(TelosPersistenceBroker pb) : base(pb) {}

		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
		public string Nome { get { return GetString("Nome"); } set { SetProperty("Nome", value); } }
	}

	/// <summary>Coleção: Porto de embarque.</summary>
	public class Portos : TelosPersistentCollection<Porto>
	{
		public Portos(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCodigo(object valor) { TelosFilterBy("Codigo", "=", valor); }
	}
}
