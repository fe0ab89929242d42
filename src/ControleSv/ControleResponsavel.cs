using System;
using Telos.Server.Control;
using Telos.Server.Persistence;
using PelsaZa.SGE.Entidade;

namespace PelsaZa.SGE.ControleSv
{
	/// <summary>
	/// Classe controladora dos Responsáveis
	/// </summary>
	public class ControleResponsavel : TelosControlSv
	{
		public ControleResponsavel(TelosPersistenceBroker pb) : base(pb)
		{}

		/// <summary>
		/// Responsável do usuário da sessão, ou null quando o usuário não tem responsável.
		/// </summary>
		public Responsavel ResponsavelCorrente
		{
			get
			{
				Responsavel responsavel = new Responsavel(telosPb);
				responsavel.Usuario = Thread.Session.UserId;
				return responsavel.Exists() ? responsavel : null;
			}
		}
	}
}
