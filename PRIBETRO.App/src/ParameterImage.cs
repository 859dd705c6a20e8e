/*
 * Image that carries an arbitrary bindable Parameter, default null, which this app's image
 * behaviors read when choosing a Source; changing Parameter itself runs no logic.
 */
using Xamarin.Forms;

namespace PRIBETRO.App
{
    public class ParameterImage : Image
    {
        public static readonly BindableProperty ParameterProperty =
            BindableProperty.CreateAttached("Parameter", typeof(object), typeof(object), null, propertyChanged: OnBindingParameterChanged);

        public object Parameter
        {
            get { return GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        private static void OnBindingParameterChanged(BindableObject bindable, object value, object newValue)
        {
        }
    }
}
