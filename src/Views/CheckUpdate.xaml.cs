/*
 * Tells the user whether a newer app version is available. The constructor asks
 * Common.Request_CheckAppVersion_API for the server's version and, when it gets one, compares it
 * with Common.AppVersion to show either the update panel or the up-to-date panel. The back button
 * swaps the grid's content for an AboutUs view, and the update button starts a process for the
 * download address.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Version = System.Version;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for CheckUpdate.xaml
    /// </summary>
    public partial class CheckUpdate : UserControl
    {
        public CheckUpdate()
        {
            InitializeComponent();

            //Request Check App Version
            var appVersion = Common.Request_CheckAppVersion_API();

            // When the request returns null, neither panel's visibility is changed.
            if (appVersion != null)
            {
                Bind_CheckUpdateUIControls(appVersion);
            }
        }

        #region Function
        private void Bind_CheckUpdateUIControls(AppVersionObj appVersion)
        {
            string localAppVersion = Common.AppVersion;
            string serverAppVersion = appVersion.versionName;

            // System.Version needs dotted numeric text with two to four parts; text in any other
            // form makes the constructor throw.
            Version localVersion = new Version(localAppVersion);
            Version serverVersion = new Version(serverAppVersion);

            // Parts are compared as numbers, so a server "1.10.0" is newer than a local "1.9.0",
            // and the result is positive.
            int verComparison = serverVersion.CompareTo(localVersion);

            if (verComparison > 0)
            {
                //Server Version is greater than Local Version
                checkUpdatePanel.Visibility = Visibility.Visible;
                updatedVersionPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // An equal or older server version counts as up to date.
                checkUpdatePanel.Visibility = Visibility.Collapsed;
                updatedVersionPanel.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Clears every child of CheckUpdateGrid and puts a new AboutUs view in its place.
        /// </summary>
        private void BtnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AboutUs aboutUs = new AboutUs();

            //Clear the current content from the grid
            CheckUpdateGrid.Children.Clear();

            //Add the AboutUs usercontrol to the Grid
            CheckUpdateGrid.Children.Add(aboutUs);

        }

        private void BtnUpdateVPN_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://vpn-download.example/");
        }

        #endregion
    }
}
