/*
 * Records a LoteProducao sent to a Porto on a date, with a decimal quantity and a text
 * FiltroEmpresa. A collection type filters by each of these fields except the quantity.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Transporte de um lote.</summary>
	public class TransporteLote : TelosPersistentObject
	{
		public TransporteLote(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// FiltroEmpresa is plain text, not an Empresa reference, so it is read with GetString and
		/// filtered with whatever valor the caller passes rather than an Empresa object.
		/// </summary>
		public string FiltroEmpresa { get { return GetString("FiltroEmpresa"); } set { SetProperty("FiltroEmpresa", value); } }
		public LoteProducao LoteTransportado { get { return (LoteProducao)GetReference("LoteTransportado", typeof(LoteProducao)); } set { SetProperty("LoteTransportado", value); } }
		public Porto PortoTransporte { get { return (Porto)GetReference("PortoTransporte", typeof(Porto)); } set { SetProperty("PortoTransporte", value); } }
		public DateTime DataTransporte { get { return GetDateTime("DataTransporte"); } set { SetProperty("DataTransporte", value); } }
		public decimal QuantidadeTransportada { get { return GetDecimal("QuantidadeTransportada"); } set { SetProperty("QuantidadeTransportada", value); } }
	}

	/// <summary>Coleção: Transporte de um lote.</summary>
	public class TransportesLotes : TelosPersistentCollection<TransporteLote>
	{
		public TransportesLotes(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFiltroEmpresa(object valor) { TelosFilterBy("FiltroEmpresa", "=", valor); }
		public void FilterByLoteTransportado(object valor) { TelosFilterBy("LoteTransportado", "=", valor); }
		public void FilterByPortoTransporte(object valor) { TelosFilterBy("PortoTransporte", "=", valor); }
		/// <summary>
		/// Only the operator form exists for DataTransporte, so a single-date match needs "="
		/// passed explicitly.
		/// </summary>
		public void FilterByDataTransporte(string operador, object valor) { TelosFilterBy("DataTransporte", operador, valor); }
	}
}
