/*
 * Stores a production stock document: its type, date, quantity, warehouse, material and lot. It
 * can also point to the source record behind it: a CorridaLote, an AtendimentoLote, an
 * AtendimentoCorrida, a MovimentoEstoque, a ProducaoGusa or a TicketMP. The collection filters
 * most of these references with "=" and filters Data with a chosen operator. It sorts by Data or
 * TelosUpDt and passes two reference fields to TelosSelect. Each property maps to a same-named
 * field through the inherited typed accessors.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Documento (movimento) de estoque da produção.</summary>
	public class DocumentoEstoqueProducao : TelosPersistentObject
	{
		public DocumentoEstoqueProducao(TelosPersistenceBroker pb) : base(pb) {}

		public TipoDocumentoEstoque Tipo { get { return (TipoDocumentoEstoque)GetReference("Tipo", typeof(TipoDocumentoEstoque)); } set { SetProperty("Tipo", value); } }
		public DateTime Data { get { return GetDateTime("Data"); } set { SetProperty("Data", value); } }
		public decimal Quantidade { get { return GetDecimal("Quantidade"); } set { SetProperty("Quantidade", value); } }
		/// <summary>
		/// A text field, read by FilterByFiltroEmpresa; it is not an Empresa reference.
		/// </summary>
		public string FiltroEmpresa { get { return GetString("FiltroEmpresa"); } set { SetProperty("FiltroEmpresa", value); } }
		public Almoxarifado AlmoxarifadoDocumento { get { return (Almoxarifado)GetReference("AlmoxarifadoDocumento", typeof(Almoxarifado)); } set { SetProperty("AlmoxarifadoDocumento", value); } }
		public Material MaterialMovimento { get { return (Material)GetReference("MaterialMovimento", typeof(Material)); } set { SetProperty("MaterialMovimento", value); } }
		public LoteProducao LoteDocumento { get { return (LoteProducao)GetReference("LoteDocumento", typeof(LoteProducao)); } set { SetProperty("LoteDocumento", value); } }
		/// <summary>
		/// Each source reference is a separate field, so no code here ensures that only one of them
		/// is set on a document.
		/// </summary>
		public CorridaLote CorridaLoteDocumento { get { return (CorridaLote)GetReference("CorridaLoteDocumento", typeof(CorridaLote)); } set { SetProperty("CorridaLoteDocumento", value); } }
		public AtendimentoLote AtendimentoLoteDocumento { get { return (AtendimentoLote)GetReference("AtendimentoLoteDocumento", typeof(AtendimentoLote)); } set { SetProperty("AtendimentoLoteDocumento", value); } }
		public AtendimentoCorrida AtendimentoCorridaDocumento { get { return (AtendimentoCorrida)GetReference("AtendimentoCorridaDocumento", typeof(AtendimentoCorrida)); } set { SetProperty("AtendimentoCorridaDocumento", value); } }
		public MovimentoEstoque Movimento { get { return (MovimentoEstoque)GetReference("Movimento", typeof(MovimentoEstoque)); } set { SetProperty("Movimento", value); } }
		public ProducaoGusa ProducaoDocumento { get { return (ProducaoGusa)GetReference("ProducaoDocumento", typeof(ProducaoGusa)); } set { SetProperty("ProducaoDocumento", value); } }
		public TicketMP TicketMPDocumento { get { return (TicketMP)GetReference("TicketMPDocumento", typeof(TicketMP)); } set { SetProperty("TicketMPDocumento", value); } }
	}

	/// <summary>Coleção: Documento (movimento) de estoque da produção.</summary>
	public class DocumentosEstoqueProducao : TelosPersistentCollection<DocumentoEstoqueProducao>
	{
		public DocumentosEstoqueProducao(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByFiltroEmpresa(object valor) { TelosFilterBy("FiltroEmpresa", "=", valor); }
		public void FilterByLoteDocumento(object valor) { TelosFilterBy("LoteDocumento", "=", valor); }
		/// <summary>
		/// The caller picks the operator, e.g. FilterByData("&lt;", fim) forwards "Data", "&lt;"
		/// and fim.
		/// </summary>
		public void FilterByData(string operador, object valor) { TelosFilterBy("Data", operador, valor); }
		public void FilterByProducaoDocumento(object valor) { TelosFilterBy("ProducaoDocumento", "=", valor); }
		public void FilterByTicketMPDocumento(object valor) { TelosFilterBy("TicketMPDocumento", "=", valor); }
		public void FilterByCorridaLoteDocumento(object valor) { TelosFilterBy("CorridaLoteDocumento", "=", valor); }
		public void FilterByAtendimentoLoteDocumento(object valor) { TelosFilterBy("AtendimentoLoteDocumento", "=", valor); }
		public void FilterByAtendimentoCorridaDocumento(object valor) { TelosFilterBy("AtendimentoCorridaDocumento", "=", valor); }
		public void FilterByTipo(object valor) { TelosFilterBy("Tipo", "=", valor); }
		public void FilterByAlmoxarifadoDocumento(object valor) { TelosFilterBy("AlmoxarifadoDocumento", "=", valor); }
		public void FilterByMaterialMovimento(object valor) { TelosFilterBy("MaterialMovimento", "=", valor); }
		/// <summary>
		/// Same as SortByData(false): the field name and a false direction flag.
		/// </summary>
		public void SortByData() { TelosSortBy("Data", false); }
		public void SortByData(bool decrescente) { TelosSortBy("Data", decrescente); }
		/// <summary>
		/// TelosUpDt is not among the properties declared here; the name is passed to TelosSortBy
		/// as it stands.
		/// </summary>
		public void SortByTelosUpDt(bool decrescente) { TelosSortBy("TelosUpDt", decrescente); }
		/// <summary>
		/// Hands only the field name to TelosSelect; SelectMaterialMovimento does the same for
		/// MaterialMovimento.
		/// </summary>
		public void SelectAlmoxarifadoDocumento() { TelosSelect("AlmoxarifadoDocumento"); }
		public void SelectMaterialMovimento() { TelosSelect("MaterialMovimento"); }
	}
}
