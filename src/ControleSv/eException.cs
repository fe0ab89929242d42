namespace PelsaZa.SGE.Siderurgia.Producao.ControleSv
{
	/// <summary>Códigos das mensagens do pacote ControlesGerais.</summary>
	public enum eException
	{
		QtdSolicitadaMaior = 1,
		MensagemFormato = 2
	}
}
