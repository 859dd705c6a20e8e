/*
 * Query for the status of one action on a card, scoped by login and person group.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Card
{
	public class JsonGetCardActionStatus
	{
		public string Login { get; set; }
		public long PersonGroupId { get; set; }
		public string IdentifierCard { get; set; }
		public CardActionType Action { get; set; }
	}
}
