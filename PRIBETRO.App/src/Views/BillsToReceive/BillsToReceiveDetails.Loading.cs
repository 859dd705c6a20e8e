/*
 * Loads one receivable's details from ReceivementService as soon as the page is built and fills
 * the page's named controls with them. While the request runs, the content is dimmed behind a
 * loading overlay. The overlay is lifted only after a successful response carrying details has
 * been rendered. Operation types 4 and 6 get a transfer-date layout; every other type gets a
 * due-date layout with optional payment and creation dates and a code-built grid of products.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PRIBETRO.App.Models.BillsToReceive;
using PRIBETRO.App.Models.BillsToReceive.JSON;
using PRIBETRO.App.Resources;
using PRIBETRO.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.BillsToReceive
{
    public partial class BillsToReceiveDetails : ContentPage
    {
        public BillsToReceiveDetails(ItemToReceiveModel item)
        {
            InitializeComponent();
            // LoadData is async void, so the constructor returns before the data arrives.
            // InitializeComponent must run first because LoadData immediately touches the named
            // XAML controls.
            LoadData(item);
        }

        private async void LoadData(ItemToReceiveModel item)
        {
            try
            {
                // The overlay goes up before the await, and only EnableContent on the success path
                // takes it down again.
                DisabledContent();

                var response = await ReceivementService.GetReceiveDetailAsync(item.ItemId);

                // Only the dates use this pt-BR culture. The "{0:C}" totals below are formatted
                // with the thread's current culture.
                CultureInfo culture = new CultureInfo("pt-BR");

                // A null response, missing details or Success false all go to the error page
                // instead of rendering.
                if (response != null && response.ReceiveDetail != null && response.Success)
                {
                    if (response.ReceiveDetail.OperationType == 6 ||
                        response.ReceiveDetail.OperationType == 4)
                    {
                        lblTransfer.IsVisible = true;
                        lblTransferDate.IsVisible = true;

                        lblDue.IsVisible = false;
                        lblDueDate.IsVisible = false;

                        lblStatus.IsVisible = false;
                        txtStatus.IsVisible = false;

                        stkProducts.IsVisible = false;

                        lblCustomerName.Text = AppMsg.APP0819;
                        lblTotalValue.Text = string.Format("{0:C}", response.ReceiveDetail.TotalValue);

                        lblCustomerName.Text = response.ReceiveDetail.CustomerName;
                        // TransferDate is nullable. Reading .Value when it has no value throws
                        // InvalidOperationException, which ends in the catch block's alert.
                        lblTransferDate.Text = response.ReceiveDetail.TransferDate.Value.ToString(@"dd/MM/yyyy", culture);

                        lblOperationTypeDescription.Text = response.ReceiveDetail.OperationTypeDescription;
                    }
                    else
                    {
                        lblTransfer.IsVisible = false;
                        lblTransferDate.IsVisible = false;

                        lblDue.IsVisible = true;
                        lblDueDate.IsVisible = true;

                        lblCustomerName.Text = response.ReceiveDetail.CustomerName;
                        // Same as the transfer branch: a missing DueDate throws and is reported
                        // through the catch block.
                        lblDueDate.Text = response.ReceiveDetail.DueDate.Value.ToString(@"dd/MM/yyyy", culture);
                        lblTotalValue.Text = string.Format("{0:C}", response.ReceiveDetail.TotalValue);
                        lblOperationTypeDescription.Text = response.ReceiveDetail.OperationTypeDescription;

                        // The payment and creation sections are only ever made visible here, never
                        // hidden, so when a date is absent they keep whatever visibility the XAML
                        // gives them.
                        if (response.ReceiveDetail.PaymentDate != null && response.ReceiveDetail.PaymentDate.HasValue)
                        {
                            stcPayment.IsVisible = true;
                            lblPaymentDate.Text = response.ReceiveDetail.PaymentDate.Value.ToString(@"dd/MM/yyyy", culture);
                        }

                        if (response.ReceiveDetail.CreationDate != null && response.ReceiveDetail.CreationDate.HasValue)
                        {
                            stcCreation.IsVisible = true;
                            lblCreationDate.Text = response.ReceiveDetail.CreationDate.Value.ToString(@"dd/MM/yyyy", culture);
                        }

                        txtStatus.Text = response.ReceiveDetail.StatusDescription;


                        List<SubItemToReceivePendingDetailsModel> operationProducts = response.ReceiveDetail.OperationProducts;

                        // Wrapper that adds a 10-unit bottom margin under the product grid.
                        StackLayout stcProductsDescription = new StackLayout
                        {
                            Spacing = 10
                        };
                        stcProductsDescription.Margin = new Thickness(0, 0, 0, 10);

                        // The name column takes the remaining width and the value column sizes to
                        // its content. Row 0, at height 20, holds the headers.
                        Grid grdProductsDesciption = new Grid
                        {
                            ColumnSpacing = 10,

                            ColumnDefinitions = new ColumnDefinitionCollection()
                            {
                                new ColumnDefinition() { Width = GridLength.Star },
                                new ColumnDefinition() { Width = GridLength.Auto }

                            },
                            RowDefinitions = new RowDefinitionCollection()
                            {
                                new RowDefinition () { Height = 20 }
                            },


                        };

                        Label lblHeaderProductDescription = new Label
                        {
                            Text = AppMsg.APP0059,
                            TextColor = (Color)Application.Current.Resources["base-dark-gray"]
                        };

                        Label lblHeaderProductValue = new Label
                        {
                            Text = AppMsg.APP0042,
                            TextColor = (Color)Application.Current.Resources["base-dark-gray"]
                        };

                        grdProductsDesciption.Children.Add(lblHeaderProductDescription, 0, 0);
                        grdProductsDesciption.Children.Add(lblHeaderProductValue, 1, 0);

                        // Products start below the header row. For example, three products occupy
                        // rows 1, 2 and 3.
                        int productRow = 1;

                        // If OperationProducts is null, this throws NullReferenceException, which
                        // lands in the catch block.
                        foreach (SubItemToReceivePendingDetailsModel subItemToReceivePendingDetails in response.ReceiveDetail.OperationProducts)
                        {
                            Label lblProductDescription = new Label
                            {
                                Text = subItemToReceivePendingDetails.Name,
                                TextColor = (Color)Application.Current.Resources["black"],
                                FontSize = 20
                            };

                            Label lblProductValue = new Label
                            {
                                Text = subItemToReceivePendingDetails.Value.ToString(),
                                TextColor = (Color)Application.Current.Resources["black"],
                                FontSize = 20
                            };

                            grdProductsDesciption.Children.Add(lblProductDescription, 0, productRow);
                            grdProductsDesciption.Children.Add(lblProductValue, 1, productRow);

                            productRow++;

                        }

                        stcProductsDescription.Children.Add(grdProductsDesciption);

                        // The block is appended rather than replacing existing children. LoadData
                        // runs once per page, from the constructor, so there is one block per
                        // page.
                        stkProducts.Children.Add(stcProductsDescription);
                    }

                    EnableContent();
                }
                else
                {
                    // EnableContent is not called on this path, so the loading overlay stays up.
                    NavigationService.GoToErrorPage(response);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including ones from the service call or the rendering above, is
                // shown as an alert with its message. The overlay stays up.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }

        /// <summary>
        /// Dims the content to 20% opacity and shows the loading indicator and mask.
        /// </summary>
        private void DisabledContent()
        {
            mainContent.Opacity = 0.2;
            absLoading.IsVisible = true;
            overlayMask.IsVisible = true;
        }

        /// <summary>
        /// Reverses DisabledContent by restoring full opacity and hiding the indicator and mask.
        /// </summary>
        private void EnableContent()
        {
            mainContent.Opacity = 1;
            absLoading.IsVisible = false;
            overlayMask.IsVisible = false;
        }
    }
}
