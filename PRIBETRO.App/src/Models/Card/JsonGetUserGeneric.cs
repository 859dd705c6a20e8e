/*
 * User lookup query combining the tax id, the person group, the login to search, the wallet and
 * the primary business unit ids.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
namespace PRIBETRO.App.Models.Card
{
	public class JsonGetUserGeneric
	{
		public string SocialSecurity { get; set; }
		public long PersonGroupId { get; set; }
		public string LoginToQuery { get; set; }
		public long WalletId { get; set; }
		public long PrimaryBusinessUnitId { get; set; }
	}
}
