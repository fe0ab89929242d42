/*
 * Ties a stored record to a Forno and a date. A collection type filters by furnace, or by date
 * with a caller-given operator, and sorts by date.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Reforma (campanha) de um forno.</summary>
	public class Reforma : TelosPersistentObject
	{
		public Reforma(TelosPersistenceBroker pb) : base(pb) {}

		public Forno FornoReforma { get { return (Forno)GetReference("FornoReforma", typeof(Forno)); } set { SetProperty("FornoReforma", value); } }
		public DateTime DataReforma { get { return GetDateTime("DataReforma"); } set { SetProperty("DataReforma", value); } }
	}

	/// <summary>Coleção: Reforma (campanha) de um forno.</summary>
	public class Reformas : TelosPersistentCollection<Reforma>
	{
		public Reformas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFornoReforma(object valor) { TelosFilterBy("FornoReforma", "=", valor); }
		/// <summary>
		/// Date filtering has only the operator form, so matching an exact date needs "=" passed
		/// explicitly.
		/// </summary>
		public void FilterByDataReforma(string operador, object valor) { TelosFilterBy("DataReforma", operador, valor); }
		/// <summary>
		/// The parameterless sort passes false where the overload below passes decrescente.
		/// </summary>
		public void SortByDataReforma() { TelosSortBy("DataReforma", false); }
		public void SortByDataReforma(bool decrescente) { TelosSortBy("DataReforma", decrescente); }
	}
}
