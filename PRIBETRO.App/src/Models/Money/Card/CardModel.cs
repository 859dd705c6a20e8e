namespace PRIBETRO.App.Models.Money.Card
{
    /// <summary>
    /// A card of the card list: the card as the service describes it, with the holder's name, the
    /// line shown under it and whether the card is blocked.
    /// </summary>
    public class CardModel : PRIBETRO.App.Models.Card.CardModel
    {
        public string FullName { get; set; }
        public string Info { get; set; }
        public bool IsBlocked { get; set; }
    }
}
