/*
 * Extends Switch with OffText and OnText strings held in bindable properties, so both can be set
 * from XAML or bound.
 */
using Xamarin.Forms;
using PRIBETRO.App.Helpers;

namespace PRIBETRO.App.Components
{
	class CustomSwitch : Switch
	{
		/// <summary>
		/// The wrapper properties below only read and write these two entries.
		/// </summary>
		public static BindableProperty SwitchOffTextProperty = BindableProperty.Create(propertyName: "OffText", returnType: typeof(string), declaringType: typeof(string), defaultValue: "Off");
		public static BindableProperty SwitchOnTextProperty = BindableProperty.Create(propertyName: "OnText", returnType: typeof(string), declaringType: typeof(string), defaultValue: "Off");

		public string OffText
		{
			get { return (string)GetValue(SwitchOffTextProperty); }
			set { SetValue(SwitchOffTextProperty, value); }
		}

		public string OnText
		{
			get { return (string)GetValue(SwitchOnTextProperty); }
			set { SetValue(SwitchOnTextProperty, value); }
		}
	}
}
