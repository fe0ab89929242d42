using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Parâmetros de produção da empresa.</summary>
	public class ConfiguracaoProducao : TelosPersistentObject
	{
		public ConfiguracaoProducao(TelosPersistenceBroker pb) : base(pb) {}

		public string EmpresaConfiguracao { get { return GetString("EmpresaConfiguracao"); } set { SetProperty("EmpresaConfiguracao", value); } }
		public string ControleSaldoLote { get { return GetString("ControleSaldoLote"); } set { SetProperty("ControleSaldoLote", value); } }
	}
}
