/*
 * Three contact kinds numbered 0 to 2, from HaveAccountAndIsFavored to JustContact.
 */
namespace PRIBETRO.App.Code
{
    public enum ContactType
    {
        HaveAccountAndIsFavored,
        JustHaveAccount,
        JustContact
    }
}
