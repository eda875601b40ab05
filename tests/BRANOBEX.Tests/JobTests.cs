/*
 * Runs the client's Common calls against the in-process API stub, one test per job that a page
 * does. StubServerFixture starts one ApiServer for the test class on a loopback port. xUnit builds
 * a new JobTests for each test, and its constructor points Common's server and gateway addresses
 * at that stub and empties the Log folder before the test runs. The helpers copy a fresh login's
 * token and user into Common's static fields before the calls under test. Orders stay unpaid until
 * a test calls the stub's MarkPaid, which is how the paid branches are reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using BRANOBEX.Models;
using BRANOBEX.Stubs;
using BRANOBEX.Utilities;
using BRANOBEX.ViewModels;
using Newtonsoft.Json;
using Xunit;

// Common keeps its state in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRANOBEX.Tests
{
    /// <summary>
    /// The API stub, started in-process on a free loopback port.
    /// </summary>
    public class StubServerFixture : IDisposable
    {
        /// <summary>
        /// The URL has no trailing slash; the constructor adds one, because HttpListener only
        /// accepts prefixes that end in a slash.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort();
        public readonly ApiServer Server;

        public StubServerFixture()
        {
            Server = new ApiServer(Url + "/");
            Server.Start();
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, and the listener is stopped at once
        /// so that port is released. The error-path test also uses this to build an address where
        /// nothing listens.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Closing the listener makes the stub's GetContext throw, which ends its accept loop.
        /// </summary>
        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Each job through the Common call that its page makes, the way that page makes it, against the stub.
    /// </summary>
    public class JobTests : IClassFixture<StubServerFixture>
    {
        /// <summary>
        /// The stub adds a device at login only for an id that account has not seen, so a new
        /// account ends up with exactly this one device.
        /// </summary>
        const string DeviceId = "TEST-DEVICE";
        readonly StubServerFixture stub;

        /// <summary>
        /// Runs before each test, so the API_SERVER that ErrorPaths points at a dead port is reset
        /// here and does not leak into later tests.
        /// </summary>
        public JobTests(StubServerFixture stub)
        {
            this.stub = stub;
            Common.API_SERVER = stub.Url;
            Common.checktransactionURL_alipayandwechatpay = stub.Url + "/pay";
            string log = Common.Get_CurrentDirectory() + "/Log";
            if (Directory.Exists(log)) Directory.Delete(log, true);
            Directory.CreateDirectory(log);
        }

        #region Helpers

        /// <summary>
        /// Posts a register or login body the way Login does.
        /// </summary>
        static ResponseObj PostAsLogin(string endpoint, string name, string password, string referCode = null)
        {
            // The stub stores osType as the device's type, which
            // Profile_DevicesAreListedAndRemoved expects back as 3.
            var user = new UserObj { name = name, osType = 3, deviceName = "PC", deviceId = DeviceId, password = password, referCode = referCode };
            var body = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            // The stub answers 403 to any /api/ call whose openApiAccessKey header differs from
            // its key.
            body.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);
            body.Headers.Add("Content-Language", Common.Language_English);
            // A refusal still comes back with status 200, and success false is in the body.
            string result = new HttpClient().PostAsync(Common.API_SERVER + Common.API_BASE + endpoint, body).Result.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<ResponseObj>(result);
        }

        /// <summary>
        /// Signs up a new account, logs in and keeps the session in Common as Login does.
        /// </summary>
        static User SignUpAndLogIn(string password = "secret")
        {
            // All tests share one stub and its accounts, so a random name keeps register clear of
            // the stub's taken-name refusal.
            string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(PostAsLogin(Common.register, name, password).success);
            ResponseObj login = PostAsLogin(Common.login, name, password);
            Assert.True(login.success, login.message);
            // A second call overwrites these fields. AddReferCode_AcceptsAnotherAccountsCodeOnce
            // relies on this to act as the second account.
            Common.accessToken = login.data.accessToken;
            Common.UserId = login.data.user.id;
            Common.UserName = login.data.user.name;
            Common.UserReferCode = login.data.user.ownReferCode;
            return login.data.user;
        }

        /// <summary>
        /// Chooses a plan as PurchasePackage's Buy button does and makes the order with the given method.
        /// </summary>
        static PaymentObj BuyPlan(string productId, int paymentMethod)
        {
            // Single throws unless exactly one plan has this product id, so a missing or
            // duplicated plan fails the test here.
            PurchasePackageObj plan = Common.Request_GetAllPackages_API().Single(p => p.productId == productId);
            Common.selected_planId = plan.id.ToString();
            Common.selected_planName = plan.name;
            Common.selected_productId = productId;
            Common.paymentmethod = paymentMethod;
            PaymentObj payment = Common.Request_MakePayment_API();
            // The payment-check calls take no argument, and the gateway query is passed
            // Common.transactionNo, so the number is kept there.
            Common.transactionNo = payment.transactionNo;
            return payment;
        }

        #endregion

        [Fact]
        public void Home_StartsOnConnectPage_AndEachCommandShowsItsPage()
        {
            var home = new HomeViewModel();
            Assert.IsType<ConnectServerViewModel>(home.CurrentChildView);

            home.ShowChoosePaymentViewCommand.Execute(null);
            Assert.IsType<ChoosePaymentViewModel>(home.CurrentChildView);
            home.ShowAddReferCodeViewCommand.Execute(null);
            Assert.IsType<AddReferCodeViewModel>(home.CurrentChildView);
        }

        [Fact]
        public void Inbox_ShowsTheServersAnnouncements()
        {
            var announcements = Common.Request_GetAnnouncement_API();

            Assert.NotEmpty(announcements);
            Assert.Contains(announcements, a => a.title == "Welcome" && !string.IsNullOrEmpty(a.body));
        }

        [Fact]
        public void CheckUpdate_GivesTheServersVersion()
        {
            SignUpAndLogIn();
            // CurrentVersion is a public field of the stub, so this changes what checkAppVersion
            // reports; it is set to Common.AppVersion at the end.
            stub.Server.CurrentVersion = "1.2.0";
            // Cleared first so that the NotEqual below shows the call filled it in.
            Common.AppVersionUpdatedDate = "";

            AppVersionObj version = Common.Request_CheckAppVersion_API();

            Assert.Equal("1.2.0", version.versionName);
            Assert.NotEqual("", Common.AppVersionUpdatedDate);
            stub.Server.CurrentVersion = Common.AppVersion;
        }

        [Fact]
        public void ConnectPage_NewAccount_HasFreePackageAndIsRefused()
        {
            SignUpAndLogIn();
            // Each field starts opposite to what a new account should give, so the asserts show
            // that the calls overwrote it.
            Common.customerSupportLink = "";
            Common.IsVIP = true;
            Common.IsPackageExpired = false;
            Common.UserPackageType = "";

            UserProfileObj profile = Common.Request_UserProfile_API();
            HomeObj home = Common.Request_Home_API();
            bool allowed = Common.Can_Connect_BRANOBEXServer();

            // A new account's ExpiresAt is DateTime.MinValue. The stub clamps the negative
            // difference to 0, so connect-server refuses with its no remaining time message.
            Assert.Equal(0, profile.remainingTime);
            Assert.False(Common.IsVIP);
            Assert.True(Common.IsPackageExpired);
            Assert.Equal("free", Common.UserPackageType);
            Assert.False(home.isReferCode);
            Assert.StartsWith("https://", Common.customerSupportLink);
            Assert.False(allowed);
            Assert.Contains("no remaining time", Common.Message);
        }

        [Fact]
        public void ServerConfig_FromDetailBySlug_DecryptsToTheOpenVpnConfig()
        {
            SignUpAndLogIn();
            // allservers needs no token, so null is passed.
            ServerDetailObj server = JsonConvert.DeserializeObject<ResponseServerObj>(Get(Common.allservers, null)).data.First();

            // Common.Connect_ServerBySlug sends its JSON body on this GET, which only .NET Framework allows.
            var detail = JsonConvert.DeserializeObject<ResponseServerDetailObjBySlug>(Get(Common.detail + "/" + server.slug, Common.accessToken));
            // This succeeds only if Common's AES key and IV match the ones the stub encrypted
            // with.
            string config = Common.GET_AES_DecryptedString(detail.data.config);

            Assert.Equal(server.serverIp, detail.data.serverIp);
            Assert.StartsWith("client\n", config);
            Assert.Contains("\nremote " + server.serverIp + " 1194\n", config);
        }

        /// <summary>
        /// GetResponse throws WebException on a 4xx answer, which fails the test. The stub reads
        /// the empty body as an empty JSON object, so detail/&lt;slug&gt; records its history entry
        /// with a null device id.
        /// </summary>
        static string Get(string endpoint, string token)
        {
            HttpWebRequest webRequest = WebRequest.CreateHttp(Common.API_SERVER + Common.API_BASE + endpoint);
            webRequest.Headers.Add("openApiAccessKey", Common.OpenApiAccessKey);
            if (token != null) webRequest.Headers.Add("Authorization", "Bearer " + token);
            using (var reader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void AddReferCode_AcceptsAnotherAccountsCodeOnce()
        {
            // The first account's code is read before the second sign-up replaces Common's
            // session.
            string friendsCode = SignUpAndLogIn().ownReferCode;
            User user = SignUpAndLogIn();

            Assert.False(Common.Request_AddReferCode_API("NO-SUCH-CODE"));
            Assert.Equal("Invalid refer code.", Common.Message);
            // The stub refuses a code whose owner is the account adding it.
            Assert.False(Common.Request_AddReferCode_API(user.ownReferCode));

            Assert.True(Common.Request_AddReferCode_API(friendsCode));
            Assert.True(Common.Request_Home_API().isReferCode);
            // An account that already has a refer code is refused, even when the same code is
            // added again.
            Assert.False(Common.Request_AddReferCode_API(friendsCode));
        }

        [Fact]
        public void Profile_ChangePasswordAndEmail()
        {
            User user = SignUpAndLogIn("old-password");

            Assert.True(Common.Request_ChangePassword_API("new-password"));
            Assert.True(Common.Request_ChangeEmail_API("user@mail.example"));
            Assert.False(Common.Request_ChangeEmail_API(""));

            // PostAsLogin does not write to Common, so these logins leave the test's session as it
            // is.
            Assert.False(PostAsLogin(Common.login, user.name, "old-password").success);
            ResponseObj login = PostAsLogin(Common.login, user.name, "new-password");
            Assert.True(login.success);
            Assert.Equal("user@mail.example", login.data.user.email);
        }

        [Fact]
        public void Profile_DevicesAreListedAndRemoved()
        {
            SignUpAndLogIn();

            // Single also fails if the login added a second device for the same id.
            DeviceObj device = Assert.Single(Common.Request_GetCurrentDevices_API());
            Assert.Equal(DeviceId, device.deviceId);
            Assert.Equal(3, device.deviceType);

            Assert.True(Common.Request_RemoveDevice_API(DeviceId));
            Assert.Empty(Common.Request_GetCurrentDevices_API());
            // Removing an id that is already gone gives Unknown device and success false.
            Assert.False(Common.Request_RemoveDevice_API(DeviceId));
        }

        [Fact]
        public void Profile_DeletedAccountCannotLogIn()
        {
            User user = SignUpAndLogIn();

            // remove-account drops the account and every session token it has.
            Assert.True(Common.Request_DeleteAccount_API());
            Assert.Equal("Account deleted.", Common.Message);

            ResponseObj login = PostAsLogin(Common.login, user.name, "secret");
            Assert.False(login.success);
            // The stub sends null data with every failed login.
            Assert.Null(login.data);
        }

        [Fact]
        public void Purchase_ListsTheFourPlans()
        {
            SignUpAndLogIn();

            var productIds = Common.Request_GetAllPackages_API().Select(p => p.productId).ToList();

            // Equal compares the two sequences item by item, so the order must match the stub's
            // plan list.
            Assert.Equal(new[] { "premium_vpn_2_7day", "premium_vpn_5_1m", "premium_vpn_11_3m", "premium_vpn_40_1y" }, productIds);
        }

        [Fact]
        public void PayByUsdt_UnpaidUntilPaid_ThenTheAccountMayConnect()
        {
            SignUpAndLogIn();
            PaymentObj payment = BuyPlan("premium_vpn_5_1m", Common.paymentmethod_usdt);
            Assert.False(string.IsNullOrEmpty(payment.transactionNo));
            // The url is the stub prefix plus order/ plus the transaction number, so it ends with
            // that number.
            Assert.EndsWith(payment.transactionNo, payment.url);

            Assert.False(Common.Request_CheckPaymentTransaction_API().paymentSuccess);
            Assert.False(Common.Can_Connect_BRANOBEXServer());

            // The next check-payment-success after MarkPaid adds the plan's days and marks the
            // order Applied.
            Assert.True(stub.Server.MarkPaid(payment.transactionNo));
            CheckPaymentObj paid = Common.Request_CheckPaymentTransaction_API();
            Assert.True(paid.paymentSuccess);
            Assert.Equal(Common.selected_planName, paid.packageName);

            UserProfileObj profile = Common.Request_UserProfile_API();
            // The 1 Month plan adds 30 days from now, which is 43200 minutes. The stub truncates
            // to whole minutes and time passes between calls, so a value slightly below 43200 is
            // allowed.
            Assert.InRange(profile.remainingTime, 30 * 24 * 60 - 2, 30 * 24 * 60);
            Assert.False(Common.IsPackageExpired);
            Assert.True(Common.Can_Connect_BRANOBEXServer());

            // the plan's time is added once, however often the payment is checked
            Common.Request_CheckPaymentTransaction_API();
            // The order is already Applied, so this check adds nothing and the time stays in the
            // same range.
            Assert.InRange(Common.Request_UserProfile_API().remainingTime, 30 * 24 * 60 - 2, 30 * 24 * 60);
        }

        [Fact]
        public void PayByAliPay_GatewayThenNotify_UnpaidUntilPaid()
        {
            SignUpAndLogIn();
            PaymentObj payment = BuyPlan("premium_vpn_2_7day", Common.paymentmethod_alipay);

            // The stub's /pay answers with the order only when the fxid, the fxaction of
            // orderquery and the MD5 sign it recomputes all match.
            CheckAliAndWechatPaymentObj order = Common.Request_CheckAliAndWechatPaymentTransaction_ExternalAPI(Common.transactionNo);
            Assert.Equal(payment.transactionNo, order.fxddh);
            Assert.Equal("unpaid", order.fxstatus);
            Assert.False(Common.Request_CheckAliAndWechatPaymentTransaction_InternalAPI(order).paymentSuccess);

            stub.Server.MarkPaid(payment.transactionNo);
            order = Common.Request_CheckAliAndWechatPaymentTransaction_ExternalAPI(Common.transactionNo);
            Assert.Equal("paid", order.fxstatus);
            CheckPaymentObj paid = Common.Request_CheckAliAndWechatPaymentTransaction_InternalAPI(order);
            Assert.True(paid.paymentSuccess);
            // expiredDate comes only with the paid answer and is formatted from the account's new
            // expiry.
            Assert.False(string.IsNullOrEmpty(paid.expiredDate));
        }

        [Fact]
        public void ErrorPaths_AreReportedInMessageAndLog()
        {
            // the gateway refuses a wrong sign: Common logs its answer and gives an empty order
            SignUpAndLogIn();
            BuyPlan("premium_vpn_2_7day", Common.paymentmethod_alipay);
            string fxkey = Common.fxkey;
            // A wrong fxkey changes the sign, so the stub answers status error with no fxstatus.
            // The key is put back at once so later calls sign correctly.
            Common.fxkey = "WRONG_KEY";
            CheckAliAndWechatPaymentObj refused = Common.Request_CheckAliAndWechatPaymentTransaction_ExternalAPI(Common.transactionNo);
            Common.fxkey = fxkey;
            Assert.Null(refused.fxstatus);
            Assert.Contains(LogFiles(), text => text.Contains(Common.transactionNo) && text.Contains("error"));

            // no server listening
            Common.API_SERVER = "http://127.0.0.1:" + StubServerFixture.FreePort();
            Common.Message = "";

            Assert.Empty(Common.Request_GetAnnouncement_API());
            Assert.NotEqual("", Common.Message);
            // With a string and a string collection, Contains checks membership: one log file's
            // whole text must equal Common.Message.
            Assert.Contains(Common.Message, LogFiles());
        }

        static string[] LogFiles()
        {
            // The constructor empties this folder before each test, so only the current test's
            // logs are read.
            return Directory.GetFiles(Common.Get_CurrentDirectory() + "/Log").Select(File.ReadAllText).ToArray();
        }
    }
}
