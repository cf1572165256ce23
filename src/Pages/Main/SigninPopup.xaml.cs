/*
 * A window that reports a consecutive sign-in streak and the star coins earned, placed over its
 * owner window and closed by its button.
 */
using System.Windows;

namespace pelriLin.Pages.Main
{
    public partial class SigninPopup
    {
        public SigninPopup()
        {
            this.InitializeComponent();
        }

        public SigninPopup(Window owner, int day, int star) : this()
        {
            xDay.Content = string.Format("连续签到{0}天", day);
            xStar.Text = string.Format("{0}星币", star);
            Owner = owner;
            // Centred on the owner, then shifted 80 right: owner Left 100, Width 800, popup Width
            // 400 gives 100 + 200 + 80 = 380.
            Left = owner.Left + (owner.Width / 2 - Width / 2) + 80;
            Top = owner.Top + (owner.Height / 2 - Height / 2);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
