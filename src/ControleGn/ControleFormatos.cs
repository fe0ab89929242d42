using System;

namespace PelsaZa.OfficeManager.ControleGn
{
	/// <summary>
	/// Formatação de documentos
	/// </summary>
	public class ControleFormatos
	{
		/// <summary>
		/// Mascara um CPF (11 dígitos: 000.000.000-00) ou um CNPJ (14 dígitos: 00.000.000/0000-00);
		/// qualquer outro texto volta sem mudança.
		/// </summary>
		public static string MascararCPF_CNPJ(string documento)
		{
			if (documento != null && documento.Length == 11 && IsDigitos(documento))
				return Convert.ToUInt64(documento).ToString(@"000\.000\.000\-00");
			if (documento != null && documento.Length == 14 && IsDigitos(documento))
				return Convert.ToUInt64(documento).ToString(@"00\.000\.000\/0000\-00");
			return documento;
		}

		private static bool IsDigitos(string texto)
		{
			foreach (char c in texto)
				if (!char.IsDigit(c))
					return false;
			return true;
		}
	}
}
