/*
 * Maps a stored ticket with a company, an exit date, a Situacao text, a destination Almoxarifado,
 * integer weights and a decimal Metragem. A collection type filters by company, date, status or
 * storeroom. DataSaida has both an "=" form and an operator form, while Situacao has only the
 * operator form.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Ticket de pesagem (carvão).</summary>
	public class Ticket : TelosPersistentObject
	{
		public Ticket(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaTicket { get { return (Empresa)GetReference("EmpresaTicket", typeof(Empresa)); } set { SetProperty("EmpresaTicket", value); } }
		public DateTime DataSaida { get { return GetDateTime("DataSaida"); } set { SetProperty("DataSaida", value); } }
		public string Situacao { get { return GetString("Situacao"); } set { SetProperty("Situacao", value); } }
		public Almoxarifado AlmoxarifadoDestino { get { return (Almoxarifado)GetReference("AlmoxarifadoDestino", typeof(Almoxarifado)); } set { SetProperty("AlmoxarifadoDestino", value); } }
		/// <summary>
		/// PesoBruto and Tara are ints, so they hold whole numbers only; this class has no
		/// net-weight field and computes none.
		/// </summary>
		public int PesoBruto { get { return GetInt("PesoBruto"); } set { SetProperty("PesoBruto", value); } }
		public int Tara { get { return GetInt("Tara"); } set { SetProperty("Tara", value); } }
		public decimal Metragem { get { return GetDecimal("Metragem"); } set { SetProperty("Metragem", value); } }
	}

	/// <summary>Coleção: Ticket de pesagem (carvão).</summary>
	public class Tickets : TelosPersistentCollection<Ticket>
	{
		public Tickets(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaTicket(object valor) { TelosFilterBy("EmpresaTicket", "=", valor); }
		public void FilterByDataSaida(object valor) { TelosFilterBy("DataSaida", "=", valor); }
		public void FilterByDataSaida(string operador, object valor) { TelosFilterBy("DataSaida", operador, valor); }
		/// <summary>
		/// The operador argument is forwarded unchanged, so an exact status match needs the caller
		/// to pass "=".
		/// </summary>
		public void FilterBySituacao(string operador, object valor) { TelosFilterBy("Situacao", operador, valor); }
		public void FilterByAlmoxarifadoDestino(object valor) { TelosFilterBy("AlmoxarifadoDestino", "=", valor); }
	}
}
