/*
 * Maps a stored record holding three decimal amounts and references to a ProducaoGusa, a
 * LoteProducao and a Material. Each property reads and writes one named field through the base
 * class. A collection type narrows queries by material or by production.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Pesagem de finos de uma produção.</summary>
	public class PesagemFinos : TelosPersistentObject
	{
		public PesagemFinos(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// The string given to GetDecimal and SetProperty is the field key, kept apart from the
		/// property name, so renaming the property does not rename the stored field.
		/// </summary>
		public decimal QuantidadeM3 { get { return GetDecimal("QuantidadeM3"); } set { SetProperty("QuantidadeM3", value); } }
		/// <summary>
		/// GetReference is told which type to load and its result is cast to it; a null result
		/// stays null through the cast.
		/// </summary>
		public ProducaoGusa ProducaoPesagem { get { return (ProducaoGusa)GetReference("ProducaoPesagem", typeof(ProducaoGusa)); } set { SetProperty("ProducaoPesagem", value); } }
		public LoteProducao LotePesagem { get { return (LoteProducao)GetReference("LotePesagem", typeof(LoteProducao)); } set { SetProperty("LotePesagem", value); } }
		public Material MaterialPesagem { get { return (Material)GetReference("MaterialPesagem", typeof(Material)); } set { SetProperty("MaterialPesagem", value); } }
		public decimal QuantidadeFinos { get { return GetDecimal("QuantidadeFinos"); } set { SetProperty("QuantidadeFinos", value); } }
		public decimal DensidadeFino { get { return GetDecimal("DensidadeFino"); } set { SetProperty("DensidadeFino", value); } }
	}

	/// <summary>Coleção: Pesagem de finos de uma produção.</summary>
	public class PesagensFinos : TelosPersistentCollection<PesagemFinos>
	{
		public PesagensFinos(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// The operator is fixed at "=" and valor is passed on as given.
		/// </summary>
		public void FilterByMaterialPesagem(object valor) { TelosFilterBy("MaterialPesagem", "=", valor); }
		public void FilterByProducaoPesagem(object valor) { TelosFilterBy("ProducaoPesagem", "=", valor); }
	}
}
