/*
 * Builds the row template for a list of favored contacts: a padded vertical stack of three labels
 * bound to the Name, TaxNumber and PhoneNumber properties of each row's binding context, wrapped
 * in a ViewCell. The lambda creates new labels each time the template is instantiated, so rows
 * never share views.
 */
using PRIBETRO.App.Helpers;
using Plugin.ContactService;
using ZXing.Net.Mobile.Forms;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PRIBETRO.App.Views;
using ZXing.Mobile;
using Newtonsoft.Json;

namespace PRIBETRO.App.Views.Lab
{
    public partial class Lab1 : ContentPage
    {
        private DataTemplate CreatePhoneFavoredTemplate()
        {
            return new DataTemplate(() =>
            {
                var stack = new StackLayout
                {
                    Padding = new Thickness(5)
                };

                var lblFavoredName = new Label
                {
                    FontSize = 17
                };
                lblFavoredName.SetBinding(Label.TextProperty, "Name");
                // Colour and style are looked up by resource key at run time, so a later change to
                // these resources also restyles rows that already exist.
                lblFavoredName.SetDynamicResource(Label.TextColorProperty, "primary-color");
                lblFavoredName.SetDynamicResource(VisualElement.StyleProperty, "fontBold");
                lblFavoredName.LineBreakMode = LineBreakMode.TailTruncation;
                stack.Children.Add(lblFavoredName);

                var lblFavoredTaxNumber = new Label
                {
                    FontSize = 13
                };
                lblFavoredTaxNumber.SetBinding(Label.TextProperty, "TaxNumber");
                lblFavoredTaxNumber.TextColor = Color.LightGray;
                // Moves the tax number up 4 units to close the gap under the name, without
                // changing the space the stack reserves for it.
                lblFavoredTaxNumber.TranslationY = -4;
                lblFavoredTaxNumber.LineBreakMode = LineBreakMode.TailTruncation;
                stack.Children.Add(lblFavoredTaxNumber);

                var lblFavoredPhoneNumber = new Label
                {
                    FontSize = 14
                };
                lblFavoredPhoneNumber.SetBinding(Label.TextProperty, "PhoneNumber");
                lblFavoredPhoneNumber.TextColor = Color.Gray;
                stack.Children.Add(lblFavoredPhoneNumber);

                // List templates must produce a Cell, so the stack is wrapped as the ViewCell's
                // content.
                return new ViewCell
                {
                    View = stack
                };
            });
        }
    }
}
