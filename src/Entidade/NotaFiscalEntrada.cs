/*
 * Maps an incoming invoice header with its number, freight value and issue date. Its product lines
 * are ItemNFEProduto rows that point back to it through NFEItem.
 */
using System;
using Telos.Server.Persistence;

namespace PelsaZa.SGE.Entidade
{
	/// <summary>Nota fiscal de entrada.</summary>
	public class NotaFiscalEntrada : TelosPersistentObject
	{
		public NotaFiscalEntrada(TelosPersistenceBroker pb) : base(pb) {}

		public int Numero { get { return GetInt("Numero"); } set { SetProperty("Numero", value); } }
		public decimal ValorFrete { get { return GetDecimal("ValorFrete"); } set { SetProperty("ValorFrete", value); } }
		public DateTime DataEmissao { get { return GetDateTime("DataEmissao"); } set { SetProperty("DataEmissao", value); } }
	}
}
