/*
 * Maps one occurrence count for a ProducaoGusa record and a TipoOcorrencia. The collection filters
 * by either reference, so occurrences can be gathered per production record or per type.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Ocorrência na produção de um forno.</summary>
	public class OcorrenciaProducao : TelosPersistentObject
	{
		public OcorrenciaProducao(TelosPersistenceBroker pb) : base(pb) {}

		public ProducaoGusa ProducaoGusaOcorrencia { get { return (ProducaoGusa)GetReference("ProducaoGusaOcorrencia", typeof(ProducaoGusa)); } set { SetProperty("ProducaoGusaOcorrencia", value); } }
		public TipoOcorrencia TipoOcorrenciaOcorrencia { get { return (TipoOcorrencia)GetReference("TipoOcorrenciaOcorrencia", typeof(TipoOcorrencia)); } set { SetProperty("TipoOcorrenciaOcorrencia", value); } }
		/// <summary>
		/// The count is an int field on the row, so several events of one type can be held as one
		/// row with a higher number.
		/// </summary>
		public int QuantidadeOcorrencia { get { return GetInt("QuantidadeOcorrencia"); } set { SetProperty("QuantidadeOcorrencia", value); } }
	}

	/// <summary>Coleção: Ocorrência na produção de um forno.</summary>
	public class OcorrenciasProducao : TelosPersistentCollection<OcorrenciaProducao>
	{
		public OcorrenciasProducao(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByProducaoGusaOcorrencia(object valor) { TelosFilterBy("ProducaoGusaOcorrencia", "=", valor); }
		/// <summary>
		/// Always uses "=", so callers pass the TipoOcorrencia to match.
		/// </summary>
		public void FilterByTipoOcorrenciaOcorrencia(object valor) { TelosFilterBy("TipoOcorrenciaOcorrencia", "=", valor); }
	}
}
