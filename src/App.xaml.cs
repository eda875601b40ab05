/*
 * Starts the app as a single instance with a system tray icon, then shows the login window.
 * Startup reads the API server and payment gateway settings, applies the language dictionary and
 * takes a named mutex; if another process already created that mutex, this one shuts down. The
 * tray menu opens Home or Login as a modal dialog, depending on Common.IsAlreadyAuthenticated. Its
 * exit item disposes the icon, stops two services through Common and ends the process.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using BRANOBEX.ViewModels;
using BRANOBEX.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BRANOBEX
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Created in the constructor so the icon exists before Application_Startup configures it;
        /// the same instance is handed to the login window's view model.
        /// </summary>
        readonly System.Windows.Forms.NotifyIcon _notifyIcon;
        /// <summary>
        /// Static so the named mutex stays open and owned for as long as the process runs.
        /// </summary>
        static Mutex _mutex = null;

        public App()
        {
            _notifyIcon = new System.Windows.Forms.NotifyIcon();
        }
        

        /// <summary>
        /// Picks a language resource file from the current thread culture and merges it into the
        /// application resources. The match is on the full culture name, so a value such as en-US
        /// takes the default branch and loads zh.xaml.
        /// </summary>
        public void SetLanguageDictionary()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            switch (System.Threading.Thread.CurrentThread.CurrentCulture.ToString())
            {
                case "zh":
                    dictionary.Source = new Uri("..\\Resources\\Languages\\zh.xaml", UriKind.Relative);
                    break;
                case "mm":
                    dictionary.Source = new Uri("..\\Resources\\Languages\\mm.xaml", UriKind.Relative);
                    break;
                case "th":
                    dictionary.Source = new Uri("..\\Resources\\Languages\\th.xaml", UriKind.Relative);
                    break;
                case "en":
                    dictionary.Source = new Uri("..\\Resources\\Languages\\en.xaml", UriKind.Relative);
                    break;
                default:
                    dictionary.Source = new Uri("..\\Resources\\Languages\\zh.xaml", UriKind.Relative);
                    break;
            }
            // Added, not replaced, so each call stacks another dictionary; for a key found in
            // several, the most recently added dictionary wins.
            this.Resources.MergedDictionaries.Add(dictionary);
        }
        /// <summary>
        /// Opens a new window on each click, and ShowDialog returns only after that window closes.
        /// Exceptions are not rethrown but stored in Common.Message.
        /// </summary>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            try
            {
                if (Common.IsAlreadyAuthenticated)
                {
                    Home homeWindow = new Home();
                    homeWindow.WindowState = System.Windows.WindowState.Normal;
                    homeWindow.Activate();
                    homeWindow.ShowDialog();
                }
                else
                {
                    Login loginWindow = new Login();
                    loginWindow.WindowState = System.Windows.WindowState.Normal;
                    loginWindow.Activate();
                    loginWindow.ShowDialog();
                }
            }catch(Exception ex)
            {
                Common.Message = ex.Message;
            }
        }

        /// <summary>
        /// Tray menu "Exit" item. Removes the tray icon, stops both background services and shuts
        /// the application down.
        /// </summary>
        private void OnExit(object sender, EventArgs e)
        {
            // Disposing the icon first takes it out of the tray before the services are stopped.
            _notifyIcon.Dispose();
            Common.Kill_OpenVpn_Service();
            Common.Kill_BRANOBEX_Service();
            System.Windows.Application.Current.Shutdown();
        }

        private void Status_Click(object sender, EventArgs e)
        {
            Common.Get_ConnectionStatus();
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // The API server and the payment gateway are read from App.config.
                Common.API_SERVER = System.Configuration.ConfigurationManager.AppSettings["ApiServer"];
                Common.checktransactionURL_alipayandwechatpay = System.Configuration.ConfigurationManager.AppSettings["PaymentGateway"];
                Common.Set_LanguageDictionary(Common.Language);
                bool createdNew;
                // initiallyOwned is true, so the first instance owns the mutex; createdNew is
                // false when a mutex of this name already exists.
                _mutex = new Mutex(true, "BRANOBEX", out createdNew);
                if (!createdNew)
                {
                    // Shutdown does not end this method, so the return keeps the tray icon and
                    // login window from being set up.
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                // The icon files are read from the application directory. A missing file throws,
                // the catch below logs it and shuts the application down.
                string currentPath = Common.Get_CurrentDirectory();
                _notifyIcon.Icon = new System.Drawing.Icon($"{currentPath}/SOLMEREN_ico.ico");
                _notifyIcon.Text = "SOLMEREN VPN";
                _notifyIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
                _notifyIcon.ContextMenuStrip.Items.Add("Open SOLMEREN VPN", System.Drawing.Image.FromFile($"{currentPath}/SOLMEREN_ico.ico"), NotifyIcon_Click);
                _notifyIcon.ContextMenuStrip.Items.Add("Exit SOLMEREN VPN", System.Drawing.Image.FromFile($"{currentPath}/close.ico"), OnExit);

                _notifyIcon.Visible = true;

                Login loginWindow = new Login();
                // The view model gets the same icon instance that OnExit later disposes.
                loginWindow.DataContext = new NotifyViewModel(_notifyIcon);
                loginWindow.Show();
            }
            catch (Exception ex)
            {
                Common.Write_LogFile(ex.Message);
                System.Windows.Application.Current.Shutdown();

            }



        }
    }
}
