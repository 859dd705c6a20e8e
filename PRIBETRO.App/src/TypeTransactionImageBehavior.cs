/*
 * Sets a ParameterImage's Source from a numeric code each time its binding context changes. Code 0
 * shows the transfer icon, 1 the barcode icon, 3 the InternalTansfer resource, and 2, 4, 5 and 6
 * the darf icon. Codes outside 0 to 6 leave the Source unchanged, whereas the extract behavior
 * falls back to an unknown icon and maps 6 to transfer.png.
 */
using System;

using Xamarin.Forms;

namespace PRIBETRO.App
{
	public class TypeTransactionImageBehavior : Behavior<ParameterImage>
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
			ParameterImage image = (ParameterImage)sender;
			// A null Parameter leaves the Source as it is; any other value must be a boxed long
			// for the cast below.
			if (image.Parameter == null)
			{
				return;
			}

			var paramLong = (long)image.Parameter;
			if (paramLong == 0)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.transfer.png");
			}
			else if (paramLong == 1)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.barcode.png");
			}
			else if (paramLong == 2)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.darf.png");
			}
			else if (paramLong == 3)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.InternalTansfer.png");
			}
			else if (paramLong == 4)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.darf.png");
			}
			else if (paramLong == 5)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.darf.png");
			}
			else if (paramLong == 6)
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.darf.png");
			}
		}
	}
}
