/*
 * Builds in code a read-only screen that confirms an FGTS payment and, on confirmation, hands it
 * to the Finalization page. The parameterless constructor creates every control through
 * InitializeComponent and its small factory helpers. The two-argument constructor then stores the
 * model and images and makes the model the BindingContext, so each value label shows its bound
 * property; it also fills the title labels with AppMsg texts. The confirm handler completes the
 * model from the login and IP providers and the stored images, then replaces the main page and
 * pops this navigation stack to its root.
 */
using System;
using System.Linq;
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.FGTS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmPaymentFgts : ContentPage
	{
		/// <summary>
		/// Set only by the two-argument constructor. btnConfirmar_Clicked writes into model and
		/// reads images, so after the parameterless constructor both stay null and a click throws.
		/// </summary>
		InputPaymentFgtsModel model;
		InputPaymentImageModel images;

		StackLayout MainContent;
		StackLayout pageSubtitle;
		Label lblpageSubtitle;
		Label lblInfosPayment;
		Label lblFgtsIdentifier;
		Label txtFgtsIdentifier;
		Label lblContributorTaxNumber;
		Label txtContributorTaxNumber;
		Label lblCodeRevenue;
		Label txtCodeRevenue;
		Label lblDigitableLine;
		Label txtDigitableLine;
		Label lblPaymentDate;
		Label lblPaymentDateValue;
		Label lblSocialConnectivityCode;
		Label txtSocialConnectivityCode;
		Label lblSocialConnectivityDigit;
		Label txtSocialConnectivityDigit;
		Label lblPrincipalValue;
		Label txtPrincipalValue;
		Label lblInfos;
		Label lblDescription;
		Label txtDescription;
		Label lblTags;
		StackLayout stkTags;
		BtnWithBorderRadius btnConfirmar;
		StackLayout absLoading;
		Label lblLoading;
		BoxView overlayMask;

		public ConfirmPaymentFgts ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Shows the FGTS typed on PaymentFgts (bound to the labels) before it is queued.
		/// </summary>
		public ConfirmPaymentFgts (InputPaymentFgtsModel model, InputPaymentImageModel images) : this ()
		{
			this.model = model;
			this.images = images;
			BindingContext = model;

			// These labels exist only because the : this () call has already run
			// InitializeComponent; setting texts before it would hit null fields.
			Title = AppMsg.APP0314;
			lblpageSubtitle.Text = AppMsg.APP0034;
			lblInfosPayment.Text = AppMsg.APP0034;
			lblFgtsIdentifier.Text = AppMsg.APP0311;
			lblContributorTaxNumber.Text = AppMsg.APP0340;
			lblCodeRevenue.Text = AppMsg.APP0017;
			lblDigitableLine.Text = AppMsg.APP0137;
			lblPaymentDate.Text = AppMsg.APP0183;
			lblSocialConnectivityCode.Text = AppMsg.APP0316;
			lblSocialConnectivityDigit.Text = AppMsg.APP0317;
			lblPrincipalValue.Text = AppMsg.APP0318;
			lblInfos.Text = AppMsg.APP0025;
			lblDescription.Text = AppMsg.APP0059;
			lblTags.Text = AppMsg.APP0109;
			btnConfirmar.Text = AppMsg.APP0028;
			lblLoading.Text = AppMsg.APP0026;
		}

		/// <summary>
		/// Queues the FGTS on Finalization, as the other payment kinds are.
		/// </summary>
		async void btnConfirmar_Clicked (object sender, EventArgs e)
		{
			// The person group, IP and image list are read when the button is clicked, not when
			// the page is built.
			model.PersonGroupId = LoginProvider.CurrentPersonGroupId;
			model.UseIpAddress = IPProvider.IP;
			model.Images = images.Images;

			// Closes the master-detail side menu before the main page is replaced.
			App.MasterDetailPage.IsPresented = false;
			NavigationService.SetMainPage<Finalization> (
				new NavigationParam ("InputPaymentFgtsModel", model),
				new NavigationParam ("JsonCheckAutomaticAuthorization", Payment.JsonCheckAutomaticAuthorization));
			// Returns this page's navigation stack to its root page after Finalization has been
			// set as the main page.
			await Navigation.PopToRootAsync ();
		}

		private void InitializeComponent ()
		{
			// Font sizes are stored as doubles in the page's own dictionary and read back by
			// CreateTitleLabel and CreateValueLabel. This assignment must therefore come before
			// any label is created.
			Resources = new ResourceDictionary
			{
				{ "lblTitleStyle", 14d },
				{ "lblValueStyle", 22d },
				{ "lblMainValueStyle", 34d }
			};
			BackgroundColor = Color.White;

			lblpageSubtitle = new Label
			{
				FontSize = 14,
				HorizontalTextAlignment = TextAlignment.Center
			};
			pageSubtitle = new StackLayout
			{
				Padding = new Thickness (10),
				BackgroundColor = AppColor ("warning"),
				Children = { lblpageSubtitle }
			};

			lblInfosPayment = CreateTitleLabel ();
			lblInfosPayment.Style = AppStyle ("fontBold");

			lblFgtsIdentifier = CreateTitleLabel ();
			txtFgtsIdentifier = CreateValueLabel ("FgtsIdentifier");

			lblContributorTaxNumber = CreateTitleLabel ();
			txtContributorTaxNumber = CreateValueLabel ("ContributorTaxNumber");

			lblCodeRevenue = CreateTitleLabel ();
			txtCodeRevenue = CreateValueLabel ("CodeRevenue");

			lblDigitableLine = CreateTitleLabel ();
			txtDigitableLine = CreateValueLabel ("DigitableLine");

			lblPaymentDate = CreateTitleLabel ();
			lblPaymentDateValue = CreateValueLabel ("PaymentDate", "{0:dd/MM/yyyy}");

			lblSocialConnectivityCode = CreateTitleLabel ();
			txtSocialConnectivityCode = CreateValueLabel ("SocialConnectivityCode");

			lblSocialConnectivityDigit = CreateTitleLabel ();
			txtSocialConnectivityDigit = CreateValueLabel ("SocialConnectivityDigit");

			lblPrincipalValue = CreateTitleLabel ();
			txtPrincipalValue = CreateValueLabel ("PrincipalValue", "{0:C}");

			lblInfos = CreateTitleLabel ();
			lblInfos.Style = AppStyle ("fontBold");

			lblDescription = CreateTitleLabel ();
			txtDescription = CreateValueLabel ("Description");

			lblTags = CreateTitleLabel ();
			lblTags.Margin = new Thickness (0, 0, 0, 15);
			stkTags = new StackLayout ();

			// Sections and fields appear top to bottom in child order, 20 units apart. Each field
			// is a title above its bound value.
			var details = new StackLayout
			{
				Padding = new Thickness (10, 2, 10, 10),
				Spacing = 20,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					CreateSection (lblInfosPayment),
					CreateField (lblFgtsIdentifier, txtFgtsIdentifier),
					CreateField (lblContributorTaxNumber, txtContributorTaxNumber),
					CreateField (lblCodeRevenue, txtCodeRevenue),
					CreateField (lblDigitableLine, txtDigitableLine),
					CreateField (lblPaymentDate, lblPaymentDateValue),
					CreateField (lblSocialConnectivityCode, txtSocialConnectivityCode),
					CreateField (lblSocialConnectivityDigit, txtSocialConnectivityDigit),
					CreateField (lblPrincipalValue, txtPrincipalValue),
					CreateSection (lblInfos),
					CreateField (lblDescription, txtDescription),
					new StackLayout
					{
						Spacing = 2,
						Children = { lblTags, stkTags }
					}
				}
			};

			btnConfirmar = new BtnWithBorderRadius
			{
				Style = AppStyle ("buttonStyle")
			};
			btnConfirmar.Clicked += btnConfirmar_Clicked;

			// The details scroll between the fixed subtitle bar and the fixed button area. The
			// clipping layout keeps scrolled content inside its own bounds.
			MainContent = new StackLayout
			{
				Children =
				{
					pageSubtitle,
					new StackLayout
					{
						IsClippedToBounds = true,
						Children = { new ScrollView { Content = details } }
					},
					new StackLayout
					{
						Padding = new Thickness (10),
						Children = { btnConfirmar }
					}
				}
			};
			// Flags All with bounds (0, 0, 1, 1) make the content fill the whole AbsoluteLayout.
			AbsoluteLayout.SetLayoutFlags (MainContent, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (MainContent, new Rectangle (0, 0, 1, 1));

			lblLoading = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = AppColor ("primary-color")
			};
			absLoading = new StackLayout
			{
				IsVisible = false,
				Padding = new Thickness (12),
				Children =
				{
					new ActivityIndicator
					{
						// The indicator runs from creation, so making absLoading visible is enough
						// to show it spinning.
						IsRunning = true,
						Color = AppColor ("primary-color")
					},
					lblLoading
				}
			};
			AbsoluteLayout.SetLayoutFlags (absLoading, AbsoluteLayoutFlags.PositionProportional);
			// Proportional position 0.5, 0.5 with auto size centres the box, since x = 0.5 ×
			// (parent width − box width).
			AbsoluteLayout.SetLayoutBounds (absLoading, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			overlayMask = new BoxView
			{
				Style = AppStyle ("overlayMaskStyle"),
				IsVisible = false
			};
			AbsoluteLayout.SetLayoutFlags (overlayMask, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (overlayMask, new Rectangle (0, 0, 1, 1));

			// Later children are drawn over earlier ones, so absLoading and overlayMask lie above
			// MainContent once made visible.
			Content = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { MainContent, absLoading, overlayMask }
			};
		}

		private Color AppColor (string key)
		{
			// Casts an application-wide resource by key; a value of another type makes the cast
			// throw an InvalidCastException.
			return (Color)Application.Current.Resources[key];
		}

		private Style AppStyle (string key)
		{
			return (Style)Application.Current.Resources[key];
		}

		private Label CreateTitleLabel ()
		{
			// Titles take their size from the page dictionary filled at the start of
			// InitializeComponent, which is 14.
			return new Label
			{
				TextColor = AppColor ("base-dark-gray"),
				FontSize = (double)Resources["lblTitleStyle"]
			};
		}

		private Label CreateValueLabel (string path, string stringFormat = null)
		{
			var label = new Label
			{
				TextColor = AppColor ("black"),
				FontSize = (double)Resources["lblValueStyle"],
				Style = AppStyle ("fontBold")
			};
			// The path is resolved against the BindingContext set in the constructor. With
			// "{0:dd/MM/yyyy}" a payment date shows a two-digit day and month and a four-digit
			// year, separated by slashes. With a null format the property's plain text is shown.
			label.SetBinding (Label.TextProperty, new Binding (path, stringFormat: stringFormat));
			return label;
		}

		private StackLayout CreateField (Label title, Label value)
		{
			return new StackLayout
			{
				Spacing = 2,
				Children = { title, value }
			};
		}

		/// <summary>
		/// A section is its title set directly over a 4-unit-high gray bar, with no spacing between
		/// them.
		/// </summary>
		private StackLayout CreateSection (Label title)
		{
			return new StackLayout
			{
				Spacing = 0,
				Children =
				{
					title,
					new BoxView
					{
						HeightRequest = 4,
						BackgroundColor = AppColor ("base-dark-gray")
					}
				}
			};
		}
	}
}
