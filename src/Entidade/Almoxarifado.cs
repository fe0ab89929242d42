/*
 * Almoxarifado stores Descricao and Codigo through the base class, each under its own property
 * name. Almoxarifados adds ascending sorts by either field; the false passed to TelosSortBy is the
 * descending flag that other collections expose as decrescente.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Almoxarifado da empresa.</summary>
	public class Almoxarifado : TelosPersistentObject
	{
		public Almoxarifado(TelosPersistenceBroker pb) : base(pb) {}

		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
	}

	/// <summary>Coleção: Almoxarifado da empresa.</summary>
	public class Almoxarifados : TelosPersistentCollection<Almoxarifado>
	{
		public Almoxarifados(TelosPersistenceBroker pb) : base(pb) {}

		public void SortByCodigo() { TelosSortBy("Codigo", false); }
		public void SortByDescricao() { TelosSortBy("Descricao", false); }
	}
}
