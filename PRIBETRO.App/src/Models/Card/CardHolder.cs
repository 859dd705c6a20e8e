/*
 * Card holder data: personal details, tax number and owning business unit. CardHolderContact pairs
 * a holder with a mail address and a phone number. MaritalStatus is nullable and may be absent,
 * while Gender always holds a value.
 */
using System;
using PRIBETRO.App.Code;
using Xamarin.Forms;
using Newtonsoft.Json;
using PRIBETRO.App.Helpers;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Models.BusinessUnit;

namespace PRIBETRO.App.Models.Card
{
	public class CardHolder
	{
		public BusinessUnit.BusinessUnit BusinessUnit { get; set; }
		public string TaxNumber { get; set; }
		public string Nationality { get; set; }
		public string MotherName { get; set; }
		public GenderType Gender { get; set; }
		public string FullName { get; set; }
		public DateTime BirthDate { get; set; }
		public MaritalStatusType? MaritalStatus { get; set; }
	}

	public class CardHolderContact
	{
		public CardHolder CardHolder { get; set; }
		public string Mail { get; set; }
		public string Phone { get; set; }
	}
}
