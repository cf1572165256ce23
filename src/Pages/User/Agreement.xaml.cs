/*
 * Shows an agreement text in its own draggable window. The constructor picks the heading and keeps
 * the tag, and the Loaded handler sends that tag as the type query and renders the returned text
 * as HTML in the embedded browser. A failed response shows an error toast, while exceptions are
 * only logged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// Agreement.xaml 的交互逻辑（用户协议/隐私政策）
    /// </summary>
    public partial class Agreement : Window
    {
        private readonly string type;

        public Agreement(string tag)
        {
            InitializeComponent();
            type = tag;
            // Only the tag "2" gets the privacy-policy heading; any other tag gets the
            // user-agreement heading.
            xTitle.Content = tag == "2" ? "隐私政策" : "用户协议";
            Loaded += Agreement_Loaded;
        }

        private async void Agreement_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var res = (await Http.GetAsync(ApiUri.Agreement + "?type=" + type, "application/json", null)).Json<ApiResult>();
                if (res != null && res.IsSuccess)
                {
                    // When data is a JSON object the text comes from its content field; otherwise
                    // data itself is taken as the text.
                    string content = res.data is Newtonsoft.Json.Linq.JObject ? res.As<string>("content") : res.As();
                    if (!string.IsNullOrWhiteSpace(content))
                        xWeb.NavigateToString(content);
                }
                else
                {
                    VToastBox.Show(this, res?.msg ?? "获取协议失败", state: VToastState.Error);
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
