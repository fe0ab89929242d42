using System;
using System.Collections;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Siderurgia.Entidade;

namespace PelsaZa.SGE.ControleSv
{
	/// <summary>
	/// Classe controladora da Configuração do Carvão
	/// </summary>
	public class ControleConfiguracaoCarvao : TelosControlSv
	{
		public ControleConfiguracaoCarvao(TelosPersistenceBroker pb) : base(pb)
		{}

		/// <summary>
		/// Configuração do carvão da empresa corrente da sessão.
		/// </summary>
		public ConfiguracaoCarvao ObterConfiguracaoEmpresaCorrente()
		{
			ConfiguracaoCarvao configuracao = new ConfiguracaoCarvao(telosPb);
			configuracao.EmpresaConfiguracaoCarvao = new ControleEmpresa(telosPb).EmpresaCorrente;
			configuracao.Load();
			return configuracao;
		}
	}
}
