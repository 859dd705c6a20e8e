/*
 * Wallet data with an optional Id and a display name.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace PRIBETRO.App.Models.BusinessUnit
{
	public class Wallet
	{
		public long? Id { get; set; }
		public string Name { get; set; }
	}
}
