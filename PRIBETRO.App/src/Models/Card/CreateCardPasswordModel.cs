namespace PRIBETRO.App.Models.Card
{
	/// <summary>
	/// Data sent when a card password is created.
	/// </summary>
	public class CreateCardPasswordModel
	{
		/// <summary>
		/// Identificador do cartão.
		/// </summary>
		public string CardIdentifier { get; set; }

		/// <summary>
		/// Nome do cartão.
		/// </summary>
		public string CardName { get; set; }

		/// <summary>
		/// Nome completo do Proprietario
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// Login do usuário do qual se refere o cartão.
		/// </summary>
		public string Login { get; set; }

		/// <summary>
		/// Identificador da o PersonGroup .
		/// </summary>
		public long PersonGroupId { get; set; }
	}
}
