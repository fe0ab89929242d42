/*
 * Maps a stored range, Minimo to Maximo, of one ElementoQuimico for one Variante, and a collection
 * of such ranges that can be narrowed to one Variante. Each property reads and writes the broker
 * field whose name equals the property name, so a property and its key string must be renamed
 * together.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Siderurgia.Laboratorio.Entidade
{
	/// <summary>Faixa de um elemento para uma variante.</summary>
	public class FaixaVariante : TelosPersistentObject
	{
		public FaixaVariante(TelosPersistenceBroker pb) : base(pb) {}

		public Variante VarianteFaixa { get { return (Variante)GetReference("VarianteFaixa", typeof(Variante)); } set { SetProperty("VarianteFaixa", value); } }
		public ElementoQuimico ElementoFaixaVariante { get { return (ElementoQuimico)GetReference("ElementoFaixaVariante", typeof(ElementoQuimico)); } set { SetProperty("ElementoFaixaVariante", value); } }
		public decimal Minimo { get { return GetDecimal("Minimo"); } set { SetProperty("Minimo", value); } }
		public decimal Maximo { get { return GetDecimal("Maximo"); } set { SetProperty("Maximo", value); } }
	}

	/// <summary>Coleção: Faixa de um elemento para uma variante.</summary>
	public class FaixasVariante : TelosPersistentCollection<FaixaVariante>
	{
		public FaixasVariante(TelosPersistenceBroker pb) : base(pb) {}

		/// <summary>
		/// Always compares with "=". There is no overload that takes another operator.
		/// </summary>
		public void FilterByVarianteFaixa(object valor) { TelosFilterBy("VarianteFaixa", "=", valor); }
	}
}
