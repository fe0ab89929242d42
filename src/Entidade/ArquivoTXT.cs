using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Arquivo de exportação do PLC.</summary>
	public class ArquivoTXT : TelosPersistentObject
	{
		public ArquivoTXT(TelosPersistenceBroker pb) : base(pb) {}

		public string TituloArquivo { get { return GetString("TituloArquivo"); } set { SetProperty("TituloArquivo", value); } }
	}

	/// <summary>Coleção: Arquivo de exportação do PLC.</summary>
	public class ArquivosTXT : TelosPersistentCollection<ArquivoTXT>
	{
		public ArquivosTXT(TelosPersistenceBroker pb) : base(pb) {}
	}
}
