/*
 * Builds the bills-to-pay page in code. An AbsoluteLayout stacks four layers: the full-size main
 * content (an empty-state panel, the list, and a footer with the total and a button), a centred
 * loading indicator, a fixed 300x400 fast-filter frame, and a top-right submenu.
 */
namespace PRIBETRO.App.Views.BillsToPay
{
	using Plugin.ContactService.Shared;
	using Xamarin.Forms;
	using System.Linq;
	using System.Collections.Generic;

	using PRIBETRO.App.Code;

	public partial class BillsToPayList : BaseContentPage, IMainNavigation
	{
		#region Atributos
		int _TotalAutorizacoes = 0;
		int _totalToPayment = 0;
		#endregion

		#region Controles
		StackLayout stkAuthorizations;
		StackLayout EmptyContent;
		Label lblFilterNotDatas;
		Label lblFilterTitle;
		Label lblFilterInicialDate;
		Label lblFilterFinalDate;
		Label lblFilterDateType;
		Label lblFilterPaymentType;
		Label lblFilterStatus;
		Label lblFilterTags;
		ListView listViewAuthorization;
		Label lblTotalToPay;
		Label lblTotalValueToPay;
		BtnWithBorderRadius btnAvancar;
		StackLayout actLoading;
		Label lblLoading;
		Frame stkFastFilter;
		Label lblRapidFilters;
		Image imgCloseFastFilter;
		ListView lstFastFilter;
		StackLayout stkSubMenu;
		StackLayout stkMarkAll;
		Image btnSelectAll;
		Label txtMarkAll;
		StackLayout stkFilter;
		Label txtAdvancedFilter;
		#endregion

		/// <summary>
		/// Later children of the root draw on top. EmptyContent, the list and the submenu start
		/// hidden.
		/// </summary>
		void InitializeComponent()
		{
			BackgroundColor = Color.White;

			var toolbarEspecificSearch = new ToolbarItem { Icon = "EspecificFilter.png" };
			toolbarEspecificSearch.Activated += ToolbarEspecificSearch_Clicked;
			ToolbarItems.Add(toolbarEspecificSearch);

			var toolbarSubMenu = new ToolbarItem { Icon = "submenu.png" };
			toolbarSubMenu.Activated += btnSubMenu_Activated;
			ToolbarItems.Add(toolbarSubMenu);

			// Lista de autorizações
			lblFilterNotDatas = CreateFilterLabel();
			lblFilterNotDatas.VerticalTextAlignment = TextAlignment.Center;
			lblFilterTitle = CreateFilterLabel();
			lblFilterInicialDate = CreateFilterLabel();
			lblFilterFinalDate = CreateFilterLabel();
			lblFilterDateType = CreateFilterLabel();
			lblFilterPaymentType = CreateFilterLabel();
			lblFilterStatus = CreateFilterLabel();
			lblFilterTags = CreateFilterLabel();

			var filterLabels = new StackLayout
			{
				Spacing = 0,
				HorizontalOptions = LayoutOptions.Center
			};
			filterLabels.Children.Add(lblFilterNotDatas);
			filterLabels.Children.Add(lblFilterTitle);
			filterLabels.Children.Add(lblFilterInicialDate);
			filterLabels.Children.Add(lblFilterFinalDate);
			filterLabels.Children.Add(lblFilterDateType);
			filterLabels.Children.Add(lblFilterPaymentType);
			filterLabels.Children.Add(lblFilterStatus);
			filterLabels.Children.Add(lblFilterTags);

			var emptyCenter = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				Spacing = 0
			};
			emptyCenter.Children.Add(new Image
			{
				Source = "warningIconInverted.png",
				WidthRequest = 100,
				HeightRequest = 100
			});
			emptyCenter.Children.Add(filterLabels);

			EmptyContent = new StackLayout
			{
				Spacing = 20,
				IsVisible = false,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			EmptyContent.Children.Add(emptyCenter);

			listViewAuthorization = new ListView
			{
				SeparatorColor = GetResource<Color>("base-dark-gray"),
				HasUnevenRows = true,
				BackgroundColor = Color.Transparent,
				IsVisible = false,
				ItemTemplate = new DataTemplate(CreateDataTemplate)
			};
			listViewAuthorization.ItemTapped += Handle_ItemTappedAsync;

			lblTotalToPay = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = GetResource<Color>("primary-color"),
				Style = GetResource<Style>("fontBold")
			};

			lblTotalValueToPay = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = GetResource<Color>("primary-color"),
				Style = GetResource<Style>("fontBold")
			};

			var totalBar = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = GetResource<Color>("base-light-gray"),
				Padding = new Thickness(10, 15, 10, 15)
			};
			totalBar.Children.Add(lblTotalToPay);
			totalBar.Children.Add(lblTotalValueToPay);

			btnAvancar = new BtnWithBorderRadius
			{
				Style = GetResource<Style>("buttonStyle")
			};
			btnAvancar.Clicked += BtnMarkClicked;

			var buttonBar = new StackLayout
			{
				Padding = new Thickness(10, 5, 10, 10)
			};
			buttonBar.Children.Add(btnAvancar);

			var footer = new StackLayout();
			footer.Children.Add(totalBar);
			footer.Children.Add(buttonBar);

			var authorizationsContent = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};
			authorizationsContent.Children.Add(EmptyContent);
			authorizationsContent.Children.Add(listViewAuthorization);
			authorizationsContent.Children.Add(footer);

			stkAuthorizations = new StackLayout
			{
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			stkAuthorizations.Children.Add(authorizationsContent);

			var mainContent = new StackLayout { Spacing = 0 };
			AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));
			mainContent.Children.Add(stkAuthorizations);

			// Carregando
			lblLoading = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = GetResource<Color>("primary-color")
			};

			actLoading = new StackLayout
			{
				Padding = new Thickness(12)
			};
			AbsoluteLayout.SetLayoutFlags(actLoading, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(actLoading, new Rectangle(0.5, 0.5, -1, -1));
			actLoading.Children.Add(new ActivityIndicator
			{
				IsRunning = true,
				Color = GetResource<Color>("primary-color")
			});
			actLoading.Children.Add(lblLoading);

			// Filtros rápidos
			lblRapidFilters = new Label
			{
				Text = "Filtros rápidos",
				TextColor = GetResource<Color>("primary-color"),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			imgCloseFastFilter = new Image
			{
				Source = "remove.png",
				WidthRequest = 30,
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.End
			};

			var fastFilterHeader = new StackLayout
			{
				Padding = new Thickness(0, 5),
				Orientation = StackOrientation.Horizontal
			};
			fastFilterHeader.Children.Add(lblRapidFilters);
			fastFilterHeader.Children.Add(imgCloseFastFilter);

			lstFastFilter = new ListView
			{
				SeparatorColor = GetResource<Color>("base-dark-gray"),
				ItemTemplate = LoadKeyTemplate()
			};
			lstFastFilter.ItemTapped += FastFilter_ItemTapped;

			var fastFilterList = new StackLayout
			{
				Padding = new Thickness(10, 0),
				BackgroundColor = Color.White
			};
			fastFilterList.Children.Add(lstFastFilter);

			var fastFilterContent = new StackLayout { Spacing = 0 };
			fastFilterContent.Children.Add(fastFilterHeader);
			fastFilterContent.Children.Add(fastFilterList);

			stkFastFilter = new Frame
			{
				CornerRadius = 5f,
				Padding = new Thickness(5),
				BackgroundColor = GetResource<Color>("base-light-gray"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasShadow = false,
				Content = fastFilterContent
			};
			AbsoluteLayout.SetLayoutFlags(stkFastFilter, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(stkFastFilter, new Rectangle(0.5, 0.5, 300, 400));

			// Submenu
			btnSelectAll = new Image();

			txtMarkAll = new Label
			{
				TextColor = GetResource<Color>("white")
			};

			stkMarkAll = new StackLayout { Orientation = StackOrientation.Horizontal };
			stkMarkAll.Children.Add(btnSelectAll);
			stkMarkAll.Children.Add(txtMarkAll);

			txtAdvancedFilter = new Label
			{
				TextColor = GetResource<Color>("white")
			};

			stkFilter = new StackLayout { Orientation = StackOrientation.Horizontal };
			stkFilter.Children.Add(new Image { Source = "filterPopUp.png" });
			stkFilter.Children.Add(txtAdvancedFilter);

			var subMenuContent = new StackLayout
			{
				Padding = new Thickness(10),
				BackgroundColor = Color.Gray
			};
			subMenuContent.Children.Add(stkMarkAll);
			subMenuContent.Children.Add(stkFilter);

			stkSubMenu = new StackLayout
			{
				IsVisible = false,
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				WidthRequest = new OnPlatform<double> { Android = 190, iOS = 225 }
			};
			AbsoluteLayout.SetLayoutFlags(stkSubMenu, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(stkSubMenu, new Rectangle(1, 0, -1, -1));
			stkSubMenu.Children.Add(subMenuContent);

			var root = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			root.Children.Add(mainContent);
			root.Children.Add(actLoading);
			root.Children.Add(stkFastFilter);
			root.Children.Add(stkSubMenu);

			Content = root;
		}

		Label CreateFilterLabel()
		{
			return new Label
			{
				TextColor = GetResource<Color>("primary-color"),
				HorizontalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Italic,
				FontSize = 14
			};
		}

		/// <summary>
		/// Checks the page's own Resources first, then falls back to the application's resources.
		/// </summary>
		T GetResource<T>(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
