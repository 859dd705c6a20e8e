/*
 * Formats, strips and checks phone numbers and 11-digit tax numbers through static helpers that
 * keep no state. PhoneFormat reduces its input to digits, picks a branch by digit count (8 to 14),
 * and by default rebuilds a string holding country code 55, an area code and the number. It then
 * renders that string through a custom numeric format, and it returns Portuguese message strings
 * rather than throwing when the input cannot be used. TaxNumberFormat and TaxNumberValidatior work
 * on the same 11-character form, and the validator recomputes both mod-11 check digits. The Remove
 * helpers strip masks back to plain text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIBETRO.App.Code
{
    public partial class TextFormatter
    {
        public static string PhoneFormat(string phone, bool format = true, bool withAreaCode = true, bool withCountryCode = true)
        {
            try
            {
                // On iOS only, text up to and including the last "digits" marker is dropped before
                // any digit is extracted, so digits that appear before that marker never reach the
                // branches below.
                if((Xamarin.Forms.Device.RuntimePlatform == "iOS") && phone.Contains("digits"))
                {
                    phone = phone.Substring((phone.LastIndexOf("digits") + "digits".Length));
                }

                int lenght = 0;
                string phoneOut = "";
                // The digit count, not the raw string length, selects the branch below; phoneOut
                // holds the same digits with every separator, space and plus sign removed.
                lenght = System.Text.RegularExpressions.Regex.Replace(phone, @"[^0-9]", "").Length;
                phoneOut = System.Text.RegularExpressions.Regex.Replace(phone, @"[^0-9]", "");
                string _formatoOut = "";

                // Each count from 8 to 14 has its own case; counts outside that range return a
                // message instead of a number, one for an empty value and another for a malformed
                // one.
                if (lenght <= 14 && lenght >= 8)
                {
                    switch (lenght)
                    {
                        // With 14 digits, a 9 at index 5 marks a mobile with an extra digit at
                        // index 2, which is dropped, e.g. 55011987654321 becomes 5511987654321 and
                        // formats as +55 (11) 9 8765-4321.
                        case 14:
                            bool has9nDigit = false;
                            if (phoneOut[5].ToString() == "9")
                                has9nDigit = true;

                            if (has9nDigit)
                            {
                                phoneOut = phoneOut.Remove(2, 1);
                                _formatoOut = phoneOut;
                            }

                            if (format)
                            {
                                if (has9nDigit)
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    // Custom # placeholders fill from the right, so a 13-digit
                                    // value uses all 13 of them: two for the country, two for the
                                    // area, then the split mobile number.
                                    _formatoOut = String.Format("{0:+## (##) # ####-####}", lPhoneOut);
                                }
                                else
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) ####-####}", lPhoneOut);
                                }
                            }

                            break;
                        // With 13 digits, a 9 at index 4 means country, area and a 9-digit mobile
                        // are already in place and are kept whole; otherwise index 2 is dropped,
                        // e.g. 5501133334444 becomes 551133334444 and formats as +55 (11)
                        // 3333-4444.
                        case 13:
                            has9nDigit = false;
                            if (phoneOut[4].ToString() == "9")
                                has9nDigit = true;

                            if (has9nDigit)
                            {
                                _formatoOut += phoneOut;
                            }
                            else
                            {
                                phoneOut = phoneOut.Remove(2, 1);
                                _formatoOut = phoneOut;
                            }

                            if (format)
                            {
                                if (has9nDigit)
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) # ####-####}", lPhoneOut);
                                }
                                else
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) ####-####}", lPhoneOut);
                                }
                            }

                            break;
                        // With 12 digits, a 9 at index 3 means one leading digit sits before area
                        // and mobile, so it is removed and 55 is prefixed, e.g. 011987654321
                        // becomes 5511987654321; without that 9 the digits are read as country and
                        // area already present, e.g. 551133334444 formats as +55 (11) 3333-4444.
                        case 12:
                            has9nDigit = false;
                            if (phoneOut[3].ToString() == "9")
                                has9nDigit = true;

                            if (has9nDigit)
                            {
                                phoneOut = phoneOut.Remove(0, 1);
                                _formatoOut = phoneOut;
                                if (withCountryCode) { _formatoOut = "55" + phoneOut; }
                            }
                            else
                            {
                                _formatoOut = phoneOut;
                            }

                            if (format)
                            {
                                if (has9nDigit)
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) # ####-####}", lPhoneOut);
                                }
                                else
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) ####-####}", lPhoneOut);
                                }
                            }

                            break;
                        // With 11 digits, a 9 at index 2 reads as area plus 9-digit mobile, e.g.
                        // 11987654321 becomes 5511987654321; otherwise the leading digit is
                        // dropped and the remaining 10 are area plus landline, e.g. 01133334444
                        // becomes +55 (11) 3333-4444.
                        case 11:
                            has9nDigit = false;
                            if (phoneOut[2].ToString() == "9")
                                has9nDigit = true;

                            if (has9nDigit)
                            {
                                // The parts are appended in order, so withCountryCode and
                                // withAreaCode each drop the 55 or the area code independently of
                                // the other.
                                if (withCountryCode) { _formatoOut += "55"; }
                                if (withAreaCode) { _formatoOut += phoneOut.Substring(0, 2); }

                                _formatoOut += phoneOut.Substring(2, phoneOut.Length - 2);
                            }
                            else
                            {
                                phoneOut = phoneOut.Remove(0, 1);
                                _formatoOut = phoneOut;
                                if (withCountryCode) { _formatoOut = "55" + _formatoOut; }
                            }

                            if (format)
                            {
                                if (has9nDigit)
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) # ####-####}", lPhoneOut);
                                }
                                else
                                {
                                    long lPhoneOut = Convert.ToInt64(_formatoOut);

                                    _formatoOut = String.Format("{0:+## (##) ####-####}", lPhoneOut);
                                }
                            }

                            break;
                        // Ten digits are read as a 2-digit area code and an 8-digit number, e.g.
                        // 1133334444 becomes 551133334444 and formats as +55 (11) 3333-4444.
                        case 10:
                            if (withCountryCode) { _formatoOut += "55"; }
                            if (withAreaCode) { _formatoOut += phoneOut.Substring(0, 2); }

                            _formatoOut += phoneOut.Substring(2, phoneOut.Length - 2);

                            if (format)
                            {
                                long lPhoneOut = Convert.ToInt64(_formatoOut);

                                _formatoOut = String.Format("{0:+## (##) ####-####}", lPhoneOut);
                            }

                            break;
                        // Nine digits carry no area code, so 00 is written in the area-code
                        // position, e.g. 987654321 becomes 5500987654321 and formats as +55 (00) 9
                        // 8765-4321.
                        case 9:
                            if (withCountryCode) { _formatoOut += "55"; }
                            if (withAreaCode) { _formatoOut += "00"; }

                            _formatoOut += phoneOut.Substring(0, phoneOut.Length);

                            if (format)
                            {
                                long lPhoneOut = Convert.ToInt64(_formatoOut);

                                _formatoOut = String.Format("{0:+## (##) # ####-####}", lPhoneOut);
                            }

                            break;
                        // Eight digits follow the same pattern with the shorter landline mask,
                        // e.g. 33334444 becomes 550033334444 and formats as +55 (00) 3333-4444.
                        case 8:
                            if (withCountryCode) { _formatoOut += "55"; }
                            if (withAreaCode) { _formatoOut += "00"; }

                            _formatoOut += phoneOut.Substring(0, phoneOut.Length);

                            if (format)
                            {
                                long lPhoneOut = Convert.ToInt64(_formatoOut);

                                _formatoOut = String.Format("{0:+## (##) ####-####}", lPhoneOut);
                            }

                            break;

                        default:

                            break;
                    }

                }
                else
                {
                    if (lenght == 0)
                    {
                        return "Número não cadastrado";
                    }
                    else
                    {
                        return "Número cadastrado incorretamente";
                    }
                }

                return _formatoOut;
            }
            catch
            {
                return "Número cadastrado incorretamente";
            }
        }

        /// <summary>
        /// Strips commas, dots, spaces and hyphens, then masks exactly 11 remaining characters; a
        /// null input or any other length yields the all-zero mask.
        /// </summary>
        public static string TaxNumberFormat(string taxNumber)
        {
            int lenght = 0;
            string taxNumberOut = "";

            try
            {
                lenght = System.Text.RegularExpressions.Regex.Replace(taxNumber, @"[,. -]", "").Length;
                taxNumberOut = System.Text.RegularExpressions.Regex.Replace(taxNumber, @"[,. -]", "");
            }
            catch (Exception)
            {
                return "000.000.000-00";
            }

            if (lenght == 11)
            {
                // Zero placeholders keep leading zeros, so "01234567890" is shown as
                // "012.345.678-90", while "12345678901" is shown as "123.456.789-01".
                long lTaxNumber = Convert.ToInt64(taxNumberOut);

                // A dot inside a custom numeric format is the decimal point, so spaces separate
                // the groups in the format and are replaced by dots afterwards.
                return String.Format("{0:000 000 000-00}", lTaxNumber).Replace(" ", ".");
            }
            else
            {
                return "000.000.000-00";
            }
        }

        /// <summary>
        /// Keeps only the digits 0-9, so "+55 (11) 9 8765-4321" becomes 5511987654321.
        /// </summary>
        public static string RemovePhoneMask(string PhoneNumber)
        {
            return System.Text.RegularExpressions.Regex.Replace(PhoneNumber, @"[^0-9]", "");
        }

        /// <summary>
        /// Removes only dots and hyphens; unlike TaxNumberFormat, commas and spaces are kept.
        /// </summary>
        public static string RemoveTaxNumberMask(string TaxNumber)
        {
            return System.Text.RegularExpressions.Regex.Replace(TaxNumber, @"[.-]", "");
        }

        /// <summary>
        /// Both tests use the raw length, so the input is expected without a mask. A 13-character
        /// value starting with 55 loses that prefix, and the second test then sees the shortened
        /// value, so 5500987654321 becomes 00987654321 and then 987654321; other lengths are
        /// returned unchanged.
        /// </summary>
        public static string RemoveContryCode(string PhoneNumber)
        {
            var phone = PhoneNumber;

            if ((phone.Length == 13) && (phone.Substring(0, 2) == "55"))
                phone = phone.Substring(2, (phone.Length - 2));
            if ((phone.Length == 11) && (phone.Substring(0, 2) == "00"))
                phone = phone.Substring(2, (phone.Length - 2));

            return phone;
        }

        /// <summary>
        /// Trims the input and removes dots and hyphens, then requires 11 characters and recomputes
        /// both check digits; the result is whether the last two characters match them.
        /// </summary>
        public static bool TaxNumberValidatior(string taxNumber)
        {
            taxNumber = taxNumber.Trim();
            taxNumber = taxNumber.Replace(".", "").Replace("-", "");


            if (taxNumber.Length != 11)
                return false;

            //strings auxiliares de calculo
            string numero, digito;
            int soma;
            int?  resto;

            //Peso para calculo dos multiplicadores
            int?[] peso_1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int?[] peso_2 = { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };


            //Numero a ser avaliado
            digito = taxNumber.Substring(0, 9);

            //Percorre vetor
            soma = 0;
            // For the first check digit, the nine leading digits are weighted 10 down to 2; a
            // remainder below 2 gives 0, otherwise the digit is 11 minus the remainder, e.g.
            // 123456789 sums to 210, remainder 1, digit 0.
            for (int i = 0; i < 9; i++)
            {
                soma += (int)Int32.Parse(digito[i].ToString() + "") * (int)peso_1[i];
            }

            resto = soma % 11;

            if (resto < 2)
            { 
                resto = 0;
            }
            else
            {
                resto = 11 - (int)resto;
            }               


            //Primeiro digito encontrado
            numero = resto.ToString() + "";

            //Concatena digitado encontrado no numero a ser avaliado
            digito += numero;

            //Percorre vetor novamente para pegar segundo digito verificador
            soma = 0;
            // For the second check digit, the nine digits plus the first check digit are weighted
            // 11 down to 2, e.g. 1234567890 sums to 255, remainder 2, digit 9, so 12345678909 is
            // accepted.
            for (int i = 0; i < 10; i++)
            {
                soma += (int)Int32.Parse(digito[i].ToString()) * (int)peso_2[i];
            }


            //Realiza o processo para encontrar depois digito verificador
            resto = soma % 11;

            if (resto < 2) { 
                resto = 0; 
            }
            else {
                resto = 11 - (int)resto;
            }


            //Conctena o segundo digito encontrado
            numero += resto.ToString() + "";

            // Each check-digit rule yields a single digit from 0 to 9, so numero always has two
            // characters and EndsWith compares exactly the last two of the 11-character input.
            return taxNumber.EndsWith(numero);
        }

        /// <summary>
        /// After non-digits are stripped, only 11 digits are accepted: a two-digit area code using
        /// 1 to 9, then 9, then eight digits. "(11) 98765-4321" passes, while 5511987654321 fails
        /// because of its country code.
        /// </summary>
        public static bool PhoneNumberValidator(string PhoneNumber)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(
                System.Text.RegularExpressions.Regex.Replace(PhoneNumber, @"[^0-9]", ""), 
                @"^[1-9]{2}9[0-9]{8}$");
        }
    }
}
