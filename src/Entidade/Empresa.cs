using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Empresa do grupo; sua chave é o Codigo.</summary>
	public class Empresa : TelosPersistentObject
	{
		public Empresa(TelosPersistenceBroker pb) : base(pb) {}
		protected override string KeyName { get { return "Codigo"; } }

		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
	}
}
