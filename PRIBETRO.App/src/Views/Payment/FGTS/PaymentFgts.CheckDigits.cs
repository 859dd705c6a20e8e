/*
 * Checks a typed digitable line by rebuilding its barcode and comparing the check digit stored in
 * the barcode with one recomputed over the remaining digits. Both methods strip dots and spaces,
 * ask ModuleBarcodeHelper which calculator applies, and alert and return false when none fits. On
 * a mismatch they call showMessageErrorInNumberStructure and return false. The first reads the
 * digit at index 3 and uses Mod10 or Mod11Concessionaire; the second reads index 4 and uses
 * Mod11Bank.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIBETRO.App.Code;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Payment.FGTS
{
	using PRIBETRO.App.Code;
	using PRIBETRO.App.Helpers;
	using PRIBETRO.App.Resources;
	using PRIBETRO.App.Services;
	using Newtonsoft.Json;
	using System;
	using System.Threading.Tasks;
	using Xamarin.Forms;
	using ZXing.Net.Mobile.Forms;

    public partial class PaymentFgts : ContentPage
	{
		private async Task<bool> validateModuleDigitableTen(string digitableLine)
		{
			var numberWithoutMask = digitableLine.Replace(".", "").Replace(" ", "");
			var barcodeBuilder = new BarcodeBuilder();

			var moduleCalculator = ModuleBarcodeHelper.GetCalcModuleFromBarcode(numberWithoutMask);
			if (moduleCalculator == ModuleCalculatorType.None)
			{
				await this.DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0352, AppMsg.APP_AlertActionTextOkay);
				return false;
			}

			var infoBarcode = barcodeBuilder.ConvertDigitableLineInBarcode(digitableLine, moduleCalculator);

			// The check digit is the fourth barcode character; Convert.ToInt32 throws
			// FormatException if that character is not a digit.
			var modulePen = Convert.ToInt32(infoBarcode.Barcode[3].ToString());

			// Dropping that single digit leaves exactly the digits the check digit is computed
			// over.
			string barcode = infoBarcode.Barcode.Remove(3, 1).ToString();

			int? moduleCalced = null;
			if (moduleCalculator == ModuleCalculatorType.ModuleTen)
				moduleCalced = ModuleCalcProvider.Mod10(barcode);
			else
				moduleCalced = ModuleCalcProvider.Mod11Concessionaire(barcode);

			if (modulePen == moduleCalced)
				return true;

			this.showMessageErrorInNumberStructure();
			return false;
		}

		private async Task<bool> validateModuleDigitableEleven(string digitableine)
		{
			var numberWithoutMask = digitableine.Replace(".", "").Replace(" ", "");
			var barcodeBuilder = new BarcodeBuilder();

			var moduleCalculator = ModuleBarcodeHelper.GetCalcModuleFromBarcode(numberWithoutMask);
			if (moduleCalculator == ModuleCalculatorType.None)
			{
				await this.DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0352, AppMsg.APP_AlertActionTextOkay);
				return false;
			}

			var infoBarcode = barcodeBuilder.ConvertDigitableLineInBarcode(digitableine, moduleCalculator);

			// Here the check digit is the fifth character, and the remaining digits go through
			// Mod11Bank.
			var modulePen = Convert.ToInt32(infoBarcode.Barcode[4].ToString());
			var moduleCalced = ModuleCalcProvider.Mod11Bank(infoBarcode.Barcode.Remove(4, 1).ToString());

			if (modulePen == moduleCalced)
				return true;

			this.showMessageErrorInNumberStructure();
			return false;
		}
	}
}
