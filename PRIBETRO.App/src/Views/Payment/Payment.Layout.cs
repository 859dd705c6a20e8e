/*
 * Builds the payment page's view tree in code. InitializeComponent first creates every field
 * control, then uses the helper methods to style them and wrap them into three sections: payment
 * actions, tax actions and resume. The sections sit in a scroll view, and a centered loading
 * overlay is layered above them in an AbsoluteLayout. Each action button is a Frame whose tap
 * gesture calls the matching *_Tapped handler. Colors and styles come through FindStaticResource,
 * which checks the page's own resources before the application's.
 */
using System;
using Newtonsoft.Json;
using System.Linq;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZXing;
using ZXing.Mobile;


namespace PRIBETRO.App.Views.Payment
{
	[XamlFilePath("Views\\Payment\\Payment.xaml")]
	public partial class Payment : BaseContentPage
	{
		String _boletoCode;

		public void btnBilling_Clicked(object sender, EventArgs e) {
		}

		StackLayout mainLayout;
		Image icoBarcode;
		Label swtLabel_1;
		Label swtLabel_2;
		Label btnScanBoleto;
		Label btnPaymentBoleto;
		Label btnPaymentFgts;
		Image icoLion;
		Label swtLabel_3;
		Label swtLabel_4;
		Label btnPaymentDarf;
		Label btnPaymentGps;
		Label btnPaymentGare;
		StackLayout stkResumePayments;
		Image icoCheck;
		Label swtLabel_5;
		Label swtLabel_6;
		Label btnResumePayments;
		StackLayout actLoading;
		Label lblLoading;

		private void InitializeComponent ()
		{
			// Every field must be instantiated here before the helpers run, because CreateHeader
			// and CreateActionButton style these same instances rather than creating new ones.
			mainLayout = new StackLayout ();
			icoBarcode = new Image ();
			swtLabel_1 = new Label ();
			swtLabel_2 = new Label ();
			btnScanBoleto = new Label ();
			btnPaymentBoleto = new Label ();
			btnPaymentFgts = new Label ();
			icoLion = new Image ();
			swtLabel_3 = new Label ();
			swtLabel_4 = new Label ();
			btnPaymentDarf = new Label ();
			btnPaymentGps = new Label ();
			btnPaymentGare = new Label ();
			stkResumePayments = new StackLayout ();
			icoCheck = new Image ();
			swtLabel_5 = new Label ();
			swtLabel_6 = new Label ();
			btnResumePayments = new Label ();
			actLoading = new StackLayout ();
			lblLoading = new Label ();

			this.BackgroundColor = Color.White;
			NavigationPage.SetBackButtonTitle (this, "Voltar");

			// The AbsoluteLayout root lets actLoading float over mainLayout instead of being
			// stacked below it.
			var rootLayout = new AbsoluteLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			this.mainLayout.Spacing = 10;
			this.mainLayout.VerticalOptions = LayoutOptions.Start;
			// The All flag with bounds (0, 0, 1, 1) makes mainLayout take 100% of the root's width
			// and height.
			AbsoluteLayout.SetLayoutFlags (this.mainLayout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (this.mainLayout, new Rectangle (0, 0, 1, 1));

			var paymentsSection = new StackLayout ();
			FillSection (paymentsSection,
				CreateHeader (icoBarcode, swtLabel_1, swtLabel_2),
				CreateActionButton (btnScanBoleto, btnScanBoleto_Tapped),
				CreateActionButton (btnPaymentBoleto, btnPaymentBoleto_Tapped),
				CreateActionButton (btnPaymentFgts, btnPaymentFgts_Tapped));

			var taxesSection = new StackLayout ();
			FillSection (taxesSection,
				CreateHeader (icoLion, swtLabel_3, swtLabel_4),
				CreateActionButton (btnPaymentDarf, btnPaymentDarf_Tapped),
				CreateActionButton (btnPaymentGps, btnPaymentGps_Tapped),
				CreateActionButton (btnPaymentGare, btnPaymentGare_Tapped));

			var resumeHeader = CreateHeader (icoCheck, swtLabel_5, swtLabel_6);
			// Only the resume header gets explicit rows: the first is 40 units tall and the second
			// 20. All children default to row 0, so the 20-unit row holds no child.
			resumeHeader.RowDefinitions.Add (new RowDefinition { Height = new GridLength (40) });
			resumeHeader.RowDefinitions.Add (new RowDefinition { Height = new GridLength (20) });
			// Unlike the other two sections, this one fills the stkResumePayments field rather
			// than a local, so the section can still be reached after construction.
			FillSection (this.stkResumePayments,
				resumeHeader,
				CreateActionButton (btnResumePayments, btnResumePayments_Tapped));

			var scrollContent = new StackLayout ();
			scrollContent.Children.Add (paymentsSection);
			scrollContent.Children.Add (taxesSection);
			scrollContent.Children.Add (this.stkResumePayments);

			// Only the sections scroll; the overlay stays outside the ScrollView and remains
			// centered on screen.
			this.mainLayout.Children.Add (new ScrollView { Content = scrollContent });
			rootLayout.Children.Add (this.mainLayout);

			this.actLoading.Padding = new Thickness (12);
			AbsoluteLayout.SetLayoutFlags (this.actLoading, AbsoluteLayoutFlags.PositionProportional);
			// With PositionProportional, (0.5, 0.5) centers the overlay, and AutoSize sizes it to
			// the spinner and label.
			AbsoluteLayout.SetLayoutBounds (this.actLoading, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			// The overlay starts hidden.
			this.actLoading.IsVisible = false;

			this.actLoading.Children.Add (new ActivityIndicator {
				IsRunning = true,
				Color = (Color)FindStaticResource ("primary-color")
			});

			this.lblLoading.HorizontalOptions = LayoutOptions.Center;
			this.lblLoading.TextColor = (Color)FindStaticResource ("primary-color");
			this.actLoading.Children.Add (this.lblLoading);

			// The overlay is added after mainLayout, so it draws on top.
			rootLayout.Children.Add (this.actLoading);

			this.Content = rootLayout;
		}

		/// <summary>
		/// Builds a two-column grid: a fixed 40-unit column for the 30-wide icon, and a star column
		/// taking the remaining width for the title and subtitle stack.
		/// </summary>
		private Grid CreateHeader (Image icon, Label title, Label subtitle)
		{
			var grid = new Grid ();
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

			icon.WidthRequest = 30;
			icon.HorizontalOptions = LayoutOptions.CenterAndExpand;
			Grid.SetColumn (icon, 0);
			grid.Children.Add (icon);

			title.FontSize = 18;
			title.TextColor = (Color)FindStaticResource ("base-dark-gray");
			title.Style = (Style)FindStaticResource ("fontBold");

			subtitle.FontSize = 12;
			subtitle.TextColor = (Color)FindStaticResource ("primary-color");

			var texts = new StackLayout {
				Spacing = 2,
				Padding = new Thickness (4)
			};
			Grid.SetColumn (texts, 1);
			texts.Children.Add (title);
			texts.Children.Add (subtitle);
			grid.Children.Add (texts);

			return grid;
		}

		/// <summary>
		/// The tap recognizer goes on the whole Frame, so tapping anywhere in the 40-unit-high
		/// rounded box triggers the handler, not just the label text.
		/// </summary>
		private Frame CreateActionButton (Label label, EventHandler tapped)
		{
			label.TextColor = Color.White;
			label.FontSize = 20;
			label.HorizontalOptions = LayoutOptions.FillAndExpand;
			label.VerticalTextAlignment = TextAlignment.Center;
			label.Style = (Style)FindStaticResource ("fontBold");

			var content = new StackLayout { Orientation = StackOrientation.Horizontal };
			content.Children.Add (label);

			var frame = new Frame {
				BackgroundColor = (Color)FindStaticResource ("secondary-color"),
				CornerRadius = 8,
				Padding = new Thickness (10, 3, 3, 3),
				HasShadow = false,
				HeightRequest = 40,
				Content = content
			};

			var tap = new TapGestureRecognizer ();
			// Each call subscribes the handler once to a new recognizer. Passing the same label
			// twice would re-parent it and attach two recognizers.
			tap.Tapped += tapped;
			frame.GestureRecognizers.Add (tap);

			return frame;
		}

		/// <summary>
		/// Nests the content as follows: the buttons go in a white frame, the header and that frame
		/// go in a light-gray frame, and the gray frame goes into the section with 10 units of
		/// padding. With no buttons, the white frame is empty.
		/// </summary>
		private void FillSection (StackLayout section, View header, params View[] buttons)
		{
			var buttonStack = new StackLayout ();
			foreach (var button in buttons)
				buttonStack.Children.Add (button);

			var buttonFrame = new Frame {
				BackgroundColor = Color.White,
				CornerRadius = 8,
				Padding = new Thickness (5),
				HasShadow = false,
				Content = buttonStack
			};

			var content = new StackLayout ();
			content.Children.Add (header);
			content.Children.Add (buttonFrame);

			var sectionFrame = new Frame {
				BackgroundColor = (Color)FindStaticResource ("base-light-gray"),
				CornerRadius = 8,
				Padding = new Thickness (5),
				HasShadow = false,
				Content = content
			};

			section.Padding = new Thickness (10);
			section.Children.Add (sectionFrame);
		}

		private object FindStaticResource (string key)
		{
			object value;
			// Page-level resources take precedence. Resources may be null, so it is checked before
			// lookup.
			if (this.Resources != null && this.Resources.TryGetValue (key, out value))
				return value;
			// The application dictionary's indexer throws if the key is missing. Callers also cast
			// the result, so a value of the wrong type fails there.
			return Application.Current.Resources [key];
		}
	}
}
