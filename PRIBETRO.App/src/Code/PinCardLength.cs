/*
 * Holds a single constant, PinCardMax, whose underlying value is 4.
 */
namespace PRIBETRO.App.Code
{
    public enum PinCardLength
    {
        PinCardMax = 4
    }
}
