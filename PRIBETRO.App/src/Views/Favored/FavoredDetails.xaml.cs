/*
 * Builds a details page entirely in code, with edit and delete toolbar items, a scrolled list of
 * title-and-value label pairs and a transfer button in a footer. A hidden loading panel and a
 * hidden full-page overlay mask share the root absolute layout. Every label starts empty. Colours
 * and styles come through GetResource, which checks the page's own dictionary before the
 * application's.
 */
namespace PRIBETRO.App.Views.Favored
{
    using System;


    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FavoredDetails : ContentPage
	{
		private ToolbarItem btnEditFavored;
		private ToolbarItem btnDeleteFavored;
		private StackLayout mainContent;
		private Label lblName;
		private Label txtName;
		private Label lblTaxNumber;
		private Label txtTaxNumber;
		/// <summary>
		/// Holds the five bank fields as a single child of the details stack.
		/// </summary>
		private StackLayout stkFavoredBankInfos;
		private Label lblBankCode;
		private Label txtBankCode;
		private Label lblAccountType;
		private Label txtAccountType;
		private Label lblBankBranch;
		private Label txtBankBranch;
		private Label lblBankAccount;
		private Label txtBankAccount;
		private Label lblOwnership;
		private Label txtOwnership;
		private Label lblFavoredType;
		private Label txtFavoredType;
		private BtnWithBorderRadius btnTransfer;
		private StackLayout absLoading;
		private Label lblLoading;
		/// <summary>
		/// Added to the root last, so when shown it is drawn above the content and the loading
		/// panel.
		/// </summary>
		private BoxView overlayMask;

        public FavoredDetails ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Resources must be assigned before any label is created, because the font sizes are read
		/// from it and are otherwise looked up in the application dictionary.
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

			btnEditFavored = new ToolbarItem { Icon = "editIcon.png" };
			btnEditFavored.Activated += BtnEditFavored_Clicked;
			ToolbarItems.Add(btnEditFavored);

			btnDeleteFavored = new ToolbarItem { Icon = "removeFavored.png" };
			btnDeleteFavored.Activated += BtnDeleteFavored_Clicked;
			ToolbarItems.Add(btnDeleteFavored);

			var root = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			mainContent = new StackLayout { Spacing = 0 };
			AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));

			lblName = CreateTitleLabel();
			txtName = CreateValueLabel();
			lblTaxNumber = CreateTitleLabel();
			txtTaxNumber = CreateValueLabel();
			lblBankCode = CreateTitleLabel();
			txtBankCode = CreateValueLabel();
			lblAccountType = CreateTitleLabel();
			txtAccountType = CreateValueLabel();
			lblBankBranch = CreateTitleLabel();
			txtBankBranch = CreateValueLabel();
			lblBankAccount = CreateTitleLabel();
			txtBankAccount = CreateValueLabel();
			lblOwnership = CreateTitleLabel();
			txtOwnership = CreateValueLabel();
			lblFavoredType = CreateTitleLabel();
			txtFavoredType = CreateValueLabel();

			stkFavoredBankInfos = new StackLayout { Spacing = 20 };
			stkFavoredBankInfos.Children.Add(CreateField(lblBankCode, txtBankCode));
			stkFavoredBankInfos.Children.Add(CreateField(lblAccountType, txtAccountType));
			stkFavoredBankInfos.Children.Add(CreateField(lblBankBranch, txtBankBranch));
			stkFavoredBankInfos.Children.Add(CreateField(lblBankAccount, txtBankAccount));
			stkFavoredBankInfos.Children.Add(CreateField(lblOwnership, txtOwnership));

			var details = new StackLayout { Padding = new Thickness(20), Spacing = 20 };
			details.Children.Add(CreateField(lblName, txtName));
			details.Children.Add(CreateField(lblTaxNumber, txtTaxNumber));
			details.Children.Add(stkFavoredBankInfos);
			details.Children.Add(CreateField(lblFavoredType, txtFavoredType));

			var scrollContent = new StackLayout();
			scrollContent.Children.Add(details);

			var scroll = new ScrollView { Content = scrollContent };

			var clipped = new StackLayout { IsClippedToBounds = true };
			clipped.Children.Add(scroll);
			mainContent.Children.Add(clipped);

			btnTransfer = new BtnWithBorderRadius { Style = GetResource<Style>("buttonStyle") };
			btnTransfer.Clicked += BtnTransfer_Clicked;

			var footer = new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				Padding = new Thickness(10)
			};
			footer.Children.Add(btnTransfer);
			mainContent.Children.Add(footer);

			root.Children.Add(mainContent);

			absLoading = new StackLayout { IsVisible = false, Padding = new Thickness(12) };
			AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			absLoading.Children.Add(new ActivityIndicator
			{
				IsRunning = true,
				Color = GetResource<Color>("primary-color")
			});
			lblLoading = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = GetResource<Color>("primary-color")
			};
			absLoading.Children.Add(lblLoading);
			root.Children.Add(absLoading);

			overlayMask = new BoxView
			{
				Style = GetResource<Style>("overlayMaskStyle"),
				IsVisible = false
			};
			AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));
			root.Children.Add(overlayMask);

			Content = root;
		}

		private Label CreateTitleLabel()
		{
			return new Label
			{
				TextColor = GetResource<Color>("base-dark-gray"),
				FontSize = GetResource<double>("lblTitleStyle")
			};
		}

		private Label CreateValueLabel()
		{
			return new Label
			{
				TextColor = GetResource<Color>("black"),
				Style = GetResource<Style>("fontBold"),
				FontSize = GetResource<double>("lblValueStyle")
			};
		}

		/// <summary>
		/// The title sits directly above its value with no gap, while callers space whole fields 20
		/// apart.
		/// </summary>
		private static StackLayout CreateField(Label title, Label value)
		{
			var field = new StackLayout { Spacing = 0 };
			field.Children.Add(title);
			field.Children.Add(value);
			return field;
		}

		/// <summary>
		/// Looks in the page dictionary first, so the three font sizes set in InitializeComponent
		/// take priority.
		/// </summary>
		private T GetResource<T>(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return (T)value;
			// Falls back to the application dictionary when the page dictionary lacks the key; a
			// key found in neither throws, and a stored value of another type fails the cast.
			return (T)Application.Current.Resources[key];
		}
	}
}
