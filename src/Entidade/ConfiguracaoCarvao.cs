/*
 * Ties a company to the Material used as coal by volume; both values are stored as references and
 * cast back when read.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.Siderurgia.Entidade
{
	/// <summary>Configuração do carvão da empresa.</summary>
	public class ConfiguracaoCarvao : TelosPersistentObject
	{
		public ConfiguracaoCarvao(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// If this field holds a reference of another type, the cast throws InvalidCastException.
		/// </summary>
		public Empresa EmpresaConfiguracaoCarvao { get { return (Empresa)GetReference("EmpresaConfiguracaoCarvao", typeof(Empresa)); } set { SetProperty("EmpresaConfiguracaoCarvao", value); } }
		public Material CarvaoVolume { get { return (Material)GetReference("CarvaoVolume", typeof(Material)); } set { SetProperty("CarvaoVolume", value); } }
	}
}
