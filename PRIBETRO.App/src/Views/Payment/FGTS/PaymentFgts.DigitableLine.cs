/*
 * Splits a digitable payment line across four Entry fields, each with its own TextChanged handler
 * that formats, caps and spills characters into the next field; the fourth handler runs
 * validation. All four handlers share digitableLineCompleted, the joined text of the fields. Its
 * first character chooses the layout. A leading "8" means dot-free 12-character blocks checked by
 * validateModuleDigitableTen; anything else means blocks of 11, 12, 14 and 14 characters with
 * inserted separators, checked by validateModuleDigitableEleven. As a field fills, the next one is
 * revealed and focused, and emptying fields 2 to 4 hides that field and focuses the previous one.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace PRIBETRO.App.Views.Payment.FGTS
{
    public partial class PaymentFgts : ContentPage
    {
        /// <summary>
        /// Handles the first block. Every assignment to txtLinhaDigitavel1.Text below raises
        /// TextChanged again, so the handler reruns on its own output; each branch leaves text that
        /// the next pass does not change further.
        /// </summary>
        private async void txtLinhaDigitavel_TextChanged1(object sender, TextChangedEventArgs e)
        {
            // Joined before any edit so the layout test sees the current first character; if field
            // 1 is empty, that character comes from a later field.
            digitableLineCompleted =
                txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            // A typed trailing dot is dropped, since the dots are inserted by the code. Deleting
            // "6" from "12345.6" leaves "12345.", so this branch also removes the inserted dot.
            if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".")
            {
                if (e.NewTextValue.Length > 1) txtLinhaDigitavel1.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                else txtLinhaDigitavel1.Text = string.Empty;
                return;
            }
            else if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                // Leading "8": dots are stripped and the block is capped at 12 characters.
                if (digitableLineCompleted.Substring(0, 1) == "8")
                {
                    txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Replace(".", "");
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel1.Text))
                    {
                        // At exactly 12 characters the block is full, so the next field is shown
                        // and given focus.
                        if (txtLinhaDigitavel1.Text.Length == 12)
                        {
                            txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 12);
                            txtLinhaDigitavel2.Focus();
                            txtLinhaDigitavel2.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel1.Text.Length > 12)
                        {
                            // A 13th character, for example from fast typing, moves to the front
                            // of field 2 and the block is cut back to 12.
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel1.Text.Substring(12, 1) + txtLinhaDigitavel2.Text;
                            txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 12);
                            txtLinhaDigitavel2.Focus();
                            txtLinhaDigitavel2.IsVisible = true;
                        }
                    }
                } else if (!string.IsNullOrEmpty(txtLinhaDigitavel1.Text))
                {
                    // Other layout: at 6 characters a dot goes between the 5th and 6th, so
                    // "123456" becomes "12345.6"; the full block is 5 digits, dot, 5 digits.
                    if (txtLinhaDigitavel1.Text.Length == 6)
                    {
                        if (txtLinhaDigitavel1.Text.Substring(5, 1) == ".")
                            txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 5);
                        else
                            txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 5) + "." +
                                                      txtLinhaDigitavel1.Text.Substring(5, 1);
                    }
                    else if (txtLinhaDigitavel1.Text.Length == 11)
                    {
                        // 11 characters ("12345.67890") completes the block, so field 2 is shown
                        // and focused.
                        txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 11);
                        txtLinhaDigitavel2.Focus();
                        txtLinhaDigitavel2.IsVisible = true;
                    }
                    else if (txtLinhaDigitavel1.Text.Length > 11)
                    {
                        // The 12th character is pushed to the front of field 2, keeping field 1 at
                        // 11.
                        txtLinhaDigitavel2.Text = txtLinhaDigitavel1.Text.Substring(11, 1) + txtLinhaDigitavel2.Text;
                        txtLinhaDigitavel1.Text = txtLinhaDigitavel1.Text.Substring(0, 11);
                        txtLinhaDigitavel2.Focus();
                        txtLinhaDigitavel2.IsVisible = true;
                    }
                }
            }
            // Rejoined after the edits so later handlers and validation see the formatted text.
            digitableLineCompleted =
                txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            // Yielding makes the async handler actually asynchronous; nothing is awaited before
            // it.
            await Task.Yield();
        }

        /// <summary>
        /// Second block: same rules as the first, except that under the non-"8" layout the block is
        /// full at 12 characters (5 digits, dot, 6 digits).
        /// </summary>
        private async void txtLinhaDigitavel_TextChanged2(object sender, TextChangedEventArgs e)
        {
            digitableLineCompleted =
                txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            // Emptying this field hides it and sends focus back to field 1; the code below then
            // skips the formatting because the text is empty.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                txtLinhaDigitavel1.Focus();
                txtLinhaDigitavel2.IsVisible = false;
            }
            else if (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".")
            {
                if (e.NewTextValue.Length > 1) txtLinhaDigitavel2.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                else txtLinhaDigitavel2.Text = string.Empty;
                return;
            }
            // The layout test uses the whole joined line, so the first character of field 1 still
            // decides how field 2 is formatted.
            if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                if (digitableLineCompleted.Substring(0, 1) == "8")
                {
                    txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Replace(".", "");
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel2.Text))
                    {
                        if (txtLinhaDigitavel2.Text.Length == 12)
                        {
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                            txtLinhaDigitavel3.Focus();
                            txtLinhaDigitavel3.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel2.Text.Length > 12)
                        {
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel2.Text.Substring(12, 1) + txtLinhaDigitavel3.Text;
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                            txtLinhaDigitavel3.Focus();
                            txtLinhaDigitavel3.IsVisible = true;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(txtLinhaDigitavel2.Text))
                {
                    // A 6-character block gets a dot after the 5th character, as in field 1.
                    if (txtLinhaDigitavel2.Text.Length == 6)
                    {
                        if (txtLinhaDigitavel2.Text.Substring(5, 1) == ".")
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 5);
                        else
                            txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 5) + "." +
                                                      txtLinhaDigitavel2.Text.Substring(5, 1);
                    }
                    else if (txtLinhaDigitavel2.Text.Length == 12)
                    {
                        // At 12 characters the block is full, so field 3 is revealed and focused.
                        txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                        txtLinhaDigitavel3.Focus();
                        txtLinhaDigitavel3.IsVisible = true;
                    }
                    else if (txtLinhaDigitavel2.Text.Length > 12)
                    {
                        // The 13th character spills to the front of field 3.
                        txtLinhaDigitavel3.Text = txtLinhaDigitavel2.Text.Substring(12, 1) + txtLinhaDigitavel3.Text;
                        txtLinhaDigitavel2.Text = txtLinhaDigitavel2.Text.Substring(0, 12);
                        txtLinhaDigitavel3.Focus();
                        txtLinhaDigitavel3.IsVisible = true;
                    }
                }
            }
            digitableLineCompleted =
                txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            await Task.Yield();
        }

        /// <summary>
        /// Third block: under the non-"8" layout it is 5 digits, dot, 6 digits, space, 1 digit, for
        /// 14 characters.
        /// </summary>
        private async void txtLinhaDigitavel_TextChanged3(object sender, TextChangedEventArgs e)
        {
            // Detached while running so the Text assignments below do not re-enter this handler;
            // each exit path attaches it again.
            txtLinhaDigitavel3.TextChanged -= txtLinhaDigitavel_TextChanged3;

            digitableLineCompleted =
                txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            // Emptying the field hides it and focuses field 2; execution then falls through to the
            // joining at the end.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                txtLinhaDigitavel2.Focus();
                txtLinhaDigitavel3.IsVisible = false;
            }
            else
            {
                if (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".")
                {
                    if (e.NewTextValue.Length > 1) txtLinhaDigitavel3.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                    else txtLinhaDigitavel3.Text = string.Empty;

                    txtLinhaDigitavel3.TextChanged += txtLinhaDigitavel_TextChanged3;
                    return;
                }
                else
                {
                    // When a deletion shortens a block of under 15 characters while field 4 still
                    // has text, the first character of field 4 is pulled back into field 3.
                    if (!string.IsNullOrEmpty(e.OldTextValue) && e.NewTextValue.Length < e.OldTextValue.Length && e.OldTextValue.Length < 15 && !string.IsNullOrEmpty(txtLinhaDigitavel4.Text))
                    {
                        // Example: field 3 "12345.678901" loses its "1" to become "12345.67890",
                        // field 4 is "7654", and the result is field 3 "12345.678907" and field 4
                        // "654".
                        txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text.Substring(0, 1);
                        txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Substring(1);

                        txtLinhaDigitavel3.TextChanged += txtLinhaDigitavel_TextChanged3;
                        return;
                    }
                } 
            }
            if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                if (digitableLineCompleted.Substring(0, 1) == "8")
                {
                    txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Replace(".", "");
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel3.Text))
                    {
                        if (txtLinhaDigitavel3.Text.Length == 12)
                        {
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12);
                            txtLinhaDigitavel4.Focus();
                            txtLinhaDigitavel4.IsVisible = true;
                        }
                        else if (txtLinhaDigitavel3.Text.Length > 12)
                        {
                            txtLinhaDigitavel4.Text = txtLinhaDigitavel3.Text.Substring(12, 1) + txtLinhaDigitavel4.Text;
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12);
                            txtLinhaDigitavel4.Focus();
                            txtLinhaDigitavel4.IsVisible = true;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(txtLinhaDigitavel3.Text))
                {
                    // Under the non-"8" layout, a dot is inserted after the 5th character, as in
                    // the earlier blocks.
                    if (txtLinhaDigitavel3.Text.Length == 6)
                    {
                        if (txtLinhaDigitavel3.Text.Substring(5, 1) == ".")
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 5);
                        else
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 5) + "." +
                                                      txtLinhaDigitavel3.Text.Substring(5, 1);
                    }
                    else if (txtLinhaDigitavel3.Text.Length == 13)
                    {
                        // At 13 characters a space is placed before the last character:
                        // "12345.6789012" becomes "12345.678901 2". If the 13th character is
                        // already a space, as when deleting back, it is removed.
                        if (txtLinhaDigitavel3.Text.Substring(12, 1) == " ")
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12);
                        else
                            txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 12) + " " +
                                                      txtLinhaDigitavel3.Text.Substring(12, 1);
                    }
                    else if (txtLinhaDigitavel3.Text.Length == 14 && e.NewTextValue.Length > (e.OldTextValue ?? string.Empty).Length)
                    {
                        // The length test on the event values moves focus to field 4 only when
                        // text grows to 14, not when it shrinks to 14.
                        txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 14);
                        txtLinhaDigitavel4.Focus();
                        txtLinhaDigitavel4.IsVisible = true;
                    }
                    else if (txtLinhaDigitavel3.Text.Length > 14)
                    {
                        // The 15th character is moved to the front of field 4 and the block is cut
                        // to 14.
                        txtLinhaDigitavel4.Text = txtLinhaDigitavel3.Text.Substring(14, 1) + txtLinhaDigitavel4.Text;
                        txtLinhaDigitavel3.Text = txtLinhaDigitavel3.Text.Substring(0, 14);
                        txtLinhaDigitavel4.Focus();
                        txtLinhaDigitavel4.IsVisible = true;
                    }
                }
            }
            digitableLineCompleted =
                txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            await Task.Yield();
            // Reattached only after the yield, so assignments made in this pass are not handled by
            // it.
            txtLinhaDigitavel3.TextChanged += txtLinhaDigitavel_TextChanged3;
        }

        /// <summary>
        /// Last block: it has no separator formatting, is capped at 12 or 14 characters depending
        /// on layout, and only here can btnToPay be enabled.
        /// </summary>
        private async void txtLinhaDigitavel_TextChanged4(object sender, TextChangedEventArgs e)
        {
            // The line is joined before truncation, so each branch below joins it again from the
            // cut text before validation; the cut reaches the field only after this handler.
            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                txtLinhaDigitavel3.Focus();
                txtLinhaDigitavel4.IsVisible = false;
            }
            else if (e.NewTextValue.Substring(e.NewTextValue.Length - 1, 1) == ".")
            {
                if (e.NewTextValue.Length > 1) txtLinhaDigitavel4.Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                else txtLinhaDigitavel4.Text = string.Empty;
                return;
            }
            if (!string.IsNullOrEmpty(digitableLineCompleted))
            {
                // Leading "8": once 12 dot-free characters are present, the joined 48-character
                // line is validated.
                if (digitableLineCompleted.Substring(0, 1) == "8")
                {
                    txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Replace(".", "");
                    if (!string.IsNullOrEmpty(txtLinhaDigitavel4.Text) && txtLinhaDigitavel4.Text.Length >= 12)
                    {
                        txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Substring(0, 12);
                        // Joined using only the first 12 characters of field 4.
                        digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text.Substring(0, 12);
                        // The check shows its own error message on failure; the button stays
                        // disabled.
                        if (await validateModuleDigitableTen(digitableLineCompleted))
                        {
                            btnToPay.IsEnabled = true;
                            txtLinhaDigitavel4.Unfocus();
                            btnToPay.Focus();
                        }
                        else btnToPay.IsEnabled = false;
                    }
                }
                else if (!string.IsNullOrEmpty(txtLinhaDigitavel4.Text) && txtLinhaDigitavel4.Text.Length >= 14)
                {
                    // Non-"8" layout: 14 characters of field 4 complete the line, which is
                    // validated as 11 + 12 + 14 + 14 = 51 characters.
                    txtLinhaDigitavel4.Text = txtLinhaDigitavel4.Text.Substring(0, 14);
                    digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text.Substring(0, 14);
                    // On success, focus moves from field 4 to the pay button. On failure the
                    // button is disabled, including when an earlier pass had enabled it.
                    if (await validateModuleDigitableEleven(digitableLineCompleted))
                    {
                        btnToPay.IsEnabled = true;
                        txtLinhaDigitavel4.Unfocus();
                        btnToPay.Focus();
                    }
                    else
                    {
                        btnToPay.IsEnabled = false;
                    }
                }
            }
            // Rejoined from the final field texts so digitableLineCompleted matches what is shown.
            digitableLineCompleted = txtLinhaDigitavel1.Text + txtLinhaDigitavel2.Text + txtLinhaDigitavel3.Text + txtLinhaDigitavel4.Text;
            await Task.Yield();
        }
    }
}
