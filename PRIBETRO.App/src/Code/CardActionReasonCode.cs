/*
 * Card action reasons, implicitly numbered 0 (ChangePin) through 5 (SuspectedFraud).
 */
namespace PRIBETRO.App.Code
{
    public enum CardActionReasonCode
    {
        ChangePin,
        Unblock,
        Lost,
        Stolen,
        FailureOrLossOnDelivery,
        SuspectedFraud,
    }
}
