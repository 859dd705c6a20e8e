/*
 * Holds the data looked up for a payment slip and builds it from a scanned barcode. GetAsync first
 * asks ModuleBarcodeHelper which module fits the barcode. It then converts the barcode to a
 * digitable line with that module and looks the line up. The outcome is wrapped in a
 * BarcodeInfosResult, whose JsonContent is set only on the success path.
 */
using System;
using System.Threading.Tasks;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Code
{
    public class BarcodeInfos
    {
        public string DigitableLine { get; set; }
        public string Barcode { get; set; }
        public DateTime? DueDate { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public decimal Value { get; set; }
        public string ConcessionaireName { get; set; }
        public string ConcessionaireCode { get; set; }
        public string ConcessionaireSegment { get; set; }
        public decimal TotalValue { get; set; }
        public decimal InterestValue { get; set; }
        public decimal FineValue { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal MaxPaymentValue { get; set; }
        public decimal MinPaymentValue { get; set; }
        public string DraweeTaxNumber { get; set; }
        public string BeneficiaryTaxNumber { get; set; }
        public string DraweeName { get; set; }
        public string BeneficiaryName { get; set; }
        public bool PaymentWasMade { get; set; }

        /// <summary>
        /// The slip read by the scanner: its 44-digit barcode becomes the digitable line and is looked up
        /// as a typed line is (BarcodeBuilder.GetInfosCIPByBarcode).
        /// </summary>
        public static async Task<BarcodeInfosResult> GetAsync(string barcode)
        {
            var module = await ModuleBarcodeHelper.GetModule(barcode);
            // None stops the flow before any conversion or lookup, returning a failure with
            // APP0352 and no slip.
            if (module == ModuleCalculatorType.None)
                return new BarcodeInfosResult { Message = AppMsg.APP0352 };

            // The conversion uses the module found above, and the lookup is awaited before
            // PaymentWasMade is read.
            var infos = await BarcodeBuilder.GetInfosCIPByBarcode(new BarcodeBuilder().ConvertBarcodeInDigitableLine(barcode, module));
            // A slip already marked as paid is refused with APP0748 even though its data was
            // found.
            if (infos.PaymentWasMade)
                return new BarcodeInfosResult { Message = AppMsg.APP0748 };

            // Only this path sets Success, so when Success is true JsonContent holds the slip that
            // was read.
            return new BarcodeInfosResult { Success = true, JsonContent = infos };
        }
    }

    /// <summary>
    /// Outcome of reading a scanned slip: on success JsonContent holds the slip.
    /// </summary>
    public class BarcodeInfosResult : JsonBase
    {
        public BarcodeInfos JsonContent { get; set; }
    }
}
