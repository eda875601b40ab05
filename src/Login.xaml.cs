/*
 * Runs the sign-in and registration window, switching between a login panel and a sign-up panel in
 * place. Both requests check that the name and password are filled. They build a UserObj with this
 * machine's processor ID and device name, and POST it as JSON with an access key and a language
 * header on the body; the reply is parsed as a ResponseObj. A successful login copies the token
 * and user fields into Common's static session state, opens Home and closes this window, while
 * sign-up only shows the server's message. Failures at any step are shown in the panel's label and
 * written to the log file.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRANOBEX.Utilities;
using BRANOBEX.Views;
using System.Windows.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Win32;
using System.Web;
using Newtonsoft.Json;
using BRANOBEX.Models;
using Newtonsoft.Json.Linq;


namespace BRANOBEX
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
        }
        /// <summary>
        /// DragMove is only valid while the left button is down, so the check guards it.
        /// </summary>
        private void Login_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
        private void ImgMinimize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LoginWindow.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Hides instead of closing, so this instance and its entered text stay alive.
        /// </summary>
        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide(); 
        }
        /// <summary>
        /// Swaps panels by visibility only; the fields on the hidden panel keep their text.
        /// </summary>
        private void SignUpBtn_Click(object sender, RoutedEventArgs e)
        {
            LogInPanel.Visibility = Visibility.Hidden;
            SignUpPanel.Visibility = Visibility.Visible;
           
        }
        private void LogInBtn_Click(object sender, RoutedEventArgs e)
        {
           
            
            RequestLogIn();
        }
        private void NewLogInBtn_Click(object sender, RoutedEventArgs e)
        {
            LogInPanel.Visibility = Visibility.Visible;
            SignUpPanel.Visibility = Visibility.Hidden;
        }
        private void NewSignUpBtn_Click(object sender, RoutedEventArgs e)
        {
            
            lblLogInMessage.Visibility = Visibility.Hidden;
            RequestSignUp();
        }
        /// <summary>
        /// Both labels are hidden first so a message from an earlier attempt does not linger.
        /// Validation stops at the first empty field, so an empty user name hides any password
        /// message.
        /// </summary>
        private void RequestLogIn()
        {
            lblLogInMessage.Visibility = Visibility.Hidden;
            lblSignUpMessage.Visibility = Visibility.Hidden;
            
            if(string.IsNullOrEmpty(txtUserName.Text))
            {
                lblLogInMessage.Text = "UserName can't be null!";
                lblLogInMessage.Visibility = Visibility.Visible;
                return;
            }
            else if (string.IsNullOrEmpty(txtPassword.Password))
            {
                lblLogInMessage.Text = "Password can't be null!";
                lblLogInMessage.Visibility = Visibility.Visible;
                return;
            }
            // The parts are concatenated as they are, so they must carry their own separators.
            string requestUrl = Common.API_SERVER + Common.API_BASE + Common.login;
            
            string deviceId =  Common.GetProcessorID();  
            string deviceName = Common.GetDeviceName();
            UserObj userReg = new UserObj();
            userReg.name = txtUserName.Text;
            userReg.osType = 3;
            userReg.deviceName = deviceName;
            userReg.deviceId = deviceId;
            userReg.password=txtPassword.Password;
            var json = JsonConvert.SerializeObject(userReg);
            var http = new HttpClient();
            http.BaseAddress = new Uri(requestUrl);
            HttpResponseMessage response = null;
            StringContent postBody = null;
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (json != null)
            {
                try
                {
                    JToken reqObj = JToken.Parse(json);
                    postBody = new StringContent(json, Encoding.UTF8, "application/json");
                    // These headers sit on the content, so they go with this single request only.
                    postBody.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);
                    postBody.Headers.Add("Content-Language", Common.Language_English);
                    response = http.PostAsync(requestUrl, postBody).Result;  // Blocking call!
                    // The body is read whatever the status code; a reply that is not JSON makes
                    // JToken.Parse throw, which lands in the catch below.
                    string result = response.Content.ReadAsStringAsync().Result;
                    JToken resObj = JToken.Parse(result);
                    ResponseObj responseObj = JsonConvert.DeserializeObject<ResponseObj>(resObj.ToString());
                    // success alone is not enough: data must also be present, since its token and
                    // user are read next.
                    if (responseObj.success == true && responseObj.data != null)
                    {
                        ResponseData responseData = responseObj.data;
                        User userObj = responseData.user;
                        Common.accessToken = responseData.accessToken;
                        Common.IsAlreadyAuthenticated = true;
                        Common.IsAllowedConnection = Common.Can_Connect_BRANOBEXServer();
                        Common.UserId = userObj.id;
                        Common.UserAccountId = userObj.accountId;
                        Common.UserName = userObj.name;
                        Common.UserEmail = userObj.email;
                        // Taken from what the user typed, not from the reply.
                        Common.UserPassword = userReg.password;
                        Common.UserReferCode = userObj.ownReferCode;
                        // Home is shown before this window closes, so a window stays open
                        // throughout the handoff.
                        Home home = new Home();
                        home.Show();
                        LoginWindow.Close();
                    }
                    else
                    {
                        lblLogInMessage.Text = responseObj.message.ToString();
                        lblLogInMessage.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception ex)
                {
                    // Network errors, JSON parse errors and null references from missing reply
                    // fields all end up here; the raw exception text is both shown and logged.
                    lblLogInMessage.Text = ex.Message;
                    Common.Write_LogFile(ex.Message);
                    lblLogInMessage.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Follows RequestLogIn but posts to the register endpoint and also sends the trimmed refer
        /// code; an empty code is sent as an empty string. Nothing in Common is changed here.
        /// </summary>
        private void RequestSignUp()
        {
            lblLogInMessage.Visibility = Visibility.Hidden;
            lblSignUpMessage.Visibility = Visibility.Hidden;
            if (string.IsNullOrEmpty(txtNewUserName.Text))
            {
                lblSignUpMessage.Text = "UserName can't be null!";
                lblSignUpMessage.Visibility = Visibility.Visible;
                return;
            }
            else if (string.IsNullOrEmpty(txtNewPassword.Password))
            {
                lblSignUpMessage.Text = "Password can't be null!";
                lblSignUpMessage.Visibility = Visibility.Visible;
                return;
            }
            string requestUrl = Common.API_SERVER + Common.API_BASE + Common.register;
           
            string referCode = txtReferCode.Text.Trim();
            UserObj userReg = new UserObj();
            userReg.name = txtNewUserName.Text;
            userReg.osType = 3;
            userReg.deviceName = Common.GetDeviceName();
            userReg.deviceId = Common.GetProcessorID();
            userReg.password = txtNewPassword.Password;
            userReg.referCode = referCode;
            var json = JsonConvert.SerializeObject(userReg);
            var http = new HttpClient();
            http.BaseAddress = new Uri(requestUrl);
            HttpResponseMessage response = null;
            StringContent postBody = null;
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (json != null)
            {
                try
                {
                    JToken reqObj = JToken.Parse(json);
                    postBody = new StringContent(json, Encoding.UTF8, "application/json");
                    postBody.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);
                    postBody.Headers.Add("Content-Language", Common.Language_English);
                    response = http.PostAsync(requestUrl, postBody).Result;  // Blocking call!
                    string result = response.Content.ReadAsStringAsync().Result;
                    JToken resObj = JToken.Parse(result);
                    ResponseObj responseObj = JsonConvert.DeserializeObject<ResponseObj>(resObj.ToString());
                    // Both branches show the server's message; the condition only separates a
                    // reply that carries data from one that does not.
                    if (responseObj.success == true && responseObj.data != null)
                    {
                        lblSignUpMessage.Text = responseObj.message.ToString();
                        lblSignUpMessage.Visibility = Visibility.Visible;
                        
                    }
                    else
                    {
                        lblSignUpMessage.Text = responseObj.message.ToString();
                        lblSignUpMessage.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception ex)
                {
                    lblSignUpMessage.Text = ex.Message;
                    Common.Write_LogFile(ex.Message);
                    lblSignUpMessage.Visibility = Visibility.Visible;
                }
            }
        }

        private void ForgotPasswordLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the support page in the default browser through the shell.
            System.Diagnostics.Process.Start("https://support-portal.example/");
        }
    }
    
}
