/*
 * Holds two text fields of a stored record, CodigoRecipiente and DescricaoRecipiente, each read by
 * GetString and written by SetProperty under its own name; no collection type is declared.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Recipiente (panela) de uma pesagem.</summary>
	public class Recipiente : TelosPersistentObject
	{
		public Recipiente(TelosPersistenceBroker pb) : base(pb) {}

		public string CodigoRecipiente { get { return GetString("CodigoRecipiente"); } set { SetProperty("CodigoRecipiente", value); } }
		public string DescricaoRecipiente { get { return GetString("DescricaoRecipiente"); } set { SetProperty("DescricaoRecipiente", value); } }
	}
}
