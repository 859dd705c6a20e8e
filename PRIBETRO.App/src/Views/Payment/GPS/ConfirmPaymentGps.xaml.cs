/*
 * Shows a GPS payment slip for the user to check before confirming it, with the page built in code
 * by InitializeComponent. The constructor builds the layout, makes the slip model the binding
 * context so each value label shows its own property, and then fills the captions from AppMsg. On
 * confirm, the slip gets the device IP and the images passed in with it, and travels to the
 * Finalization page as a navigation parameter.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using Newtonsoft.Json.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;

namespace PRIBETRO.App.Views.Payment.GPS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPaymentGps : ContentPage
    {
		#region "Attributes"

		/// <summary>
		/// The slip shown on the page; it is bound, then changed and handed on when the user
		/// confirms.
		/// </summary>
		private InputPaymentGpsModel paymentCode;
		/// <summary>
		/// Only its Images list is read, at confirmation.
		/// </summary>
		private InputPaymentImageModel images;

		#endregion

		#region "Layout"

		/// <summary>
		/// Each of these is created once in InitializeComponent; txt and dt labels are bound to the
		/// slip, and lbl labels get their captions in the constructor.
		/// </summary>
		private StackLayout MainContent;
		private StackLayout pageSubtitle;
		private Label lblpageSubtitle;
		private Label lblInfosPayment;
		private Label lblContributorTaxNumber;
		private Label txtContributorTaxNumber;
		private Label lblPaymentDate;
		private Label dtPaymentDate;
		private Label lblDueDate;
		private Label dtDueDate;
		private Label lblPaymentCode;
		private Label txtPaymentCode;
		private Label lblJurisdictionDate;
		private Label txtJurisdictionDate;
		private Label lblPrincipalValue;
		private Label txtPrincipalValue;
		private Label lblOtherValues;
		private Label txtOtherValues;
		private Label lblFineInterestValue;
		private Label txtFineInterestValue;
		private Label lblInfos;
		private Label lblDescription;
		private Label txtDescription;
		private Label lblTags;
		private StackLayout stkTags;
		private BtnWithBorderRadius btnConfirmar;
		private StackLayout absLoading;
		private Label lblLoading;
		private BoxView overlayMask;

		#endregion

		#region "Constructor"

		public ConfirmPaymentGps(InputPaymentGpsModel paymentCode, InputPaymentImageModel images)
		{
			// Must run first, since the lines below set Text on labels it creates and would hit
			// null otherwise.
			InitializeComponent();
			// Set after the labels exist so their bindings resolve against this slip. Binding
			// paths must match InputPaymentGpsModel property names.
			this.BindingContext = this.paymentCode = paymentCode;
			this.images = images;

			Title = AppMsg.APP0337;
			lblpageSubtitle.Text = AppMsg.APP0034;
			lblInfosPayment.Text = AppMsg.APP0034;
			lblContributorTaxNumber.Text = AppMsg.APP0015;
			lblPaymentDate.Text = AppMsg.APP0183;
			lblDueDate.Text = AppMsg.APP0022;
			lblPaymentCode.Text = AppMsg.APP0303;
			lblJurisdictionDate.Text = AppMsg.APP0341;
			lblPrincipalValue.Text = AppMsg.APP0324;
			lblOtherValues.Text = AppMsg.APP0325;
			lblFineInterestValue.Text = AppMsg.APP0326;
			lblInfos.Text = AppMsg.APP0025;
			lblDescription.Text = AppMsg.APP0059;
			lblTags.Text = AppMsg.APP0109;
			btnConfirmar.Text = AppMsg.APP0028;
			lblLoading.Text = AppMsg.APP0026;
		}

		#endregion

		/// <summary>
		/// Page resources are built first because every later GetResource call reads them. The font
		/// sizes must stay doubles, since the label factories cast them to double and an int would
		/// fail the cast. overlayMask is added last so it draws on top of the content and the
		/// loading panel.
		/// </summary>
		private void InitializeComponent()
		{
			Resources = new ResourceDictionary
			{
				{ "lblTitleStyle", 14d },
				{ "lblValueStyle", 22d },
				{ "lblMainValueStyle", 34d }
			};
			BackgroundColor = Color.White;

			lblpageSubtitle = new Label
			{
				FontSize = 14d,
				HorizontalTextAlignment = TextAlignment.Center
			};
			pageSubtitle = new StackLayout
			{
				Padding = new Thickness(10d),
				BackgroundColor = (Color)GetResource("warning"),
				Children = { lblpageSubtitle }
			};

			lblInfosPayment = CreateTitleLabel();
			lblInfosPayment.Style = (Style)GetResource("fontBold");
			var infosPaymentHeader = new StackLayout
			{
				Spacing = 0d,
				Children =
				{
					lblInfosPayment,
					new BoxView { HeightRequest = 4d, BackgroundColor = (Color)GetResource("base-dark-gray") }
				}
			};

			lblContributorTaxNumber = CreateTitleLabel();
			txtContributorTaxNumber = CreateValueLabel("ContributorTaxNumber");
			lblPaymentDate = CreateTitleLabel();
			dtPaymentDate = CreateValueLabel("PaymentDate", "{0:dd/MM/yyyy}");
			lblDueDate = CreateTitleLabel();
			dtDueDate = CreateValueLabel("DueDate", "{0:dd/MM/yyyy}");
			lblPaymentCode = CreateTitleLabel();
			txtPaymentCode = CreateValueLabel("PaymentCode");
			lblJurisdictionDate = CreateTitleLabel();
			txtJurisdictionDate = CreateValueLabel("JurisdictionDate");
			lblPrincipalValue = CreateTitleLabel();
			txtPrincipalValue = CreateValueLabel("PrincipalValue", "{0:C}");
			lblOtherValues = CreateTitleLabel();
			txtOtherValues = CreateValueLabel("OtherValues", "{0:C}");
			lblFineInterestValue = CreateTitleLabel();
			txtFineInterestValue = CreateValueLabel("FineInterestValue", "{0:C}");

			lblInfos = CreateTitleLabel();
			lblInfos.Style = (Style)GetResource("fontBold");
			var infosHeader = new StackLayout
			{
				Spacing = 0d,
				Children =
				{
					lblInfos,
					new BoxView { HeightRequest = 4d, BackgroundColor = (Color)GetResource("base-dark-gray") }
				}
			};

			lblDescription = CreateTitleLabel();
			txtDescription = CreateValueLabel("Description");

			lblTags = CreateTitleLabel();
			lblTags.Margin = new Thickness(0d, 0d, 0d, 15d);
			stkTags = new StackLayout();

			var details = new StackLayout
			{
				Padding = new Thickness(10d, 2d, 10d, 10d),
				Spacing = 20d,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					infosPaymentHeader,
					CreateGroup(lblContributorTaxNumber, txtContributorTaxNumber),
					CreateGroup(lblPaymentDate, dtPaymentDate),
					CreateGroup(lblDueDate, dtDueDate),
					CreateGroup(lblPaymentCode, txtPaymentCode),
					CreateGroup(lblJurisdictionDate, txtJurisdictionDate),
					CreateGroup(lblPrincipalValue, txtPrincipalValue),
					CreateGroup(lblOtherValues, txtOtherValues),
					CreateGroup(lblFineInterestValue, txtFineInterestValue),
					infosHeader,
					CreateGroup(lblDescription, txtDescription),
					CreateGroup(lblTags, stkTags)
				}
			};

			var scrollArea = new StackLayout
			{
				IsClippedToBounds = true,
				Children = { new ScrollView { Content = details } }
			};

			btnConfirmar = new BtnWithBorderRadius();
			btnConfirmar.Clicked += btnConfirmar_Clicked;
			btnConfirmar.Style = (Style)GetResource("buttonStyle");

			MainContent = new StackLayout
			{
				Children =
				{
					pageSubtitle,
					scrollArea,
					new StackLayout { Padding = new Thickness(10d), Children = { btnConfirmar } }
				}
			};
			AbsoluteLayout.SetLayoutFlags(MainContent, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(MainContent, new Rectangle(0d, 0d, 1d, 1d));

			lblLoading = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = (Color)GetResource("primary-color")
			};
			absLoading = new StackLayout
			{
				IsVisible = false,
				Padding = new Thickness(12d),
				Children =
				{
					new ActivityIndicator { IsRunning = true, Color = (Color)GetResource("primary-color") },
					lblLoading
				}
			};
			AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5d, 0.5d, -1d, -1d));

			overlayMask = new BoxView
			{
				Style = (Style)GetResource("overlayMaskStyle"),
				IsVisible = false
			};
			AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0d, 0d, 1d, 1d));

			Content = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { MainContent, absLoading, overlayMask }
			};
		}

		/// <summary>
		/// Looks in the page's own dictionary first, then in the application's. A key missing from
		/// both throws instead of returning null.
		/// </summary>
		private object GetResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			// Example: "warning" is not among the three page entries, so it comes from
			// Application.Current.Resources.
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Grey 14-point caption; its text is set by the constructor.
		/// </summary>
		private Label CreateTitleLabel()
		{
			return new Label
			{
				TextColor = (Color)GetResource("base-dark-gray"),
				FontSize = (double)GetResource("lblTitleStyle")
			};
		}

		private Label CreateValueLabel(string path, string stringFormat = null)
		{
			// Bold, black, 22-point; the binding below resolves against whatever BindingContext
			// the page gets later, so the label can exist before the model does.
			var label = new Label
			{
				TextColor = (Color)GetResource("black"),
				FontSize = (double)GetResource("lblValueStyle"),
				Style = (Style)GetResource("fontBold")
			};
			// A null format shows the value's plain ToString. "{0:C}" formats in the device's
			// current culture currency.
			label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
			return label;
		}

		/// <summary>
		/// Puts a caption above its value with a 2-unit gap; the tags stack uses it too.
		/// </summary>
		private static StackLayout CreateGroup(View title, View value)
		{
			return new StackLayout
			{
				Spacing = 2d,
				Children = { title, value }
			};
		}

		/// <summary>
		/// Async void because it is an event handler, so an exception thrown here has no caller to
		/// catch it.
		/// </summary>
		private async void btnConfirmar_Clicked(object sender, EventArgs e)
		{
			// The GPS joins the payment queue on Finalization, as the other payment kinds do.
			paymentCode.UseIpAddress = IPProvider.IP;
			// Attaches the images so they reach Finalization inside the slip rather than as a
			// separate parameter.
			paymentCode.Images = images.Images;

			// Closes the side menu before the main page is replaced.
			App.MasterDetailPage.IsPresented = false;
			NavigationService.SetMainPage<Finalization>(
				new NavigationParam("InputPaymentGpsModel", paymentCode),
				new NavigationParam("JsonCheckAutomaticAuthorization", Payment.JsonCheckAutomaticAuthorization));
			// Runs after the new main page is set, returning this stack to its root.
			await Navigation.PopToRootAsync();
		}
	}
}
