/*
 * Describes one element read from an ArquivoTXT: its name, lot text, a column range and three tab
 * flags. The collection only filters by the owning file.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Elemento lido de um arquivo do PLC.</summary>
	public class ElementoPLC : TelosPersistentObject
	{
		public ElementoPLC(TelosPersistenceBroker pb) : base(pb) {}

		public ArquivoTXT ArquivoElemento { get { return (ArquivoTXT)GetReference("ArquivoElemento", typeof(ArquivoTXT)); } set { SetProperty("ArquivoElemento", value); } }
		public string NomeElemento { get { return GetString("NomeElemento"); } set { SetProperty("NomeElemento", value); } }
		public string LoteElemento { get { return GetString("LoteElemento"); } set { SetProperty("LoteElemento", value); } }
		/// <summary>
		/// ColunaInicial and ColunaFinal are independent ints; nothing here checks that the start
		/// is not after the end.
		/// </summary>
		public int ColunaInicial { get { return GetInt("ColunaInicial"); } set { SetProperty("ColunaInicial", value); } }
		public int ColunaFinal { get { return GetInt("ColunaFinal"); } set { SetProperty("ColunaFinal", value); } }
		/// <summary>
		/// The three tab flags are separate booleans, so one element can be marked for more than
		/// one tab, or for none.
		/// </summary>
		public bool AbaCarvao { get { return GetBool("AbaCarvao"); } set { SetProperty("AbaCarvao", value); } }
		public bool AbaMinerio { get { return GetBool("AbaMinerio"); } set { SetProperty("AbaMinerio", value); } }
		public bool AbaFundente { get { return GetBool("AbaFundente"); } set { SetProperty("AbaFundente", value); } }
	}

	/// <summary>Coleção: Elemento lido de um arquivo do PLC.</summary>
	public class ElementosPLC : TelosPersistentCollection<ElementoPLC>
	{
		public ElementosPLC(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByArquivoElemento(object valor) { TelosFilterBy("ArquivoElemento", "=", valor); }
	}
}
