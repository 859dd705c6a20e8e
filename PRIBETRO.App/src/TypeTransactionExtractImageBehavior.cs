/*
 * Sets a ParameterImage's Source from a numeric code each time its binding context changes, by
 * checking the code against fixed lists in order. Each list maps to its own icon, entries-request
 * codes get no image, and any other code gets the unknown icon. The lists share no codes, so their
 * order does not change the result; for example, 38 gives tax.png and 3 gives unknown.png.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PRIBETRO.App
{
	public class TypeTransactionExtractImageBehavior : Behavior<ParameterImage>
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
			// These lists are rebuilt on every call.
			var listOfPayment = new List<long> { 2, 44 };
			var listOfTransfer = new List<long> { 6 };
			var listOfProceedings = new List<long> { 45 };
			var listOfTax = new List<long> { 4, 7, 13, 26, 29, 31, 33, 36, 37, 38, 39, 40, 41, 42, 43, 46, 47 };
			var listOfManualEntry = new List<long> { 9, 20 };
			var listOfEntriesRequest = new List<long> { 21, 22 };

			// A null Parameter leaves the Source unchanged; any other value must be a boxed long,
			// or the unboxing below throws.
			if (image.Parameter == null)
			{
				return;
			}

			var paramLong = (long)image.Parameter;
			if (listOfPayment.Contains(paramLong))
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.barcode.png");
			}
			else if (listOfTransfer.Contains(paramLong))
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.transfer.png");
			}
			else if (listOfProceedings.Contains(paramLong))
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.darf.png");
			}
			else if (listOfTax.Contains(paramLong))
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.tax.png");
			}
			else if (listOfManualEntry.Contains(paramLong))
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.manualEntry.png");
			}
			else if (listOfEntriesRequest.Contains(paramLong))
			{
				// Setting null clears any icon set earlier.
				image.Source = null;
			}
			else
			{
				image.Source = ImageSource.FromResource("PRIBETRO.App.Images.List.unknown.png");
			}
		}
	}
}
