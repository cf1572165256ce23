/*
 * A WPF page takes an activation code, lets only ASCII letters and digits in, and regroups the
 * text into blocks of four separated by spaces, both as the user types and on paste. The button
 * sends the code with its spaces removed to CloudPhoneBLL.ActivationCodeUse. It then navigates
 * according to the returned status and codeType, or shows a warning when no response comes back.
 * The iss flag links PreviewTextInput to TextChanged, so regrouping runs only after accepted typed
 * input.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;
using pelriLin.Pages.Wallet;

namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// ActiveCode.xaml 的交互逻辑
    /// </summary>
    public partial class ActiveCode : Page
    {
        /// <summary>
        /// Set by TextBox_PreviewTextInput for an accepted character and cleared by
        /// txtCode_TextChanged before that handler rewrites Text, so the TextChanged raised by the
        /// rewrite does not regroup again.
        /// </summary>
        private bool iss;

        public ActiveCode()
        {
            InitializeComponent();
            // Pasting does not go through PreviewTextInput, so it needs its own handler to apply
            // the same character rule and grouping.
            DataObject.AddPastingHandler(txtCode, TextBoxPastingEvent);
        }

        private void TextBoxPastingEvent(object sender, DataObjectPastingEventArgs e)
        {
            var pasted = e.DataObject.GetData(typeof(string)) as string;
            // Spaces are removed before the check, so a pasted "ABCD EFGH" passes. A non-string
            // clipboard gives null, and an empty string fails the + pattern; both cancel the
            // paste.
            if (pasted == null || !Regex.IsMatch(pasted.Replace(" ", ""), @"^[0-9a-zA-Z]+$"))
            {
                e.CancelCommand();
                return;
            }
            // The pasted text replaces the whole box rather than being inserted at the caret.
            txtCode.Text = pasted;

            (sender as TextBox).Text = (sender as TextBox).Text.Replace(" ", "");
            var textbox = sender as TextBox;
            // Each full run of four characters gets a space after it and any remainder stays as
            // is: "ABCDEFGHIJ" becomes "ABCD EFGH IJ", while "ABCDEFGH" becomes "ABCD EFGH " with
            // a trailing space.
            var heheh = Regex.Replace(textbox.Text, @".{4}", "$0 ");

            textbox.Text = heheh;

            textbox.SelectionStart = textbox.Text.Length;
            // The text is already set by hand, so the default paste is cancelled; otherwise the
            // clipboard text would be inserted a second time.
            e.CancelCommand();
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any character other than an ASCII letter or digit, including a space, is marked
            // handled and never reaches the TextBox.
            if (e != null && !Regex.IsMatch(e.Text, @"^[0-9a-zA-Z]+$"))
            {
                e.Handled = true;
                return;
            }
            iss = true;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCode.Text))
            {
                return;
            }
            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding2.Loading(VWindow.MainWindow, true, "正在兑换...", 138, 100);
            // The server gets the code without the grouping spaces. When the response is null, the
            // else branch shows Msg.msg as the warning.
            var response = await CloudPhoneBLL.ActivationCodeUse(txtCode.Text.Replace(" ", ""), null, null, Msg);
            VLoding2.Loading(false, "正在兑换...");
            if (response != null)
            {
                // Status 1 with codeType 1 opens the page for choosing a new purchase or a
                // renewal. Status 0 goes straight to the result page. Any other combination does
                // nothing and shows no message.
                if (response.status == 1 && response.codeType == 1)
                {
                    UINav.Navigate(new ActivationCodeUse(txtCode.Text.Replace(" ", ""), response.codeValue, response.mealTypeName, response.phoneList), new List<System.Windows.Documents.Run> { UINav.RunText("激活码", this), UINav.RunText("星币兑换", null) });
                }
                if (response.status == 0 && response.codeType == 2)
                {
                    UINav.Navigate(new success(response.codeValue), new List<System.Windows.Documents.Run> { UINav.RunText("激活码", this), UINav.RunText("兑换结果", null) });
                }
                if (response.status == 0 && response.codeType == 1)
                {
                    // For example, codeValue 30 and mealTypeName "X" give "30天X云手机套餐".
                    string meal = response.codeValue + "天" + response.mealTypeName + "云手机套餐";

                    UINav.Navigate(new success(response.codeType, meal), new List<System.Windows.Documents.Run> { UINav.RunText("激活码", this), UINav.RunText("兑换结果", null) });
                }
            }
            else
            {
                VToastBox.ShowWarning(Msg.msg);
            }
        }

        //文本框变化事件
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCode.Text.Length > 0)
            {
                btnOk.IsEnabled = true;
                qcImg.Visibility = Visibility.Visible;
            }
            else
            {
                btnOk.IsEnabled = false;
                qcImg.Visibility = Visibility.Collapsed;
            }

            // The Text assignments below raise TextChanged again, but iss is already false by
            // then, so the nested call only updates the button and the clear icon.
            if (iss)
            {
                iss = false;
                (sender as TextBox).Text = (sender as TextBox).Text.Replace(" ", "");
                var textbox = sender as TextBox;
                var heheh = Regex.Replace(textbox.Text, @".{4}", "$0 ");

                textbox.Text = heheh;

                // Replacing Text resets the caret, so it is moved to the end; an edit in the
                // middle of the code therefore leaves the caret at the end.
                textbox.SelectionStart = textbox.Text.Length;
            }
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // Clearing raises TextChanged, which disables the button and hides the clear icon.
            txtCode.Text = "";
        }

        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCode.BorderBrush = CommonEx.Brush("#3666F2");
            if (txtCode.Text.Length > 0)
            {
                qcImg.Visibility = Visibility.Visible;
            }
            else
            {
                qcImg.Visibility = Visibility.Collapsed;
            }
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            txtCode.BorderBrush = CommonEx.Brush("#DCDCDC");
            qcImg.Visibility = Visibility.Collapsed;
        }
    }
}
