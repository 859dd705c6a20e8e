/*
 * Card action states, implicitly numbered 0 (Created) through 3 (IsProcessing).
 */
namespace PRIBETRO.App.Code
{
    public enum CardActionStatus
    {
        Created,
        Processed,
        Error,
        IsProcessing,
    }
}
