/*
 * Shows the signed-in user's profile (nickname, sex, work city, education, occupation) and lets
 * the user edit and save it. On load the page fetches the profile from the server, fills read-only
 * labels, then builds a province list from VContext.Citys. The edit button hides the labels and
 * shows input controls pre-filled from them. Picking a province fills a city popup, and picking a
 * city writes the city into txtCity and "Province City" into txtCity.Tag. Saving PUTs every field
 * back, refreshes the main window and closes the parent window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin;
using pelriLin.Controls;
using pelriLin.Windows;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Page = System.Windows.Controls.Page;
using TextBox = System.Windows.Controls.TextBox;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// 设置个人资料
    /// </summary>
    public partial class PersonalInfo : Page
    {
        public PersonalInfo()
        {
            
            InitializeComponent();
            // Loaded does the server fetch and list building; Unloaded only turns the loading
            // indicator off.
            this.Loaded += new RoutedEventHandler(this.PersonalInfo_Loaded);
            this.Unloaded += new RoutedEventHandler(this.PersonalInfo_Unloaded);
            this.MouseWheel += new MouseWheelEventHandler(PersonalInfo_MouseWheel);

        }

        /// <summary>
        /// A wheel notch anywhere on the page scrolls the province list one line (positive Delta
        /// scrolls up), but only while both the province and city popups are open.
        /// </summary>
        private void PersonalInfo_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (popProvince.IsOpen && popCity.IsOpen)
            {
                if (e.Delta > 0)
                {
                    svProvinces.LineUp();
                }
                else
                {
                    svProvinces.LineDown();
                }
            }
        }

        /// <summary>
        /// 上级窗体。
        /// </summary>
        public Window ParentWindow { get; set; }
        /// <summary>
        /// Stays null until a load succeeds; LoadData checks for null before using it to mark the
        /// current province.
        /// </summary>
        public PersonalInfoModel Personal;
        /// <summary>
        /// The label and image of the province currently marked with Tag "1"; a new province click
        /// resets this pair to "0" before marking the new one.
        /// </summary>
        private (Label label,Image image)? gridTuple;
        private void PersonalInfo_Unloaded(object sender, RoutedEventArgs e)
        {
            VLoding.Loading(false);
        }

        private async void PersonalInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // The parent window is read from this page's attached tag, so whoever opens the page
            // must set it before Loaded fires.
            ParentWindow = (Window)UI.GetTag(this);
            // Edit stays disabled until the request finishes and the lists are built, so edit mode
            // cannot start with empty controls.
            btnEdit.IsEnabled = false;
            var result = await Http.GetAsync<ApiResult<DataEx<PersonalInfoModel>>>(ApiUri.UserInfo, "application/json",VContext.AuthorizationHeader);
            if (!result.IsSuccess)
            {
                // On failure only a toast is shown; LoadData below still runs, so the province
                // list is built with no province marked.
                VToastBox.Show(result.msg);
            }
            else
            {
                var data = result.As(); 
                PersonalInfoModel  personal = data.info;               
                Personal = personal;
                SetLabel(lblNickname,personal.surfaceName);
                SetLabel(lblSex,personal.sex.Trim());
                // workAddr is stored as "Province City" separated by a space; "Guangdong Shenzhen"
                // shows "Shenzhen", while a single word such as "Beijing" is shown as is.
                var workAddr = personal.workAddr.Split(' ');
                SetLabel(lblCity,workAddr.Length == 1 ? workAddr[0] : workAddr[1]);
                // The full address string is kept in Tag because saving sends Tag, not the visible
                // city text, so an unchanged city is sent back in the same form.
                txtCity.Tag = personal.workAddr;
                SetLabel(lblEducation,personal.education);
                SetLabel(lblOccupation,personal.job);
            }
            LoadData();
            btnEdit.IsEnabled = true;
        }

        /// <summary>
        /// Empty text and the placeholder "待完善" both show the placeholder in red; any other value
        /// shows in dark grey.
        /// </summary>
        private void SetLabel(Label lbl,string text)
        {
            if (string.IsNullOrEmpty(text)||text=="待完善")
            {
                lbl.Foreground = CommonEx.Brush<SolidColorBrush>("#F04646");
                lbl.Content = "待完善";
            }
            else
            {
                lbl.Foreground = CommonEx.Brush<SolidColorBrush>("#333333");
                lbl.Content = text;
            }
        }

        /// <summary>
        /// 处理数据
        /// </summary>
        private void LoadData()
        {
            // Each province's index in VContext.Citys is stored as the grid's Url so a click can
            // find its city list again with int.Parse.
            var tabIndex = 0;
            foreach (var item in VContext.Citys)
            {
                Grid g = new Grid();
                Label grecLbl = new Label();
                grecLbl.Style= Resources["lblIsMouseOverStyle"] as Style;
                grecLbl.Content = item["name"].Value;
                g.Children.Add(grecLbl);
                Image g1Image = new Image();
                g1Image.Style= Resources["imgYouMouseOverStyle"] as Style;
                g.Children.Add(g1Image);
                // This is a substring test on the stored address; every matching province gets Tag
                // "1", and gridTuple keeps the last one matched.
                if (Personal != null && Personal.workAddr.Contains(item["name"].Value))
                {
                    g1Image.Tag = "1";
                    grecLbl.Tag = "1";
                    gridTuple = (grecLbl,g1Image);    
                }

                g.Style= Resources["lblIsMouseOverStyle3"] as Style;
                // The "P" prefix is stripped again with Substring(1) to give each city label its
                // province name.
                g.Name = $"P{item["name"].Value}";
                g.MouseLeftButtonUp += Province_MouseLeftButtonUp;
                // The (Label, Image) pair is stored so the click handler can move the marked state
                // without searching the grid's children.
                UI.SetTag(g,(grecLbl,g1Image));
                UI.SetUrl(g, tabIndex.ToString());
                tabIndex++;
                xProvinces.Children.Add(g);
            }
            txtEducation.DataSource = VContext.Educations;   
            txtOccupation.DataSource = VContext.Occupations;   
        }
        /// <summary>
        /// 省市事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Province_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The city panel is rebuilt from scratch on every province click.
            xCity.Children.Clear();
            var gSender = (sender as Grid);
            dynamic citys = VContext.Citys[int.Parse(UI.GetUrl(gSender))]["city"];
            foreach (var item in citys)
            {
                Grid g = new Grid();
                Label grecLbl = new Label();
                grecLbl.Content = item["name"].Value;
                grecLbl.Style = Resources["lblIsMouseOverStyle"] as Style;
                // Each city label carries its province name so a city click can build the
                // "Province City" address.
                UI.SetTag(grecLbl,gSender.Name.Substring(1));
                g.Children.Add(grecLbl);
                // A check mark is added to any city whose name appears in the current city text.
                if (txtCity.Text.Contains(item["name"].Value))
                {
                    grecLbl.Tag = "1";
                    Image greImage = new Image();
                    greImage.Style = Resources["imgYouGouMouseOverStyle"] as Style;
                    g.Children.Add(greImage);
                }

                g.Style = Resources["lblIsMouseOverStyle3"] as Style;
                g.Name = $"C{item["name"].Value}";
                g.MouseLeftButtonDown += Lbl_MouseLeftButtonDown;
                // The grid's Tag points at the city popup so the city handler can close it without
                // naming it.
                g.Tag = popCity;
                xCity.Children.Add(g);
            }

            // An empty trailing grid is always appended, so the child count is cities + 1.
            var g1 = new Grid();
            Label g1Lb2 = new Label();
            g1.Children.Add(g1Lb2);
            xCity.Children.Add(g1);
            // A count of 1 means the province has no cities: the province name becomes the city
            // text and the province popup closes.
            if (xCity.Children.Count == 1)
            {
                txtCity.Text = (gSender.Children[0] as Label).Content.ToString();
                popProvince_Closed(sender,null);
            }
            else
            {
                (xCity.Children[xCity.Children.Count - 1] as Grid).Margin = new Thickness(10);
                // Otherwise the trailing grid gets a margin as bottom padding and the city popup
                // opens.
                popCity.IsOpen = true;
            }
            // The previous province is unmarked before the clicked one is marked, so only one pair
            // is tracked at a time.
            var tuple = ((Label, Image))UI.GetTag(gSender);
            if (gridTuple != null)
            {                
                gridTuple.Value.label.Tag = "0";
                gridTuple.Value.image.Tag = "0";
            }

            tuple.Item1.Tag = "1";
            tuple.Item2.Tag = "1";
            gridTuple = tuple;
            

        }

        /// <summary>
        /// 市事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid g1 = sender as Grid;
            Label g1_1 = g1.Children[0] as Label;
            // Grid name "PGuangdong" was stored as "Guangdong" on the label, so clicking
            // "Shenzhen" sets Tag to "Guangdong Shenzhen", the form Loaded splits.
            txtCity.Text = g1_1.Content.ToString();
            txtCity.Tag = $"{UI.GetTag(g1_1)} {txtCity.Text}";
            (g1.Tag as Popup).IsOpen = false;
            // The city popup is closed first through its Tag, then the province popup, whose arrow
            // icon is reset.
            popProvince_Closed(sender,null);
        }

        private void popProvince_Closed(object sender, EventArgs e)
        {
            popProvince.IsOpen = false;
            imgProvinceCmb.Icon = Application.Current.TryFindResource("icon-xiala-sanjiao");
        }
        private void imgCmb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The icon's Tag holds the popup it opens; the icon then switches to the collapse
            // glyph.
            var i = sender as VIconFont;
            (i.Tag as Popup).IsOpen = true;
            i.Icon = Application.Current.TryFindResource("icon-xiala-shouqi-sanjiao");
        }
        /// <summary>
        /// 打开省市菜单事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgCmb_MouseLeftButtonUp1(object sender, MouseButtonEventArgs e)
        {
            // The border is highlighted and the open is routed through imgProvinceCmb, so clicking
            // the text box or its arrow opens the same popup.
            txtCity.BorderBrush = CommonEx.Brush("#3666F2");
            imgCmb_MouseLeftButtonUp(imgProvinceCmb,e);
        }

        /// <summary>
        /// A popup's Tag holds its arrow icon, which is reset on close along with the city box's
        /// normal border colour.
        /// </summary>
        private void pop_Closed(object sender, EventArgs e)
        {
            (sender as Popup).IsOpen = false;
            ((sender as Popup).Tag as VIconFont).Icon = Application.Current.TryFindResource("icon-xiala-sanjiao");
            txtCity.BorderBrush = CommonEx.Brush("#E9E9E9");
            
        }

        /// <summary>
        /// Rotates from angle1 to angle2 over 0.2 seconds; the element's RenderTransform must
        /// already be a RotateTransform for the property path to resolve.
        /// </summary>
        private void RotateAnimation(UIElement element, double angle1, double angle2)
        {
            var animation1 =
                new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();
            animation1.KeyFrames.Add(
                new System.Windows.Media.Animation.LinearDoubleKeyFrame(angle1,
                System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            animation1.KeyFrames.Add(
                new System.Windows.Media.Animation.LinearDoubleKeyFrame(angle2,
                System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.2))));
            System.Windows.Media.Animation.Storyboard sb = new System.Windows.Media.Animation.Storyboard();
            System.Windows.Media.Animation.Storyboard.SetTarget(animation1, element);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(
                animation1, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
            sb.Children.Add(animation1);
            sb.Begin();
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            spNickname.Visibility = Visibility.Visible;
            // Labels and the edit button are hidden and inputs shown before the label values are
            // copied into them.
            UpdateVisibility(true);
            UpdateTxt();
        }
        /// <summary>
        /// 保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Sex takes rbGirl's text when it is checked and rbMan's text otherwise; workAddr
            // comes from txtCity.Tag, not the visible text.
            var personalModel = new
            {
                surfaceName = txtNickname.Text,
                education = txtEducation.SelectedValue == null ? "" : txtEducation.SelectedValue.ToString(),
                job =  txtOccupation.SelectedValue == null ? "" : txtOccupation.SelectedValue.ToString(),
                workAddr = txtCity.Tag == null ? "" : txtCity.Tag.ToString(),
                sex = rbGirl.IsChecked.Value ? rbGirl.Content.ToString().Trim() : rbMan.Content.ToString().Trim()
            };
            var result = await Http.PutAsync(ApiUri.UserInfo,
                                              personalModel.Json(),
                                              "application/json",
                                              VContext.AuthorizationHeader);
            var apiResult = result.Json<ApiResult>();
            // On failure the error toast is shown over the parent window and the page stays in
            // edit mode so the user can retry.
            if (!apiResult.IsSuccess)
            {
                VToastBox.Show(ParentWindow, apiResult.msg, 60, 170, 2000, VToastState.Error);
                return;
            }
            VToastBox.ShowSuccess(apiResult.msg);
            // The main window's profile and title are refreshed before this page's window closes
            // through Button_Click_4.
            VWindow.MainWindow.MyInformation();
            await VWindow.MainWindow.SetTitleName();
            spNickname.Visibility = Visibility.Collapsed;
            Button_Click_4(sender, e);
       }
        /// <summary>
        /// Passing true shows the inputs and hides the labels and edit button; false does the
        /// reverse.
        /// </summary>
        private void UpdateVisibility(bool isVisible)
        {
            lblNickname.Visibility = GetVisibility(!isVisible);
            lblSex.Visibility = GetVisibility(!isVisible);
            lblCity.Visibility = GetVisibility(!isVisible);
            lblEducation.Visibility = GetVisibility(!isVisible);
            lblOccupation.Visibility = GetVisibility(!isVisible);
            btnEdit.Visibility = GetVisibility(!isVisible);
            qcImg.Visibility = GetVisibility(isVisible);
            btnOk.Visibility = GetVisibility(isVisible);
            txtNickname.Visibility = GetVisibility(isVisible);
            rbMan.Visibility = GetVisibility(isVisible);
            rbGirl.Visibility = GetVisibility(isVisible);
            txtCity.Visibility = GetVisibility(isVisible);
            txtEducation.Visibility = GetVisibility(isVisible);
            txtOccupation.Visibility = GetVisibility(isVisible);
            imgProvinceCmb.Visibility = GetVisibility(isVisible);
        }

        private void UpdateTxt()
        {
            // Turns the placeholder back into empty text so it is never copied into an input and
            // saved.
            string Get(string t)
            {
                return t == "待完善" ? "" : t;
            }

            txtNickname.Text = lblNickname.Content.ToString();
            // Moves the caret to the end of the nickname.
            txtNickname.SelectionStart = txtNickname.Text.Length;
            // Anything other than "男", including the placeholder, selects rbGirl.
            if (lblSex.Content.ToString() == "男")
            {
                rbMan.IsChecked = true;
            }
            else
            {
                rbGirl.IsChecked = true;
            }            
            txtCity.Text = Get(lblCity.Content.ToString());   
            txtEducation.SelectedValue = Get(lblEducation.Content.ToString());    
            txtOccupation.SelectedValue = Get(lblOccupation.Content.ToString());   
            // The clear button starts hidden until the nickname box gets focus.
            ClearVisibility(txtNickname, false);
        }
        private Visibility GetVisibility(bool isVisible)
        {
            // Hidden rather than Collapsed keeps each control's space in the layout, so switching
            // modes does not shift the rows.
            return isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        private static void Navigate(object sender)
        {
            // The sender's attached Url is used as a relative URI for the main window's frame.
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
                VWindow.MainWindow.Exit();
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            VWindow.MainWindow.xPopup.IsOpen = true;
        }
        /// <summary>
        /// 昵称文本框        
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNickname_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty nickname disables the save button and dims it to 20% opacity.
            if (txtNickname.Text.Length == 0)
            {
                btnOk.IsEnabled = false;
                btnOk.Opacity = 0.2;
            }
            else
            {
                btnOk.IsEnabled = true;
                btnOk.Opacity = 1;
            }
            // The clear button is shown whenever text changes and the box is not empty.
            ClearVisibility(txtNickname, true);
        }
        /// <summary>
        /// 清除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            // The icon's Tag holds the text box it clears; clearing it fires TextChanged, which
            // disables saving.
            var img = sender as VIconFont;
            if (img.Tag is TextBox)
            {
                (img.Tag as TextBox).Text = "";
            }
            txtNickname.Focus();
        }

        private void ClearVisibility(Control sender,bool Vis)
        {
            // The clear button lives in the control's Tag; non-TextBox controls count as length 0,
            // so their button is always hidden.
            var tb = sender as Control;
            var tbes = 0;
            if (tb is TextBox)
            {
                tbes = (tb as TextBox).Text.Length;
            }

            var clearBtn = tb.Tag as VIconFont;
            // Shown only when the box has text and the caller asks for it, e.g. on focus; losing
            // focus always hides it.
            if (tbes > 0 && Vis)
            {
                clearBtn.Visibility = Visibility.Visible;
            }
            else
            {
                clearBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // Also called after a successful save, so saving always ends by closing the parent
            // window.
            ParentWindow.Close();
        }

        private void txtNickname_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtNickname, true);
        }

        private void txtNickname_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtNickname, false);
        }

        private void txtOccupation_Selected(object sender, VComboBoxSelectedArgs e)
        {
            // The combo's displayed content is replaced by one dark grey Run of the selected item.
            txtOccupation.Inlines.Clear();
            txtOccupation.Inlines.Add(
                new Run(txtOccupation.SelectedItem.ToString()) { Foreground = CommonEx.Brush("#333333"), FontSize = 12 });
        }

        private void txtEducation_Selected(object sender, VComboBoxSelectedArgs e)
        {
            // Same display update as occupation, applied to the education combo.
            txtEducation.Inlines.Clear();
            txtEducation.Inlines.Add(
                new Run(txtEducation.SelectedItem.ToString()) { Foreground = CommonEx.Brush("#333333"), FontSize = 12 });
        }
    }

}
