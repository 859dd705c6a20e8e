/*
 * Shows the banks passed in as "code - name" rows, filters them as search text changes, and on a
 * tap copies the tapped bank's code and label into a shared static bankModel before going back one
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Bank;
using PRIBETRO.App.Resources;

namespace PRIBETRO.App.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSearch : BaseContentPage
    {
        /// <summary>
        /// Static and shared by every instance; a tap overwrites its fields in place rather than
        /// replacing the object.
        /// </summary>
        public static BankModel bankModel = new BankModel();
        List<BankModel> bankModels = new List<BankModel>();
        public ListSearch(List<BankModel> bankModels)
        {
            InitializeComponent();
            initialize(bankModels);
        }

        async void initialize(List<BankModel> bankModels)
        {
            try
            {
                Title = AppMsg.APP0740;
                this.bankModels = bankModels;

                foreach(BankModel bank in bankModels)
                {
                    // Changes the caller's objects; "001" and "Alpha" give "001 - Alpha", which
                    // the search then matches.
                    bank.Text = bank.Code + " - " + bank.Name;
                }

                lvwResults.ItemsSource = bankModels;
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP_AlertTitleError, AppMsg.APP_AlertActionTextOkay);
            }
        }

        private void scbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string search = scbSearch.Text;

            // The ToLower call on both sides makes matching case-insensitive, and empty text keeps
            // every bank.
            lvwResults.ItemsSource = bankModels.Where(x => (x.Text.ToLower().Contains(search.ToLower())));
        }

        async void lvwResults_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            bankModel.Code = ((BankModel)e.Item).Code;
            bankModel.Text = ((BankModel)e.Item).Text;

            // Assigning the search text raises TextChanged, so the list narrows to the tapped
            // label before the pop.
            scbSearch.Text = ((BankModel)e.Item).Text;

            await Navigation.PopAsync();
        }

        public override void OnResume(NavigationParam[] parameters)
        {
        }
    }
}
