/*
 * Builds the VPN connect screen. The constructor pulls the user profile and home data through
 * Common, then fills in the subscription line and the refer-code button. It sets the status image
 * and labels from Common's VPN flags and builds a row of recently used servers. The main connect
 * button and each recent-server radio button both start work, show a tiny minimized modal window
 * to keep the dispatcher pumping while waiting, and then redraw the status from
 * Common.IsVPNConnected. Common.IsVPNDisconnected is the shared state that tells the next button
 * click whether to connect or disconnect, so every path that changes the status labels also sets
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Shapes;
using BRANOBEX.Models;
using BRANOBEX.Utilities;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for ConnectServer.xaml
    /// </summary>
    public partial class ConnectServer : UserControl
    {
        /// <summary>
        /// Fill for the selected recent-server radio button, applied both when it starts checked at
        /// build time and when the user checks it.
        /// </summary>
        private Color solmeren_redcolor = Color.FromRgb(198, 41, 34);
        /// <summary>
        /// Default fill for recent-server radio buttons, restored by their Unchecked handler.
        /// </summary>
        private Color solmeren_whitecolor = Color.FromRgb(255, 255, 255);
        /// <summary>
        /// Fill of the thin divider rectangle drawn between recent-server entries.
        /// </summary>
        private Color line_color = Color.FromRgb(244, 244, 244);

        /// <summary>
        /// All of this work runs synchronously on the UI thread during construction, so the API
        /// calls below block until they return.
        /// </summary>
        public ConnectServer()
        {
            InitializeComponent();

            /*Check IsReferCode*/
            // The whole screen is populated only when a profile comes back. Otherwise all controls
            // keep their XAML defaults.
            UserProfileObj userProfile = Common.Request_UserProfile_API();
            if (userProfile != null)
            {
                // Home data is used only for the refer-code button; when it is null the button
                // keeps its XAML visibility.
                HomeObj homeDetail = Common.Request_Home_API();
                if (homeDetail != null)
                {
                   ShowOrHideReferCode(homeDetail);
                }

                /*Bind Prepaid Package*/
                if (userProfile != null)
                    Bind_Subscription(userProfile);

                // The labels follow Common.IsVPNConnected only when a VPN service is already
                // running; otherwise the screen always starts in the unprotected state, whatever
                // that flag says.
                if (Common.Check_AlreadyRunning_VPNService())
                {
                    if (Common.IsVPNConnected)
                    {
                        VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_connected_btn.png", UriKind.Relative));
                        lblUnProtected.Visibility = Visibility.Hidden;
                        lblProtected.Visibility = Visibility.Visible;
                        lblDisConnecting.Visibility = Visibility.Hidden;
                        lblFailed.Visibility = Visibility.Hidden;
                        lblConnecting.Visibility = Visibility.Hidden;
                        // Cleared here so the first click of the connect button takes the
                        // disconnect path.
                        Common.IsVPNDisconnected = false;
                    }
                    else
                    {
                        VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_disconnected_btn.png", UriKind.Relative));
                        lblUnProtected.Visibility = Visibility.Visible;
                        lblProtected.Visibility = Visibility.Hidden;
                        lblDisConnecting.Visibility = Visibility.Hidden;
                        lblFailed.Visibility = Visibility.Hidden;
                        lblConnecting.Visibility = Visibility.Hidden;
                        // Set so the first click of the connect button takes the connect path.
                        Common.IsVPNDisconnected = true;
                    }
                }
                else
                {
                    VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_disconnected_btn.png", UriKind.Relative));
                    lblUnProtected.Visibility = Visibility.Visible;
                    lblProtected.Visibility = Visibility.Hidden;
                    lblDisConnecting.Visibility = Visibility.Hidden;
                    lblFailed.Visibility = Visibility.Hidden;
                    lblConnecting.Visibility = Visibility.Hidden;
                    Common.IsVPNDisconnected = true;
                }

                // An empty history hides both the heading and the panel; a non-empty one makes
                // them visible and adds the server row.
                List<RecentServerListObj> serverList = Common.Request_Connected_ServerHistory();
                if (serverList.Count > 0)
                {
                    lblRecently.Visibility = Visibility.Visible;
                    RecentRegionlistStackPanel.Visibility = Visibility.Visible;
                    Bind_RecentServerList(serverList);
                }
                else
                {
                    lblRecently.Visibility = Visibility.Hidden;
                    RecentRegionlistStackPanel.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The add-refer-code button is shown only while the home data reports isReferCode as
        /// false, and hidden once it is true.
        /// </summary>
        private void ShowOrHideReferCode(HomeObj homeObj)
        {
            if (!homeObj.isReferCode)
            {
                BtnAddReferCode.Visibility = Visibility.Visible;
            }
            else
            {
                BtnAddReferCode.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Fills the subscription labels. VIP users get a fixed message and no remaining-time
        /// display; everyone else sees the package name and the remaining time split into days,
        /// hours and minutes.
        /// </summary>
        private void Bind_Subscription(UserProfileObj userProfile)
        {
            PackageObj package = userProfile.package;

            /*Check IsViP*/
            if (Common.IsVIP)
            {
                lblSubscriptionDescr.Content = "You are VIP user";
                lblTime.Visibility = Visibility.Hidden;
            }
            else
            {
                // The package name is read only for non-VIP users. A null package leaves it empty.
                lblSubscriptionDescr.Content = package?.name + "  |";
                /*Convert remaining time from minutes*/
                int minute_Count = 0;

                // remainingTime is treated as a count of minutes.
                int remainingTimeInMinutes = userProfile.remainingTime;

                // Convert minutes to hours and days
                TimeSpan time = TimeSpan.FromMinutes(remainingTimeInMinutes);
                // Whole days come from truncating TotalDays, while Hours and Minutes are the 0–23
                // and 0–59 components, so the three parts add back up to the total. For example,
                // 1565 minutes gives 1 day, 2 hr, 5 min (1440 + 120 + 5).
                int days = (int)time.TotalDays;
                int hours = time.Hours;

                // Once a day or hour part exists, only the leftover minutes are shown. Below one
                // hour the raw minute count is used, which for 0 to 59 minutes equals time.Minutes
                // anyway, so 45 shows as "0 day : 0 hr : 45 min".
                if (hours > 0 || days > 0)
                {
                    minute_Count = time.Minutes;
                }
                else
                {
                    minute_Count = remainingTimeInMinutes;
                }

                lblRemainingtime.Content = days.ToString() + " day : " + hours.ToString() + " hr : " + minute_Count.ToString() + " min";
            }
        }

        /// <summary>
        /// Builds one horizontal strip of recent servers and appends it to RecentRegionStackPanel.
        /// Each entry is a flag image, a radio button labelled with the server name and, for all
        /// but the last entry, a divider. Checking a radio button connects to that server by its
        /// slug.
        /// </summary>
        private void Bind_RecentServerList(List<RecentServerListObj> serverList)
        {
            try
            {
                // Declared once outside the loop, so every entry's handler writes and reads this
                // same variable; each handler sets it just before using it.
                var selected_slug = "";

                // Created once for all entries; its orientation is set inside the loop, which
                // repeats harmlessly.
                StackPanel horStackPanel = new StackPanel();

                int count = 0;
                foreach (RecentServerListObj serverDetailObj in serverList)
                {
                    StackPanel serverStackPanel = new StackPanel();

                    RadioButton serverRadioButton = new RadioButton
                    {
                        Content = serverDetailObj.serverName
                    };
                    serverRadioButton.Height = 40;
                    serverRadioButton.Margin = new Thickness(5, 25, 0, 0);
                    serverRadioButton.Cursor = Cursors.Hand;
                    serverRadioButton.Background = new SolidColorBrush(solmeren_whitecolor);
                    serverRadioButton.BorderThickness = new Thickness(0);
                    // A shared group name makes the buttons mutually exclusive, so checking one
                    // raises Unchecked on the one checked before.
                    serverRadioButton.GroupName = "RecentRegion";
                    // Right-to-left flow mirrors the radio button, putting its circle after the
                    // server name.
                    serverRadioButton.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                    // The current region is marked before the Checked handler is attached, so this
                    // pre-selection does not start a connection while the list is built.
                    if (Common.connected_region == serverDetailObj.serverName)
                    {
                        serverRadioButton.IsChecked = true;
                        serverRadioButton.Background = new SolidColorBrush(solmeren_redcolor);
                    }

                    // Runs on the UI thread when the user picks a server. It shows the connecting
                    // state, runs the connect call on a worker thread, waits in a modal dialog
                    // until that work ends, then draws the connected or failed state.
                    serverRadioButton.Checked += (sender, args) =>
                    {
                        serverRadioButton.Cursor = Cursors.Wait;
                        serverRadioButton.Background = new SolidColorBrush(solmeren_redcolor);
                        serverRadioButton.Foreground = new SolidColorBrush(solmeren_redcolor);

                        // The main button is disabled for the duration, so a second connect or
                        // disconnect cannot start while this one is in progress.
                        this.BtnConnectVPN.IsEnabled = false;
                        this.lblUnProtected.Visibility = Visibility.Hidden;
                        this.lblProtected.Visibility = Visibility.Hidden;
                        this.lblDisConnecting.Visibility = Visibility.Hidden;
                        this.lblFailed.Visibility = Visibility.Hidden;
                        this.lblConnecting.Visibility = Visibility.Visible;
                        this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_open_btn.png", UriKind.Relative));

                        // A borderless, minimized 1x1 window that is not meant to be seen. Its
                        // ShowDialog call below keeps the dispatcher running, so the UI stays
                        // responsive while this handler waits for the background task.
                        Window window = new Window
                        {
                            WindowStyle = WindowStyle.None,
                            ResizeMode = ResizeMode.NoResize,
                            WindowState = WindowState.Minimized,
                        };
                        window.Width = 1;
                        window.Height = 1;

                        // The connect work runs on the thread pool. The continuation is scheduled
                        // on the UI synchronization context captured here, because the window can
                        // only be closed from the thread that created it. With
                        // TaskContinuationOptions.None the window is closed whether the task
                        // finished or threw.
                        Task.Run(() =>
                        {
                            selected_slug = serverDetailObj.slug.ToString();

                            // VIP users connect directly, without the server check that other
                            // users must pass first.
                            if (Common.IsVIP)
                            {
                                Common.Connect_ServerBySlug(selected_slug);

                                // If the connection is completed, update the connected_region variable.
                                if (Common.IsVPNConnected)
                                {
                                    Common.connected_region = serverDetailObj.serverName;
                                }
                            }
                            else
                            {
                                /*check can connect BRANOBEX Server*/
                                bool chk_connect_server = Common.Can_Connect_BRANOBEXServer();
                                // When the check refuses, no connect attempt is made; the flag is
                                // set to disconnected and Common.Message is shown as an error.
                                if (chk_connect_server)
                                {
                                    Common.Connect_ServerBySlug(selected_slug);

                                    // If the connection is completed, update the connected_region variable.
                                    if (Common.IsVPNConnected)
                                    {
                                        Common.connected_region = serverDetailObj.serverName;
                                    }
                                }
                                else
                                {
                                    Common.IsVPNDisconnected = true;
                                    Common.ErrorNotification(Common.Message);
                                }
                            }

                            // Sleep for 1 second
                            System.Threading.Thread.Sleep(1000);
                        }).ContinueWith(task => window.Close(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                        // Blocks here until the continuation closes the window, which takes at
                        // least one second because of the sleep in the task.
                        window.ShowDialog();

                        // The outcome is read from Common.IsVPNConnected as the connect call left
                        // it. Anything other than connected, including a refused server check, is
                        // drawn as failed.
                        if (Common.IsVPNConnected)
                        {
                            this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_connected_btn.png", UriKind.Relative));
                            this.lblUnProtected.Visibility = Visibility.Hidden;
                            this.lblProtected.Visibility = Visibility.Visible;
                            this.lblDisConnecting.Visibility = Visibility.Hidden;
                            this.lblFailed.Visibility = Visibility.Hidden;
                            this.lblConnecting.Visibility = Visibility.Hidden;
                            Common.IsVPNDisconnected = false;
                        }
                        else
                        {
                            this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_failed_btn.png", UriKind.Relative));
                            this.lblUnProtected.Visibility = Visibility.Hidden;
                            this.lblProtected.Visibility = Visibility.Hidden;
                            this.lblDisConnecting.Visibility = Visibility.Hidden;
                            this.lblFailed.Visibility = Visibility.Visible;
                            this.lblConnecting.Visibility = Visibility.Hidden;
                            Common.IsVPNDisconnected = true;

                            /* show Connect Timeout */
                            Common.ErrorNotification(Common.Message);
                        }

                        this.BtnConnectVPN.IsEnabled = true;
                        serverRadioButton.Cursor = Cursors.Hand;
                    };

                    // Raised when another entry in the group is checked. Only the background is
                    // reset, so the red foreground set on check remains.
                    serverRadioButton.Unchecked += (sender, args) =>
                    {
                        serverRadioButton.Background = new SolidColorBrush(solmeren_whitecolor);
                    };

                    horStackPanel.Orientation = Orientation.Horizontal;
                    serverStackPanel.Orientation = Orientation.Horizontal;
                    Image flagImage = new Image();
                    // An empty, relative or malformed flag URL leaves this row without a flag.
                    if (Uri.TryCreate(serverDetailObj.flag, UriKind.Absolute, out Uri flagUri))
                        flagImage.Source = new BitmapImage(flagUri);
                    flagImage.Margin = new Thickness(0, 5, 10, 0);
                    flagImage.Width = 45;
                    flagImage.Height = 45;

                    serverStackPanel.Children.Add(flagImage);
                    serverStackPanel.Children.Add(serverRadioButton);
                    count = count + 1;
                    // count is 1-based after the increment, so a divider follows every entry
                    // except the last; three servers give two dividers.
                    if (count < serverList.Count)
                    {
                        Rectangle rt = new Rectangle();
                        rt.Fill = new SolidColorBrush(line_color);
                        rt.Height = 40;
                        rt.Width = 4;
                        rt.Margin = new Thickness(5, 8, 10, 0);
                        serverStackPanel.Children.Add(rt);
                    }
                    horStackPanel.Children.Add(serverStackPanel);
                }

                // The strip is attached only after every entry is built, so an exception part-way
                // through leaves the panel with no new entries.
                RecentRegionStackPanel.Children.Add(horStackPanel);
            }
            catch (Exception ex)
            {
                // The exception message is stored in Common.Message as well as written to the log
                // file.
                Common.Message = ex.Message;
                Common.Write_LogFile(Common.Message);
            }
        }

        /// <summary>
        /// Toggles the VPN. Common.IsVPNDisconnected decides between connecting to a random server
        /// and disconnecting. The button stays disabled until the whole sequence ends.
        /// </summary>
        private void BtnConnectVPN_Click(object sender, RoutedEventArgs e)
        {
            this.BtnConnectVPN.IsEnabled = false;

            // The label shown matches the action about to be taken: connecting when currently
            // disconnected, disconnecting otherwise.
            if (Common.IsVPNDisconnected)
            {
                this.lblUnProtected.Visibility = Visibility.Hidden;
                this.lblProtected.Visibility = Visibility.Hidden;
                this.lblDisConnecting.Visibility = Visibility.Hidden;
                this.lblFailed.Visibility = Visibility.Hidden;
                this.lblConnecting.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblDisConnecting.Visibility = Visibility.Visible;
                this.lblUnProtected.Visibility = Visibility.Hidden;
                this.lblProtected.Visibility = Visibility.Hidden;
                this.lblConnecting.Visibility = Visibility.Hidden;
                this.lblFailed.Visibility = Visibility.Hidden;
            }
            this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_open_btn.png", UriKind.Relative));

            // The same tiny modal window as in the recent-server handler, but here the task only
            // sleeps. The one-second nested dispatcher loop lets the new label and image render
            // before the blocking calls below.
            Window window = new Window
            {
                WindowStyle = WindowStyle.None,
                WindowState = WindowState.Minimized,
                Content = new TextBlock { Text = "" }
            };
            window.Width = 1;
            window.Height = 1;

            Task.Run(() =>
            {
                // Sleep for 1 second
                System.Threading.Thread.Sleep(1000);

            }).ContinueWith(task => window.Close(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            // Returns after about one second, when the continuation closes the window.
            window.ShowDialog();

            // Unlike the recent-server handler, the connect and disconnect calls below run
            // synchronously on the UI thread, so the screen does not update until they return.
            if (Common.IsVPNDisconnected)
            {
                // VIP users skip the server check and connect to a random server directly.
                if (Common.IsVIP)
                {
                    /*Get Random Server And Connect */
                    Common.Connect_ServerByRandom();
                    if (Common.IsVPNConnected)
                    {
                        this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_connected_btn.png", UriKind.Relative));
                        this.lblUnProtected.Visibility = Visibility.Hidden;
                        this.lblProtected.Visibility = Visibility.Visible;
                        this.lblDisConnecting.Visibility = Visibility.Hidden;
                        this.lblFailed.Visibility = Visibility.Hidden;
                        this.lblConnecting.Visibility = Visibility.Hidden;
                        Common.IsVPNDisconnected = false;
                    }
                    else
                    {
                        this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_failed_btn.png", UriKind.Relative));
                        this.lblUnProtected.Visibility = Visibility.Hidden;
                        this.lblProtected.Visibility = Visibility.Hidden;
                        this.lblDisConnecting.Visibility = Visibility.Hidden;
                        this.lblFailed.Visibility = Visibility.Visible;
                        this.lblConnecting.Visibility = Visibility.Hidden;
                        Common.IsVPNDisconnected = true;

                        /* show Connect Timeout */
                        Common.ErrorNotification(Common.Message);
                    }
                }
                else
                {
                    /*check can connect BRANOBEX Server*/
                    bool chk_connect_server = Common.Can_Connect_BRANOBEXServer();
                    // Non-VIP users connect only when Can_Connect_BRANOBEXServer agrees; otherwise
                    // the failed state is drawn and Common.Message is shown.
                    if (chk_connect_server)
                    {
                        /*Get Random Server And Connect */
                        Common.Connect_ServerByRandom();
                        if (Common.IsVPNConnected)
                        {
                            this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_connected_btn.png", UriKind.Relative));
                            this.lblUnProtected.Visibility = Visibility.Hidden;
                            this.lblProtected.Visibility = Visibility.Visible;
                            this.lblDisConnecting.Visibility = Visibility.Hidden;
                            this.lblFailed.Visibility = Visibility.Hidden;
                            this.lblConnecting.Visibility = Visibility.Hidden;
                            Common.IsVPNDisconnected = false;
                        }
                        else
                        {
                            this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_failed_btn.png", UriKind.Relative));
                            this.lblUnProtected.Visibility = Visibility.Hidden;
                            this.lblProtected.Visibility = Visibility.Hidden;
                            this.lblDisConnecting.Visibility = Visibility.Hidden;
                            this.lblFailed.Visibility = Visibility.Visible;
                            this.lblConnecting.Visibility = Visibility.Hidden;
                            Common.IsVPNDisconnected = true;

                            /* show Connect Timeout */
                            Common.ErrorNotification(Common.Message);
                        }
                    }
                    else
                    {
                        this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_failed_btn.png", UriKind.Relative));
                        this.lblUnProtected.Visibility = Visibility.Hidden;
                        this.lblProtected.Visibility = Visibility.Hidden;
                        this.lblDisConnecting.Visibility = Visibility.Hidden;
                        this.lblFailed.Visibility = Visibility.Visible;
                        this.lblConnecting.Visibility = Visibility.Hidden;
                        Common.IsVPNDisconnected = true;

                        /* show Check Subscription */
                        Common.ErrorNotification(Common.Message);
                    }
                }
            }
            else
            {
                // The disconnect result is not checked. The screen is always redrawn as
                // unprotected and the flag is set, so the next click connects.
                Common.Disconnect_OpenVpnServer();
                this.VPNStatusImage.Source = new BitmapImage(new Uri("/Images/vpn_disconnected_btn.png", UriKind.Relative));
                this.lblUnProtected.Visibility = Visibility.Visible;
                this.lblProtected.Visibility = Visibility.Hidden;
                this.lblDisConnecting.Visibility = Visibility.Hidden;
                this.lblFailed.Visibility = Visibility.Hidden;
                this.lblConnecting.Visibility = Visibility.Hidden;
                Common.IsVPNDisconnected = true;
            }
            // Re-enabled on every path through the method.
            this.BtnConnectVPN.IsEnabled = true;
        }

        /// <summary>
        /// Opens the share window modally; this handler waits until that window is closed.
        /// </summary>
        private void BtnShare_Click(object sender, RoutedEventArgs e)
        {
            ShareFriend shareFriendWindow = new ShareFriend();
            shareFriendWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the refer-code window modally. The refer-code button's visibility is set only in
        /// the constructor, so it is not refreshed when this window closes.
        /// </summary>
        private void BtnAddReferCode_Click(object sender, RoutedEventArgs e)
        {
            AddReferCode addReferCodeWindow = new AddReferCode();
            addReferCodeWindow.ShowDialog();
        }
    }
}
