/*
 * Date kinds numbered 0 to 2, the same codes as FilterByDate's Creation, Due and Payment.
 */
namespace PRIBETRO.App.Code
{
    public enum DateType
    {
        Creation,
        Due,
        Payment
    }
}
