/*
 * Converts between a 44-digit payment barcode and its typed digitable line, in both directions,
 * and formats digit strings for display. ConvertDigitableLineInBarcode strips separators and
 * rebuilds the barcode from a 47-digit bank line or a 48-digit collection line. It then hands the
 * barcode to ConvertBarcodeInDigitableLine, which recomputes the field check digits through
 * ModuleCalcProvider and fills a BarcodeInfos. Both mask methods read CodeClean, so SetCodeClean
 * must run first, and both overwrite CodeView. GetInfosCIPByBarcode is static and merges a
 * PaymentService lookup over an already parsed BarcodeInfos.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PRIBETRO.App.Code
{
	public class BarcodeBuilder
	{

		public string CodeClean { get; private set; }
		string CodeView;

		public BarcodeBuilder()
		{
			CodeClean = string.Empty;
			CodeView = string.Empty;
		}

		/// <summary>
		/// A barcode starting with 8 takes the collection layout and any other barcode the bank
		/// layout. Both layouts read up to index 43, so at least 44 characters are needed. Null or
		/// empty input returns an empty BarcodeInfos.
		/// </summary>
		public BarcodeInfos ConvertBarcodeInDigitableLine(string barcode, ModuleCalculatorType moduleCalculatorType)
		{
			BarcodeInfos barcodeInfos = new BarcodeInfos();
			if (!string.IsNullOrEmpty(barcode))
			{
				if (!barcode[0].Equals('8'))
				{
					barcodeInfos.Barcode = barcode;

					string digitableLine = "";

					// bankcode 
					digitableLine += barcode.Substring(0, 3);
					barcodeInfos.BankCode = barcode.Substring(0, 3);
					// coin
					digitableLine += barcode.Substring(3, 1);

					// portion one
					digitableLine += barcode.Substring(19, 5);
					string portionOne1 = digitableLine;

					string portionOne11 = digitableLine;
					// Field one is the bank code, the currency digit and barcode[19..24), nine
					// digits in all, closed by their check digit with flag 2, which gives ten
					// characters.
					digitableLine += ModuleCalcProvider.CheckModuleThenDigit(portionOne11, 2).ToString();

					// Fields two and three are barcode[24..34) and barcode[34..44), each closed by
					// a check digit computed with flag 1, which gives eleven characters apiece.
					digitableLine += barcode.Substring(24, 10);
					string portionOne2 = portionOne1 + barcode.Substring(24, 10);

					string portionTwo2 = barcode.Substring(24, 10);
					digitableLine += ModuleCalcProvider.CheckModuleThenDigit(portionTwo2, 1).ToString();

					// portion two
					digitableLine += barcode.Substring(34, 10);
					string fieldLine2 = portionOne2 + barcode.Substring(34, 10);

					string portionFour = barcode.Substring(34, 10);
					digitableLine += ModuleCalcProvider.CheckModuleThenDigit(portionFour, 1).ToString();

					// generic verifier
					digitableLine += barcode.Substring(4, 1);

					// Vencimento
					digitableLine += barcode.Substring(5, 4);

					// Barcode amount
					digitableLine += barcode.Substring(9, 10);

					// The last 15 characters are copied as they are: the general verifier
					// barcode[4], the due factor [5..9) and the amount [9..19). The line totals
					// 10+11+11+1+4+10 = 47. The due date is the base date plus the factor in days,
					// so a factor of 1000 adds 1000 days.
					DateTime fatorOriginal = new DateTime(1997, 10, 7);
					DateTime newFactor = fatorOriginal.AddDays(Convert.ToInt32(barcode.Substring(5, 4)));

					// The amount is held in cents: "0000015000" becomes 150.00.
					decimal value = Convert.ToDecimal(barcode.Substring(9, 10)) / 100;

					barcodeInfos.DueDate = newFactor;
					barcodeInfos.Value = value;

					barcodeInfos.DigitableLine = digitableLine;
				}
				else
				{
					barcodeInfos.Barcode = barcode;

					string concesionaryCode = barcode.Substring(15, 4);
					string digitableLine = "";

					// Collection layout: four 11-digit blocks, each followed by one check digit
					// chosen by moduleCalculatorType, give a 48-character line.
					string partFour = barcode.Substring(0, 11);
					digitableLine += partFour;
					if (moduleCalculatorType == ModuleCalculatorType.ModuleEleven)
						digitableLine += ModuleCalcProvider.CheckModule11ThenDigit(partFour);
					else
						digitableLine += ModuleCalcProvider.CheckModuleThenDigit(partFour, 2);

					string partOne = barcode.Substring(11, 11);
					digitableLine += partOne;
					if (moduleCalculatorType == ModuleCalculatorType.ModuleEleven)
						digitableLine += ModuleCalcProvider.CheckModule11ThenDigit(partOne);
					else
						digitableLine += ModuleCalcProvider.CheckModuleThenDigit(partOne, 2);

					string partTwo = barcode.Substring(22, 11);
					digitableLine += partTwo;
					if (moduleCalculatorType == ModuleCalculatorType.ModuleEleven)
						digitableLine += ModuleCalcProvider.CheckModule11ThenDigit(partTwo);
					else
						digitableLine += ModuleCalcProvider.CheckModuleThenDigit(partTwo, 2);

					string partTree = barcode.Substring(33, 11);
					digitableLine += partTree;
					if (moduleCalculatorType == ModuleCalculatorType.ModuleEleven)
						digitableLine += ModuleCalcProvider.CheckModule11ThenDigit(partTree);
					else
						digitableLine += ModuleCalcProvider.CheckModuleThenDigit(partTree, 2);

					barcodeInfos.DigitableLine = digitableLine;

					// The amount sits at barcode[4..15) in cents, so "00000012345" gives 123.45.
					decimal value = Convert.ToDecimal(barcode.Substring(4, 11)) / 100;
					barcodeInfos.Value = value;

					// The segment name comes from barcode[1], and ConcessionaireCode is
					// barcode[15..19).
					barcodeInfos.BankName = GetSegmento(Convert.ToInt32(partFour[1].ToString()));
					barcodeInfos.ConcessionaireCode = concesionaryCode;
				}
			}
			return barcodeInfos;
		}

		public BarcodeInfos ConvertDigitableLineInBarcode(string digitableLine, ModuleCalculatorType moduleCalculatorType)
		{
			string resultReader = string.Empty;

			// Spaces and dots are removed first, so text produced by either mask method reduces to
			// digits only.
			digitableLine = digitableLine.Replace(" ", "").Replace(".", "");

			// é um digitável de boleto bancário
			if (digitableLine.Length == 47)
			{
				// Each Remove index already allows for the earlier removals. Dropping the bank
				// code, the currency digit, the three field check digits, the verifier, the factor
				// and the amount leaves the 25-digit free field from line positions 4-8, 10-19 and
				// 21-30. resultReader then orders bank, currency, verifier (32), factor (33-36),
				// amount (37-46) and free field, 44 digits in all.
				string fieldLine2 = digitableLine.Remove(0, 3).Remove(0, 1).Remove(5, 1).Remove(15, 1).Remove(25, 2).Remove(25, 4).Remove(25, 10);
				resultReader = digitableLine.Substring(0, 3) + digitableLine.Substring(3, 1) + digitableLine.Substring(32, 1)
									+ digitableLine.Substring(33, 4) + digitableLine.Substring(37, 10) + fieldLine2;
			}
			// é um digitável de arrecadação
			else
				resultReader = digitableLine.Remove(11, 1).Remove(22, 1).Remove(33, 1).Remove(44, 1).ToString();

			// Any length other than 47 is treated as a 48-digit collection line. Removing indexes
			// 11, 22, 33 and 44 in turn drops original positions 11, 23, 35 and 47, because each
			// removal shifts the later digits left by one. The rebuilt barcode is parsed again, so
			// the returned DigitableLine is regenerated rather than taken from the input.
			return ConvertBarcodeInDigitableLine(resultReader, moduleCalculatorType);
		}

		/// <summary>
		/// Compares the digit at indexOfCheckerDigit with the check digit computed for fieldLine.
		/// When fieldLine is null, it uses digitableLine.Substring(indexInitialSubstring,
		/// indexFinalSubstring) instead, where the last argument acts as a length. For example,
		/// (line, 2, 9, 0, 9) checks line[9] against the first nine digits.
		/// </summary>
		public bool CheckDigit(string digitableLine, int flag, int indexOfCheckerDigit, int indexInitialSubstring, int indexFinalSubstring, string fieldLine = null)
		{
			int barcodeHash = Convert.ToInt32(digitableLine[indexOfCheckerDigit].ToString());

			if (fieldLine == null)
				fieldLine = digitableLine.Substring(indexInitialSubstring, indexFinalSubstring).ToString();

			int moduleValidator = ModuleCalcProvider.CheckModuleThenDigit(fieldLine, flag);

			if (barcodeHash != moduleValidator)
				return false;
			return true;
		}

		/// <summary>
		/// Inserts a space after indexes 11, 23 and 35, so a 48-digit line shows as four groups of
		/// twelve.
		/// </summary>
		public string SetMaskBoletoConcessionaria()
		{
			CodeView = "";

			for (int i = 0; i < CodeClean.Length; i++)
			{
				if (i == 11) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else if (i == 23) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else if (i == 35) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else CodeView = CodeView + CodeClean[i].ToString();
			}
			return CodeView;
		}

		/// <summary>
		/// Puts dots after indexes 4, 14 and 25 and spaces after 9, 20, 31 and 32. A 47-digit line
		/// becomes 5.5, 5.6 and 5.6 digit groups, then the single verifier digit, then the last 14
		/// digits.
		/// </summary>
		public string SetMaskBoletoBancário()
		{
			CodeView = string.Empty;

			for (int i = 0; i < CodeClean.Length; i++)
			{
				if (i == 4) CodeView = CodeView + CodeClean[i].ToString() + ".";
				else if (i == 9) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else if (i == 14) CodeView = CodeView + CodeClean[i].ToString() + ".";
				else if (i == 20) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else if (i == 25) CodeView = CodeView + CodeClean[i].ToString() + ".";
				else if (i == 31) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else if (i == 32) CodeView = CodeView + CodeClean[i].ToString() + " ";
				else CodeView = CodeView + CodeClean[i].ToString();
			}
			return CodeView;
		}

		public void SetCodeClean(string codeClean)
		{
			CodeClean = codeClean;
		}

		/// <summary>
		/// Definir Banco
		/// </summary>
		private string GetSegmento(int code)
		{
			// Codes 1 to 8 map to segment names, and any other code returns an empty string.
			switch (code)
			{
				case 1:
					return "Prefeituras";
				case 2:
					return "Saneamento";
				case 3:
					return "Energia Elétrica e Gás";
				case 4:
					return "Telecomunicações";
				case 5:
					return "Órgãos Governamentais";
				case 6:
					return "Carnes / Outros";
				case 7:
					return "Multas de trânsito";
				case 8:
					return "Uso exclusivo do banco";
			}
			return string.Empty;
		}

		/// <summary>
		/// Recupera as informações sobre um boleto a partir de seu Código de barras
		/// </summary>
		/// <returns>Informações do boleto</returns>
		/// <param name="barcodeInfos">Informações do código obitidas no aplicativo</param>
		public static async Task<BarcodeInfos> GetInfosCIPByBarcode(BarcodeInfos barcodeInfos)
		{
			try
			{
				var response = await Services.PaymentService.GetInfosCIPByBarcode(barcodeInfos.Barcode);
				// Fields parsed locally are kept as they are. Each nullable response field wins
				// when present; otherwise the parsed value or zero is used. TotalValue prefers
				// UpdatedValue, else value + interest + fine - discount, for example 100 + 2 + 1 -
				// 5 = 98. ConcessionaireSegment is Barcode[1], so Barcode needs at least two
				// characters.
				return new BarcodeInfos
				{
					DigitableLine = barcodeInfos.DigitableLine,
					Barcode = barcodeInfos.Barcode,
					BankCode = barcodeInfos.BankCode,
					BankName = barcodeInfos.BankName,
					ConcessionaireCode = barcodeInfos.ConcessionaireCode,
					ConcessionaireSegment = barcodeInfos.Barcode.Substring(1, 1),
					Value = response.Value ?? barcodeInfos.Value,
					DueDate = response.DueDate ?? barcodeInfos.DueDate,
					InterestValue = response.InterestValue ?? 0,
					FineValue = response.FineValue ?? 0,
					DiscountValue = response.DiscountValue ?? 0,
					TotalValue = response.UpdatedValue ?? (response.Value ?? barcodeInfos.Value) + (response.InterestValue ?? 0) + (response.FineValue ?? 0) - (response.DiscountValue ?? 0),
					MaxPaymentValue = response.MaxPaymentValue ?? 0,
					MinPaymentValue = response.MinPaymentValue ?? 0,
					DraweeTaxNumber = response.TaxNumberDrawee,
					BeneficiaryTaxNumber = response.TaxNumberBeneficiary,
					DraweeName = response.DraweeName,
					BeneficiaryName = response.BeneficiaryName,
					PaymentWasMade = response.PaymentWasMade,
				};
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
