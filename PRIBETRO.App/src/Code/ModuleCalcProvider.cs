namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Check digits of payment slips (FEBRABAN rules): modulo 10 for the fields of a bank slip line and
    /// for collection slips of module 10, modulo 11 for the general digit of a bank slip and for
    /// collection slips of module 11.
    /// </summary>
    public static class ModuleCalcProvider
    {
        /// <summary>
        /// Modulo 10 with weights 2, 1, 2… from the rightmost digit.
        /// </summary>
        public static int Mod10(string number)
        {
            return CheckModuleThenDigit(number, number.Length % 2 == 0 ? 1 : 2);
        }

        /// <summary>
        /// Modulo 10 with the weight of the leftmost digit given (2 or 1), alternating to the right; the
        /// digits of each product are added, and the check digit is what takes the sum to a multiple of 10.
        /// </summary>
        public static int CheckModuleThenDigit(string number, int firstWeight)
        {
            int sum = 0;
            int weight = firstWeight;
            foreach (char digit in number)
            {
                int product = (digit - '0') * weight;
                sum += product / 10 + product % 10;
                weight = weight == 2 ? 1 : 2;
            }
            return (10 - sum % 10) % 10;
        }

        /// <summary>
        /// General check digit of a bank slip (over the other 43 barcode digits): 11 less the rest of
        /// the modulo 11 sum; 0, 10 and 11 become 1.
        /// </summary>
        public static int Mod11Bank(string number)
        {
            int digit = 11 - Mod11Rest(number);
            return digit == 0 || digit > 9 ? 1 : digit;
        }

        /// <summary>
        /// Check digit of a collection slip of module 11: 11 less the rest of the modulo 11 sum; 10 and
        /// 11 become 0.
        /// </summary>
        public static int Mod11Concessionaire(string number)
        {
            int digit = 11 - Mod11Rest(number);
            return digit > 9 ? 0 : digit;
        }

        /// <summary>
        /// Check digit of one 11-digit block of a collection slip line of module 11.
        /// </summary>
        public static int CheckModule11ThenDigit(string block)
        {
            return Mod11Concessionaire(block);
        }

        /// <summary>
        /// Rest of the sum of the digits weighted 2 to 9 from the right (then 2 again) divided by 11.
        /// </summary>
        internal static int Mod11Rest(string number)
        {
            int sum = 0;
            int weight = 2;
            for (int i = number.Length - 1; i >= 0; i--)
            {
                sum += (number[i] - '0') * weight;
                weight = weight == 9 ? 2 : weight + 1;
            }
            return sum % 11;
        }
    }
}
