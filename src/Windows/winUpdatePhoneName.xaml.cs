/*
 * Implements a dialog that renames a phone. The old name and SN come in through properties. As the
 * user types, the text is checked for empty input, allowed characters, length and duplicates among
 * the phones listed on the current List page. The OK button is enabled only when the text passes
 * every check. On confirm, the rename goes to CloudPhoneBLL.UpdateName. On success the dialog
 * stores the new name, closes, and renames matching entries in the pending upload list. On failure
 * it shows the server's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using pelriLin.Controls;
using pelriLin.Pages.CloudPhone;
using pelriLin.tools;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace pelriLin.Windows
{
    public partial class winUpdatePhoneName
    {
        public string SN { get; set; }
        public string OldName { get; set; }
        /// <summary>
        /// Set only after a successful rename; otherwise it stays null.
        /// </summary>
        public string NewPhoneName;
        public winUpdatePhoneName()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender">发送者对象</param>
        /// <param name="e">事件对象</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //主机名默认描述
            labTishi.Content = "1-6字符，支持中文、字母、数字及'__'、'-'组合";

            // The handler is attached before OldName is assigned, so that assignment already runs
            // the validation and sets the hint and the OK button state.
            txtNameStr.TextChanged += new TextChangedEventHandler(txtNameStr_TextChanged);
            txtNameStr.Text = OldName;
            // 设置文本框光标到最后
            txtNameStr.SelectionStart = txtNameStr.Text.Length;
        }

        private void TxtNameStr_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A space is swallowed before it reaches the box and triggers a red warning that
            // punctuation and special characters are not allowed.
            if (e.Key == Key.Space)
            {
                labTishi.Content = "不支持标点符号和特殊字符";
                // "#F5222D" is the same red as RGB(245, 34, 45), used elsewhere for errors.
                labTishi.Foreground = CommonEx.Brush("#F5222D");
                e.Handled = true;
            }
        }


        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender">发送者对象</param>
        /// <param name="e">事件对象</param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 清空按钮
        /// </summary>
        /// <param name="sender">发送者对象</param>
        /// <param name="e">事件对象</param>
        private void TextClear_Click(object sender, MouseButtonEventArgs e)
        {
            labTishi.Content = "1-6字符，支持中文、字母、数字及'__'、'-'组合";
            // Resets the hint to its neutral grey. Clearing the text also fires TextChanged, which
            // disables OK.
            labTishi.Foreground = CommonEx.Brush("#BBBBBB");
            txtNameStr.Clear();
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender">发送者对象</param>
        /// <param name="e">事件对象</param>
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender">发送者对象</param>
        /// <param name="e">事件对象</param>
        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so a second click cannot start another request while this one awaits.
            // It is re-enabled only on a failed rename.
            btnOK.IsEnabled = false;

            string NewName = txtNameStr.Text.Trim();
            if (txtNameStr.Text.Length == 0)
            {
                return;
            }
            // Length counts UTF-16 characters; the allowed Chinese range is single characters, so
            // "你好" has length 2.
            if (txtNameStr.Text.Length > 6)
            {
                return;
            }
            // Accepts only CJK ideographs in U+4E00–U+9FA5, ASCII letters, digits, underscore and
            // hyphen.
            if (!Regex.IsMatch(NewName, "^[\u4e00-\u9fa5a-zA-Z0-9_-]+$"))
            {
                return;
            }

            HttpBaseResponse Msg = new HttpBaseResponse();
            if (await CloudPhoneBLL.UpdateName(SN, NewName, OldName, Msg))
            {
                Close();
                NewPhoneName = NewName;
                // Pending upload entries still labelled with the old name are relabelled so they
                // follow the renamed phone.
                winUploadFile.WaitUploadList.Where(i => i.DiskName == OldName).ToList().ForEach(j => { j.DiskName = NewName; });
            }
            else//修改失败
            {
                this.Dispatcher.Invoke(delegate
                {
                    // Shows the failure text that UpdateName put into Msg, in red.
                    labTishi.Content = Msg.msg;
                    labTishi.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 34, 45));
                });
                btnOK.IsEnabled = true;
            }
        }
        /// <summary>
        /// 文本框限制
        /// </summary>
        /// <param name="sender">发送者对象</param>
        /// <param name="e">事件对象</param>
        private void txtNameStr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // OK starts disabled on every edit and is re-enabled only by the final else branch,
            // after all checks pass.
            btnOK.IsEnabled = false;
            labTishi.Content = "1-6字符，支持中文、字母、数字及'__'、'-'组合";
            labTishi.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));

            // The clear icon is shown only while there is text to clear.
            if (txtNameStr.Text.Length != 0)
            {
                clearimg.Visibility = Visibility.Visible;
            }
            else
            {
                clearimg.Visibility = Visibility.Collapsed;
            }

            //先检验new的名字不为空
            if (txtNameStr.Text == "")
            {
                labTishi.Content = "1-6字符，支持中文、字母、数字及'__'、'-'组合";
                labTishi.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));
                return;
            }
            //先检验new的名字是否有标点符号
            else if (!Regex.IsMatch(txtNameStr.Text, "^[\u4e00-\u9fa5a-zA-Z0-9_-]+$"))
            {
                labTishi.Content = "1-6字符，支持中文、字母、数字及'__'、'-'组合";
                labTishi.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 34, 45));
                return;
            }
            else if (txtNameStr.Text.Length > 6)
            {
                labTishi.Content = "1-6字符，支持中文、字母、数字及'__'、'-'组合";
                labTishi.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 34, 45));
            }
            else if ((VWindow.GetCurenntPage<List>() as List) != null && ((List<PhoneItem>)(VWindow.GetCurenntPage<List>() as List).listPhoneList.ItemsSource).Where(o => o.PhoneName == txtNameStr.Text && txtNameStr.Text != OldName).ToList().Count() >= 1)
            {
                labTishi.Content = "输入名称有重复";
                labTishi.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 34, 45));
                return;
            }
            else
            {
                btnOK.IsEnabled = true;
                return;

            }

        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by its title; DragMove throws unless the left mouse
            // button is down.
            this.DragMove();
        }


        private void txtNameStr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void txtNameStr_TextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void txtNameStr_GotFocus(object sender, RoutedEventArgs e)
        {
            // Highlights the border while the box has focus; LostFocus restores the grey border.
            txtNameStr.BorderBrush = CommonEx.Brush("#3666F2");

        }

        private void txtNameStr_LostFocus(object sender, RoutedEventArgs e)
        {
            txtNameStr.BorderBrush = CommonEx.Brush("#E9E9E9");
        }
    }
}
