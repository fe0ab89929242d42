/*
 * Holds production settings: default warehouse, material group and lot, the stock document types
 * for each kind of movement, coal materials per unit, flags and a file path. Each property maps to
 * a field of the same name through the inherited typed accessors. The collection exposes a single
 * filter, on EmpresaConfiguracao. That field is stored as a string, whereas related types such as
 * ConfiguracaoCarvao and Corrida hold an Empresa reference.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Parâmetros de produção da empresa.</summary>
	public class ConfiguracaoProducao : TelosPersistentObject
	{
		public ConfiguracaoProducao(TelosPersistenceBroker pb) : base(pb) {}

		public Almoxarifado AlmoxarifadoPadrao { get { return (Almoxarifado)GetReference("AlmoxarifadoPadrao", typeof(Almoxarifado)); } set { SetProperty("AlmoxarifadoPadrao", value); } }
		public GrupoMateriais GrupoMaterialPadrao { get { return (GrupoMateriais)GetReference("GrupoMaterialPadrao", typeof(GrupoMateriais)); } set { SetProperty("GrupoMaterialPadrao", value); } }
		public bool PesagemFinos { get { return GetBool("PesagemFinos"); } set { SetProperty("PesagemFinos", value); } }
		public decimal TeorCarbonoCarvao { get { return GetDecimal("TeorCarbonoCarvao"); } set { SetProperty("TeorCarbonoCarvao", value); } }
		/// <summary>
		/// Plain text rather than an Empresa reference, so FilterByEmpresaConfiguracao compares
		/// against this text value.
		/// </summary>
		public string EmpresaConfiguracao { get { return GetString("EmpresaConfiguracao"); } set { SetProperty("EmpresaConfiguracao", value); } }
		public string ControleSaldoLote { get { return GetString("ControleSaldoLote"); } set { SetProperty("ControleSaldoLote", value); } }
		public bool AnaliseReferencia { get { return GetBool("AnaliseReferencia"); } set { SetProperty("AnaliseReferencia", value); } }
		public LoteProducao LotePadrao { get { return (LoteProducao)GetReference("LotePadrao", typeof(LoteProducao)); } set { SetProperty("LotePadrao", value); } }
		/// <summary>
		/// The six TipoDocumentoEstoque slots are configured separately for transfer in and out,
		/// finished product in and out, raw material out and raw-material fines out. They share one
		/// type, so nothing here stops two slots from pointing at the same document type.
		/// </summary>
		public TipoDocumentoEstoque DocEntradaTransferencia { get { return (TipoDocumentoEstoque)GetReference("DocEntradaTransferencia", typeof(TipoDocumentoEstoque)); } set { SetProperty("DocEntradaTransferencia", value); } }
		public TipoDocumentoEstoque DocSaidaTransferencia { get { return (TipoDocumentoEstoque)GetReference("DocSaidaTransferencia", typeof(TipoDocumentoEstoque)); } set { SetProperty("DocSaidaTransferencia", value); } }
		public TipoDocumentoEstoque DocEntradaProdutoAcabado { get { return (TipoDocumentoEstoque)GetReference("DocEntradaProdutoAcabado", typeof(TipoDocumentoEstoque)); } set { SetProperty("DocEntradaProdutoAcabado", value); } }
		public TipoDocumentoEstoque DocSaidaProdutoAcabado { get { return (TipoDocumentoEstoque)GetReference("DocSaidaProdutoAcabado", typeof(TipoDocumentoEstoque)); } set { SetProperty("DocSaidaProdutoAcabado", value); } }
		public TipoDocumentoEstoque DocSaidaMateriaPrima { get { return (TipoDocumentoEstoque)GetReference("DocSaidaMateriaPrima", typeof(TipoDocumentoEstoque)); } set { SetProperty("DocSaidaMateriaPrima", value); } }
		public TipoDocumentoEstoque DocSaidaMateriaPrimaFino { get { return (TipoDocumentoEstoque)GetReference("DocSaidaMateriaPrimaFino", typeof(TipoDocumentoEstoque)); } set { SetProperty("DocSaidaMateriaPrimaFino", value); } }
		/// <summary>
		/// CodigoCarvaoKilograma and the next property are both Material references; only their
		/// field names tell the two units apart.
		/// </summary>
		public Material CodigoCarvaoKilograma { get { return (Material)GetReference("CodigoCarvaoKilograma", typeof(Material)); } set { SetProperty("CodigoCarvaoKilograma", value); } }
		public Material CodigoCarvaoMetroCubico { get { return (Material)GetReference("CodigoCarvaoMetroCubico", typeof(Material)); } set { SetProperty("CodigoCarvaoMetroCubico", value); } }
		/// <summary>
		/// Kept as plain text; nothing in this type checks the path.
		/// </summary>
		public string CaminhoArquivoPLC { get { return GetString("CaminhoArquivoPLC"); } set { SetProperty("CaminhoArquivoPLC", value); } }
	}

	/// <summary>Coleção: Parâmetros de produção da empresa.</summary>
	public class ConfiguracoesProducao : TelosPersistentCollection<ConfiguracaoProducao>
	{
		public ConfiguracoesProducao(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// The operator is fixed as "=", so only exact matches on the stored EmpresaConfiguracao
		/// text are requested.
		/// </summary>
		public void FilterByEmpresaConfiguracao(object valor) { TelosFilterBy("EmpresaConfiguracao", "=", valor); }
	}
}
