using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PRIBETRO.App.Views.Transfer
{
    public partial class Transfer : ContentPage
    {
        private NetworkResources _network = new NetworkResources();
        private RestApi _restApi = RestApi.Instance;
        private Datacontext _datacontext = Datacontext.Instance;
        private NetworkImage _networkImage = new NetworkImage();

        private StackLayout mainContent;
        private StackLayout pageSubtitle;
        private Label lblpageSubtitle;
        private Label lblDescription;
        private Entry txtDescription;
        private Label lblValue;
        private MoneyEntry txtValue;
        private Label lblRateValue;
        private MoneyEntry txtRateValue;
        private Label lblDate;
        private CustomDatePicker dtDate;
        private Label lblTag;
        private BoxView boxTags;
        private Image imgAdd;
        private StackLayout stkTagsSelect;
        private Label lblInfos;
        private Label lblName;
        private Label txtName;
        private Label lblTaxNumber;
        private Label txtTaxNumber;
        private StackLayout stkInfoBankType;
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
        private BtnWithBorderRadius btnImages;
        private BtnWithBorderRadius btnTransfer;
        private StackLayout absLoading;
        private Label activeIndicator;
        private BoxView overlayMask;

        public Transfer()
        {
            InitializeComponent();
            verifyNetworkConection();
            // Image upload is offered only when the flag equals exactly "1".
            btnImages.IsVisible = FormTransfer.AllowTransferTimelineImage == "1" ? true : false;

            txtValue.LabelText = lblValue.Text.Replace(":", "");
            // The requested value is stored with a dot and shown with a comma as decimal
            // separator.
            txtValue.Value = FormTransfer.RequestedValue.Replace(".", ",");

            txtDescription.Placeholder = lblDescription.Text.Replace(":", "");

            txtRateValue.LabelText = lblRateValue.Text.Replace(":", "");
            // The fee is fixed at zero and cannot be edited on this page.
            txtRateValue.Value = "0,00";
            txtRateValue.IsEnabled = false;

            lblInfos.Text = "Beneficiário";
            lblName.Text = Resource.LabelName;
            lblTaxNumber.Text = Resource.LabelTaxNumber;
        }

        /// <summary>
        /// Builds the page layout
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
            NavigationPage.SetHasBackButton(this, false);

            var cancelItem = new ToolbarItem { Text = "Cancelar" };
            cancelItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(cancelItem);

            var darkGray = getResource<Color>("base-dark-gray");
            var primaryColor = getResource<Color>("primary-color");

            lblpageSubtitle = new Label
            {
                TextColor = darkGray,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center
            };

            pageSubtitle = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = getResource<Color>("warning"),
                Children = { lblpageSubtitle }
            };

            lblDescription = new Label { TextColor = darkGray };

            txtDescription = new Entry
            {
                StyleId = "txtDescription",
                Keyboard = Keyboard.Text,
                Style = getResource<Style>("entryfontBold"),
                TextColor = darkGray,
                FontSize = 22
            };
            txtDescription.Completed += setFocusNextField;

            lblValue = new Label { TextColor = darkGray };

            txtValue = new MoneyEntry
            {
                StyleId = "txtValue",
                TextColor = primaryColor,
                FontSize = (double)Resources["lblValueStyle"],
                HeightRequest = 46
            };
            txtValue.TextChanged += formIsFilled;
            txtValue.Unfocused += txtValue_Unfocused;
            txtValue.Completed += setFocusNextField;
            txtValue.Behaviors.Add(new MoneyMask());

            lblRateValue = new Label { TextColor = darkGray };

            txtRateValue = new MoneyEntry
            {
                TextColor = primaryColor,
                IsEnabled = false
            };
            txtRateValue.Behaviors.Add(new MoneyMask());

            lblDate = new Label { TextColor = darkGray };

            dtDate = new CustomDatePicker
            {
                StyleId = "dtDate",
                Format = "dd/MM/yyyy",
                MaximumDate = new DateTime(2050, 1, 1),
                TextColor = primaryColor,
                HeightRequest = 46
            };
            dtDate.DateSelected += setFocusNextField;

            lblTag = new Label { TextColor = darkGray };

            boxTags = new BoxView { BackgroundColor = Color.White };
            Grid.SetColumn(boxTags, 0);
            Grid.SetRow(boxTags, 0);

            imgAdd = new Image { HorizontalOptions = LayoutOptions.End };
            Grid.SetColumn(imgAdd, 0);

            var tagsGrid = new Grid
            {
                BackgroundColor = Color.Black,
                Padding = new Thickness(0, 0, 0, 1),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            tagsGrid.Children.Add(boxTags);
            tagsGrid.Children.Add(imgAdd);

            stkTagsSelect = new StackLayout();

            lblInfos = new Label
            {
                TextColor = darkGray,
                Style = getResource<Style>("fontBold"),
                FontSize = (double)Resources["lblTitleStyle"]
            };

            var infosHeader = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    lblInfos,
                    new BoxView { HeightRequest = 4, BackgroundColor = getResource<Color>("base-light-gray") }
                }
            };

            stkInfoBankType = new StackLayout
            {
                Spacing = 20,
                Children =
                {
                    createInfoField(lblBankCode = new Label(), txtBankCode = new Label()),
                    createInfoField(lblAccountType = new Label(), txtAccountType = new Label()),
                    createInfoField(lblBankBranch = new Label(), txtBankBranch = new Label()),
                    createInfoField(lblBankAccount = new Label(), txtBankAccount = new Label()),
                    createInfoField(lblOwnership = new Label(), txtOwnership = new Label())
                }
            };

            var formContent = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 20,
                Children =
                {
                    new StackLayout { Children = { lblDescription, txtDescription } },
                    new StackLayout { Children = { lblValue, txtValue } },
                    new StackLayout { Children = { lblRateValue, txtRateValue } },
                    new StackLayout { Children = { lblDate, dtDate } },
                    new StackLayout { Children = { lblTag, tagsGrid } },
                    stkTagsSelect,
                    infosHeader,
                    createInfoField(lblName = new Label(), txtName = new Label()),
                    createInfoField(lblTaxNumber = new Label(), txtTaxNumber = new Label()),
                    stkInfoBankType
                }
            };

            var scrollArea = new StackLayout
            {
                IsClippedToBounds = true,
                Children =
                {
                    new ScrollView
                    {
                        Content = new StackLayout { Children = { formContent } }
                    }
                }
            };

            btnImages = new BtnWithBorderRadius { Style = getResource<Style>("secondaryButtonStyle") };
            btnImages.Clicked += btnImages_Clicked;

            btnTransfer = new BtnWithBorderRadius
            {
                IsEnabled = false,
                Style = getResource<Style>("buttonStyle")
            };
            btnTransfer.Clicked += btnTransfer_Clicked;

            var buttonsBar = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children = { btnImages, btnTransfer }
            };

            mainContent = new StackLayout
            {
                Spacing = 0,
                Children = { pageSubtitle, scrollArea, buttonsBar }
            };
            AbsoluteLayout.SetLayoutFlags(mainContent, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainContent, new Rectangle(0, 0, 1, 1));

            activeIndicator = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = primaryColor
            };

            absLoading = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(12),
                Children =
                {
                    new ActivityIndicator { IsRunning = true, Color = primaryColor },
                    activeIndicator
                }
            };
            AbsoluteLayout.SetLayoutFlags(absLoading, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(absLoading, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            overlayMask = new BoxView
            {
                Style = getResource<Style>("overlayMaskStyle"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(overlayMask, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlayMask, new Rectangle(0, 0, 1, 1));

            Content = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { mainContent, absLoading, overlayMask }
            };
        }

        /// <summary>
        /// Creates a title and value block of the beneficiary data
        /// </summary>
        /// <param name="title">Title label</param>
        /// <param name="value">Value label</param>
        private StackLayout createInfoField(Label title, Label value)
        {
            title.TextColor = getResource<Color>("base-dark-gray");
            title.FontSize = (double)Resources["lblTitleStyle"];

            value.TextColor = getResource<Color>("primary-color");
            value.Style = getResource<Style>("fontBold");
            value.FontSize = (double)Resources["lblValueStyle"];

            return new StackLayout
            {
                Spacing = 0,
                Children = { title, value }
            };
        }

        /// <summary>
        /// Gets a resource from the page or from the application
        /// </summary>
        /// <param name="key">Resource key</param>
        private T getResource<T>(string key)
        {
            object value;

            // Page resources are checked first, so a page key takes precedence over the
            // application key of the same name; a key missing from both throws.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;

            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Handler Toolbar item click
        /// </summary>
        /// <param name="sender">Class who invokes</param>
        /// <param name="e">Stack of params</param>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Mask for filling the tax number
        /// </summary>
        private void maskTaxNumber()
        {           
            // Lengths 7 to 14 get the CPF mask and 15 or more get the CNPJ mask; shorter text is
            // left as it is. Text must not be null here.
            if (txtTaxNumber.Text.Length >= 7 && txtTaxNumber.Text.Length < 15)
                txtTaxNumber.Text = MaskHelper.GetMask(txtTaxNumber.Text, MaskHelper.CpfMask);
            else if (txtTaxNumber.Text.Length >= 15)
                txtTaxNumber.Text = MaskHelper.GetMask(txtTaxNumber.Text, MaskHelper.CnpjMask);
        }

        /// <summary>
        /// Get banck name
        /// </summary>
        /// <param name="accountTransferTypes">List of transfers types</param>
        private async void getBankName(List<AccountTransferTypeDto> accountTransferTypes)
        {
            // With an empty list nothing is loaded and the transfer button keeps its current
            // state.
            if (accountTransferTypes.Count() > 0)
            {
                absLoading.IsVisible = true;

                // Only the first transfer type in the list is used for the bank lookup.
                var accountTransferBankDetails = await new AccountTransferBll().GetAccountForBank(accountTransferTypes[0], FormTransfer.BankCode);

                // Labels and the button are updated on the main thread because this runs after an
                // await.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (accountTransferBankDetails != null)
                    {
                        txtBankCode.Text = accountTransferBankDetails.Code;
                        txtAccountType.Text = accountTransferBankDetails.DisplayString;
                    }

                    absLoading.IsVisible = false;

                    // The button is enabled even when the lookup returned null.
                    btnTransfer.IsEnabled = true;

                });
            }
        }

        /// <summary>
        /// Verify the network conecction
        /// </summary>
        private void verifyNetworkConection()
        {
            // The transfer button starts disabled and is enabled only after the connectivity check
            // passes.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!_network.IsConnected)
                {
                    Notifications.ShowAlerta(Resource.NetworkMessage, Notification.Error);
                }
                else
                {
                    btnTransfer.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// Handler TapGestureRecognizer item tap
        /// </summary>
        /// <param name="sender">Class who invokes</param>
        /// <param name="e">Stack of params</param>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            dtDate.Focus();
        }

        /// <summary>
        /// Handler Button Transfer
        /// </summary>
        /// <param name="sender">Class who invokes</param>
        /// <param name="e">Stack of params</param>
        private async void btnTransfer_Clicked(object sender, EventArgs e)
        {
            // An empty description blocks the flow before any password or PIN prompt is shown.
            if (!string.IsNullOrEmpty(txtDescription.Text))
            {
                // Without a stored local password the password page is skipped and the PIN step
                // starts at once.
                if (new LocalAccountBll().isPasswordSet())
                    await Navigation.PushModalAsync(new Password(onSuccessPassword));
                else
                    onSuccessPassword();
            }
            else
            {
                Device.BeginInvokeOnMainThread(delegate
                {
                    Notifications.ShowAlerta("Favor preencher todos os campos corretamente.");
                });
            }
        }

        /// <summary>
        /// Handler btnImages Clicked
        /// </summary>
        /// <param name="sender">Class who invokes</param>
        /// <param name="e">Stack of params</param>
        private async void btnImages_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new TimelineImages());
        }

        /// <summary>
        /// Method execute on password validation success
        /// </summary>
        private void onSuccessPassword()
        {
            // The form values are stored before the PIN pad event is raised, because the later
            // transfer steps read them from FormTransfer.
            FormTransfer.AccountDescription = txtDescription.Text;            
            FormTransfer.AccountDate = dtDate.Date;
            FormTransfer.DocumentNumberForDestAccount = txtTaxNumber.Text;

            EventService.Instance.NotifyPlease(EventTypes.PinPadTransferir, new PinpadEventArgs
            {
                OnSuccess = onSuccessPinpad
            });
        }

        /// <summary>
        /// Method event call method cofirmation password on server
        /// </summary>
        private void onSuccessPinpad()
        {
            confirmPassword();
        }

        /// <summary>
        /// Confirms the password on the server
        /// </summary>
        private void confirmPassword()
        {
            absLoading.IsVisible = true;
            new AccountBll().ConfirmPassword(onConfirmPassword);
        }

        /// <summary>
        /// Checks whether have amountTransferred, if not exists transfer money, if exists navigate to preview
        /// </summary>
        private void onConfirmPassword(bool success, string message)
        {
            // A failed server confirmation hides the overlay and shows the message, ending the
            // flow without a transfer.
            if (!success)
            {
                absLoading.IsVisible = false;
                Notifications.ShowAlerta(message, Notification.Warning);
                return;
            }

            // With no AmountTransferred the transfer runs now; with a value the flow goes to the
            // preview instead, and the overlay is hidden first because the preview is opened
            // without a transfer.
            if (!FormTransfer.AmountTransferred.HasValue)
            {
                onSuccessTranfer();                
            }
            else
            {
                absLoading.IsVisible = false;
                transferConfirm();
            }
        }

        /// <summary>
        /// Fills the empty description with the beneficiary name label
        /// </summary>
        private void setFocusNextField(object sender, EventArgs args)
        {
            var field = ((View)sender);

            // The exact type name is compared, so subclasses of Entry, such as MoneyEntry, are not
            // matched here.
            if (field.GetType().Name == "Entry")
            {
                var entry = ((Entry)sender);

                // An empty description is filled with the name label's text when the user moves
                // on.
                if (field.StyleId == "txtDescription" && string.IsNullOrEmpty(entry.Text))
                    entry.Text = entry.Text + lblName.Text;
            }
        }

        /// <summary>
        /// Method on success transfer
        /// </summary>
        private void onSuccessTranfer()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The spinner is awaited before the overlay is shown and the transfer starts; the
                // result arrives in onTransfer.
                await AppHelper.ShowSpinner();
                absLoading.IsVisible = true;
                new TransferBll().DoTransfer(onTransfer);
            });
        }

        /// <summary>
        /// Fills the transfer data and navigates to the preview
        /// </summary>
        private void transferConfirm()
        {
            // This check is always true when called from onConfirmPassword, which calls this
            // method only when AmountTransferred has a value.
            var notify = FormTransfer.AmountTransferred != null;

            if (notify)
            {
                Notifications.ShowAlerta("Confira os dados antes de prosseguir, os dados da tela serão preenchidos com os dados da mastercard, favor preencher os outros dados internos do banco Exemplo.", Notification.Info);
            }

            // The beneficiary fields are copied from the labels into FormTransfer before the
            // preview opens, so the preview reads these values.
            FormTransfer.BankCode = txtBankCode.Text;
            FormTransfer.BankBranch = txtBankBranch.Text;
            FormTransfer.BankAccount = txtBankAccount.Text;
            FormTransfer.Document = txtTaxNumber.Text;
            FormTransfer.DestAccountName = txtName.Text;
            FormTransfer.DestAccountOwner = txtOwnership.Text;

            App.Navigation.PushModalAsync(new TransferPreview());

            Device.BeginInvokeOnMainThread(() =>
            {                
                absLoading.IsVisible = false;
            });
        }

        /// <summary>
        /// Method executed on transfer result
        /// </summary>
        private async void onTransfer(Core.Enum.ResultStatus success, string message)
        {            
            // On error the spinner and overlay are hidden on the main thread and the handler
            // returns before any balance check or navigation.
            if (success == Core.Enum.ResultStatus.Error)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await AppHelper.HideSpinner();
                    absLoading.IsVisible = false;
                    Notifications.ShowAlerta(message);
                });

                return;
            }

            // Verify account and card balance
            await new AccountBll().VerifyTallyBalance();

            // Pages are cleared before the receipt is pushed, so the receipt is not stacked on top
            // of this form.
            AppHelper.ClearNavigationPages();

            // A missing bank code, or one that differs from Settings.BankCode, opens the receipt
            // as a modal page; only a matching code pushes it onto the navigation stack.
            if (String.IsNullOrEmpty(FormTransfer.BankCode) || FormTransfer.BankCode.Trim() != Settings.BankCode)
            {
                await Navigation.PushModalAsync(new TransferReceipt(true));
            }
            else
            {
                await Navigation.PushAsync(new TransferReceipt(false));
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await AppHelper.HideSpinner();
                absLoading.IsVisible = false;              
            });
        }

        /// <summary>
        /// Entry unfocused
        /// </summary>
        private void txtValue_Unfocused(object sender, FocusEventArgs e)
        {
            // The entered value and the fee are summed before RequestedValue is overwritten, so
            // the stored amount includes the fee. Example: "100,00" plus "2,50" gives 102.50,
            // stored as "102.50".
            decimal result = Convert.ToDecimal(txtValue.Value.Replace(".", ",")) + Convert.ToDecimal(txtRateValue.Value.Replace(".", ","));

            // The field is reformatted from the previous RequestedValue, read before the new sum
            // is written on the next line, so the displayed amount does not include the fee just
            // added.
            txtValue.Value = FormatHelper.MoneyFormat(Convert.ToDecimal(FormTransfer.RequestedValue), true);

            // RequestedValue is kept with a dot as decimal separator, while the screen fields use
            // a comma; the constructor and this handler both convert between the two.
            FormTransfer.RequestedValue = result.ToString("0.00").Replace(",", ".");
        }

        /// <summary>
        /// Verify if all fields of form is filled
        /// </summary>
        private void formIsFilled(object sender, EventArgs args)
        {
            new FormHelper().isFormFilled();
        }

        /// <summary>
        /// Method executed on grouping finished
        /// </summary>
        /// <param name="tags">Selected tags</param>
        private void onGroupingFinished(string tags)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The tags are stored and the shown tags cleared before they are loaded again.
                FormTransfer.SelectedTags = tags;
                stkTagsSelect.Children.Clear();
                new TransferRulesGroupBll().getTags();
            });
        }

        /// <summary>
        /// Method executed when the rules group is not found in cache
        /// </summary>
        private void onNotFoundRulesGroup()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                absLoading.IsVisible = false;

                // The rules cache is refreshed and the bank fields are shown, so the user can
                // continue without cached rules.
                _datacontext.UpdateTransferTypeRulesCache();

                stkInfoBankType.IsVisible = true;

                btnTransfer.IsEnabled = true;
            });
        }
    }
}
