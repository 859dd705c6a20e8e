/*
 * Lets the user pick a country phone pattern from a fixed list of six, filtered by name as they
 * type. Tapping an entry stores it in the static CurrentPattern and closes the modal page, so
 * other code reads the choice from there after the page is dismissed.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Resources;
using System.Linq;
using PRIBETRO.App.Models;

namespace PRIBETRO.App.Views.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountryCodes : BaseContentPage
    {
        /// <summary>
        /// Shared by every instance and null until the first tap; it keeps the last choice until
        /// another tap replaces it.
        /// </summary>
        public static CountryPhonePattern CurrentPattern;
        /// <summary>
        /// The full list; filtering builds new lists, so this one stays whole for restoring.
        /// </summary>
        private List<CountryPhonePattern> country;

        public CountryCodes()
        {
            InitializeComponent();
            Initialize();
        }

        public void Initialize()
        {
            Title = AppMsg.APP0708;
            countryPageSubtitle.Text = AppMsg.APP0708;
            countrySearch.Placeholder = AppMsg.APP0709;

            country = new List<CountryPhonePattern>();
			// In each entry, Length equals the number of # digit slots in Mask, e.g. "(##) #
			// ####-####" has 2+1+4+4 = 11.
			country.Add(new CountryPhonePattern
			{
				Name = "Brasil",
				FlagPath = "brazilFlag.png",
				Mask = "{0:(##) # ####-####}",
				Prefix = "+55",
				Length = 11
			});
			country.Add(new CountryPhonePattern
			{
				Name = "Estados Unidos",
				FlagPath = "usaFlag.png",
				Mask = "{0:###-###-####}",
				Prefix = "+1",
				Length = 10
			});
			country.Add(new CountryPhonePattern
			{
				Name = "Alemanha",
				FlagPath = "germanyFlag.png",
				Mask = "{0:### ########}",
				Prefix = "+49",
                Length = 11
			});
			country.Add(new CountryPhonePattern
			{
				Name = "Reino Unido",
				FlagPath = "ukFlag.png",
				Mask = "{0:## ########}",
				Prefix = "+44",
                Length = 10
			});
			country.Add(new CountryPhonePattern
			{
				Name = "China",
				FlagPath = "chinaFlag.png",
				Mask = "{0:### ### ### ##}",
				Prefix = "+86",
                Length = 11
			});
			country.Add(new CountryPhonePattern
			{
				Name = "Argentina",
				FlagPath = "argentinaFlag.png",
				Mask = "{0:## ########}",
				Prefix = "+54",
                Length = 10
			});

            listViewCountry.ItemsSource = country;
        }

        /// <summary>
        /// Rebuilds the list and resets the shown items to all countries.
        /// </summary>
        public override void OnResume(Code.NavigationParam[] parameters)
        {
            Initialize();
        }

        async void ListViewCountry_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CurrentPattern = (CountryPhonePattern)e.Item;
            await Navigation.PopModalAsync();
        }

        void InputSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both sides are lowercased, so matching ignores case: "in" matches Reino Unido, China
            // and Argentina.
            string textValue = e.NewTextValue?.ToLower();
            if (string.IsNullOrEmpty(textValue))
            {
                // Null or empty search text shows the full list again.
                listViewCountry.ItemsSource = country;
                return;
            }

            listViewCountry.ItemsSource = country.Where(f => f.Name.ToLower().Contains(textValue)).ToList();
        }
    }
}
