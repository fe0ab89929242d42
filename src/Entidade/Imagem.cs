/*
 * Wraps one persisted text field. The property neither encodes nor decodes the content, so callers
 * convert it to and from bytes themselves.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Imagem (logotipo) guardada em base64.</summary>
	public class Imagem : TelosPersistentObject
	{
		public Imagem(TelosPersistenceBroker pb) : base(pb) {}

		public string DadosImagem { get { return GetString("DadosImagem"); } set { SetProperty("DadosImagem", value); } }
	}
}
