using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Tipo de documento de estoque; a Natureza diz entrada (E) ou saída (S).</summary>
	public class TipoDocumentoEstoque : TelosPersistentObject
	{
		public TipoDocumentoEstoque(TelosPersistenceBroker pb) : base(pb) {}

		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
		public string Natureza { get { return GetString("Natureza"); } set { SetProperty("Natureza", value); } }
	}
}
