namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Status of a card as the card service reports it; only an Active card can be blocked or
    /// unblocked.
    /// </summary>
    public enum CardStatus
    {
        Inactive,
        Active,
    }
}
