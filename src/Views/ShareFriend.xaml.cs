/*
 * Shows the user's referral code, copies it to the clipboard on request, and opens the SocialMedia
 * window as a modal dialog for inviting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for ShareFriend.xaml
    /// </summary>
    public partial class ShareFriend : Window
    {
        public ShareFriend()
        {
            InitializeComponent();
            txtReferCode.Text = Utilities.Common.UserReferCode;
        }
        private void BtnClickToCopy_Click(object sender, RoutedEventArgs e)
        {
            // The copied notice becomes visible before the clipboard write, and nothing here hides
            // it again.
            ShowCopiedtxt.Visibility = Visibility.Visible;
            Clipboard.SetText(txtReferCode.Text);
        }

        private void BtnInvite_Click(object sender, RoutedEventArgs e)
        {
            SocialMedia socialMedia = new SocialMedia();
            socialMedia.Activate();
            // ShowDialog blocks this handler until SocialMedia closes, which its icon handlers do
            // after starting a site.
            socialMedia.ShowDialog();
        }

        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
