/*
 * Drives a payment-slip entry page: the user types a digitable line into four entry fields (or one
 * editor), the handlers mask and split the digits as they arrive, and the check digit is verified
 * before the Continue button is enabled. A line whose first digit is 8 is treated as a
 * utility-style slip of four 12-digit groups with no mask (48 digits). Any other line is treated
 * as a bank slip whose first three fields carry dot and space separators (47 digits). The four
 * field handlers keep digitableLineCompleted in step with the fields, and the Continue handler
 * strips that string to digits, converts it to a barcode, looks the slip up and opens the summary
 * page. The single-editor handler works differently: it stores the cleaned digits in the shared
 * barcodeBuilder and writes back the mask that the builder produces.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PRIBETRO.App.Views.Payment.Boleto
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitableLineBoleto : ContentPage
    {
        #region Properties & Globalization
        /// <summary>
        /// Shared by the single-editor handler, which stores the cleaned digits here through
        /// SetCodeClean and reads the masks back, and by the Continue handler, which converts the
        /// final line with it. The two validators build their own instances instead.
        /// </summary>
        BarcodeBuilder barcodeBuilder;
        /// <summary>
        /// Gates the page removal in OnAppearing; the shown code only ever sets it to false.
        /// </summary>
        bool scanIsRemoved = false;
        /// <summary>
        /// Concatenation of the four fields' texts with the mask characters still in place. Each
        /// field handler rebuilds it at its start and again at its end, and the Continue handler
        /// strips it to digits.
        /// </summary>
        String digitableLineCompleted = String.Empty;

        #endregion

        #region Initializers & Defaulters
        public DigitableLineBoleto()
        {
            //INICIALIZA OS COMPONENTES
            InitializeComponent();

            //INICIALIZA O CONSTRUTOR DO CODIGO DE BARRAS P/ MONTAR A MASCARA
            barcodeBuilder = new BarcodeBuilder();

            //INICIALIZA A TELA EM MODO DE PREVIEW COM OS VALORES LITERAIS
            this.Title = PRIBETRO.App.Resources.AppMsg.APP0106;
            // All captions come from the resource strings, so the page follows the app's resource
            // language.
            this.lblDigitableLine.Text = PRIBETRO.App.Resources.AppMsg.APP0033;
            this.btnContinuar.Text = PRIBETRO.App.Resources.AppMsg.APP0032;
            this.lblLoading.Text = PRIBETRO.App.Resources.AppMsg.APP0026;

            //Focus nos campos para que seja possivel a insercao da linha digitavel e default para nao remover a pagina de scan
            this.txtLinhaDigitavel1.Focus();
            // The first field is focused here and again in OnAppearing, so the cursor is in the
            // first field on the first display and after returning to this page.
            scanIsRemoved = false;
        }
        #endregion

        #region Methods

        #region OnAppearing
        /// <summary>
        /// OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            // Re-focusing on every appearance also puts the cursor back in the first field when
            // the user comes back from the summary page.
            txtLinhaDigitavel1.Focus();
            //ACIONA A BARRA DE NAVEGAÇÃO A CADA CARREGAMENTO DE TELA
            NavigationPage.SetHasNavigationBar(this, true);

            //ATIVA A FUNCIONALIDADE DE GESTURE
            App.MasterDetailPage.IsGestureEnabled = true;

            //REMOVE A TELA DE LEITURA DO CODIGO DO NAVIGATION PARA NÃO APARECER A TELA EM BRANCO SE O USUÁRIO APERTAR "VOLTAR" APÓS CONFIRMAR O PAGAMENTO.
            if (Navigation.NavigationStack.Count == 3 && !scanIsRemoved)
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
        }
        #endregion

        #region showMessageErrorInNumberStructure
        /// <summary>
        /// Because this is async void, callers cannot await it: the alert is started and the caller
        /// carries on at once, for example returning false from a validator while the alert is
        /// still open.
        /// </summary>
        private async void showMessageErrorInNumberStructure()
        {
            // Generic "number structure" error, used whenever a recomputed check digit does not
            // match.
            await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0130, AppMsg.APP_AlertActionTextOkay);
        }
        #endregion

        #region Events

        #region btnContinuar_Clicked
        /// <summary>
        /// btnContinar_Clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnContinuar_Clicked(object sender, EventArgs e)
        {
            // Every failure in the lookup chain, including the deliberate already-paid exception,
            // ends in the same alert showing the exception message, and no navigation happens.
            try
            {
                //REMOVE A MASCARA DA LINHA DIGITAVEL
                var digitableLine = digitableLineCompleted.Replace(".", "").Replace(" ", "").ToString();

                //PEGA O MODULO
                var module = await ModuleBarcodeHelper.GetModule(digitableLine);
                //FORMATA O CODIGO DE BARRAS
                var barcode = barcodeBuilder.ConvertDigitableLineInBarcode(digitableLine, module);
                //Converte o codigo e exibe as informacoes do boleto.
                var infos = await PRIBETRO.App.Code.BarcodeBuilder.GetInfosCIPByBarcode(barcode);

                // A slip reported as already paid is turned into an exception so that the catch
                // block shows APP0748 through the same alert path as any other error.
                if (infos.PaymentWasMade == true)
                    throw new Exception(AppMsg.APP0748);
               

                //Navega para a tela de pagamento.
                await Navigation.PushAsync(new ResumeBoleto(infos));
            }
            catch (Exception ex)
            {
                // The page stays as it was, so the user can correct the line and press Continue
                // again.
                await DisplayAlert(AppMsg.APP_AlertTitleError, ex.Message, AppMsg.APP_AlertActionTextOkay);
            }
        }
        #endregion

        #region txtLinhaDigitavel_TextChanged

        /// <summary>
        /// txtLinhaDigitavel_TextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void txtLinhaDigitavel_TextChanged(object sender, TextChangedEventArgs e)
        {

            //Instanci o control que esta chamando o event
            var entry = sender as Xamarin.Forms.Editor;


            // Nothing happens unless both the old and the new text are non-empty. The first
            // character typed into an empty editor, and clearing the editor, get no mask and no
            // validation.
            if (!string.IsNullOrEmpty(e.OldTextValue) && (!string.IsNullOrEmpty(e.NewTextValue)))
            {

                // The stored clean digits are refreshed before any branch runs, because the mask
                // methods called below build their output from them.
                barcodeBuilder.SetCodeClean(e.NewTextValue.Replace(".", "").Replace(" ", "").ToString());

                //se removeu alguns digitos
                if ((e.NewTextValue.Length < e.OldTextValue.Length))
                {
                    String codeMask = String.Empty;
                    // When the removed character was a separator (the old text ended in a space or
                    // a dot), the clean code is rebuilt from the old text minus its last two
                    // characters, so the digit before the separator goes too. For example, old
                    // "12345." and new "12345" leave clean code "1234".
                    if ((e.OldTextValue[e.OldTextValue.Length - 1]).Equals(' ') || (e.OldTextValue[e.OldTextValue.Length - 1].Equals('.')))
                        barcodeBuilder.SetCodeClean(e.OldTextValue.Substring(0, e.OldTextValue.Length - 2).Replace(".", "").Replace(" ", "").ToString());


                    // Convert.ToInt32 on a char returns its character code, and 56 is the code of
                    // '8', which is the same test the field handlers make with "8". '8' selects
                    // the utility mask; anything else selects the bank mask.
                    if (Convert.ToInt32(e.NewTextValue[0]) == 56)
                        codeMask = barcodeBuilder.SetMaskBoletoConcessionaria();
                    else
                        codeMask = barcodeBuilder.SetMaskBoletoBancário();


                    // The handler detaches itself before writing Text, so the assignment does not
                    // re-enter it with the masked value, and it re-attaches only after yielding
                    // once to the UI loop. The same detach, write, yield, re-attach pattern
                    // repeats in every branch below.
                    entry.TextChanged -= txtLinhaDigitavel_TextChanged;


                    entry.Text = codeMask;

                    await Task.Yield();


                    entry.TextChanged += txtLinhaDigitavel_TextChanged;

                }
                else //senao, se esta digitando
                {

                    // More than 48 clean digits, the utility-slip length, is never accepted. For
                    // example, typing a 49th digit restores the previous text.
                    if (barcodeBuilder.CodeClean.Length > 48)
                    {
                        entry.TextChanged -= txtLinhaDigitavel_TextChanged;


                        entry.Text = e.OldTextValue;
                        await Task.Yield();


                        entry.TextChanged += txtLinhaDigitavel_TextChanged;
                    }
                    else if ((e.NewTextValue.Length > 0))
                    {
                        // A line starting with '8' has the utility mask re-applied on every
                        // keystroke.
                        if (Convert.ToInt32(e.NewTextValue[0]) == 56)
                        {
                            var result = barcodeBuilder.SetMaskBoletoConcessionaria();

                            entry.TextChanged -= txtLinhaDigitavel_TextChanged;


                            entry.Text = result;
                            await Task.Yield();


                            entry.TextChanged += txtLinhaDigitavel_TextChanged;
                        }
                        else
                        {
                            string result = string.Empty;
                            // Bank slips are capped at 47 digits: if the old text already held 47,
                            // the new keystroke is undone, even though the 48-digit check above
                            // let it through.
                            if ((e.OldTextValue.Replace(".", "").Replace(" ", "").Length == 47))
                            {
                                entry.TextChanged -= txtLinhaDigitavel_TextChanged;


                                entry.Text = e.OldTextValue;
                                await Task.Yield();


                                entry.TextChanged += txtLinhaDigitavel_TextChanged;
                            }
                            else
                            {
                                result = barcodeBuilder.SetMaskBoletoBancário();
                                entry.TextChanged -= txtLinhaDigitavel_TextChanged;


                                entry.Text = result;
                                await Task.Yield();


                                entry.TextChanged += txtLinhaDigitavel_TextChanged;
                            }
                        }
                    }
                }

                // Validation reads e.NewTextValue, the text that raised the event, not the masked
                // text just written. It runs only at exactly 48 digits for a line starting with
                // '8', or exactly 47 otherwise, and any other length leaves the button as it was.
                if ((Convert.ToInt32(e.NewTextValue[0]) == 56) && (e.NewTextValue.Replace(".", "").Replace(" ", "").Length == 48))
                {
                    if (await ValidadeBoletoConcessionaria(e.NewTextValue.Replace(".", "").Replace(" ", "")))
                    {
                        btnContinuar.IsEnabled = true;
                    }
                    else
                    {
                        btnContinuar.IsEnabled = false;
                    }
                }
                else if ((Convert.ToInt32(e.NewTextValue[0]) != 56) && (e.NewTextValue.Replace(".", "").Replace(" ", "").Length == 47))
                {
                    // ValidateBoletoBancario already starts the structure alert on a check-digit
                    // mismatch before returning false.
                    if (await ValidateBoletoBancario(e.NewTextValue.Replace(".", "").Replace(" ", "")))
                    {
                        btnContinuar.IsEnabled = true;
                    }
                    else
                    {
                        btnContinuar.IsEnabled = false;
                        // Fire-and-forget alert, started after the button is disabled.
                        showMessageErrorInNumberStructure();
                    }
                }
            }

        }
        #endregion

        #region txtLinhaDigitavel_TextChanged1
        /// <summary>
        /// txtLinhaDigitavel_TextChanged1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void txtLinhaDigitavel_TextChanged1(object sender, TextChangedEventArgs e)
        {
            // Rebuilt first so that the '8' test below sees the current first character, including
            // this keystroke.
            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;

            //Validar se o usuario digitou o "." (manualmente) no final do primeiro campo.
            if (!string.IsNullOrEmpty(e.NewTextValue) && (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == "."))
            {
                //Remove o "." digitado
                if (e.NewTextValue.Length > 1)
                    txtLinhaDigitavel1.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                else
                    txtLinhaDigitavel1.Text = string.Empty;

                // Only the trailing dot is handled for this keystroke. The trimmed text written
                // above goes through the rest of the logic on the field's next change event, if
                // this handler is attached to that field.
                return;
            }
            else
            {
                // An empty combined line, for example after every field is cleared, needs no
                // masking or moving.
                if (!string.IsNullOrEmpty(digitableLineCompleted))
                {
                    // '8' first means utility mode: each of the four fields holds 12 bare digits.
                    // Otherwise the first field holds "AAAAA.BBBBB", 10 digits and 11 characters.
                    if (digitableLineCompleted.Substring(0, 1) == "8")//CONCESSIONÁRIAS
                    {
                        //Remove a mascara para trabalhar somente com numeros
                        txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Replace(".", "");

                        // Dots are stripped first in utility mode, so a mask left over from bank
                        // mode disappears once the first digit is 8.
                        if (!string.IsNullOrEmpty(txtLinhaDigitavel1.Text))
                        {
                            // Twelve digits complete the group, so the cursor moves to the second
                            // field and that field is shown.
                            if (txtLinhaDigitavel1.Text.Length == 12)
                            {
                                //Passa para o proximo campo de txt e coloca o foco no campo.
                                txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 12);
                                txtLinhaDigitavel2.Focus();
                                txtLinhaDigitavel2.IsVisible = true;
                            }
                            else if (txtLinhaDigitavel1.Text.Length > 12)
                            {
                                //Atribui o 13 digito ao txt seguinte e passa o foco pro mesmo.
                                txtLinhaDigitavel2.Text = txtLinhaDigitavel1.Text.Substring(12, 1) + txtLinhaDigitavel2.Text;
                                // Overflow is carried forward. For example, "1234567890123" leaves
                                // "123456789012" here and puts "3" in front of the second field's
                                // existing text.
                                txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 12);
                                txtLinhaDigitavel2.Focus();
                                txtLinhaDigitavel2.IsVisible = true;
                            }
                        }
                    }
                    else //TÍTULOS
                    {
                        if (!string.IsNullOrEmpty(txtLinhaDigitavel1.Text))
                        {
                            // At six characters the dot is toggled at index 5. "123456" becomes
                            // "12345.6", and "12345." becomes "12345".
                            if (txtLinhaDigitavel1.Text.Length == 6)
                            {
                                #region Validar se o usuario esta apagando o "." (manualmente) no primeiro campo.
                                if (txtLinhaDigitavel1.Text.Substring(5, 1) == ".")
                                    txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 5);
                                else
                                    txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 5) + "." + txtLinhaDigitavel1.Text.Substring(5, 1);
                                #endregion
                            }
                            else if (txtLinhaDigitavel1.Text.Length == 11)
                            {
                                //Passa para o proximo campo de txt e coloca o foco no campo.
                                txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 11);
                                // Eleven characters, that is 10 digits plus the dot, complete the
                                // first bank group.
                                txtLinhaDigitavel2.Focus();
                                txtLinhaDigitavel2.IsVisible = true;
                            }
                            else if (txtLinhaDigitavel1.Text.Length > 11)
                            {
                                //Atribui o 12 digito ao txt seguinte e passa o foco pro mesmo.
                                txtLinhaDigitavel2.Text = txtLinhaDigitavel1.Text.Substring(11, 1) + txtLinhaDigitavel2.Text;
                                // The character at index 11 is the first one past the full group,
                                // so it is moved to the front of the second field.
                                txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 11);
                                txtLinhaDigitavel2.Focus();
                                txtLinhaDigitavel2.IsVisible = true;
                            }
                        }
                    }
                }
            }

            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;

            await Task.Yield();
        }
        #endregion

        #region txtLinhaDigitavel_TextChanged2
        /// <summary>
        /// txtLinhaDigitavel_TextChanged2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void txtLinhaDigitavel_TextChanged2(object sender, TextChangedEventArgs e)
        {
            // Recomputed up front for the same reason as in the first field's handler: the '8'
            // test reads the combined line.
            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;

            // Emptying the second field sends the cursor back to the first field and hides the
            // second. The code then falls through; the empty-field guards below skip the rest.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                txtLinhaDigitavel1.Focus();
                txtLinhaDigitavel2.IsVisible = false;
            }
            else if (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".")//Validar se o usuario digitou o "." (manualmente) no final do segundo campo.
            {
                //Remove o "." digitado
                if (e.NewTextValue.Length > 1)
                    txtLinhaDigitavel2.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                else
                    txtLinhaDigitavel2.Text = string.Empty;

                // As in the first field's handler, the trimmed text is left to the next change
                // event.
                return;
            }

            if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                // Utility mode handles this field just like the first: strip dots, 12 digits
                // complete it, and a 13th digit moves on.
                if (digitableLineCompleted.Substring(0, 1) == "8")//CONCESSIONÁRIAS
                {
                    //Remove a mascara para trabalhar somente com numeros
                    txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Replace(".", "");

                    if (!string.IsNullOrEmpty(txtLinhaDigitavel2.Text))
                    {
                        if (txtLinhaDigitavel2.Text.Length == 12)
                        {
                            //Passa para o proximo campo de txt e coloca o foco no campo.
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                            txtLinhaDigitavel3.Focus();
                            txtLinhaDigitavel3.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel2.Text.Length > 12)
                        {
                            //Atribui o 13 digito ao txt seguinte e passa o foco pro mesmo.
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel2.Text.Substring(12, 1) + txtLinhaDigitavel3.Text;
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                            txtLinhaDigitavel3.Focus();
                            txtLinhaDigitavel3.IsVisible = true;
                        }
                    }
                }
                else//TÍTULOS
                {
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel2.Text))
                    {
                        // The second bank group is "AAAAA.BBBBBB", 11 digits and 12 characters.
                        // The dot is toggled at index 5 as in the first field.
                        if (txtLinhaDigitavel2.Text.Length == 6)
                        {
                            #region Validar se o usuario esta apagando o "." (manualmente) no segundo campo.
                            if (txtLinhaDigitavel2.Text.Substring(5, 1) == ".")
                                txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 5);
                            else
                                txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 5) + "." + txtLinhaDigitavel2.Text.Substring(5, 1);
                            #endregion
                        }
                        else if (txtLinhaDigitavel2.Text.Length == 12)
                        {
                            //Passa para o proximo campo de txt e coloca o foco no campo.
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                            txtLinhaDigitavel3.Focus();
                            txtLinhaDigitavel3.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel2.Text.Length > 12)
                        {
                            //Atribui o 13 digito ao txt seguinte e passa o foco pro mesmo.
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel2.Text.Substring(12, 1) + txtLinhaDigitavel3.Text;
                            // The 13th character (index 12) is carried to the front of the third
                            // field.
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                            txtLinhaDigitavel3.Focus();
                            txtLinhaDigitavel3.IsVisible = true;
                        }
                    }
                }
            }

            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;

            await Task.Yield();
        }
        #endregion

        #region txtLinhaDigitavel_TextChanged3
        /// <summary>
        /// txtLinhaDigitavel_TextChanged3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void txtLinhaDigitavel_TextChanged3(object sender, TextChangedEventArgs e)
        {
            //Remover o event do txt para evitar loop.
            txtLinhaDigitavel3.TextChanged -= txtLinhaDigitavel_TextChanged3;

            // Because this handler detaches itself for its whole run, its own writes to the third
            // field do not re-enter it, unlike the handlers for the other three fields. Each exit
            // below re-attaches it.
            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;

            // Emptying the third field returns focus to the second field and hides the third.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                txtLinhaDigitavel2.Focus();
                txtLinhaDigitavel3.IsVisible = false;
            }
            else
            {
                // A trailing dot typed by the user is removed, and the handler is re-attached
                // before returning.
                if (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".")  //Validar se o usuario digitou o "." (manualmente) no final do terceiro campo.
                {
                    //Remove o "." digitado
                    if (e.NewTextValue.Length > 1)
                        txtLinhaDigitavel3.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                    else
                        txtLinhaDigitavel3.Text = string.Empty;

                    //Voltar event do txt.
                    txtLinhaDigitavel3.TextChanged += txtLinhaDigitavel_TextChanged3;
                    return;
                }
                else if (!string.IsNullOrEmpty(e.OldTextValue) && e.NewTextValue.Length < e.OldTextValue.Length && e.OldTextValue.Length < 15 && !string.IsNullOrEmpty(txtLinhaDigitavel4.Text))
                {
                    //Passa o primeiro caracter do proximo campo para o atual.
                    txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text.Substring(0, 1);

                    //Apaga aquele caracter que foi passado pro campo anterior.
                    txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Substring(1);

                    //Voltar event do txt.
                    txtLinhaDigitavel3.TextChanged += txtLinhaDigitavel_TextChanged3;
                    // Deleting from a third field shorter than 15 characters while the fourth
                    // field has text pulls the fourth field's first character onto the end of this
                    // one. For example, "12345.67890" and "1234" become "12345.678901" and "234".
                    // Writing the fourth field raises that field's own handler.
                    return;
                }
            }

            if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                // Utility mode handles this field like the first two: strip dots, 12 digits
                // complete it, and a 13th digit moves on.
                if (digitableLineCompleted.Substring(0, 1) == "8")//CONCESSIONÁRIAS
                {
                    //Remove a mascara para trabalhar somente com numeros.
                    txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Replace(".", "");

                    if (!string.IsNullOrEmpty(txtLinhaDigitavel3.Text))
                    {
                        if (txtLinhaDigitavel3.Text.Length == 12)
                        {
                            //Passa para o proximo campo de txt e coloca o foco no campo.
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12);
                            txtLinhaDigitavel4.Focus();
                            txtLinhaDigitavel4.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel3.Text.Length > 12)
                        {
                            //Atribui o 13 digito ao txt seguinte e passa o foco pro mesmo.
                            txtLinhaDigitavel4.Text = txtLinhaDigitavel3.Text.Substring(12, 1) + txtLinhaDigitavel4.Text;
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12);
                            txtLinhaDigitavel4.Focus();
                            txtLinhaDigitavel4.IsVisible = true;
                        }
                    }
                }
                else//TÍTULOS
                {
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel3.Text))
                    {
                        // The third bank group is "AAAAA.BBBBBB C", 12 digits in 14 characters: a
                        // dot at index 5 and a space at index 12.
                        if (txtLinhaDigitavel3.Text.Length == 6)
                        {
                            #region Validar se o usuario esta apagando o "." (manualmente) no terceiro campo.
                            if (txtLinhaDigitavel3.Text.Substring(5, 1) == ".")
                                txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 5);
                            else
                                txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 5) + "." + txtLinhaDigitavel3.Text.Substring(5, 1);
                            #endregion
                        }
                        else if (txtLinhaDigitavel3.Text.Length == 13)
                        {
                            #region Validar se o usuario esta apagando o " " (manualmente) no terceiro campo.
                            // At 13 characters the space is toggled at index 12. "12345.6789012"
                            // becomes "12345.678901 2", and a text ending in that space loses it.
                            if (txtLinhaDigitavel3.Text.Substring(12, 1) == " ")
                                txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12);
                            else
                                txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12) + " " + txtLinhaDigitavel3.Text.Substring(12, 1);
                            #endregion
                        }
                        else if (txtLinhaDigitavel3.Text.Length == 14 && e.NewTextValue.Length > (e.OldTextValue ?? string.Empty).Length)
                        {
                            //Passa para o proximo campo de txt e coloca o foco no campo.
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 14);
                            // Focus moves on only when the field grew to 14 characters. Reaching
                            // 14 by shrinking, for example after a deletion, keeps the cursor
                            // here.
                            txtLinhaDigitavel4.Focus();
                            txtLinhaDigitavel4.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel3.Text.Length > 14)
                        {
                            //Atribui o 15 digito ao txt seguinte e passa o foco pro mesmo.
                            txtLinhaDigitavel4.Text = txtLinhaDigitavel3.Text.Substring(14, 1) + txtLinhaDigitavel4.Text;
                            // The 15th character (index 14) is carried to the front of the fourth
                            // field.
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 14);
                            txtLinhaDigitavel4.Focus();
                            txtLinhaDigitavel4.IsVisible = true;
                        }
                    }
                }
            }

            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;

            // The handler is re-attached only after yielding once to the UI loop, after every
            // write above has been made.
            await Task.Yield();

            //Voltar event do txt.
            txtLinhaDigitavel3.TextChanged += txtLinhaDigitavel_TextChanged3;
        }
        #endregion

        #region txtLinhaDigitavel_TextChanged4
        /// <summary>
        /// txtLinhaDigitavel_TextChanged4
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void txtLinhaDigitavel_TextChanged4(object sender, TextChangedEventArgs e)
        {
            // The fourth field is the last, so this handler is where a finished line gets
            // validated.
            digitableLineCompleted = String.Concat(txtLinhaDigitavel1.Text, txtLinhaDigitavel2.Text, txtLinhaDigitavel3.Text, txtLinhaDigitavel4.Text);

            // Emptying the fourth field returns focus to the third field and hides the fourth.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                txtLinhaDigitavel3.Focus();
                txtLinhaDigitavel4.IsVisible = false;
            }
            else if (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".") //Validar se o usuario digitou o "." (manualmente) no final do quarto campo.
            {
                //Remove o "." digitado
                if (e.NewTextValue.Length > 1)
                    txtLinhaDigitavel4.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                else
                    txtLinhaDigitavel4.Text = string.Empty;

                // As in the other fields, the trimmed text is left to the next change event.
                return;
            }

            if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                if (digitableLineCompleted.Substring(0, 1) == "8")//CONCESSIONÁRIAS
                {
                    //Remove a mascara para trabalhar somente com numeros.
                    txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Replace(".", "");

                    // At 12 or more digits the last utility group is complete. Trimming it gives 4
                    // × 12 = 48 digits in the combined line, which is then validated.
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel4.Text) && txtLinhaDigitavel4.Text.Length >= 12)
                    {
                        txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Substring(0, 12);//Limita a string em 48
                        // Built explicitly from the trimmed value, so the validator receives
                        // exactly 48 digits.
                        digitableLineCompleted = String.Concat(txtLinhaDigitavel1.Text, txtLinhaDigitavel2.Text, txtLinhaDigitavel3.Text, txtLinhaDigitavel4.Text.Substring(0, 12));

                        // On success the button is enabled and focus leaves the fields for the
                        // button.
                        if (await ValidadeBoletoConcessionaria(digitableLineCompleted))
                        {
                            btnContinuar.IsEnabled = true;
                            txtLinhaDigitavel4.Unfocus();
                            btnContinuar.Focus();
                        }
                        else
                        {
                            btnContinuar.IsEnabled = false;
                        }
                    }
                }
                else//TÍTULOS
                {
                    // The last bank group is 14 bare digits. With the masked first three fields
                    // the combined line is 11 + 12 + 14 + 14 = 51 characters, or 10 + 11 + 12 + 14
                    // = 47 digits.
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel4.Text) && txtLinhaDigitavel4.Text.Length >= 14)
                    {
                        txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Substring(0, 14);//Limita a string em 47
                        digitableLineCompleted = String.Concat(txtLinhaDigitavel1.Text, txtLinhaDigitavel2.Text, txtLinhaDigitavel3.Text, txtLinhaDigitavel4.Text.Substring(0, 14));

                        // The masked line is passed as-is; the validator strips the dots and
                        // spaces itself.
                        if (await ValidateBoletoBancario(digitableLineCompleted))
                        {
                            btnContinuar.IsEnabled = true;
                            txtLinhaDigitavel4.Unfocus();
                            btnContinuar.Focus();
                        }
                        else
                        {
                            // ValidateBoletoBancario has already shown the error.
                            btnContinuar.IsEnabled = false;
                        }
                    }
                }
            }

            // Rebuilt at the end so that the Continue handler reads the text after any trimming or
            // moving above.
            digitableLineCompleted = String.Concat(txtLinhaDigitavel1.Text, txtLinhaDigitavel2.Text, txtLinhaDigitavel3.Text, txtLinhaDigitavel4.Text);

            await Task.Yield();
        }
        #endregion
        #endregion

        #region ValidateBoletoBancario
        /// <summary>
        /// Returns true only when the check digit in the converted barcode matches a fresh
        /// Mod11Bank calculation. Both failure paths show their own alert. The module is detected
        /// from the stripped line, while the conversion receives the line as passed, mask included.
        /// </summary>
        private async Task<bool> ValidateBoletoBancario(String digitableine)
        {
            //Remove a mascara para trabalhar somente com numeros
            string digitableLineCleaned = digitableine.Replace(".", "").Replace(" ", "");


            BarcodeBuilder codeBarBuilder = new BarcodeBuilder();

            //PEGA QUAL MODULO VAI SER UTILIZADO (10 OU 11)
            var module = ModuleBarcodeHelper.GetCalcModuleFromBarcode(digitableLineCleaned);
            // When no module can be determined, the APP0352 alert is awaited and the method stops
            // before any conversion.
            if (module == ModuleCalculatorType.None)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0352, AppMsg.APP_AlertActionTextOkay);
                return false;
            }

            //CRIA O CODIGO
            var codeBarFormatted = codeBarBuilder.ConvertDigitableLineInBarcode(digitableine, module);

            //PEGA O DV PERSONALIZADO
            int v = Convert.ToInt32(codeBarFormatted.Barcode[4].ToString());

            //RECALCULA O MODULO E VALIDA
            int mod11 = ModuleCalcProvider.Mod11Bank(codeBarFormatted.Barcode.Remove(4, 1).ToString());
            // The digit at index 4 of the barcode is compared with Mod11Bank over the barcode with
            // that position removed. For example, a recomputed 7 passes only if index 4 holds 7.
            if (v == mod11)
            {
                return true;
            }
            else
            {
                // The alert is not awaited, so false is returned while it is still showing.
                showMessageErrorInNumberStructure();
                return false;
            }
        }
        #endregion

        #region ValidadeBoletoConcessionaria
        /// <summary>
        /// Same flow as the bank validator, but the check digit sits at index 3, and the algorithm
        /// depends on the detected module.
        /// </summary>
        private async Task<bool> ValidadeBoletoConcessionaria(String digitableLine)
        {
            //Remove a mascara para trabalhar somente com numeros
            string digitableLineCleaned = digitableLine.Replace(".", "").Replace(" ", "");

            BarcodeBuilder codeBarBuilder = new BarcodeBuilder();

            //PEGA QUAL MODULO VAI SER UTILIZADO (10 OU 11)
            var module = ModuleBarcodeHelper.GetCalcModuleFromBarcode(digitableLineCleaned);

            // As in the bank validator, an undetectable module stops here with the awaited APP0352
            // alert.
            if (module == ModuleCalculatorType.None)
            {
                await DisplayAlert(AppMsg.APP_AlertTitleError, AppMsg.APP0352, AppMsg.APP_AlertActionTextOkay);
                return false;
            }

            //CRIA O CODIGO
            var codeBarFormatted = codeBarBuilder.ConvertDigitableLineInBarcode(digitableLine, module);

            //PEGA O DV PERSONALIZADO
            int v = Convert.ToInt32(codeBarFormatted.Barcode[3].ToString());

            //PEGA O CODIGO DO BARRAS LIMPO
            string barcode = codeBarFormatted.Barcode.Remove(3, 1).ToString();

            //RECALCULA O MODULO E VALIDA
            int? calculador = null;

            // ModuleTen uses Mod10. Any other module that is not None falls to
            // Mod11Concessionaire.
            if (module == ModuleCalculatorType.ModuleTen)
                calculador = ModuleCalcProvider.Mod10(barcode);
            else//11
                calculador = ModuleCalcProvider.Mod11Concessionaire(barcode);

            // An int is compared with an int? using lifted equality, so a null result would
            // compare unequal and fail the check.
            if (v == calculador)
            {
                return true;
            }
            else
            {
                // Fire-and-forget alert, as in the bank validator.
                showMessageErrorInNumberStructure();
                return false;
            }
        }
        #endregion
        #endregion
    }
}
