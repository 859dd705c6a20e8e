/*
 * Draws a rounded, shadowless pill whose content is a horizontal stack built in the constructor.
 * Setting Tag or Image runs a static change handler that edits that stack. Tag writes its text
 * into the first label it finds, or appends a new label if there is none. Image appends an image.
 * Both handlers ignore null values and rely on Content being the constructor's stack.
 */
using System;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// Tag label.
    /// </summary>
    public class TagLabel : Frame
    {
        /// <summary>
        /// The change handler runs when the value changes and turns the value into label text
        /// through ToString.
        /// </summary>
        public static readonly BindableProperty TagProperty = BindableProperty.CreateAttached("Tag", typeof(object), typeof(object), null, propertyChanged: OnTagPropertyChanged, defaultBindingMode: BindingMode.OneWay);
        
        public object Tag
        {
            get { return (string)GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public static readonly BindableProperty ImageProperty = BindableProperty.CreateAttached("Image", typeof(object), typeof(object), null, propertyChanged: OnImagePropertyChanged, defaultBindingMode: BindingMode.OneWay);

        public object Image
        {
            get { return GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public TagLabel()
        {
            this.CornerRadius = 10;
            this.HeightRequest = 20;
            this.Padding = new Thickness(10.0, 0.0);
            // Application.Current and a Color resource under this key must exist when the tag is
            // created.
            this.BackgroundColor = (Color)Application.Current.Resources["warning"];
            this.HasShadow = false;

            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };

            // Both change handlers cast Content back to StackLayout, so Content has to stay this
            // stack.
            this.Content = stackLayout;
        }

        private static void OnTagPropertyChanged(BindableObject bindable, object value, object newValue)
        {
            // A null tag returns early, so the previous text and visibility stay as they were.
            if (newValue == null)
            {
                return;
            }

            var control = (TagLabel)bindable;
            var target = newValue.ToString();

            // For example, a Tag of 5 becomes the text "5", while an empty string hides the whole
            // frame.
            if (String.IsNullOrEmpty(target))
            {
                control.IsVisible = false;
            }
            else
            {
                control.IsVisible = true;

                // A non-empty tag updates the existing label, or appends one if none exists yet.
                foreach (var child in ((StackLayout)control.Content).Children)
                {
                    var existing = child as Label;
                    if (existing != null)
                    {
                        existing.Text = target;
                        // Stopping at the first label keeps a single text label, however often Tag
                        // changes.
                        return;
                    }
                }

                var label = new Label() { 
                    LineBreakMode = LineBreakMode.TailTruncation, 
                    Text = target, 
                    TextColor = (Color)Application.Current.Resources["base-dark-gray"], 
                    FontSize = 12,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                ((StackLayout)control.Content).Children.Add(label);
            }
        }

        private static void OnImagePropertyChanged(BindableObject bindable, object value, object newValue)
        {
            // A null image leaves the stack untouched.
            if (newValue == null)
            {
                return;
            }

            var control = (TagLabel)bindable;
            // Each non-null change adds another image next to any earlier ones, and newValue must
            // be an ImageSource for this cast to succeed.
            var image = new Image
            {
                Source = (ImageSource)newValue,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            
            ((StackLayout)control.Content).Children.Add(image);
        }
    }
}
