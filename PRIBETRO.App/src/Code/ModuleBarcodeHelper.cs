using System.Threading.Tasks;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Tells which check-digit module a slip uses, from its barcode or its digitable line.
    /// </summary>
    public static class ModuleBarcodeHelper
    {
        /// <summary>
        /// A bank slip's general check digit is modulo 11. A collection slip (first digit 8) names its
        /// module in the third digit: 6 or 7 is modulo 10, 8 or 9 modulo 11; any other digit makes no
        /// valid slip.
        /// </summary>
        public static ModuleCalculatorType GetCalcModuleFromBarcode(string code)
        {
            if (string.IsNullOrEmpty(code) || code.Length < 3)
                return ModuleCalculatorType.None;

            if (code[0] != '8')
                return ModuleCalculatorType.ModuleEleven;

            switch (code[2])
            {
                case '6':
                case '7':
                    return ModuleCalculatorType.ModuleTen;
                case '8':
                case '9':
                    return ModuleCalculatorType.ModuleEleven;
                default:
                    return ModuleCalculatorType.None;
            }
        }

        public static Task<ModuleCalculatorType> GetModule(string code)
        {
            return Task.FromResult(GetCalcModuleFromBarcode(code));
        }
    }
}
