/*
 * Adds a bindable Url string to WebView; its default two-way binding pushes changes made on the
 * view back to the bound source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PRIBETRO.App.Components
{
	public class CustomWebView : WebView
	{
		public static readonly BindableProperty UrlProperty = BindableProperty.Create(propertyName: "Url", returnType: typeof(string), declaringType: typeof(CustomWebView), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay);

		public string Url
		{
			get { return (string)GetValue(UrlProperty); }
			set { SetValue(UrlProperty, value); }
		}
	}
}
