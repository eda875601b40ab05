/*
 * Shows the user's referral code from Common.UserReferCode, copies it to the clipboard on request,
 * and opens a modal SocialMedia window for inviting.
 */
using BRANOBEX.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for ReferFriendsAndEarn.xaml
    /// </summary>
    public partial class ReferFriendsAndEarn : UserControl
    {
        public ReferFriendsAndEarn()
        {
            InitializeComponent();
            txtReferCode.Text = Common.UserReferCode;
        }

        private void BtnClickToCopy_Click(object sender, RoutedEventArgs e)
        {
            // The notice is shown before the clipboard call and is not hidden again in this
            // control.
            ShowCopiedtxt.Visibility = Visibility.Visible;
            System.Windows.Clipboard.SetText(this.txtReferCode.Text);
        }

        private void BtnInvite_Click(object sender, RoutedEventArgs e)
        {
            SocialMedia windowSocialMedia = new SocialMedia();
            windowSocialMedia.Activate();
            // ShowDialog blocks here until the invite window closes.
            windowSocialMedia.ShowDialog();
        }
    }
}
