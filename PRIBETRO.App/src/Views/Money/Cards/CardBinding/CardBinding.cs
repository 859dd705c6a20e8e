/*
 * Binds an unnamed card to the holder described by the model, activates the card, and then opens
 * CreatePassword. The constructor sets up the labels and retry limits, stores the model, and
 * starts BindCard without awaiting it. BindCard first checks whether the card is already bound. If
 * it is not, BindCard sends the bind request and hands off to VerifyCardIsBoundPooling, which
 * rechecks on a timer until the card is bound or the retry limit is reached, then activates the
 * card itself. The retry counter and limits are fields shared by the polling loop and
 * UpdateNumberOfTries, and every mapping method reads the model.
 */
#region Using Directives
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PRIBETRO.App.Code;
using PRIBETRO.App.Services;
using PRIBETRO.App.Models;
using PRIBETRO.App.Models.Money.Card;
using PRIBETRO.App.Models.Money.Json;
#endregion

namespace PRIBETRO.App.Views.Money.Cards.CardBinding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardBinding : ContentPage
    {
        private InputBindUnnamedCardModel model;
        /// <summary>
        /// Limit on failed binding checks counted during polling; when NumberOfTries reaches it,
        /// polling is cancelled.
        /// </summary>
        private int MaxNumberOfTries;
        /// <summary>
        /// Starts at 0 and is never reset here, so it counts failed checks over the whole life of
        /// the page.
        /// </summary>
        private int NumberOfTries;
        private int DelayInMilliseconds;
        public CardBinding(InputBindUnnamedCardModel model)
        {

            InitializeComponent();
            Initialize();
            this.model = model;
            // The model must be assigned before this call, because MapJsonBindUnnamedCard reads it
            // on BindCard's first line, outside the try block.
            BindCard();
        }

        public void Initialize()
        {
            this.backButton.Source = ImageSource.FromFile("arrowLeftPrimary.png");
            this.backButton.Aspect = Aspect.AspectFit;

            this.lblCardBindingTitle.Text = PRIBETRO.App.Resources.AppMsg.BindCardLoadingTitle;
            this.lblCardBindinDescription.Text = PRIBETRO.App.Resources.AppMsg.BindCardLoadingDescription;
            MaxNumberOfTries = 5;
            DelayInMilliseconds = 10000;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        public async void BindCard()
        {
            JsonBindUnnamedCard bindUnnamedCard = MapJsonBindUnnamedCard();

            try
            {
                // This check passes no token, so a failure here is not counted toward the retry
                // limit. If the card is already bound, the bind request is skipped and activation
                // runs directly.
                if (!await VerifyCardIsBound())
                {
                    JsonBase jsonBase = await CardService.BindUnnamedCard(bindUnnamedCard);

                    if (jsonBase.Success)
                    {
                        await this.VerifyCardIsBoundPooling();
                    }
                    else
                    {
                        this.lblCardBindingTitle.Text = PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage;
                        this.lblCardBindinDescription.Text = PRIBETRO.App.Resources.AppMsg.TryAgainMessage;
                    }
                    // Returns on both branches, because the polling method does its own activation
                    // and navigation.
                    return;
                }

                JsonBase activateCardResult = await this.ActivateCard();

                if (!activateCardResult.Success)
                {
                    await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.ActivateCardErrorMessage + " " + activateCardResult.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                    // After a failed activation, the app is reset to SignIn when
                    // LoginProvider.SocialSecurity is empty, and to Index otherwise.
                    if (string.IsNullOrEmpty(LoginProvider.SocialSecurity))
                    {
                        NavigationService.SetMainPage<User.SignIn>();
                    }
                    else
                    {
                        NavigationService.SetMainPage<Index.Index>();
                    }
                    return;
                }

                await Navigation.PushAsync(new CreatePassword(model));

            }
            catch (Exception)
            {
                this.lblCardBindingTitle.Text = PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage;
                this.lblCardBindinDescription.Text = PRIBETRO.App.Resources.AppMsg.TryAgainMessage;
            }
        }

        public async Task<bool> VerifyCardIsBoundPooling()
        {
            // The loading overlay stays up for the whole polling run. EnableFront below runs on
            // every path, because both catch blocks fall through to it.
            this.DisableFront();

            try
            {
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

                // The loop runs on the thread pool, which is why UpdateNumberOfTries marshals its
                // label update onto the main thread.
                await Task.Run(async () =>
                {
                    while (true)
                    {
                        if (await VerifyCardIsBound(cancellationTokenSource))
                            break;

                        // Worked case with the limits set in Initialize: checks 1 to 4 fail and
                        // each is followed by a 10000 ms wait. Check 5 fails and requests
                        // cancellation, so this delay throws TaskCanceledException at once. That
                        // is about 40 seconds plus request time, and it ends in the first catch
                        // below.
                        await Task.Delay(DelayInMilliseconds, cancellationTokenSource.Token);
                        if (cancellationTokenSource.IsCancellationRequested)
                            break;
                    }
                });

                // Reached only when the loop exits without an exception. In the shown flow that
                // happens when a check reports the card as bound.
                JsonBase activateCardResult = await this.ActivateCard();

                if (!activateCardResult.Success)
                {
                    await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage + " " + activateCardResult.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                }
                else
                {
                    await Navigation.PushAsync(new CreatePassword(model));
                }
            }
            catch (TaskCanceledException)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                this.lblCardBindingTitle.Text = PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage;
                this.lblCardBindinDescription.Text = PRIBETRO.App.Resources.AppMsg.TryAgainMessage;
            }
            catch (Exception ex)
            {
                await DisplayAlert(PRIBETRO.App.Resources.AppMsg.APP_AlertTitleError, PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage + " " + ex.Message, PRIBETRO.App.Resources.AppMsg.APP_AlertActionTextOkay);
                this.lblCardBindingTitle.Text = PRIBETRO.App.Resources.AppMsg.BindCardErrorMessage;
                this.lblCardBindinDescription.Text = PRIBETRO.App.Resources.AppMsg.TryAgainMessage;
            }

            this.EnableFront();
            return true;
        }

        /// <summary>
        /// With a token source, each unsuccessful check advances the retry counter. Without one, a
        /// failure only returns false. Exceptions from the service call propagate to the caller.
        /// </summary>
        public async Task<bool> VerifyCardIsBound(CancellationTokenSource cancellationTokenSource = null)
        {
            JsonBase result = await CardService.VerifyCardIsBound(MapJsonVerifyCardIsBound());

            if (!result.Success)
            {
                if (cancellationTokenSource != null)
                {
                    await this.UpdateNumberOfTries(cancellationTokenSource);
                }
            }

            return result.Success;
        }

        public async Task<JsonBase> ActivateCard()
        {
            return await CardService.ActivateCard(MapJsonActivateCard());
        }

        public async Task UpdateNumberOfTries(CancellationTokenSource cancellationTokenSource)
        {
            NumberOfTries++;
            // The label shows the message text followed directly by the count, for example the
            // message then "3".
            Device.BeginInvokeOnMainThread(() => this.activeIndicator.Text = PRIBETRO.App.Resources.AppMsg.CardBindingNumberOfTries + NumberOfTries.ToString());
            // An equality test, so cancellation fires on the single check where the count goes
            // from 4 to 5.
            if (NumberOfTries == this.MaxNumberOfTries)
            {
                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// The owner reuses the holder's tax number, name, mail and phone. The request is sent with
        /// no login, PersonGroupId 0 and the Overbalance usage type.
        /// </summary>
        private JsonBindUnnamedCard MapJsonBindUnnamedCard()
        {

            var cardHolder = new JsonCardHolder
            {
                HolderTaxNumber = model.HolderTaxNumber,
                IdentityDocument = model.IdentityDocument,
                Nationality = model.Nationality,
                MotherName = model.MotherName,
                Gender = model.Gender,
                FullName = model.FullName,
                BirthDate = model.BirthDate,
                MaritalStatus = model.MaritalStatus,
            };

            var cardOwner = new JsonCardOwner
            {
                OwnerTaxNumber = model.HolderTaxNumber,
                FullName = model.FullName,
                Mail = model.Mail,
                Phone = model.Phone
            };

            var cardHolderContact = new JsonCardHolderContact
            {
                Mail = model.Mail,
                Phone = model.Phone
            };

            var bindUnnamedCard = new JsonBindUnnamedCard
            {
                Login = null,
                PersonGroupId = 0,
                CardHolder = cardHolder,
                CardHolderContact = cardHolderContact,
                IdentifierCard = model.IdentifierCard,
                CardOwner = cardOwner,
                UsageType = UsageType.Overbalance
            };

            return bindUnnamedCard;
        }

        /// <summary>
        /// Activation sends only the card identifier, taken from the same model as the bind and
        /// verify requests.
        /// </summary>
        private Models.Card.JsonActivateCard MapJsonActivateCard()
        {
            var activateCard = new Models.Card.JsonActivateCard
            {
                IdentifierCard = model.IdentifierCard
            };

            return activateCard;
        }

        private JsonVerifyCardIsBound MapJsonVerifyCardIsBound()
        {
            var jsonVerifyCardBinding = new JsonVerifyCardIsBound
            {
                IdentifierCard = model.IdentifierCard
            };

            return jsonVerifyCardBinding;
        }

        /// <summary>
        /// Undoes DisableFront: restores full opacity and hides the loading view and the mask that
        /// blocks input.
        /// </summary>
        public void EnableFront()
        {
            this.mainStack.Opacity = 1;
            this.absLoading.IsVisible = false;
            this.overlayMask.IsVisible = false;
        }

        public void DisableFront()
        {
            this.mainStack.Opacity = 0.4;
            this.absLoading.IsVisible = true;
            this.overlayMask.IsVisible = true;
        }
    }
}
