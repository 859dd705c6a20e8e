/*
 * Marital status choices, implicitly numbered 0 (NotMarried) through 6 (Other).
 */
namespace PRIBETRO.App.Code
{
    public enum MaritalStatusType
    {
        NotMarried,
        Married,
        Divorced,
        Separate,
        Widower,
        Single,
        Other
    }
}
