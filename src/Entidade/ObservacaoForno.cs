/*
 * Maps a free-text note on a Forno, entered by a Usuario on a launch date. The collection narrows
 * notes by furnace and by date.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Observação sobre um forno num dia.</summary>
	public class ObservacaoForno : TelosPersistentObject
	{
		public ObservacaoForno(TelosPersistenceBroker pb) : base(pb) {}

		public Usuario UsuarioObs { get { return (Usuario)GetReference("UsuarioObs", typeof(Usuario)); } set { SetProperty("UsuarioObs", value); } }
		public Forno FornoObs { get { return (Forno)GetReference("FornoObs", typeof(Forno)); } set { SetProperty("FornoObs", value); } }
		public DateTime DataLancamento { get { return GetDateTime("DataLancamento"); } set { SetProperty("DataLancamento", value); } }
		/// <summary>
		/// Observacao is plain text, and none of the filters here search it.
		/// </summary>
		public string Observacao { get { return GetString("Observacao"); } set { SetProperty("Observacao", value); } }
	}

	/// <summary>Coleção: Observação sobre um forno num dia.</summary>
	public class ObservacoesFornos : TelosPersistentCollection<ObservacaoForno>
	{
		public ObservacoesFornos(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFornoObs(object valor) { TelosFilterBy("FornoObs", "=", valor); }
		public void FilterByDataLancamento(object valor) { TelosFilterBy("DataLancamento", "=", valor); }
		/// <summary>
		/// The one-argument overload above fixes the operator to "=". This one passes operador
		/// through, so ("&lt;=", d) gives DataLancamento &lt;= d.
		/// </summary>
		public void FilterByDataLancamento(string operador, object valor) { TelosFilterBy("DataLancamento", operador, valor); }
	}
}
