/*
 * AnaliseEscoria ties a Forno to a date. AnalisesEscoria can filter by forno, by an exact date or
 * by a date compared with any operator, and can select only the forno column.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Análise de escória de um forno.</summary>
	public class AnaliseEscoria : TelosPersistentObject
	{
		public AnaliseEscoria(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// This is the same field name the property and FilterByFornoAnalise use, so callers can
		/// name the field without repeating the literal.
		/// </summary>
		public const string FornoAnalise_Name = "FornoAnalise";

		public Forno FornoAnalise { get { return (Forno)GetReference("FornoAnalise", typeof(Forno)); } set { SetProperty("FornoAnalise", value); } }
		public DateTime Data { get { return GetDateTime("Data"); } set { SetProperty("Data", value); } }
	}

	/// <summary>Coleção: Análise de escória de um forno.</summary>
	public class AnalisesEscoria : TelosPersistentCollection<AnaliseEscoria>
	{
		public AnalisesEscoria(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFornoAnalise(object valor) { TelosFilterBy("FornoAnalise", "=", valor); }
		public void FilterByData(object valor) { TelosFilterBy("Data", "=", valor); }
		/// <summary>
		/// The operator string goes to TelosFilterBy unchanged, for example "&gt;=" for a lower
		/// bound.
		/// </summary>
		public void FilterByData(string operador, object valor) { TelosFilterBy("Data", operador, valor); }
		public void SelectFornoAnalise() { TelosSelect("FornoAnalise"); }
	}
}
