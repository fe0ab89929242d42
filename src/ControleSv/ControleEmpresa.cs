using System;
using System.Collections;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.ControleSv
{
	/// <summary>
	/// Classe controladora das Empresas
	/// </summary>
	public class ControleEmpresa : TelosControlSv
	{
		public ControleEmpresa(TelosPersistenceBroker pb) : base(pb)
		{}

		/// <summary>
		/// Empresa cujo Codigo é o "EmpresaCorrente" da sessão.
		/// </summary>
		public Empresa EmpresaCorrente
		{
			get
			{
				Empresa empresa = new Empresa(telosPb);
				empresa.LoadByEKey(((Hashtable)Thread.Session.CustomValue)["EmpresaCorrente"].ToString());
				return empresa;
			}
		}
	}
}
