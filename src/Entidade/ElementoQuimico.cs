/*
 * Stores a chemical element with a description and a code. The collection filters by code, either
 * with "=" or with an operator the caller chooses.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Elemento químico.</summary>
	public class ElementoQuimico : TelosPersistentObject
	{
		public ElementoQuimico(TelosPersistenceBroker pb) : base(pb) {}

		public string Descricao { get { return GetString("Descricao"); } set { SetProperty("Descricao", value); } }
		public string Codigo { get { return GetString("Codigo"); } set { SetProperty("Codigo", value); } }
	}

	/// <summary>Coleção: Elemento químico.</summary>
	public class ElementosQuimicos : TelosPersistentCollection<ElementoQuimico>
	{
		public ElementosQuimicos(TelosPersistenceBroker pb) : base(pb) {}

		public void FilterByCodigo(object valor) { TelosFilterBy("Codigo", "=", valor); }
		/// <summary>
		/// E.g. FilterByCodigo("&lt;&gt;", c) forwards "Codigo", "&lt;&gt;" and c; the overload
		/// above fixes "=".
		/// </summary>
		public void FilterByCodigo(string operador, object valor) { TelosFilterBy("Codigo", operador, valor); }
	}
}
