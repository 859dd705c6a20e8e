/*
 * Removes every occurrence of countryCode and all non-digits, then returns countryCode followed by
 * the digits shaped by the caller's mask, or an invalid-number message if the digit count is
 * wrong.
 */
namespace PRIBETRO.App.Code
{

    public partial class TextFormatter
    {
        public static string PhoneFormat(string phone, int lenght, string countryCode, string mask)
        {
            phone = phone.Replace(countryCode, "");
            phone = System.Text.RegularExpressions.Regex.Replace(phone, @"[^0-9]", "");

            if (phone.Length != lenght){
                return "Número inválido";
            }

            return countryCode + " " + string.Format(mask, long.Parse(phone));
        }
    }

}
