/*
 * Maps the weighing of a Corrida with its company, weighing number, date and text time, and two
 * automatic flags. It also links the vehicle, Motorista, Recipiente and Balanceiro, holds the
 * destination LoteProducao, and stores gross, net and tare weights. Weights are stored as given,
 * and nothing here derives PesoLiquido from PesoBruto and TaraPesagem, so a change to one leaves
 * the others as they were. PesagensCorridas filters by company, date, Corrida or tare, and sorts
 * by date or time.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Pesagem de uma corrida.</summary>
	public class PesagemCorrida : TelosPersistentObject
	{
		public PesagemCorrida(TelosPersistenceBroker pb) : base(pb) {}

		public Empresa EmpresaPesagemCorrida { get { return (Empresa)GetReference("EmpresaPesagemCorrida", typeof(Empresa)); } set { SetProperty("EmpresaPesagemCorrida", value); } }
		public int NumeroPesagem { get { return GetInt("NumeroPesagem"); } set { SetProperty("NumeroPesagem", value); } }
		public DateTime DataPesagem { get { return GetDateTime("DataPesagem"); } set { SetProperty("DataPesagem", value); } }
		/// <summary>
		/// The time is text kept apart from DataPesagem, so date and time are sorted by two
		/// separate calls, SortByDataPesagem and SortByHoraPesagem.
		/// </summary>
		public string HoraPesagem { get { return GetString("HoraPesagem"); } set { SetProperty("HoraPesagem", value); } }
		/// <summary>
		/// PesagemAuto and PesagemSaidaAuto are independent stored flags, and none of the
		/// collection filters use them.
		/// </summary>
		public bool PesagemAuto { get { return GetBool("PesagemAuto"); } set { SetProperty("PesagemAuto", value); } }
		public bool PesagemSaidaAuto { get { return GetBool("PesagemSaidaAuto"); } set { SetProperty("PesagemSaidaAuto", value); } }
		public Veiculo VeiculoPesagem { get { return (Veiculo)GetReference("VeiculoPesagem", typeof(Veiculo)); } set { SetProperty("VeiculoPesagem", value); } }
		public Motorista MotoristaPesagem { get { return (Motorista)GetReference("MotoristaPesagem", typeof(Motorista)); } set { SetProperty("MotoristaPesagem", value); } }
		public Recipiente RecipientePesagem { get { return (Recipiente)GetReference("RecipientePesagem", typeof(Recipiente)); } set { SetProperty("RecipientePesagem", value); } }
		public Balanceiro BalanceiroPesagem { get { return (Balanceiro)GetReference("BalanceiroPesagem", typeof(Balanceiro)); } set { SetProperty("BalanceiroPesagem", value); } }
		public Corrida CorridaPesagem { get { return (Corrida)GetReference("CorridaPesagem", typeof(Corrida)); } set { SetProperty("CorridaPesagem", value); } }
		/// <summary>
		/// LoteDestino links the weighing to a LoteProducao and CorridaPesagem links it to the
		/// Corrida. These are independent references that are set separately.
		/// </summary>
		public LoteProducao LoteDestino { get { return (LoteProducao)GetReference("LoteDestino", typeof(LoteProducao)); } set { SetProperty("LoteDestino", value); } }
		public decimal PesoBruto { get { return GetDecimal("PesoBruto"); } set { SetProperty("PesoBruto", value); } }
		public decimal PesoLiquido { get { return GetDecimal("PesoLiquido"); } set { SetProperty("PesoLiquido", value); } }
		/// <summary>
		/// TaraPesagem is the only weight the collection can filter on.
		/// </summary>
		public decimal TaraPesagem { get { return GetDecimal("TaraPesagem"); } set { SetProperty("TaraPesagem", value); } }
	}

	/// <summary>Coleção: Pesagem de uma corrida.</summary>
	public class PesagensCorridas : TelosPersistentCollection<PesagemCorrida>
	{
		public PesagensCorridas(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEmpresaPesagemCorrida(object valor) { TelosFilterBy("EmpresaPesagemCorrida", "=", valor); }
		public void FilterByDataPesagem(object valor) { TelosFilterBy("DataPesagem", "=", valor); }
		public void FilterByCorridaPesagem(object valor) { TelosFilterBy("CorridaPesagem", "=", valor); }
		/// <summary>
		/// Operator form on the tare, for example ("&gt;", 0m) gives TaraPesagem &gt; 0.
		/// </summary>
		public void FilterByTaraPesagem(string operador, object valor) { TelosFilterBy("TaraPesagem", operador, valor); }
		public void SortByDataPesagem() { TelosSortBy("DataPesagem", false); }
		/// <summary>
		/// Passes false to TelosSortBy, as SortByDataPesagem does.
		/// </summary>
		public void SortByHoraPesagem() { TelosSortBy("HoraPesagem", false); }
	}
}
