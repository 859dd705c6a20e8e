/*
 * Contract that maps a number string to a phone number, either plain or with a description.
 */
namespace PRIBETRO.App.Natives
{
    public interface IPhoneNumberProvider
    {
        string GetPhoneNumber(string number);
        string GetPhoneNumberWithDescription(string number);
    }
}
