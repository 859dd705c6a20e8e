/*
 * A Xamarin.Forms page whose layout comes from its XAML file, compiled at build time.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Plugin.ContactService.Shared;
using Plugin.ContactService;

namespace PRIBETRO.App.Views.Favored
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FavoredAdd : ContentPage
	{
		public FavoredAdd ()
		{
			// Creates the XAML-declared controls; their fields are null before this call.
			InitializeComponent ();         
		}

        private void btnSave_Clicked(object sender, EventArgs e)
        {

        }
    }
}
