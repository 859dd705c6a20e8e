/*
 * JsonBase reply for a card action, adding its status and result description.
 */
using Newtonsoft.Json;
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Models.Card
{
	public class JsonCardActionResult : JsonBase
	{
		public CardActionStatus Status { get; set; }
		public string ResultDescription { get; set; }
	}
}
