/*
 * Shows the signed-in user's profile and lets the user edit the email and password, delete the
 * account, log out, list and remove registered devices, and open package purchase. The constructor
 * fetches the profile through Common and fills the labels. The email, password, delete and device
 * actions call Common API methods and show Common.Message in lblProfileMessage. The devices list
 * works as a toggle driven by a static flag: one click fetches and builds the rows, the next hides
 * them. Logout posts over HttpClient and then swaps the Home window for a new Login window.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace BRANOBEX.Views
{
    /// <summary>
    /// Interaction logic for UserProfile.xaml
    /// </summary>
    public partial class UserProfile : UserControl
    {
        /// <summary>
        /// Static, so all instances share it. True means the next devices click fetches and shows
        /// the list; false means the next click hides it.
        /// </summary>
        static bool ShowDevicesList = true;
        /// <summary>
        /// Used for the device name and system type text in each device row; line_color fills the
        /// separator between rows.
        /// </summary>
        Color title_color = Color.FromRgb(94, 53, 54);
        Color body_color = Color.FromRgb(125, 125, 125);
        Color line_color = Color.FromRgb(0xF4, 0xF4, 0xF4);
        public UserProfile()
        {
            // Reset here because an earlier instance may have left the shared flag false with its
            // list open, and a new view should open the list on its first click.
            ShowDevicesList = true;
            InitializeComponent();

            // If the request returns null, the labels keep whatever the XAML gives them.
            UserProfileObj userProfile = Common.Request_UserProfile_API();

            if (userProfile != null)
            {
                Bind_UserProfile(userProfile);
            }
        }
        private void Bind_UserProfile(UserProfileObj userProfile)
        {
            // The package is only read in the non-VIP branch. A null package leaves the package
            // name empty.
            PackageObj package = userProfile.package;
            txtUserId.Text = "ID : " + Common.UserAccountId;
            txtUserName.Text = Common.UserName;
            // Both edit fields start blank rather than showing the current values.
            txtEmail.Text = "";
            txtPassword.Password = "";
            if (Common.IsVIP)
            {
                lblPackageName.Content = "VIP";
            }
            else
            {
                lblPackageName.Content = package?.name;
            }
            // Example: 125 minutes gives TotalHours 2.083, so hr is 2 and Minutes is 5, shown as
            // "2 hr: 5 min". Hours are not capped at 24, so 1500 minutes shows "25 hr: 0 min".
            int minutes = userProfile.remainingTime;
            TimeSpan time = TimeSpan.FromMinutes(minutes);
           // 还剩X 小时：分钟 (XX可以等于0)
            int hr = (int)time.TotalHours;
            int min = time.Minutes;
            lblRemainingtime.Content = hr.ToString() + " hr: " + min.ToString() + " min";
            
        }

        private void editemailBtn_Click(object sender, RoutedEventArgs e)
        {
            EmailBtnPanel.Visibility = Visibility.Visible;
        }

        private void editpasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            PasswordBtnPanel.Visibility = Visibility.Visible;
        }

        private void BtnCancelPassword_Click(object sender, RoutedEventArgs e)
        {
            PasswordBtnPanel.Visibility = Visibility.Hidden;
            txtPassword.Password = "";
        }

        private void BtnUpdatePassword_Click(object sender, RoutedEventArgs e)
        {
            // The message, hidden panel and cleared field are the same whether or not the change
            // succeeded; Common.Message carries the outcome.
            bool isPasswordChanged = Common.Request_ChangePassword_API(txtPassword.Password);
            lblProfileMessage.Visibility = Visibility.Visible;
            lblProfileMessage.Text = Common.Message;
            PasswordBtnPanel.Visibility = Visibility.Hidden;
            txtPassword.Password = "";
        }

        private void BtnCancelEmail_Click(object sender, RoutedEventArgs e)
        {
            EmailBtnPanel.Visibility = Visibility.Hidden;
            txtEmail.Text = "";
        }

        private void BtnUpdateEmail_Click(object sender, RoutedEventArgs e)
        {
             bool isEmailChanged = Common.Request_ChangeEmail_API(txtEmail.Text);
            lblProfileMessage.Visibility = Visibility.Visible;
            lblProfileMessage.Text = Common.Message;
            EmailBtnPanel.Visibility = Visibility.Hidden;
            txtEmail.Text = "";
        }

        private void BtnDeleteAccount_Click(object sender, RoutedEventArgs e)
        {
            // On failure nothing is shown here.
            bool isDelete = Common.Request_DeleteAccount_API();
            if(isDelete)
            {
                lblProfileMessage.Visibility = Visibility.Visible;
                lblProfileMessage.Text = Common.Message;
                Common.SuccessNotification(Common.Message);
            }
           
        }

        private void BtnLogOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // On success Request_LogOut has already closed Home and shown Login, so only a
                // failure needs a message here.
                bool isSuccess = Request_LogOut();
                if (!isSuccess)
                {
                    lblProfileMessage.Visibility = Visibility.Visible;
                    lblProfileMessage.Text = Common.Message;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the log file and not shown in the label.
                Common.Message = ex.Message;
                Common.Write_LogFile(Common.Message);
            }
        }

        private void timeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passes null event args, which the target handler never reads.
            timeImgBtn_MouseDown(sender, null);
        }

        private void packageBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike PackageImgBtn_MouseDown, this path leaves Common.back_to_profile unchanged.
            PurchasePackage purchaseUserControl = new PurchasePackage();
            UserProfileGrid.Children.Clear();
            UserProfileGrid.Children.Add(purchaseUserControl);
        }

        private void deviceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the devices panel in the same way as clicking the devices image.
            GoToDevicesBtn_MouseDown(sender, null);
        }

        private bool Request_LogOut()
        {
            bool isSuccess = false;
            // The endpoint is built by plain string concatenation, so the parts must already carry
            // any needed slashes.
            string API_URL = Common.API_SERVER + Common.API_BASE + Common.logout;
            //request body
            UserObj userobj = new UserObj();
            // The logout body names this machine by its processor ID from Common.GetProcessorID.
            userobj.deviceId = Common.GetProcessorID();
            string jsonStr = JsonConvert.SerializeObject(userobj);

            // A new client is built on every logout call.
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(API_URL);
            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Common.accessToken);

            if (jsonStr != null)
            {
                try
                {
                    // Parses the serialized body; a parse failure throws and lands in the catch
                    // below.
                    JToken jToken = JToken.Parse(jsonStr);
                    content = new StringContent(jsonStr, Encoding.UTF8, "application/json");
                    // The access key and language go on the content headers, so they travel only
                    // with this request's body.
                    content.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);

                    content.Headers.Add("Content-Language", Common.Language);
                    // Result blocks the UI thread until the server answers.
                    response = client.PostAsync(API_URL, content).Result;
                    string rawString = response.Content.ReadAsStringAsync().Result;
                    // A response body that is not JSON throws here and is reported through
                    // Common.Message in the catch.
                    JToken postrawString = JToken.Parse(rawString);

                    ResponseObj responseObj = JsonConvert.DeserializeObject<ResponseObj>(postrawString.ToString());
                    // The order matters here. The VPN is dropped while the token and fields are
                    // still set, then Login is created before the Home window is closed, so the
                    // application does not shut down with its last window. Session fields are
                    // reset last, after the new window exists.
                    if (responseObj.success == true)
                    {
                        if (!Common.IsVPNDisconnected)
                        {
                            Common.Disconnect_OpenVpnServer();
                        }

                        Login login = new Login();
                        // Closes only the first window titled "Home"; if there is none, nothing is
                        // closed and Login is still shown.
                        foreach (Window item in Application.Current.Windows)
                        {
                            if (item.Title == "Home")
                            {
                                item.Close();
                                break;
                            }
                        }
                        login.Activate();
                        login.Show();

                        Common.ResetFields_ForLogout();
                        isSuccess = true;

                    }
                    else
                    {
                        // If message is null, ToString throws, and the catch stores that
                        // exception's text instead.
                        Common.Message = responseObj.message.ToString();
                        isSuccess = false;
                    }
                    return isSuccess;
                }
                catch (Exception ex)
                {
                    // Any failure in building, sending or reading the request returns false with
                    // the exception text in Common.Message.
                    Common.Message = ex.Message;
                    isSuccess = false;
                    return isSuccess;
                }
            }
            else return isSuccess;
        }

        private void GoToDevicesBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Example: on the first click the flag is true, so the list is fetched and shown and
            // the flag becomes false. The second click hides the panel and sets the flag back to
            // true.
            if(ShowDevicesList) {
                List<DeviceObj> devicesList = Common.Request_GetCurrentDevices_API();
                // A null list leaves the flag true, so the next click tries the request again.
                if (devicesList != null)
                {
                    ShowDevicesList = false;
                    // Existing rows are cleared first so that repeated opens do not stack
                    // duplicate rows.
                    DevicePanel.Children.Clear();
                    Bind_CurrentDevicesList(devicesList);
                    ShowDevicePanel.Visibility = Visibility.Visible;
                }
                else
                {
                    ShowDevicePanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                ShowDevicePanel.Visibility = Visibility.Collapsed;
                // Closing the list also hides any message left from a device removal.
                lblProfileMessage.Visibility = Visibility.Collapsed;
                ShowDevicesList = true;
            }
           
        }
        /// <summary>
        /// Each device becomes one vertical stack: a row holding the name and a remove icon, then
        /// the system type, then a separator line unless the device is last.
        /// </summary>
        private void Bind_CurrentDevicesList(List<DeviceObj> devicesList)
        {
            int iCount = 0;

            foreach (DeviceObj deviceObj in devicesList)
            {
                //display as the one row per each
                //stack panel with one col , horizontal
                StackPanel ListStackPanel = new StackPanel();
                ListStackPanel.Orientation = Orientation.Vertical;

                StackPanel rowStackPanel = new StackPanel();
                rowStackPanel.Orientation = Orientation.Horizontal;
                //text block for device Name
                TextBlock deviceName_txt = new TextBlock();
                deviceName_txt.Text = "ID : " + deviceObj.deviceName;
                deviceName_txt.Margin = new Thickness(20, 10, 0, 0);
                deviceName_txt.Foreground = new SolidColorBrush(title_color);
                deviceName_txt.FontSize = 12;
                deviceName_txt.Width = 230;
                deviceName_txt.FontWeight = FontWeights.Bold;

                //text block for System Type like list
                TextBlock systemType_txt = new TextBlock();
                string systemText = "";
                // Type 3 is shown as Window and 1 as Android; any other value, including unknown
                // ones, is shown as iOS.
                if (deviceObj.deviceType == 3)
                {
                    systemText = "Window";
                }
                else if (deviceObj.deviceType == 1)
                {
                    systemText = "Android";
                }
                else
                {
                    systemText = "iOS";
                }
                systemType_txt.Text = "System Type : " + systemText;
                systemType_txt.Margin = new Thickness(20, 0, 0, 0);
                systemType_txt.Foreground = new SolidColorBrush(title_color);
                systemType_txt.FontSize = 12;
                systemType_txt.Width = 230;
                systemType_txt.FontWeight = FontWeights.Bold;

                //removeBtn
                Image removeBtn = new Image();
                // A relative URI resolved against the application's resources.
                removeBtn.Source = new BitmapImage(new Uri("/Images/close.png",UriKind.Relative));
                removeBtn.Height = 20;
                removeBtn.Width = 20;
                removeBtn.Margin = new Thickness(10, 20, 0, 0);
                removeBtn.Cursor = Cursors.Hand;
                // The handler captures this iteration's deviceObj, so each icon removes its own
                // device.
                removeBtn.MouseDown += (sender, args) =>
                {
                    MessageBoxResult result = MessageBox.Show("Are you sure want to remove this selected device?", "Remove Confirmation", MessageBoxButton.YesNo);
                    if(result == MessageBoxResult.Yes)
                    {
                        //device id as returned by the api
                        var removeDeviceId = deviceObj.deviceId;
                        // An empty or null id ends the handler with no request and no message.
                        if (!string.IsNullOrEmpty(removeDeviceId))
                        {
                            bool isDevicesRemoved = Common.Request_RemoveDevice_API(removeDeviceId);
                            if(isDevicesRemoved)
                            {
                                lblProfileMessage.Visibility = Visibility.Visible;
                                lblProfileMessage.Text = Common.Message;
                                // A successful removal rebuilds the list from the server instead
                                // of deleting only this row.
                                Refresh_CurrentDevicesList();
                            }
                            else
                            {
                                lblProfileMessage.Visibility = Visibility.Visible;
                                lblProfileMessage.Text = Common.Message;
                                Common.ErrorNotification(Common.Message);
                            }
                        }
                    }
                    
                };


                rowStackPanel.Children.Add(deviceName_txt);
                rowStackPanel.Children.Add(removeBtn);
                ListStackPanel.Children.Add(rowStackPanel);
                ListStackPanel.Children.Add(systemType_txt);
                iCount++;
                // Example with 3 devices: iCount reaches 1 and 2 and a separator is added each
                // time; at 3 it equals Count and no separator follows the last device.
                if(iCount < devicesList.Count)
                {
                    Rectangle rectangle = new Rectangle();
                    rectangle.HorizontalAlignment = HorizontalAlignment.Stretch;
                    rectangle.Fill = new SolidColorBrush(line_color);
                    rectangle.Height = 2;
                    rectangle.Margin = new Thickness(20, 10, 20, 0);
                    ListStackPanel.Children.Add(rectangle);
                }
               

                //add to DevicePanel
                DevicePanel.Children.Add(ListStackPanel);

            }

        }
        /// <summary>
        /// Repeats the fetch branch of GoToDevicesBtn_MouseDown but leaves ShowDevicesList
        /// untouched, so it stays false and the next toggle click hides the list.
        /// </summary>
        private void Refresh_CurrentDevicesList()
        {
            List<DeviceObj> devicesList = Common.Request_GetCurrentDevices_API();
                if (devicesList != null)
            {
                DevicePanel.Children.Clear();
                Bind_CurrentDevicesList(devicesList);
                ShowDevicePanel.Visibility = Visibility.Visible;
            }
            else
            {
                ShowDevicePanel.Visibility = Visibility.Collapsed;
            }
           
        }

        private void PackageImgBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is set before the purchase control is built.
            Common.back_to_profile = "yes";
            PurchasePackage purchaseUserControl = new PurchasePackage();
            // Clearing the grid removes the profile content, and the purchase control takes its
            // place.
            UserProfileGrid.Children.Clear();
            UserProfileGrid.Children.Add(purchaseUserControl);
        }

        private void timeImgBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Repeats PackageImgBtn_MouseDown exactly, so the time and package images lead to the
            // same purchase view.
            Common.back_to_profile = "yes";
            PurchasePackage purchaseUserControl = new PurchasePackage();
            UserProfileGrid.Children.Clear();
            UserProfileGrid.Children.Add(purchaseUserControl);
        }
    }
}
