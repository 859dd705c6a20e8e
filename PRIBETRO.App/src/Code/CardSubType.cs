namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Explicit values, with Named as the default.
    /// </summary>
    public enum CardSubType
    {
        /// <summary>
        /// Nomeado
        /// </summary>
        Named = 0,

        /// <summary>
        /// Não nomeado
        /// </summary>
        Unnamed = 1,
    }
}
