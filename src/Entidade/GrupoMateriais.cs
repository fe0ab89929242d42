using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Grupo de materiais; a Estrutura é o código hierárquico do grupo.</summary>
	public class GrupoMateriais : TelosPersistentObject
	{
		public GrupoMateriais(TelosPersistenceBroker pb) : base(pb) {}

		public string Estrutura { get { return GetString("Estrutura"); } set { SetProperty("Estrutura", value); } }
	}

	/// <summary>Coleção: Grupo de materiais; a Estrutura é o código hierárquico do grupo.</summary>
	public class GruposMateriais : TelosPersistentCollection<GrupoMateriais>
	{
		public GruposMateriais(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByEstrutura(object valor) { TelosFilterBy("Estrutura", "=", valor); }
	}
}
