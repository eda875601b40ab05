/*
 * Holds the client's shared state as public static fields plus the static methods that use it:
 * back-end REST calls, starting and killing the VPN process, tray balloons, log files and language
 * switching. Most calls build their URL from API_SERVER, API_BASE and an endpoint field, send the
 * access key, language and bearer token headers, and report through Message as well as their
 * return value. Connecting goes from a server detail request through AES decryption of the
 * returned config and a file write to an elevated process start that sets IsVPNConnected. In most
 * calls an exception whose text contains 401 ends the session through
 * StopService_WhenUnAuthorized.
 */
using BRANOBEX.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using WinForms = System.Windows.Forms;

namespace BRANOBEX.Utilities
{
    /// <summary>
    /// Static-only holder: every window and call site shares one copy of each field, and the last
    /// writer wins, so a method's results must be read from the fields right after it returns.
    /// </summary>
    public class Common
    {
        #region Version

        /// <summary>
        /// Sent as versionName in the app version check request; the server's answer fills
        /// AppVersionUpdatedDate.
        /// </summary>
        public static string AppVersion = "1.0.10";

        /// <summary>
        /// Stays empty until Request_CheckAppVersion_API succeeds and copies versionUpdatedDate
        /// from the response.
        /// </summary>
        public static string AppVersionUpdatedDate = "";

        #endregion

        #region RestAPI url

        /// <summary>
        /// Root for most endpoints: URLs are built as API_SERVER + API_BASE + endpoint name, so the
        /// profile request goes to this root followed by /api/profile. No trailing slash here
        /// because API_BASE starts with one.
        /// </summary>
        public static string API_SERVER = "https://api.vpnapp.example";

        /// <summary>
        /// Leading and trailing slash let it sit between the root and an endpoint name without any
        /// extra separator.
        /// </summary>
        public static string API_BASE = "/api/";

        /// <summary>
        /// Sent as the openApiAccessKey header on every back-end call, including the announcement
        /// request that carries no bearer token; the external payment query does not send it.
        /// </summary>
        public static string OpenApiAccessKey = "YOUR_OPEN_API_ACCESS_KEY";

        #endregion

        #region Access Token

        /// <summary>
        /// Bearer token for authorized calls; null until set by the login flow and an empty string
        /// after ResetFields_ForLogout. It is concatenated into the Authorization header as is, so
        /// a null or empty token sends Bearer followed by nothing.
        /// </summary>
        public static string accessToken = null;

        #endregion

        #region AES Public Key (32 characters) and IV Key (16 characters)

        // same as server origin
        public static string AESPublicKey = "YOUR_AES_KEY_32_CHARACTERS_LONG_";

        // same as server origin
        public static string AESIVKey = "YOUR_AES_IV_16CH";

        #endregion

        #region Language

        // Default Selected Language is Chinese .
        public static string Language = "zh";

        // "en" - English 
        // "zh" - Chinese 
        // "mm" - Myanmar 
        // "th" - Thai

        // not for data sending
        public static string Language_English = "en";

        // not for data sending
        public static string Language_Myanmar = "mm";

        // not for data sending
        public static string Language_Chinese = "zh";

        // not for data sending
        public static string Language_Thai = "th";

        #endregion

        #region Http Methods

        /// <summary>
        /// GET and DELETE feed HttpWebRequest.Method in the request methods below; the POST
        /// requests go through HttpClient.PostAsync, which sets its own method.
        /// </summary>
        public static string GET = "GET";

        public static string POST = "POST";

        public static string PUT = "PUT";

        public static string DELETE = "DELETE";

        #endregion

        #region API Endpoints

        /// <summary>
        /// Endpoint names are appended right after API_BASE with no leading slash; detail is
        /// additionally followed by a slash and a slug when connecting to a chosen server.
        /// </summary>
        public static string register = "register";

        public static string login = "login";

        public static string logout = "logout";

        public static string profile = "profile";

        public static string changepassword = "change-password";

        public static string changeemail = "change-email";

        public static string connectserver = "connect-server";

        public static string allservers = "allservers";

        public static string detail = "detail";

        /// <summary>
        /// Carries its own slash, so the random-server request path ends in /api/detail/random.
        /// </summary>
        public static string detail_random = "detail/random";

        /// <summary>
        /// Used with the HTTP DELETE method by Request_DeleteAccount_API, not with POST like the
        /// other account changes.
        /// </summary>
        public static string delete_account = "remove-account";

        public static string change_email = "change-email";

        public static string change_password = "change-password";

        public static string add_refercode = "add-refercode";

        public static string current_devices = "current-devices";

        public static string remove_device = "remove-device";

        public static string home_api = "home-api";

        public static string payment_transaction = "process-transaction";

        public static string check_payment = "check-payment-success";

        public static string announcement = "announcement";

        public static string checkappversion = "checkAppVersion";

        public static string packages = "packages";

        /// <summary>
        /// Separate host for the web view request: Request_WebView_API appends websites straight
        /// after its trailing slash instead of using API_SERVER and API_BASE.
        /// </summary>
        public static string webview_baseurl = "https://www.vpnapp.example/";

        public static string websites = "websites";

        /// <summary>
        /// Back-end endpoint that receives the external gateway's transaction result in
        /// Request_CheckAliAndWechatPaymentTransaction_InternalAPI.
        /// </summary>
        public static string check_aliandwechatpay_transac = "notify";

        /// <summary>
        /// Posted to with the user ID and device ID by Request_Connected_ServerHistory.
        /// </summary>
        public static string connect_server_history = "connect-server-history";

        #endregion

        #region Directories

        /// <summary>
        /// Directory fields start with a backslash because they are appended straight onto a base
        /// path that has none; a base of C:\App plus this field gives C:\App\Services\openvpn.exe.
        /// </summary>
        public static string OpenVPN_Service_Directory = "\\Services\\openvpn.exe";

        /// <summary>
        /// The trailing backslash lets a file name be appended directly; Get_OpenVpn_Config_Path
        /// returns the base directory plus this field.
        /// </summary>
        public static string OpenVPN_Config_Directory = "\\Config\\";

        public static string Image_Directory = "\\Images\\";

        /// <summary>
        /// Write_LogFile appends Log_ and a timestamp right after the trailing backslash; the
        /// folder must already exist because File.WriteAllText does not create directories.
        /// </summary>
        public static string Log_Directory = "\\Log\\";

        #endregion

        #region Status

        /// <summary>
        /// Shared result text: most methods overwrite it with the server's message on success or
        /// refusal, or with an exception message, so callers must read it right after the call they
        /// care about.
        /// </summary>
        public static string Message = "";

        /// <summary>
        /// Starts true; within this class only ResetFields_ForLogout writes it, setting it back to
        /// true.
        /// </summary>
        public static bool IsVPNDisconnected = true;

        /// <summary>
        /// Set by the launch methods when a process named openvpn exists right after Start, cleared
        /// on any failed connect request or launch; Get_ConnectionStatus turns it into display
        /// text.
        /// </summary>
        public static bool IsVPNConnected = false;

        /// <summary>
        /// Result of the last Can_Connect_BRANOBEXServer call; false after any failure there and
        /// after logout.
        /// </summary>
        public static bool IsAllowedConnection = false;

        /// <summary>
        /// Only cleared here, by ResetFields_ForLogout; it is set outside this class.
        /// </summary>
        public static bool IsAlreadyAuthenticated = false;

        /// <summary>
        /// Copied from the profile response's vip flag by Request_UserProfile_API and cleared on
        /// logout.
        /// </summary>
        public static bool IsVIP = false;

        /// <summary>
        /// Cleared whenever Disconnect_OpenVpnServer kills a VPN process and on logout.
        /// </summary>
        public static string connected_region = "";

        #endregion

        #region User

        /// <summary>
        /// The user fields are filled outside this class; ResetFields_ForLogout clears all of them
        /// except UserReferCode.
        /// </summary>
        public static string UserName = "";

        /// <summary>
        /// Parsed with Convert.ToInt32 by Request_Connected_ServerHistory, so it must hold a
        /// decimal integer string before that call.
        /// </summary>
        public static string UserId = "";

        public static string UserAccountId = "";

        public static string UserEmail = "";

        public static string UserPassword = "";

        public static string UserReferCode = "";

        #endregion

        #region Currency

        public static string Currency = "$";

        public static string Currency_Myanmar = "MMK";

        public static string Currency_Chinese = "¥";

        public static string Currency_Thai = "THB";
        #endregion

        #region <PAYMENT METHOD>

        // 0 - No Payment Method , 1 - International , 2 - AliPay, 3 - WechatPay, 4 - ApplePay, 5 - USDT

        // for data sending
        public static int paymentmethod = 0;

        // not for data sending
        public static int paymentmethod_paypal = 1;

        // not for data sending
        public static int paymentmethod_alipay = 2;

        // not for data sending
        public static int paymentmethod_wechatpay = 3;

        // not for data sending
        public static int paymentmethod_applepay = 4;

        // not for data sending
        public static int paymentmethod_usdt = 5;

        // not for data sending
        public static string paymentmethoddescr_paypal = "PayPal";

        // not for data sending
        public static string paymentmethoddescr_alipay = "AliPay";

        // not for data sending
        public static string paymentmethoddescr_wechatpay = "Wechat Pay";

        // not for data sending
        public static string paymentmethoddescr_applepay = "Apple Pay";

        // not for data sending
        public static string paymentmethoddescr_usdt = "USDT";

        #endregion

        #region <ALI Pay and Wechat Pay Constant, URL>

        // not for data sending
        public static string checktransactionURL_alipayandwechatpay = "http://pay.gateway.example/pay";

        // not for data sending
        public static string fxkey = "YOUR_FX_KEY";

        // not for data sending
        public static string fxaction = "orderquery";

        // not for data sending
        public static string fxid = "YOUR_FX_ID";

        #endregion

        #region Order

        /// <summary>
        /// Sent as productId by Request_MakePayment_API; it must be set before that call.
        /// </summary>
        public static string selected_productId = "";

        /// <summary>
        /// Parsed to int as packageId by Request_CheckPaymentTransaction_API before its try block,
        /// so the initial empty string or any non-numeric value throws FormatException to that
        /// method's caller.
        /// </summary>
        public static string selected_planId = "";

        public static string selected_planName = "";

        public static decimal order_amount = default(decimal);

        public static decimal order_amount_cny = default(decimal);

        /// <summary>
        /// Sent as transactionNo in the back-end payment check request.
        /// </summary>
        public static string transactionNo = "";

        public static string expired_date = "";

        public static bool IsPaymentSuccessful = false;

        public static string purchased_planName = "";

        public static decimal paid_amount = default(decimal);

        public static decimal paid_amount_cny = default(decimal);

        public static string back_to_profile = "";

        /// <summary>
        /// Set from the profile's package type; null when the profile carries no package.
        /// </summary>
        public static string UserPackageType = "";

        /// <summary>
        /// Copied from the profile's isExpired flag by Request_UserProfile_API; logout leaves it
        /// unchanged.
        /// </summary>
        public static bool IsPackageExpired = false;

        /// <summary>
        /// Filled from the home response by Request_Home_API.
        /// </summary>
        public static string customerSupportLink = "";

        #endregion

        #region Methods

        /// <summary>
        /// Builds a device identifier from two WMI queries: the ProcessorID of the last processor
        /// row followed by the SerialNumber of the last baseboard row, so processor P1 with serial
        /// S1 gives P1S1. Each loop overwrites its variable, so with several rows only the last one
        /// counts. No exception is caught here; callers that invoke it outside their try blocks
        /// pass WMI errors on.
        /// </summary>
        public static string GetProcessorID()
        {
            string strProcessorID = "";
            ManagementObjectCollection queryCollection = null;
            // Get runs the query and returns every matching row; the searcher is reassigned below
            // for the second query.
            ManagementObjectSearcher query = new ManagementObjectSearcher("Select * From Win32_processor");
            queryCollection = query.Get();

            foreach (ManagementObject mo in queryCollection)
            {
                strProcessorID = mo["ProcessorID"].ToString();
            }

            query = new ManagementObjectSearcher("Select * From Win32_BaseBoard");
            queryCollection = query.Get();

            string serialNumber = "";
            foreach (ManagementObject mo in queryCollection)
            {
                // The cast yields null when the property is null, and string concatenation treats
                // null as empty, so a missing serial leaves just the processor ID.
                serialNumber = (string)mo["SerialNumber"];
            }

            string strProcessorWithSerial = strProcessorID + serialNumber;

            return strProcessorWithSerial;
        }

        public static string GetDeviceName() {
            return System.Environment.MachineName;
        }

        /// <summary>
        /// UTF-8 bytes of AESPublicKey; their count sets the AES key size, and assigning Aes.Key
        /// throws CryptographicException unless it is 16, 24 or 32 bytes.
        /// </summary>
        public static byte[] Get_AES_PublicKeyByte()
        {
            return Encoding.UTF8.GetBytes(AESPublicKey);
        }

        /// <summary>
        /// The IV must come to exactly 16 bytes, the AES block size, or assigning Aes.IV throws.
        /// </summary>
        public static byte[] Get_AES_IVKeyByte()
        {
            return Encoding.UTF8.GetBytes(AESIVKey);
        }

        /// <summary>
        /// Reverses the server's encryption of a VPN config: Base64-decode the input, run it
        /// through an AES-CBC decryptor keyed by the two fields above, and read the plain bytes as
        /// ASCII. Aes defaults to PKCS7 padding, which the final block flush strips. Invalid Base64
        /// throws FormatException and a wrong key or damaged padding throws CryptographicException;
        /// neither is caught here, so they reach the catch blocks of the connect methods.
        /// </summary>
        public static string GET_AES_DecryptedString(string cipherText)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Key = Get_AES_PublicKeyByte();
            aes.IV = Get_AES_IVKeyByte();

            MemoryStream memoryStream = new MemoryStream();
            // Create a CryptoStream using the MemoryStream
            ICryptoTransform decryptor = aes.CreateDecryptor();
            // Write mode pushes ciphertext in and collects plaintext in memoryStream, which is why
            // the result is read from memoryStream and not from cryptoStream.
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
            string result = string.Empty;
            try
            {
                byte[] amountBytes = System.Convert.FromBase64String(cipherText);

                cryptoStream.Write(amountBytes, 0, amountBytes.Length);
                // Needed before ToArray: the decryptor holds back the last block to strip its
                // padding, so without this flush the output would lack up to its final 16 bytes.
                cryptoStream.FlushFinalBlock();

                var bytes = memoryStream.ToArray();
                // ASCII turns every byte above 127 into a question mark, so only plain ASCII
                // config text comes through unchanged.
                result = Encoding.ASCII.GetString(bytes, 0, bytes.Length);
            }
            finally {

                // ToArray has already copied the bytes into result, so closing memoryStream before
                // cryptoStream does not lose the output.
                memoryStream.Close(); 
                cryptoStream.Close();
            }
            return result;
        }

        /// <summary>
        /// Returns the full path of the VPN executable. With the DevelopmentMode setting on, in any
        /// casing, the base is two levels above the working directory, so C:\Src\App\bin\Debug
        /// becomes C:\Src\App; otherwise it is the working directory itself. The setting must
        /// exist, because ToLower is called on it directly.
        /// </summary>
        public static string Get_OpenVpn_Path()
        {
            string openvpn_servicepath = "";
            string path = "";
            string devMode = ConfigurationManager.AppSettings["DevelopmentMode"];
            
            if (devMode.ToLower() == "on")
            {
                path = Environment.CurrentDirectory;
                // GetParent drops the last path segment and Parent drops one more, which is where
                // the two levels come from.
                openvpn_servicepath = Directory.GetParent(path).Parent.FullName;
            }
            else
            {
                openvpn_servicepath = Environment.CurrentDirectory;
            }
            return openvpn_servicepath + OpenVPN_Service_Directory;
        }

        /// <summary>
        /// Same base-directory rule as Get_OpenVpn_Path, ending in the Config folder instead of the
        /// executable.
        /// </summary>
        public static string Get_OpenVpn_Config_Path()
        {
            string openvpn_servicepath = "";
            string path = "";
            string devMode = ConfigurationManager.AppSettings["DevelopmentMode"];
            // string.Equals with OrdinalIgnoreCase returns false for a missing setting, so here an
            // absent DevelopmentMode means the working directory is used.
            if (string.Equals(devMode, "on", StringComparison.OrdinalIgnoreCase))
            {
                path = Environment.CurrentDirectory;
                openvpn_servicepath = Directory.GetParent(path).Parent.FullName;
            }
            else
            {
                openvpn_servicepath = Environment.CurrentDirectory;
            }
            return openvpn_servicepath + OpenVPN_Config_Directory;
        }

        /// <summary>
        /// Base directory for the tray icon, the log folder and the written config files, using the
        /// same two-level rule in development mode. The setting must exist, as ToLower is called on
        /// it, and the base is the process working directory, which follows how the app was
        /// launched.
        /// </summary>
        public static string Get_CurrentDirectory()
        {
            string openvpn_servicepath = "";
            string path = "";
            string devMode = ConfigurationManager.AppSettings["DevelopmentMode"];
            if (devMode.ToLower() == "on")
            {
                path = Environment.CurrentDirectory;
                openvpn_servicepath = Directory.GetParent(path).Parent.FullName;
            }
            else
            {
                openvpn_servicepath = Environment.CurrentDirectory;
            }
            return openvpn_servicepath;
        }

        /// <summary>
        /// Shows a tray balloon through a temporary NotifyIcon, then blocks the calling thread for
        /// one second before disposing it, so every call costs at least a second. The icon file
        /// must exist in the base directory or the Icon constructor throws. Disposing the
        /// NotifyIcon removes the tray entry, and DoEvents pumps pending window messages so that
        /// removal is processed.
        /// </summary>
        public static void SuccessNotification(string noti) {
            string icoPath = Get_CurrentDirectory();
            WinForms.NotifyIcon ni = new WinForms.NotifyIcon();
            ni.Icon = new System.Drawing.Icon(icoPath + "/SOLMEREN_ico.ico");
            ni.Visible = true;
            // The 2 is a timeout in milliseconds; the one-second sleep below is what keeps the
            // icon alive before it is disposed.
            ni.ShowBalloonTip(2, "SOLMEREN VPN", noti, WinForms.ToolTipIcon.Info);
            System.Threading.Thread.Sleep(1000);
            // Frees the icon loaded from file before the NotifyIcon itself; Icon is then set to
            // null so the disposed image is no longer referenced.
            ni.Icon.Dispose();
            ni.Icon = null;
            ni.Dispose();
            WinForms.Application.DoEvents();
        }

        /// <summary>
        /// Same steps as SuccessNotification; Disconnect_OpenVpnServer calls it once per killed
        /// process.
        /// </summary>
        public static void DisconnectNotification(string noti)
        {
            string icoPath = Get_CurrentDirectory();
            WinForms.NotifyIcon ni = new WinForms.NotifyIcon();
            ni.Icon = new System.Drawing.Icon(icoPath + "/SOLMEREN_ico.ico");
            ni.Visible = true;
            ni.ShowBalloonTip(2, "SOLMEREN VPN", noti , WinForms.ToolTipIcon.Info);
            System.Threading.Thread.Sleep(1000);
            ni.Icon.Dispose();
            ni.Icon = null;
            ni.Dispose();
            WinForms.Application.DoEvents();
        }

        /// <summary>
        /// Same flow as SuccessNotification, but prefixes the text with Error and uses the error
        /// tooltip icon.
        /// </summary>
        public static void ErrorNotification(string noti)
        {
            string icoPath = Get_CurrentDirectory();
            WinForms.NotifyIcon ni = new WinForms.NotifyIcon();
            ni.Icon = new System.Drawing.Icon(icoPath + "/SOLMEREN_ico.ico");
            ni.Visible = true;
            ni.ShowBalloonTip(2, "SOLMEREN VPN" , "Error : " + noti, WinForms.ToolTipIcon.Error);
            System.Threading.Thread.Sleep(1000);
            ni.Icon.Dispose();
            ni.Icon = null;
            ni.Dispose();
            WinForms.Application.DoEvents();
        }

        /// <summary>
        /// Writes each message to its own file named Log_ plus a 17-digit local timestamp down to
        /// milliseconds and .txt. Two calls in the same millisecond share a name, and WriteAllText
        /// replaces the earlier file. Most catch blocks call it, so an exception here, such as a
        /// missing Log folder, propagates out of the calling catch block.
        /// </summary>
        public static void Write_LogFile(string message) {
            string path = Get_CurrentDirectory() + Log_Directory;
            // The format yyyyMMddHHmmssfff sorts file names in time order, year first and
            // milliseconds last.
            File.WriteAllText(path + "Log_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt", message);
        }

        /// <summary>
        /// Loads one of four language XAML dictionaries by code, falling back to zh for any other
        /// value including null, and appends it to the application's merged dictionaries. Nothing
        /// is removed, so each switch adds one more dictionary; WPF resolves a key from the last
        /// merged dictionary that defines it, which is why the newest language wins.
        /// </summary>
        public static void Set_LanguageDictionary(string language)
        {
            ResourceDictionary languageDictionary = new ResourceDictionary();
            switch (language)
            {
                case "zh":
                    languageDictionary.Source = new Uri("..\\Resources\\Languages\\zh.xaml", UriKind.Relative);
                    break;
                case "mm":
                    languageDictionary.Source = new Uri("..\\Resources\\Languages\\mm.xaml", UriKind.Relative);
                    break;
                case "th":
                    languageDictionary.Source = new Uri("..\\Resources\\Languages\\th.xaml", UriKind.Relative);
                    break;
                case "en":
                    languageDictionary.Source = new Uri("..\\Resources\\Languages\\en.xaml", UriKind.Relative);
                    break;
                default:
                    languageDictionary.Source = new Uri("..\\Resources\\Languages\\zh.xaml", UriKind.Relative);
                    break;
            }
            // Requires a running WPF Application; Application.Current is null otherwise and this
            // line throws.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(languageDictionary);
        }

        /// <summary>
        /// Ends the session after the server rejects the token: kill the VPN process first so no
        /// tunnel outlives the login, clear the shared fields, shut down the WPF application and
        /// start a new instance through Application.Restart. Every 401 branch in this class lands
        /// here.
        /// </summary>
        public static void StopService_WhenUnAuthorized() {
            Common.Kill_OpenVpn_Service();
            Common.ResetFields_ForLogout();
            System.Windows.Application.Current.Shutdown();
            System.Windows.Forms.Application.Restart();
        }

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters: BitConverter gives
        /// dash-separated pairs such as 0A-1B, the dashes are removed and the text lowered to 0a1b.
        /// It signs the external payment query.
        /// </summary>
        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                // Convert the byte array to hexadecimal string
                string temp = BitConverter.ToString(hashBytes).Replace("-", "");
                // Lowercasing matters to whoever compares this hash, since hex digits from
                // BitConverter come out uppercase.
                return temp.ToLower();
            }
        }

        #endregion

        #region <SOLMEREN VPN Operations>

        /// <summary>
        /// Restarts the VPN process with the fixed relative config name test.ovpn. Every process
        /// named openvpn is killed first, so at most one runs. The process starts elevated through
        /// the shell's runas verb; if the user declines the prompt, Start throws and the catch
        /// returns false. A true result only means a process with that name exists right after
        /// Start, not that a tunnel is up.
        /// </summary>
        public static bool IsConnected_OpenVpnServer() {
            
            try
            {
                // Cleared first so any path that ends before the process check reports false.
                IsVPNConnected = false;
                Process[] processlist = Process.GetProcessesByName("openvpn");
                foreach (Process process in processlist)
                {
                    // Kill ends the process; Close only releases this Process object's handle.
                    process.Kill();
                    process.Close();
                }

                var proc = new System.Diagnostics.Process();
                var procStartInfo = new ProcessStartInfo();
                procStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                procStartInfo.FileName = Get_OpenVpn_Path();
                // The runas verb needs UseShellExecute true; with false, Verb is not used.
                procStartInfo.UseShellExecute = true;
                procStartInfo.Arguments = "--config test.ovpn";
                procStartInfo.Verb = "runas";
                // procStartInfo and proc.StartInfo are the same object, so the settings made after
                // this assignment still apply.
                proc.StartInfo = procStartInfo;
                procStartInfo.CreateNoWindow = true;
                proc.StartInfo.CreateNoWindow = true;
                procStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                proc.EnableRaisingEvents = true;
                proc.Start();

                // The check runs right after Start, so a process that exits moments later on a bad
                // config still counts as connected.
                Process[] isprocesslist = Process.GetProcessesByName("openvpn");
                foreach (Process process in isprocesslist)
                {
                    IsVPNConnected = true;
                }

                return IsVPNConnected;
            }
            catch (Exception ex) {
                Message = ex.Message;
                return IsVPNConnected;
            }
        }

        /// <summary>
        /// Kills every process named openvpn; for each one it clears connected_region, sets the
        /// result and shows a disconnect balloon that blocks for a second. Returns false when none
        /// was running. An exception, such as access denied on an elevated process, is logged and
        /// the flag reached so far is returned.
        /// </summary>
        public static bool Disconnect_OpenVpnServer() {
            bool disconnect = false;
            try
            {
                Process[] processlist = Process.GetProcessesByName("openvpn");
                foreach (Process process in processlist)
                {
                    process.Kill();
                    process.Close();

                    connected_region = "";
                    disconnect = true;

                    // Inside the loop, so two running processes give two balloons and two seconds
                    // of blocking.
                    DisconnectNotification("Disconnected!");
                }
                return disconnect;
            }
            catch (Exception ex) {
                Message = ex.Message;
                Write_LogFile(Message);
                return disconnect;
            }
        }

        /// <summary>
        /// Reports whether any process named openvpn exists; the loop only sets the flag and kills
        /// nothing.
        /// </summary>
        public static bool Check_AlreadyRunning_VPNService() {
            bool iskill = false;
            try
            {
                Process[] processlist = Process.GetProcessesByName("openvpn");
                foreach (Process process in processlist)
                {
                    iskill = true;
                }
                return iskill;
            }
            catch (Exception ex) {
                Message = ex.Message;
                Write_LogFile(Message);
                return false;
            }
        }

        /// <summary>
        /// Kills every process named BRANOBEX, the calling process included if it carries that
        /// name, and returns true when at least one was killed. A failure midway returns the flag
        /// as it stood.
        /// </summary>
        public static bool Kill_BRANOBEX_Service() {
            bool iskilled = false;
            try
            {
                Process[] processlist = Process.GetProcessesByName("BRANOBEX");
                foreach (Process process in processlist)
                {
                    process.Kill();
                    process.Close();
                    iskilled = true;
                }
                return iskilled;
            }
            catch (Exception ex) {
                Message = ex.Message;
                return iskilled;
            }
        }

        /// <summary>
        /// Same loop for processes named openvpn; used by StopService_WhenUnAuthorized. A failure
        /// midway leaves the remaining processes running and returns the flag as it stood.
        /// </summary>
        public static bool Kill_OpenVpn_Service() {
            bool iskilled = false;
            try
            {
                Process[] processlist = Process.GetProcessesByName("openvpn");
                foreach (Process process in processlist)
                {
                    process.Kill();
                    process.Close();
                    iskilled = true;
                }
                return iskilled;
            }
            catch (Exception ex) {
                Message = ex.Message;
                return iskilled;
            }
        }

        /// <summary>
        /// Maps IsVPNConnected to Connected or Disconnected; the initial value is overwritten on
        /// both branches.
        /// </summary>
        public static string Get_ConnectionStatus() {
            string constatus = "Connected";
            if (!Common.IsVPNConnected)
            {
                constatus = "Disconnected";
            }
            else {
                constatus = "Connected";
            }
            return constatus;
        }

        /// <summary>
        /// Asks the server whether this session may connect: GET on connect-server with the key,
        /// language and bearer headers, then stores the JSON success flag in IsAllowedConnection
        /// and returns it. On refusal the server's message goes to Message. GetResponse throws
        /// WebException for any non-success status, and the text of a 401 contains (401), which
        /// leads to StopService_WhenUnAuthorized.
        /// </summary>
        public static bool Can_Connect_BRANOBEXServer()
        {
            string url = API_SERVER + API_BASE + connectserver;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    // In milliseconds, so a silent server blocks the caller for up to 12 seconds.
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseServerObj>(content);
                            // An empty body deserializes to null and this access throws; the catch
                            // then clears IsAllowedConnection.
                            if (response.success)
                            {
                                IsAllowedConnection = true;
                            }
                            else
                            {
                                IsAllowedConnection = false;
                                Message = response.message;
                            }
                        }
                    }
                }
                return IsAllowedConnection;
            }
            catch (Exception ex)
            {
                // The exception text is the only status information kept; the 401 test below
                // matches it as a substring.
                Message = ex.Message;
                Write_LogFile(Message);
                IsAllowedConnection = false;
                
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
                return false;
            }
        }

        /// <summary>
        /// Variant of Connect_ServerBySlug that sends the GET without a body and shows no
        /// notification when the config is empty or the server refuses; it leaves IsVPNConnected
        /// untouched when the config is empty.
        /// </summary>
        public static void Connect_ServerBySlug_Old(string slug)
        {
            string postData = "slug=" + slug + "&osType=3&deviceId=" + GetProcessorID();
            string url = API_SERVER + API_BASE + detail + "/" + slug;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseServerDetailObjBySlug>(content);
                            if (response.success && response.data != null)
                            {
                                var serverdetail = response.data;
                                if (!string.IsNullOrEmpty(serverdetail.config))
                                {
                                    // Decrypts the config, writes it as the server address plus
                                    // .ovpn in the base directory, replacing any earlier file for
                                    // that server, and launches the VPN process on it.
                                    string entext = serverdetail.config;
                                    string config = GET_AES_DecryptedString(entext);
                                    string filename = Get_OpenVpn_ConfigFileName(serverdetail.serverIp);
                                    string path = Common.Get_CurrentDirectory() + "\\";
                                    File.WriteAllText(path + filename, config);
                                    Message = response.message;
                                    if (!Connect_OpenVpnServer_ByConfig(path + filename))
                                    {
                                        ErrorNotification("Failed to connect!");
                                    }
                                }
                            }
                            else
                            {
                                Message = response.message;
                                IsVPNConnected = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                IsVPNConnected = false;
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
            }
        }

        /// <summary>
        /// Connects to the server identified by slug: a GET to detail/slug whose JSON body carries
        /// osType 3, the slug and the device ID, then decryption of the returned config, a file
        /// write next to the application and a launch of the VPN process on it. A failed launch, an
        /// empty config and a refusing server each show an error balloon. Exceptions, including
        /// from decryption, the file name check or the write, are logged and clear IsVPNConnected.
        /// </summary>
        public static void Connect_ServerBySlug(string slug)
        {
            var connPayload = new BRANOBEX.Models.ConnectionRequestObj();
            // Request_CheckAppVersion_API sends the same osType value 3.
            connPayload.osType = 3;
            connPayload.slug = slug;
            connPayload.deviceId = GetProcessorID();
            string postdata = JsonConvert.SerializeObject(connPayload);

            string url = API_SERVER + API_BASE + detail + "/" + slug;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    // HttpWebRequest refuses GetRequestStream for a GET by default. Reflection
                    // reaches the request's non-public CurrentMethod object and sets its
                    // ContentBodyNotAllowed field to false so a body can be written. If either
                    // member is absent in the running framework, GetProperty or GetField returns
                    // null and the following call throws NullReferenceException into the catch.
                    Type type = webRequest.GetType();
                    object netRequest = type.GetProperty("CurrentMethod", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(webRequest);
                    Type type2 = netRequest.GetType();
                    type2.GetField("ContentBodyNotAllowed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .SetValue(netRequest, false);

                    // Disposing the writer closes the request stream before GetResponse; all
                    // headers have to be set before GetRequestStream is called.
                    using (StreamWriter sw = new StreamWriter(webRequest.GetRequestStream()))
                    {
                        sw.Write(postdata);
                    }

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseServerDetailObjBySlug>(content);
                            if (response.success && response.data != null)
                            {
                                var serverdetail = response.data;
                                if (!string.IsNullOrEmpty(serverdetail.config))
                                {
                                    string entext = serverdetail.config;
                                    string config = GET_AES_DecryptedString(entext);
                                    // Get_OpenVpn_ConfigFileName throws InvalidDataException for
                                    // an address that is not one plain file name; the catch logs
                                    // it and clears IsVPNConnected.
                                    string filename = Get_OpenVpn_ConfigFileName(serverdetail.serverIp);
                                    string path = Common.Get_CurrentDirectory() + "\\";
                                    // WriteAllText replaces an existing file of the same name, so
                                    // reconnecting to a server rewrites its config.
                                    File.WriteAllText(path + filename, config);
                                    Message = response.message;
                                    // Connect_OpenVpnServer_ByConfig kills any running VPN process
                                    // before starting, so switching servers needs no separate
                                    // disconnect.
                                    if (!Connect_OpenVpnServer_ByConfig(path + filename))
                                    {
                                        ErrorNotification("Failed to connect!");
                                    }
                                }
                                else
                                {
                                    IsVPNConnected = false;
                                    ErrorNotification("No config was found! Please, switch another region.");
                                }
                            }
                            else
                            {
                                Message = response.message;
                                IsVPNConnected = false;
                                ErrorNotification(Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                IsVPNConnected = false;
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
            }
        }

        /// <summary>
        /// Asks the server for a random server and, when the reply carries a slug, connects through
        /// Connect_ServerBySlug, which makes a second request for the config. A reply without a
        /// slug changes nothing. A refusal sets Message and clears IsVPNConnected without a
        /// balloon. Exceptions inside Connect_ServerBySlug are handled there and do not reach this
        /// catch.
        /// </summary>
        public static void Connect_ServerByRandom()
        {
            string url = API_SERVER + API_BASE + detail_random;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseServerDetailObjByRandom>(content);
                            if (response.success && response.data != null)
                            {
                                var serverdetail = response.data;
                                // Only the slug is used from the random reply; the config and
                                // address come from the second request.
                                if (!string.IsNullOrEmpty(serverdetail.slug))
                                {
                                    // will call connect_serverbyslug
                                    Connect_ServerBySlug(serverdetail.slug);
                                }
                            }
                            else
                            {
                                Message = response.message;
                                IsVPNConnected = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                IsVPNConnected = false;
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
            }
        }

        private static string Get_OpenVpn_ConfigFileName(string serverIp)
        {
            string filename = serverIp + ".ovpn";
            if (string.IsNullOrWhiteSpace(serverIp)
                || filename != Path.GetFileName(filename)
                || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || filename.StartsWith("-"))
            {
                throw new InvalidDataException("Invalid server address: " + serverIp);
            }
            return filename;
        }

        /// <summary>
        /// Starts the VPN process elevated with --config and the quoted path, after killing every
        /// process named openvpn so only one runs. A declined elevation prompt or a missing
        /// executable throws into the catch, which logs and returns false. A true result means a
        /// process with that name exists right after Start.
        /// </summary>
        public static bool Connect_OpenVpnServer_ByConfig(string ovpnfilename) {
            try {
                IsVPNConnected = false;
                Process[] processlist = Process.GetProcessesByName("openvpn");
                foreach (Process process in processlist)
                {
                    process.Kill();
                    process.Close();
                }
                
                var proc = new System.Diagnostics.Process();
                var procStartInfo = new ProcessStartInfo();
                procStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                procStartInfo.FileName = Get_OpenVpn_Path();
                procStartInfo.UseShellExecute = true;
                // Quoting keeps a path with spaces as one argument, as in "C:\Program
                // Files\App\10.0.0.1.ovpn".
                procStartInfo.Arguments = "--config \"" + ovpnfilename + "\"";
                procStartInfo.Verb = "runas";
                procStartInfo.CreateNoWindow = false;
                proc.StartInfo = procStartInfo;
                proc.Start();

                Process[] isprocesslist = Process.GetProcessesByName("openvpn");
                foreach (Process process in isprocesslist)
                {
                    IsVPNConnected = true;
                    // Runs once per matching process, each balloon blocking for a second; with one
                    // process a single balloon appears.
                    SuccessNotification("Connected!");
                }

                return IsVPNConnected;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                IsVPNConnected = false;
                return IsVPNConnected;
            }
        }

        /// <summary>
        /// Clears session and status fields and switches the UI back to Chinese. accessToken
        /// becomes an empty string, not null. UserReferCode, the order fields, IsPackageExpired and
        /// UserPackageType keep their values.
        /// </summary>
        public static void ResetFields_ForLogout()
        {
            Message = "";
            accessToken = "";
            connected_region = "";
            UserName = "";
            UserId = "";
            UserAccountId = "";
            UserEmail = "";
            UserPassword = "";
            IsVPNDisconnected = true;
            IsVPNConnected = false;
            IsAllowedConnection = false;
            IsAlreadyAuthenticated = false;
            IsVIP = false;

            // Set_LanguageDictionary appends the zh dictionary again, and being last it takes
            // precedence over whatever language was loaded before.
            Common.Language = Common.Language_Chinese;
            Common.Set_LanguageDictionary(Common.Language_Chinese);
        }

        #endregion

        #region RESTAPI
        
        /// <summary>
        /// Fetches the profile with GET and returns the server's data object; on success it also
        /// copies vip, isExpired and the package type into the shared fields. Returns null when the
        /// server refuses or sends no data, and null after any exception, with Message set.
        /// </summary>
        public static UserProfileObj Request_UserProfile_API()
        {
            UserProfileObj profile = new UserProfileObj();
            string url = API_SERVER + API_BASE + Common.profile;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseUserProfileObj>(content);

                            if (response.success && response.data !=null)
                            {
                                PackageObj packageObj = new PackageObj();

                                profile = response.data;

                                packageObj = profile.package; 

                                IsVIP = profile.vip;
                                IsPackageExpired = profile.isExpired;
                                // The null-conditional makes UserPackageType null when the profile
                                // has no package instead of throwing.
                                UserPackageType = packageObj?.type;
                            }
                            else
                            {
                                Message = response.message;
                                profile = null;
                            }
                        }
                    }
                }

                return profile;

            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);

                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }

                profile = null;
                return null;
            }
        }

        /// <summary>
        /// Posts {newPassword} as JSON through HttpClient and returns the server's success flag,
        /// with its message in Message. PostAsync does not throw on an error status, so an error
        /// reply with a JSON body goes through the normal success check; a non-JSON body makes
        /// JToken.Parse throw into the catch.
        /// </summary>
        public static bool Request_ChangePassword_API(string password)
        {

            string url = API_SERVER + API_BASE + Common.change_password;
            bool result = false;

            BRANOBEX.Models.ChangeUserPasswordObj changePasswordObj = new BRANOBEX.Models.ChangeUserPasswordObj();
            changePasswordObj.newPassword = password;
            string postdata = JsonConvert.SerializeObject(changePasswordObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
            
            if (postdata != null)
            {
                try
                {
                    // Parses the serialized body to check that it is valid JSON before building
                    // the content.
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    // These go on the content headers, which HttpClient sends with the request
                    // alongside the default headers.
                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    // .Result blocks the calling thread until the reply arrives; a failed send
                    // surfaces as an AggregateException whose message is the one tested for 401.
                    response = client.PostAsync(url, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    // The parsed reply is turned back into text and deserialized into the typed
                    // response; an empty body parses to nothing useful and the success check
                    // throws into the catch.
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseObj>(json.ToString());
                        
                    if (responseObj.success)
                    {
                        Message = responseObj.message;
                        result = true;
                    }
                    else
                    {
                        Message = responseObj.message;
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    result = false;
                    Write_LogFile(Message);
                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
                return result;
            }
            else
            {
                Message = "Please, check password";
                return result;
            }
        }

        /// <summary>
        /// Same flow as Request_ChangePassword_API, posting {email} to change-email.
        /// </summary>
        public static bool Request_ChangeEmail_API(string email)
        {

            string url = API_SERVER + API_BASE + Common.change_email;
            bool result = false;

            BRANOBEX.Models.ChangeUserEmailObj changeEmailObj = new BRANOBEX.Models.ChangeUserEmailObj();
            changeEmailObj.email = email;
            string postdata = JsonConvert.SerializeObject(changeEmailObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(url, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseObj>(json.ToString());

                    if (responseObj.success)
                    {
                        Message = responseObj.message;
                        result = true;
                    }
                    else
                    {
                        Message = responseObj.message;
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    result = false;
                    Write_LogFile(Message);
                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
                return result;
            }
            else
            {
                Message = "Please, check email";
                return result;
            }
        }

        /// <summary>
        /// Sends HTTP DELETE to remove-account with no body and returns the success flag. A
        /// non-success status throws WebException from GetResponse, and Message then holds the
        /// exception text, not a server message.
        /// </summary>
        public static bool Request_DeleteAccount_API()
        {
            bool result = false;       
            string url = API_SERVER + API_BASE + Common.delete_account;

            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.DELETE;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    // A 401 status throws here, and the catch below restarts the app through
                    // StopService_WhenUnAuthorized.
                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseObj>(content);

                            if (response.success)
                            {                              
                                Message = response.message;
                                result = true;                               
                            }
                            else
                            {
                                Message = response.message;
                                result = false;
                            }
                        }
                    }
                }

                return result;

            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                result = false;
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
                return result;
            }
        }

        /// <summary>
        /// Posts {referCode} the same way as the change requests, with no null test on the
        /// serialized body; all paths return through the single return after the try.
        /// </summary>
        public static bool Request_AddReferCode_API(string refercode) { 
        
            string url = API_SERVER + API_BASE + Common.add_refercode;
            bool result = false;

            BRANOBEX.Models.AddReferCodeObj refercodeObj = new Models.AddReferCodeObj();
            refercodeObj.referCode = refercode;
            string postdata = JsonConvert.SerializeObject(refercodeObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            try
            {
                JToken parseJson = JToken.Parse(postdata);
                content = new StringContent(postdata, Encoding.UTF8, "application/json");

                content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                content.Headers.Add("Content-Language", Language);

                response = client.PostAsync(url, content).Result;
                string jsonContent = response.Content.ReadAsStringAsync().Result;

                JToken json = JToken.Parse(jsonContent);
                var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseObj>(json.ToString());

                if (responseObj.success)
                {
                    Message = responseObj.message;
                    result = true;
                }
                else
                {
                    Message = responseObj.message;
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                result = false;
                Write_LogFile(Message);
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
            }
            return result;         
        }

        /// <summary>
        /// Fetches announcements with only the access key header: no language or bearer token. Each
        /// entry is copied into a new object keeping just title and body. Returns an empty list,
        /// never null, when the server refuses or a call throws, and no 401 handling applies.
        /// </summary>
        public static List<AnnouncementObj> Request_GetAnnouncement_API() { 
            List<AnnouncementObj> allannlist = new List<AnnouncementObj>();
            string url = API_SERVER + API_BASE + Common.announcement;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";
                    // The access key is the only header sent.
                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseAnnouncementObj>(content);

                            if (response.success && response.data != null)
                            {
                                // Fields other than title and body in the server entries are
                                // dropped by this copy.
                                foreach (AnnouncementObj announcement in response.data)
                                {
                                    AnnouncementObj temp = new AnnouncementObj();

                                    temp.title = announcement.title;
                                    temp.body = announcement.body;
                                    allannlist.Add(temp);
                                }
                            }
                        }
                    }
                }
                return allannlist;
            }
            catch(Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                return allannlist;
            }
        }

        /// <summary>
        /// Posts the client's AppVersion and osType 3 and returns the server's version data, also
        /// storing its versionUpdatedDate. On refusal or exception it returns the empty
        /// AppVersionObj created at the start, not null; Message tells the two cases apart.
        /// </summary>
        public static AppVersionObj Request_CheckAppVersion_API()
        {
            AppVersionObj appversion = new AppVersionObj();
            string url = API_SERVER + API_BASE + Common.checkappversion;
            BRANOBEX.Models.RequestAppVersionObj appversionObj = new BRANOBEX.Models.RequestAppVersionObj();
            appversionObj.versionName = AppVersion;
            appversionObj.osType = 3;
            string postdata = JsonConvert.SerializeObject(appversionObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(url, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseAppVersionObj>(json.ToString());

                    if (responseObj.success && responseObj.data!=null)
                    {
                        appversion = responseObj.data;

                        // The only place that fills AppVersionUpdatedDate.
                        AppVersionUpdatedDate = appversion.versionUpdatedDate;

                        Message = responseObj.message;                    
                    }
                    else
                    {
                        Message = responseObj.message;                      
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    Write_LogFile(Message);
                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
            }
            else
            {
                Message = "Please, Check AppVersion API.";
            }
            return appversion;
        }

        /// <summary>
        /// GETs the signed-in user's devices and returns the server's list.
        /// </summary>
        public static List<DeviceObj> Request_GetCurrentDevices_API()
        {
            List<DeviceObj> devicelist = new List<DeviceObj>();
            string url = API_SERVER + API_BASE + Common.current_devices;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseDeviceObj>(content);

                            if (response.success && response.data != null)
                            {                             
                                devicelist = response.data;
                            }
                            else
                            {
                                Message = response.message;
                                // A refusal returns null instead of the empty list created above,
                                // so callers must check for null; exceptions also return null.
                                devicelist = null;
                            }
                        }
                    }
                }
                return devicelist;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
                devicelist = null;
                return null;
            }
        }

        /// <summary>
        /// GETs the home data and stores its customerSupportLink in the shared field; returns null
        /// on refusal or exception.
        /// </summary>
        public static HomeObj Request_Home_API()
        {
            HomeObj homeObj = new HomeObj();
            string url = API_SERVER + API_BASE + Common.home_api;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseHomeObj>(content);

                            if (response.success && response.data != null)
                            {
                                homeObj = response.data;

                                // Overwrites the shared link on every successful call.
                                customerSupportLink = homeObj.customerSupportLink;
                            }
                            else
                            {
                                Message = response.message;
                                homeObj = null;
                            }
                        }
                    }
                }
                return homeObj;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
                homeObj = null;
                return null;
            }
        }

        /// <summary>
        /// GETs the purchasable packages; returns null on refusal or exception, the server's list
        /// otherwise.
        /// </summary>
        public static List<PurchasePackageObj> Request_GetAllPackages_API()
        {
            List<PurchasePackageObj> packageslist = new List<PurchasePackageObj>();        
            string url = API_SERVER + API_BASE + Common.packages;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();
                            var response = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponsePurchasePackageObj>(content);

                            if (response.success && response.data != null)
                            {  
                                packageslist = response.data;
                            }
                            else
                            {
                                Message = response.message;
                                packageslist = null;
                            }
                        }
                    }
                }
                return packageslist;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
                packageslist = null;
                return null;
            }
        }

        /// <summary>
        /// Starts a payment by posting paymentmethod as paymentId and selected_productId as
        /// productId, so both must be set first. Returns the server's payment data, or an empty
        /// PaymentObj when the server refuses or a call throws; Message carries the reason.
        /// </summary>
        public static PaymentObj Request_MakePayment_API()
        {
            PaymentObj paymentObj = new PaymentObj();
            string url = API_SERVER + API_BASE + Common.payment_transaction;

            BRANOBEX.Models.RequestPaymentObj paymentRequestObj = new BRANOBEX.Models.RequestPaymentObj();
            // With paymentmethod still 0, the request goes out with paymentId 0.
            paymentRequestObj.paymentId = paymentmethod;
            paymentRequestObj.productId = selected_productId;
            string postdata = JsonConvert.SerializeObject(paymentRequestObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(url, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponsePaymentObj>(json.ToString());

                    if (responseObj.success && responseObj.data !=null)
                    {
                        paymentObj = responseObj.data;

                        Message = responseObj.message;
                    }
                    else
                    {
                        Message = responseObj.message;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    Write_LogFile(Message);
                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
            }
            else
            {
                Message = "Please, check data in Make Payment API.";
            }
            return paymentObj;
        }

        /// <summary>
        /// Asks the back end whether the transaction in transactionNo succeeded for the plan in
        /// selected_planId and the method in paymentmethod. Returns the server's data, or an empty
        /// CheckPaymentObj on refusal or exception.
        /// </summary>
        public static CheckPaymentObj Request_CheckPaymentTransaction_API()
        {
            CheckPaymentObj paymentObj = new CheckPaymentObj();
            string url = API_SERVER + API_BASE + Common.check_payment;

            BRANOBEX.Models.RequestCheckPaymentObj paymentRequestObj = new BRANOBEX.Models.RequestCheckPaymentObj();
            paymentRequestObj.paymentId = paymentmethod;
            // Runs outside the try: selected_planId must be a decimal integer string within int
            // range, or Convert.ToInt32 throws FormatException or OverflowException to the caller.
            paymentRequestObj.packageId = Convert.ToInt32(selected_planId.ToString());
            paymentRequestObj.transactionNo = transactionNo;
            string postdata = JsonConvert.SerializeObject(paymentRequestObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(url, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseCheckPaymentObj>(json.ToString());

                    if (responseObj.success && responseObj.data != null)
                    {
                        paymentObj = responseObj.data;

                        Message = responseObj.message;
                    }
                    else
                    {
                        Message = responseObj.message;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    Write_LogFile(Message);
                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
            }
            else
            {
                Message = "Please, check data in Payment Transaction Success API.";
            }
            return paymentObj;
        }

        /// <summary>
        /// Sends a GET with a JSON body {token, lang} to the web view host and returns the raw
        /// response text unparsed. The body needs the same reflection step as Connect_ServerBySlug.
        /// Returns an empty string on exception.
        /// </summary>
        public static string Request_WebView_API()
        {
            BRANOBEX.Models.WebViewRequestObj webviewRequestObj = new BRANOBEX.Models.WebViewRequestObj();
            webviewRequestObj.token = Common.accessToken;
            webviewRequestObj.lang = Language;

            string webviewbody = JsonConvert.SerializeObject(webviewRequestObj);

            string responseResult = "";
            string url = webview_baseurl + Common.websites;
            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                if (webRequest != null)
                {
                    webRequest.Method = Common.GET;
                    webRequest.Timeout = 12000;
                    webRequest.ContentType = "application/json";

                    webRequest.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    webRequest.Headers.Add("Content-Language", Language);
                    webRequest.Headers.Add("Authorization", "Bearer " + Common.accessToken);

                    // Same non-public field change as in Connect_ServerBySlug so GetRequestStream
                    // works on a GET.
                    Type type = webRequest.GetType();
                    object netRequest = type.GetProperty("CurrentMethod", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(webRequest);
                    Type type2 = netRequest.GetType();
                    type2.GetField("ContentBodyNotAllowed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .SetValue(netRequest, false);

                    using (StreamWriter sw = new StreamWriter(webRequest.GetRequestStream()))
                    {
                        sw.Write(webviewbody);
                    }

                    using (var stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            var content = sr.ReadToEnd();

                            // The text is returned as received; no success flag or message is
                            // checked here.
                            responseResult = content;
                        }
                    }
                }

                return responseResult;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                Write_LogFile(Message);
                // when token is invalid , will call stopservice
                if (Message.Contains("401"))
                {
                    StopService_WhenUnAuthorized();
                }
                return responseResult = "";
            }
        }

        /// <summary>
        /// Posts {deviceId}, using UserObj as the body type, to remove-device and returns the
        /// server's success flag with its message in Message.
        /// </summary>
        public static bool Request_RemoveDevice_API(string deviceId)
        {

            string url = API_SERVER + API_BASE + Common.remove_device;
            bool result = false;

            BRANOBEX.Models.UserObj remDevObj = new BRANOBEX.Models.UserObj();
            remDevObj.deviceId = deviceId;    
            string postdata = JsonConvert.SerializeObject(remDevObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(url, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseObj>(json.ToString());

                    if (responseObj.success)
                    {
                        Message = responseObj.message;
                        result = true;
                    }
                    else
                    {
                        Message = responseObj.message;
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    result = false;
                    Write_LogFile(Message);
                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
                return result;
            }
            else
            {
                Message = "Please, check data in RemoveDevice API";
                return result;
            }
        }

        /// <summary>
        /// Queries the external payment gateway directly, with no access key, language or bearer
        /// header. The request carries fxid, the transaction ID as fxddh, fxaction, and fxsign. A
        /// reply whose JSON text contains error anywhere is logged and the empty object is
        /// returned; any other reply is deserialized into CheckAliAndWechatPaymentObj. Exceptions
        /// return null.
        /// </summary>
        public static CheckAliAndWechatPaymentObj Request_CheckAliAndWechatPaymentTransaction_ExternalAPI(string transactionId)
        {           
            string destUrl = checktransactionURL_alipayandwechatpay;
            CheckAliAndWechatPaymentObj checkpayObj = new CheckAliAndWechatPaymentObj();
            BRANOBEX.Models.RequestCheckAliAndWechatPaymentObj reqObj = new RequestCheckAliAndWechatPaymentObj();
            reqObj.fxid = fxid;
            reqObj.fxddh = transactionId;
            reqObj.fxaction = fxaction;
            // The signature is the lowercase MD5 of fxid, order number, action and key joined with
            // no separators; changing the order or adding a separator changes the hash.
            reqObj.fxsign = CreateMD5(fxid + reqObj.fxddh + fxaction + fxkey);

            string postdata = JsonConvert.SerializeObject(reqObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(destUrl);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    response = client.PostAsync(destUrl, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);

                    dynamic responseObj = JsonConvert.DeserializeObject<dynamic>(json.ToString());

                    // Converts the parsed reply back to text so it can be searched and then
                    // deserialized into the typed object.
                    string temp = Convert.ToString(responseObj);

                    // A plain case-sensitive substring test over the whole JSON text, keys and
                    // values alike.
                    if (temp.Contains("error"))
                    {
                        Write_LogFile("TransactionId : " + transactionId + " Response Message : " + temp);
                    }
                    else {
                        checkpayObj = JsonConvert.DeserializeObject<CheckAliAndWechatPaymentObj>(temp);
                    }

                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    checkpayObj = null;
                    Write_LogFile(Message);
                }
                return checkpayObj;
            }
            else
            {
                Message = "Please, check data in Request AliAndWechatPay CheckTransacAPI";
                checkpayObj = null;
                return null;
            }       
        }

        /// <summary>
        /// Forwards the gateway's result object unchanged to the back end's notify endpoint with
        /// the usual headers and returns the back end's payment data. Returns null when the server
        /// refuses or a call throws.
        /// </summary>
        public static CheckPaymentObj Request_CheckAliAndWechatPaymentTransaction_InternalAPI(CheckAliAndWechatPaymentObj checkpaymentObj)
        {
            string destUrl = API_SERVER + API_BASE + Common.check_aliandwechatpay_transac;
            CheckPaymentObj temppayment = new CheckPaymentObj();

            // A null argument serializes to the JSON text null and is still posted.
            string postdata = JsonConvert.SerializeObject(checkpaymentObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(destUrl);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(destUrl, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseCheckPaymentObj>(json.ToString());

                    if (responseObj.success && responseObj.data != null)
                    {
                        temppayment = responseObj.data;

                        Message = responseObj.message;
                    }
                    else
                    {
                        temppayment = null;
                        Message = responseObj.message;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    temppayment = null;
                    Write_LogFile(Message);

                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
            }
            else
            {
                Message = "Please, check data in Payment Transaction Notify API.";
            }
            return temppayment;
        }

        /// <summary>
        /// Posts the user ID and device ID and returns the recent server list; an empty list, never
        /// null, when the server refuses or a call throws.
        /// </summary>
        public static List<RecentServerListObj> Request_Connected_ServerHistory()
        {
            string destUrl = API_SERVER + API_BASE + Common.connect_server_history;

            List<RecentServerListObj> result = new List<RecentServerListObj>();

            RequestRecentServerListObj requestObj = new RequestRecentServerListObj();
            // Runs before the try: UserId must be a decimal integer string, since the initial
            // empty string makes Convert.ToInt32 throw FormatException to the caller.
            // GetProcessorID also runs outside the try, so WMI errors propagate too.
            requestObj.vpnUserId = Convert.ToInt32(UserId);
            requestObj.deviceId = GetProcessorID();

            string postdata = JsonConvert.SerializeObject(requestObj);

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(destUrl);

            HttpResponseMessage response = null;
            StringContent content = null;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

            if (postdata != null)
            {
                try
                {
                    JToken parseJson = JToken.Parse(postdata);
                    content = new StringContent(postdata, Encoding.UTF8, "application/json");

                    content.Headers.Add("openApiAccessKey", OpenApiAccessKey);
                    content.Headers.Add("Content-Language", Language);

                    response = client.PostAsync(destUrl, content).Result;
                    string jsonContent = response.Content.ReadAsStringAsync().Result;

                    JToken json = JToken.Parse(jsonContent);
                    var responseObj = JsonConvert.DeserializeObject<BRANOBEX.Models.ResponseRecentServerListObj>(json.ToString());
         
                    if (responseObj.success && responseObj.data != null)
                    {
                        Message = responseObj.message;                       
                        result = responseObj.data;
                    }
                    else {
                        Message = responseObj.message;
                    }
                }
                catch (Exception ex)
                {
                    Message = ex.Message;                  
                    Write_LogFile(Message);

                    // when token is invalid , will call stopservice
                    if (Message.Contains("401"))
                    {
                        StopService_WhenUnAuthorized();
                    }
                }
            }
            else
            {
                Message = "Please, check request payload.";
            }
            return result;
        }
        #endregion   
    }
}
