/*
 * Drives the main window: dragging with the left mouse button, minimizing, hiding on close,
 * highlighting the side menu, and logging out. Every menu radio button's Checked handler except
 * the profile one calls ChangeForeGroundColor, which repaints seven menu items from their current
 * IsChecked values, so the selected one shows red icons and label and the rest show white. Logout
 * posts the processor ID to the server and blocks until the reply arrives; on success it calls
 * Common.Disconnect_OpenVpnServer and Common.ResetFields_ForLogout, then closes this window and
 * opens Login, and any failure goes to Common.ErrorNotification. NegatingConverter flips the sign
 * of double values for bindings.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Net.Http;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : Window
    {
        /// <summary>
        /// Highlight color for the selected menu item's label (RGB 198, 41, 34); the white below is
        /// used for every unselected label. Both are built once per window and wrapped in a new
        /// SolidColorBrush on each repaint.
        /// </summary>
        Color solmeren_redcolor = Color.FromRgb(198, 41, 34);
        Color solmeren_whitecolor = Color.FromRgb(255, 255, 255);

        public Home()
        {
            InitializeComponent();
        }

        #region Drag Window event
        /// <summary>
        /// DragMove throws InvalidOperationException unless the left button is down, so this check
        /// keeps right or middle clicks on the window from failing.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) this.DragMove();
        }
        #endregion

        #region Side Menu Back and Foreground Clr Change Event
        /// <summary>
        /// Each Checked handler below only triggers a full repaint; WPF raises Checked when a
        /// button becomes checked, not when it is clicked again while already checked.
        /// </summary>
        private void RadBtnHome_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnSwitchRegion_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnReferFriends_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnPurchasePackage_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnInbox_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnContact_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnSupport_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
            // After repainting, hands the support URL string to Process.Start so the system opens
            // it outside the app.
            System.Diagnostics.Process.Start("https://support.example/");
        }

        private void RadBtnFavorites_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnLanguage_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnUpdate_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnPrivacy_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        private void RadBtnAbout_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }
        #endregion

        private void ImgMinimize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HomeWindow.WindowState = WindowState.Minimized;
        }

        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hides rather than closes, so the window object and its current menu state stay alive
            // and Show can bring it back unchanged.
            this.Hide();
        }

        private void RadBtnUserProfile_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void RadBtnHotWebsite_Checked(object sender, RoutedEventArgs e)
        {
            ChangeForeGroundColor();
        }

        /// <summary>
        /// Recomputes all seven tracked items from their buttons' current IsChecked values instead
        /// of touching only the changed one, so one call after any selection change leaves them
        /// consistent. IsChecked is bool?, and == true treats null the same as false. For example,
        /// after Language is selected, Home gets home.png and a white label while Language gets
        /// red_language_katakana.png and a red label. Inbox, Contact, Support, Favorites, Update,
        /// Privacy and UserProfile have no block here, so their own visuals are never changed by
        /// this method.
        /// </summary>
        private void ChangeForeGroundColor()
        {
            //Change Color of Home
            if (RadBtnHome.IsChecked == true)
            {
                this.ImgHome.Source = new BitmapImage(new Uri("/Images/red_home.png", UriKind.Relative));
                this.ImgHome01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                // Chevron size is set to 15 by 15 in both branches, so it does not change with
                // selection.
                this.ImgHome01.Width = 15;
                this.ImgHome01.Height = 15;
                this.txtHome.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgHome.Source = new BitmapImage(new Uri("/Images/home.png", UriKind.Relative));
                this.ImgHome01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgHome01.Width = 15;
                this.ImgHome01.Height = 15;
                this.txtHome.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }

            //Change Color of SwitchRegion
            if (RadBtnSwitchRegion.IsChecked == true)
            {
                this.ImgSwitchRegion.Source = new BitmapImage(new Uri("/Images/red_switch_region.png", UriKind.Relative));
                this.ImgSwitchRegion01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                this.ImgSwitchRegion01.Width = 15;
                this.ImgSwitchRegion01.Height = 15;
                this.txtSwitchRegion.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgSwitchRegion.Source = new BitmapImage(new Uri("/Images/switch_region.png", UriKind.Relative));
                this.ImgSwitchRegion01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgSwitchRegion01.Width = 15;
                this.ImgSwitchRegion01.Height = 15;
                this.txtSwitchRegion.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }

            //Change Color of ReferFriends
            if (RadBtnReferFriends.IsChecked == true)
            {
                this.ImgReferFriends.Source = new BitmapImage(new Uri("/Images/red_gift.png", UriKind.Relative));
                this.ImgReferFriends01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                this.ImgReferFriends01.Width = 15;
                this.ImgReferFriends01.Height = 15;
                this.txtReferFriends.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgReferFriends.Source = new BitmapImage(new Uri("/Images/gift.png", UriKind.Relative));
                this.ImgReferFriends01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgReferFriends01.Width = 15;
                this.ImgReferFriends01.Height = 15;
                this.txtReferFriends.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }

            //Change Color of PurchasePackage
            if (RadBtnPurchasePackage.IsChecked == true)
            {
                this.ImgPurchasePackage.Source = new BitmapImage(new Uri("/Images/red_crown.png", UriKind.Relative));
                this.ImgPurchasePackage01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                this.ImgPurchasePackage01.Width = 15;
                this.ImgPurchasePackage01.Height = 15;
                this.txtPurchasePackage.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgPurchasePackage.Source = new BitmapImage(new Uri("/Images/crown.png", UriKind.Relative));
                this.ImgPurchasePackage01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgPurchasePackage01.Width = 15;
                this.ImgPurchasePackage01.Height = 15;
                this.txtPurchasePackage.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }

            //Change Color of Language
            if (RadBtnLanguage.IsChecked == true)
            {
                this.ImgLanguage.Source = new BitmapImage(new Uri("/Images/red_language_katakana.png", UriKind.Relative));
                this.ImgLanguage01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                this.ImgLanguage01.Width = 15;
                this.ImgLanguage01.Height = 15;
                this.txtLanguage.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgLanguage.Source = new BitmapImage(new Uri("/Images/language_katakana.png", UriKind.Relative));
                this.ImgLanguage01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgLanguage01.Width = 15;
                this.ImgLanguage01.Height = 15;
                this.txtLanguage.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }

            //Change Color of AboutUs
            if (RadBtnAbout.IsChecked == true)
            {
                this.ImgAbout.Source = new BitmapImage(new Uri("/Images/red_users.png", UriKind.Relative));
                this.ImgAbout01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                this.ImgAbout01.Width = 15;
                this.ImgAbout01.Height = 15;
                this.txtAbout.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgAbout.Source = new BitmapImage(new Uri("/Images/users.png", UriKind.Relative));
                this.ImgAbout01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgAbout01.Width = 15;
                this.ImgAbout01.Height = 15;
                this.txtAbout.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }

            //Change Color of Hot Website
            if (RadBtnHotWebsite.IsChecked == true)
            {
                // Hot Website is the last block; a new menu item needs its own checked and
                // unchecked block here, or its icon and label never follow the selection.
                this.ImgHotWebsite.Source = new BitmapImage(new Uri("/Images/red_browser.png", UriKind.Relative));
                this.ImgHotWebsite01.Source = new BitmapImage(new Uri("/Images/red_chevron_right.png", UriKind.Relative));
                this.ImgHotWebsite01.Width = 15;
                this.ImgHotWebsite01.Height = 15;
                this.txtHotWebsite.Foreground = new SolidColorBrush(solmeren_redcolor);
            }
            else
            {
                this.ImgHotWebsite.Source = new BitmapImage(new Uri("/Images/browser.png", UriKind.Relative));
                this.ImgHotWebsite01.Source = new BitmapImage(new Uri("/Images/chevron_right.png", UriKind.Relative));
                this.ImgHotWebsite01.Width = 15;
                this.ImgHotWebsite01.Height = 15;
                this.txtHotWebsite.Foreground = new SolidColorBrush(solmeren_whitecolor);
            }
        }

        /// <summary>
        /// Delegates straight to Request_LogOut, which then runs synchronously on the UI thread.
        /// </summary>
        private void LogOutBtn_Click(object sender, RoutedEventArgs e)
        {
            Request_LogOut();
        }

        /// <summary>
        /// Sends the logout request and, only when the server reports success, tears down the
        /// session and swaps this window for Login. Any exception inside the try, from the network
        /// call to the window changes, is reported through the catch, so a failed logout leaves
        /// this window open and the Common session fields untouched.
        /// </summary>
        public void Request_LogOut()
        {
            // Parts are joined with plain concatenation, so any slashes between server, base path
            // and endpoint must already be in the Common values.
            string BaseUrl = Common.API_SERVER + Common.API_BASE + Common.logout;
            UserObj user_obj = new UserObj();

            // Only deviceId is set; every other UserObj member is left at its default.
            user_obj.deviceId = Common.GetProcessorID();

            string json_data = JsonConvert.SerializeObject(user_obj);

            HttpClient client = new HttpClient();
            // BaseAddress is the full endpoint and PostAsync is given the same absolute string, so
            // the request goes to BaseUrl either way.
            client.BaseAddress = new Uri(BaseUrl);

            HttpResponseMessage response = null;
            StringContent content = null;

            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            // The bearer token is read from Common.accessToken at call time, so it must still be
            // set when logout runs.
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Common.accessToken);

            if (json_data != null)
            {
                try
                {
                    // JToken.Parse throws on malformed JSON, sending the flow to the catch before
                    // any request is sent.
                    JToken jtoken = JToken.Parse(json_data);
                    content = new StringContent(json_data, System.Text.Encoding.UTF8, "application/json");
                    // These two headers are attached to the body content, so they travel with this
                    // POST only.
                    content.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Common.Language);
                    // .Result blocks the calling thread until the reply arrives, and network
                    // failures surface as an AggregateException caught below. The body is parsed
                    // whatever the HTTP status, so an error reply is judged only by its success
                    // field.
                    response = client.PostAsync(BaseUrl, content).Result;
                    var json_data_res = response.Content.ReadAsStringAsync().Result;
                    // A reply that is not JSON, such as an empty body, makes Parse throw and ends
                    // up in the catch.
                    JToken res_result = JToken.Parse(json_data_res);

                    ResponseObj response_info = JsonConvert.DeserializeObject<ResponseObj>(res_result.ToString());

                    // success is compared with true, so a missing or false value takes the error
                    // branch.
                    if (response_info.success == true)
                    {
                        // Session teardown happens before the window swap, so Login opens with the
                        // connection and Common fields already reset.
                        Common.Disconnect_OpenVpnServer();
                        Common.ResetFields_ForLogout();

                        Login login = new Login();
                        HomeWindow.Close();
                        login.Show();
                    }
                    else
                    {
                        // If the reply has no message, ToString throws NullReferenceException and
                        // the catch reports that exception's text instead.
                        Common.Message = response_info.message.ToString();
                        Common.ErrorNotification(Common.Message);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the request, parsing or the window swap lands here; the
                    // user sees its Message, nothing is retried, and this window stays open.
                    Common.Message = ex.Message;
                    Common.ErrorNotification(Common.Message);
                }
            }
        }

        /// <summary>
        /// Setting IsChecked raises Checked only when Home was not already checked, so the explicit
        /// repaint covers the case where it already was.
        /// </summary>
        private void RadBtnBack_Click(object sender, RoutedEventArgs e)
        {
            this.RadBtnHome.IsChecked = true;

            ChangeForeGroundColor();
        }
    }

    /// <summary>
    /// Value converter that negates double values; any other input, including null, is returned
    /// unchanged.
    /// </summary>
    public class NegatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // is Double matches only a boxed double: 120.0 becomes -120.0, but a boxed int 120 or
            // a float falls through unchanged.
            if (value is Double)
            {
                return -(Double)value;
            }
            return value;
        }

        /// <summary>
        /// The value is negated back, so 120.0 converted and returned is 120.0 again.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same test as Convert, so a non-double such as a string coming back from the target
            // passes through as is.
            if (value is Double)
            {
                return -(Double)value;
            }
            return value;
        }
    }
}
