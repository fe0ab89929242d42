/*
 * Exposes one text field, DescricaoTipoOcorrencia, read with GetString and written with
 * SetProperty under that same name; no collection type is declared.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Producao.Entidade
{
	/// <summary>Tipo de ocorrência.</summary>
	public class TipoOcorrencia : TelosPersistentObject
	{
		public TipoOcorrencia(TelosPersistenceBroker pb) : base(pb) {}

		public string DescricaoTipoOcorrencia { get { return GetString("DescricaoTipoOcorrencia"); } set { SetProperty("DescricaoTipoOcorrencia", value); } }
	}
}
