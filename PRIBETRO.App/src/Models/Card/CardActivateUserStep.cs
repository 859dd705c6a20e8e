/*
 * One step of card activation shown to the user, holding the name and description passed to its
 * constructor.
 */
using Xamarin.Forms;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Models.Card
{
    public class CardActivateUserStep
    {
		public string DisplayName { get; set; }
		public string DisplayDescription { get; set; }

		public CardActivateUserStep(string name, string description)
		{
			DisplayName = name;
			DisplayDescription = description;
		}
    }
}
