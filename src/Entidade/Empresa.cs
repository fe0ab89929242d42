/*
 * Stores a company with its Pessoa, logo image and code. It overrides the key field name so that
 * the base class is given Codigo.
 */
using System;
using Telos.Server.Persistence;
using PelsaZa.OfficeManager.Entidade;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Empresa do grupo; sua chave é o Codigo.</summary>
	public class Empresa : TelosPersistentObject
	{
		public Empresa(TelosPersistenceBroker pb) : base(pb) {}
		/// <summary>
		/// Returns the same field name that the Codigo property reads and writes, so the key and
		/// the property refer to one stored value.
		/// </summary>
		protected override string KeyName { get { return "Codigo"; } }

		public Pessoa Pessoa { get { return (Pessoa)GetReference("Pessoa", typeof(Pessoa)); } set { SetProperty("Pessoa", value); } }
		public Imagem Logotipo { get { return (Imagem)GetReference("Logotipo", typeof(Imagem)); } set { SetProperty("Logotipo", value); } }
		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
	}
}
