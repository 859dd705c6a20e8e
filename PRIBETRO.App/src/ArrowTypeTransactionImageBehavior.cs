/*
 * Picks a ParameterImage's Source from its Parameter each time the image's binding context
 * changes. The value 6 gets an embedded arrow resource, and every other non-null value gets a file
 * source. The handler is hooked up on attach and removed on detach, so it runs only for images
 * that currently carry the behavior.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    public class ArrowTypeTransactionImageBehavior : Behavior<ParameterImage>
    {
        protected override void OnAttachedTo(ParameterImage image)
        {
            image.BindingContextChanged += OnBindingParameterChanged;
            base.OnAttachedTo(image);
        }

        protected override void OnDetachingFrom(ParameterImage image)
        {
            image.BindingContextChanged -= OnBindingParameterChanged;
            base.OnDetachingFrom(image);
        }

        private static void OnBindingParameterChanged(object sender, EventArgs args)
        {
            ParameterImage image = ((ParameterImage)sender);
            // A null Parameter leaves the current Source as it is.
            if (image.Parameter == null)
            {
                return;
            }

            // Parameter must hold a boxed long; unboxing another numeric type, such as int, throws
            // an InvalidCastException.
            var paramLong = (long)image.Parameter;
            if (paramLong == 6)
            {
                image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.arrowRightBlue.png");
            }
            else
            {
                image.Source = (FileImageSource)ImageSource.FromFile("");
            }
        }
    }
}
