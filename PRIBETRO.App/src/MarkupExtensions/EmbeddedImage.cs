/*
 * Lets XAML name an embedded resource by its ID and get back an image source loaded from that
 * resource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.MarkupExtensions
{
    [ContentProperty("ResourceId")]
    public class EmbeddedImage : IMarkupExtension
    {
        public string ResourceId { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A blank or whitespace ID returns null instead of loading a resource.
            if (String.IsNullOrWhiteSpace(this.ResourceId))
            {
                return null;
            }
            return ImageSource.FromResource(this.ResourceId);
        }
    }
}
