/*
 * Reads a QR code token through the payment service. The token is checked, then packed with the
 * logged-in person group, the device IP and the bank account from LoginProvider. The pack is
 * posted, and the doubly wrapped reply is unpacked into a QrCodeReaded. Hash keeps the last token
 * given, even a blank one that then fails validation.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using PRIBETRO.App.Models.QrCode;
using static PRIBETRO.App.Code.LoginProvider;

namespace PRIBETRO.App.Code
{
	public class QrCodeBuilder
	{
		public string Hash { get; private set; }

		/// <summary>
		/// Recupera as informações sobre um QrCode
		/// </summary>
		/// <returns>Informações de um QrCode</returns>
		/// <param name="hash">Código de um QrCode</param>
		public async Task<QrCodeReaded> GetMoneyTransfered(string hash)
		{
			ValidationHash(hash);
			var pack = JsonConvert.SerializeObject(new
			{
				PersonGroupId = CurrentPersonGroupId,
				Token = hash,
				DeviceIP = DependencyService.Get<Natives.IIPAddress>().GetIpAddress(),
				Bank_Code = Bank,
				BankBranch = BankBranch,
				BankAccount = BankAccount,
				BankAccountDigit = BankAccountDigit
			});
			var response = await RestService.HttpPost("/Payment/ReadHashTransaction", pack, "1", false);
			if (response == null)
				throw new Exception(Resources.AppMsg.TokenValidationError);

            // The outer reply's Payload is itself a JsonTokenValidated whose Payload holds the
            // QrCodeReaded JSON. A false Success at either level throws with that level's Message.
            var validated = JsonConvert.DeserializeObject<Models.BillsToReceive.JSON.JsonTokenValidated>(response);
			if (validated.Success)
			{
				validated = JsonConvert.DeserializeObject<Models.BillsToReceive.JSON.JsonTokenValidated>(validated.Payload);
				if (validated.Success)
				{
					return JsonConvert.DeserializeObject<QrCodeReaded>(validated.Payload);
				}
				else
					throw new Exception(validated.Message);
			}
			else
				throw new Exception(validated.Message);
		}

		private void ValidationHash(string hash)
		{
			Hash = hash;
			if (string.IsNullOrWhiteSpace(Hash) || String.IsNullOrEmpty(Hash))
				throw new Exception(Resources.AppMsg.TokenValidationError);
		}
	}
}
