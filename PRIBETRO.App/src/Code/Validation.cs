using System.Linq;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Check digits of Brazilian document numbers, given as digits only.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// CPF: 11 digits, two modulo 11 check digits.
        /// </summary>
        public static bool IsCpf(string cpf)
        {
            return !string.IsNullOrEmpty(cpf) && cpf.All(char.IsDigit) && TextFormatter.TaxNumberValidatior(cpf);
        }

        /// <summary>
        /// CNPJ: 14 digits, not all alike, two modulo 11 check digits (weights 2 to 9 from the right).
        /// </summary>
        public static bool IsCnpj(string cnpj)
        {
            if (cnpj == null || cnpj.Length != 14 || !cnpj.All(char.IsDigit) || cnpj.Distinct().Count() == 1)
                return false;

            return CnpjDigit(cnpj.Substring(0, 12)) == cnpj[12] - '0'
                && CnpjDigit(cnpj.Substring(0, 13)) == cnpj[13] - '0';
        }

        /// <summary>
        /// CEI: 12 digits; the last is 10 less the units of (units + tens of the sum of the first 11
        /// weighted 7 4 1 8 5 2 1 6 3 7 4), 10 giving 0.
        /// </summary>
        public static bool IsCei(string cei)
        {
            if (cei == null || cei.Length != 12 || !cei.All(char.IsDigit) || cei.Distinct().Count() == 1)
                return false;

            int[] weights = { 7, 4, 1, 8, 5, 2, 1, 6, 3, 7, 4 };
            int sum = 0;
            for (int i = 0; i < 11; i++)
                sum += (cei[i] - '0') * weights[i];

            int units = (sum % 10 + sum / 10 % 10) % 10;
            return (10 - units) % 10 == cei[11] - '0';
        }

        static int CnpjDigit(string number)
        {
            int rest = ModuleCalcProvider.Mod11Rest(number);
            return rest < 2 ? 0 : 11 - rest;
        }
    }
}
