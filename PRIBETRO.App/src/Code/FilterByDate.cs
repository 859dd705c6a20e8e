/*
 * Date filter codes, declared out of order but fixed as Creation 0, Due 1, Payment 2.
 */
namespace PRIBETRO.App.Code
{
    public enum FilterByDate
    {
        Payment = 2,
        Creation = 0,
        Due = 1,
    }
}
