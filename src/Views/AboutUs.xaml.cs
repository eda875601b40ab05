/*
 * Shows the app version and lets the user switch one content grid between the privacy policy,
 * contact and update-check views, or open the support link outside the app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRANOBEX.Utilities;
namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for AboutUs.xaml
    /// </summary>
    public partial class AboutUs : UserControl
    {
        /// <summary>
        /// Created once with this control and reused, so each view keeps its state when the user
        /// switches back to it.
        /// </summary>
        PrivacyPolicy privacy = new PrivacyPolicy();
        Contact contact = new Contact();
        CheckUpdate checkUpdate = new CheckUpdate();
        public AboutUs()
        {
            InitializeComponent();
            lblVersion.Text = $"Version {Common.AppVersion}";
        }

        private void RadBtnOnlineSupport_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Common.customerSupportLink);
        }

        private void RadBtnPrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first is required: adding an element that is already a child of the grid
            // would throw.
            AboutUsGrid.Children.Clear();
            AboutUsGrid.Children.Add(privacy);
        }

        private void RadBtnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            AboutUsGrid.Children.Clear();
            AboutUsGrid.Children.Add(checkUpdate);
        }

        private void RadBtnContactUs_Click(object sender, RoutedEventArgs e)
        {
            AboutUsGrid.Children.Clear();
            AboutUsGrid.Children.Add(contact);
        }
    }
}
