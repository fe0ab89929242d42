/*
 * Maps a stock material with its abbreviation, description, GrupoMateriais, separate purchase and
 * stock Unidade references and a FatorConversao. The collection filters materials by description
 * or by group.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Material de estoque.</summary>
	public class Material : TelosPersistentObject
	{
		public Material(TelosPersistenceBroker pb) : base(pb) {}

		public string Abreviatura { get { return GetString("Abreviatura"); } set { SetProperty("Abreviatura", value); } }
		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
		public GrupoMateriais Grupo { get { return (GrupoMateriais)GetReference("Grupo", typeof(GrupoMateriais)); } set { SetProperty("Grupo", value); } }
		public Unidade UnidadeCompra { get { return (Unidade)GetReference("UnidadeCompra", typeof(Unidade)); } set { SetProperty("UnidadeCompra", value); } }
		public Unidade UnidadeEstoque { get { return (Unidade)GetReference("UnidadeEstoque", typeof(Unidade)); } set { SetProperty("UnidadeEstoque", value); } }
		/// <summary>
		/// Stored only as a decimal. Nothing here converts between UnidadeCompra and
		/// UnidadeEstoque, so the direction in which the factor is applied is decided by the code
		/// that uses it.
		/// </summary>
		public decimal FatorConversao { get { return GetDecimal("FatorConversao"); } set { SetProperty("FatorConversao", value); } }
	}

	/// <summary>Coleção: Material de estoque.</summary>
	public class Materiais : TelosPersistentCollection<Material>
	{
		public Materiais(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Uses "=" and has no operator overload, so there is no partial match on Descricao here.
		/// </summary>
		public void FilterByDescricao(object valor) { TelosFilterBy("Descricao", "=", valor); }
		public void FilterByGrupo(object valor) { TelosFilterBy("Grupo", "=", valor); }
	}
}
