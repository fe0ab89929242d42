using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Material de estoque.</summary>
	public class Material : TelosPersistentObject
	{
		public Material(TelosPersistenceBroker pb) : base(pb) {}

		public GrupoMateriais Grupo { get { return (GrupoMateriais)GetReference("Grupo", typeof(GrupoMateriais)); } set { SetProperty("Grupo", value); } }
	}
}
