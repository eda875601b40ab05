// STAND-IN for the provider's REST API server and for the AliPay/WeChat payment gateway, which cannot be had.
// It serves, on one HttpListener prefix, the routes that src/Utilities/Common.cs and the windows call, with the
// shapes that src/Models read, and keeps accounts, sessions, devices, refer codes, history and orders in memory.
// Billing is a stand-in that answers unpaid: only MarkPaid, called by a test, marks an order paid.
// Start: ApiServer.exe <prefix>, e.g. http://127.0.0.1:5080/ (under Mono: mono ApiServer.exe <prefix>).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace BRANOBEX.Stubs
{
    public class ApiServer : IDisposable
    {
        #region Keys shared with the client (the values in Common)

        public const string OpenApiAccessKey = "YOUR_OPEN_API_ACCESS_KEY";

        public const string AESPublicKey = "YOUR_AES_KEY_32_CHARACTERS_LONG_";

        public const string AESIVKey = "YOUR_AES_IV_16CH";

        public const string FxId = "YOUR_FX_ID";

        public const string FxKey = "YOUR_FX_KEY";

        #endregion

        #region State

        class Account
        {
            public int Id;
            public string Name, Password, Email = "", OwnReferCode, AddedReferCode;
            public DateTime ExpiresAt = DateTime.MinValue;
            public Plan Package = FreePlan;
            public List<Device> Devices = new List<Device>();
        }

        class Device
        {
            public int Id, DeviceType;
            public string DeviceId, DeviceName;
        }

        class Server
        {
            public string Name, Country, Slug, Ip;
            public int SignalCount;
        }

        class Plan
        {
            public int Id, Price, YuanPrice, Days;
            public string Name, ProductId;
        }

        class Order
        {
            public string TransactionNo;
            public int PaymentId;
            public Account Account;
            public Plan Plan;
            public DateTime CreatedAt;
            public bool Paid, Applied;
        }

        class History
        {
            public Account Account;
            public string DeviceId;
            public Server Server;
        }

        static readonly Plan FreePlan = new Plan { Id = 0, Name = "Free", ProductId = "" };

        readonly List<Plan> plans = new List<Plan>
        {
            new Plan { Id = 1, Name = "7 Days", ProductId = "premium_vpn_2_7day", Price = 2, YuanPrice = 14, Days = 7 },
            new Plan { Id = 2, Name = "1 Month", ProductId = "premium_vpn_5_1m", Price = 5, YuanPrice = 35, Days = 30 },
            new Plan { Id = 3, Name = "3 Months", ProductId = "premium_vpn_11_3m", Price = 11, YuanPrice = 78, Days = 90 },
            new Plan { Id = 4, Name = "1 Year", ProductId = "premium_vpn_40_1y", Price = 40, YuanPrice = 288, Days = 365 },
        };

        readonly List<Server> servers = new List<Server>
        {
            new Server { Name = "Tokyo", Country = "Japan", Slug = "jp-tokyo", Ip = "127.0.0.11", SignalCount = 5 },
            new Server { Name = "Singapore", Country = "Singapore", Slug = "sg-singapore", Ip = "127.0.0.12", SignalCount = 4 },
            new Server { Name = "Los Angeles", Country = "United States", Slug = "us-losangeles", Ip = "127.0.0.13", SignalCount = 2 },
        };

        readonly List<string[]> announcements = new List<string[]>
        {
            new[] { "Welcome", "Thank you for using SOLMEREN VPN." },
            new[] { "New servers", "Tokyo and Singapore are now open to every plan." },
        };

        public string CurrentVersion = "1.0.10";

        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        readonly List<History> history = new List<History>();
        readonly List<Order> orders = new List<Order>();
        readonly Random random = new Random();
        int lastId, lastDeviceId, lastOrder;

        #endregion

        readonly string prefix;
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();

        /// <summary>
        /// prefix is the listen address, ending in a slash: http://127.0.0.1:5080/
        /// </summary>
        public ApiServer(string prefix)
        {
            this.prefix = prefix;
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ApiServer.exe http://127.0.0.1:5080/");
                Environment.Exit(2);
            }
            new ApiServer(args[0]).Start();
            Console.WriteLine("API stub listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    lock (gate)
                    {
                        try { Handle(context); }
                        catch (Exception ex)
                        {
                            try { Reply(context, 500, false, ex.Message, null); }
                            catch (Exception) { }
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// Billing stand-in: the only way an order becomes paid. No route and no setting calls it.
        /// </summary>
        public bool MarkPaid(string transactionNo)
        {
            lock (gate)
            {
                Order order = orders.FirstOrDefault(o => o.TransactionNo == transactionNo);
                if (order == null) return false;
                order.Paid = true;
                return true;
            }
        }

        #region Routing

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            JObject req = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);

            if (path == "/pay")
            {
                GatewayOrderQuery(context, req);
                return;
            }
            if (path.StartsWith("/order/"))
            {
                OrderPage(context, path.Substring("/order/".Length));
                return;
            }
            if (path.StartsWith("/flags/"))
            {
                // a plain placeholder flag: 1x1 grey PNG
                Send(context, 200, "image/png", Convert.FromBase64String(
                    "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNoaGgAAAMEAYFL09IQAAAAAElFTkSuQmCC"));
                return;
            }
            if (!path.StartsWith("/api/"))
            {
                Reply(context, 404, false, "Not found.", null);
                return;
            }
            if (request.Headers["openApiAccessKey"] != OpenApiAccessKey)
            {
                Reply(context, 403, false, "Invalid openApiAccessKey.", null);
                return;
            }

            string route = path.Substring("/api/".Length);
            switch (route)
            {
                case "register": Register(context, req); return;
                case "login": Login(context, req); return;
                case "announcement":
                    Reply(context, 200, true, "", announcements.Select(a => new { title = a[0], body = a[1] }));
                    return;
                case "allservers": Reply(context, 200, true, "", servers.Select(ServerJson)); return;
            }

            // every other route needs a token issued by login and not logged out
            string authorization = request.Headers["Authorization"] ?? "";
            Account account;
            if (!authorization.StartsWith("Bearer ") || !sessions.TryGetValue(authorization.Substring(7), out account))
            {
                Reply(context, 401, false, "401 Unauthorized.", null);
                return;
            }

            switch (route)
            {
                case "logout":
                    sessions.Remove(authorization.Substring(7));
                    Reply(context, 200, true, "Logged out.", null);
                    return;
                case "profile":
                    int remaining = RemainingMinutes(account);
                    Reply(context, 200, true, "", new
                    {
                        vip = false, // no plan of this stand-in makes an account VIP
                        isExpired = remaining <= 0,
                        remainingTime = remaining,
                        freezeStatus = "",
                        package = PackageJson(account.Package)
                    });
                    return;
                case "change-password":
                    string newPassword = (string)req["newPassword"];
                    if (string.IsNullOrEmpty(newPassword))
                    {
                        Reply(context, 200, false, "Password can't be empty.", null);
                        return;
                    }
                    account.Password = newPassword;
                    Reply(context, 200, true, "Password changed.", null);
                    return;
                case "change-email":
                    string email = (string)req["email"];
                    if (string.IsNullOrEmpty(email) || !email.Contains("@"))
                    {
                        Reply(context, 200, false, "Please, enter a valid email.", null);
                        return;
                    }
                    account.Email = email;
                    Reply(context, 200, true, "Email changed.", null);
                    return;
                case "remove-account":
                    accounts.Remove(account);
                    foreach (var token in sessions.Where(s => s.Value == account).Select(s => s.Key).ToList())
                    {
                        sessions.Remove(token);
                    }
                    Reply(context, 200, true, "Account deleted.", null);
                    return;
                case "add-refercode":
                    string message = AddReferCode(account, (string)req["referCode"]);
                    Reply(context, 200, message == null, message ?? "Refer code added.", null);
                    return;
                case "current-devices":
                    Reply(context, 200, true, "", account.Devices.Select(d => new
                    {
                        id = d.Id, deviceId = d.DeviceId, deviceName = d.DeviceName, deviceType = d.DeviceType
                    }));
                    return;
                case "remove-device":
                    Device device = account.Devices.FirstOrDefault(d => d.DeviceId == (string)req["deviceId"]);
                    if (device == null)
                    {
                        Reply(context, 200, false, "Unknown device.", null);
                        return;
                    }
                    account.Devices.Remove(device);
                    Reply(context, 200, true, "Device removed.", null);
                    return;
                case "home-api":
                    Reply(context, 200, true, "", new
                    {
                        isReferCode = account.AddedReferCode != null,
                        customerSupportLink = "https://support-portal.example/",
                        websiteUrl = "https://www.vpnapp.example/",
                        referTitle = "Refer friends",
                        referDesc = "Share your refer code " + account.OwnReferCode + " with your friends.",
                        marquee = new { description = announcements[announcements.Count - 1][1], icons = new string[0] }
                    });
                    return;
                case "checkAppVersion":
                    Reply(context, 200, true, "", new
                    {
                        versionName = CurrentVersion,
                        versionUpdatedDate = "2026-12-01",
                        isForceUpdate = false,
                        appUrl = "https://vpn-download.example/"
                    });
                    return;
                case "packages":
                    Reply(context, 200, true, "", plans.Select(p => new
                    {
                        id = p.Id, name = p.Name, productId = p.ProductId, price = p.Price, yuanPrice = p.YuanPrice,
                        duration = p.Days + " days"
                    }));
                    return;
                case "detail/random":
                    Reply(context, 200, true, "", ServerJson(servers[random.Next(servers.Count)]));
                    return;
                case "connect-server":
                    if (RemainingMinutes(account) > 0)
                        Reply(context, 200, true, "You can connect.", null);
                    else
                        Reply(context, 200, false, "Your subscription has no remaining time. Please, purchase a package.", null);
                    return;
                case "connect-server-history":
                    string deviceId = (string)req["deviceId"];
                    var recent = history.Where(h => h.Account == account && h.DeviceId == deviceId)
                        .Reverse().Select(h => h.Server).Distinct()
                        .Select(s => new
                        {
                            vpnUserId = account.Id, slug = s.Slug, serverName = s.Name, deviceId = deviceId,
                            country = s.Country, flag = FlagUrl(s)
                        });
                    Reply(context, 200, true, "", recent);
                    return;
                case "process-transaction":
                    MakeOrder(context, account, req);
                    return;
                case "check-payment-success":
                    CheckPayment(context, account, (string)req["transactionNo"]);
                    return;
                case "notify":
                    CheckPayment(context, account, (string)req["fxddh"]);
                    return;
            }

            if (route.StartsWith("detail/"))
            {
                Server server = servers.FirstOrDefault(s => s.Slug == route.Substring("detail/".Length));
                if (server == null)
                {
                    Reply(context, 200, false, "Unknown server.", null);
                    return;
                }
                history.Add(new History { Account = account, DeviceId = (string)req["deviceId"], Server = server });
                Reply(context, 200, true, "Server detail.", new
                {
                    name = server.Name, slug = server.Slug, serverIp = server.Ip,
                    config = Encrypt("client\ndev tun\nproto udp\nremote " + server.Ip + " 1194\nresolv-retry infinite\n"
                        + "nobind\npersist-key\npersist-tun\nverb 3\n")
                });
                return;
            }
            Reply(context, 404, false, "Not found.", null);
        }

        #endregion

        #region Accounts

        void Register(HttpListenerContext context, JObject req)
        {
            string name = (string)req["name"], password = (string)req["password"], referCode = (string)req["referCode"];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            {
                Reply(context, 200, false, "UserName and password can't be empty.", null);
                return;
            }
            if (accounts.Any(a => a.Name == name))
            {
                Reply(context, 200, false, "The user name is already taken.", null);
                return;
            }
            var account = new Account
            {
                Id = ++lastId, Name = name, Password = password,
                OwnReferCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant()
            };
            if (!string.IsNullOrEmpty(referCode))
            {
                string message = AddReferCode(account, referCode);
                if (message != null)
                {
                    Reply(context, 200, false, message, null);
                    return;
                }
            }
            accounts.Add(account);
            Reply(context, 200, true, "Registered. Please, log in.", new { user = UserJson(account) });
        }

        void Login(HttpListenerContext context, JObject req)
        {
            Account account = accounts.FirstOrDefault(a => a.Name == (string)req["name"] && a.Password == (string)req["password"]);
            if (account == null)
            {
                Reply(context, 200, false, "Wrong user name or password.", null);
                return;
            }
            string deviceId = (string)req["deviceId"];
            if (!account.Devices.Any(d => d.DeviceId == deviceId))
            {
                account.Devices.Add(new Device
                {
                    Id = ++lastDeviceId, DeviceId = deviceId, DeviceName = (string)req["deviceName"],
                    DeviceType = (int?)req["osType"] ?? 0
                });
            }
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = account;
            Reply(context, 200, true, "Logged in.", new { user = UserJson(account), accessToken = token });
        }

        /// <summary>
        /// Another account's code, once per account. Returns the refusal, or null when it is added.
        /// </summary>
        string AddReferCode(Account account, string referCode)
        {
            if (account.AddedReferCode != null)
                return "A refer code was already added.";
            Account referrer = accounts.FirstOrDefault(a => a.OwnReferCode == referCode);
            if (referrer == null || referrer == account)
                return "Invalid refer code.";
            account.AddedReferCode = referCode;
            return null;
        }

        static int RemainingMinutes(Account account)
        {
            double minutes = (account.ExpiresAt - DateTime.Now).TotalMinutes;
            return minutes > 0 ? (int)minutes : 0;
        }

        static object UserJson(Account account)
        {
            return new
            {
                id = account.Id, accountId = (100000 + account.Id).ToString(), name = account.Name,
                email = account.Email, ownReferCode = account.OwnReferCode
            };
        }

        static object PackageJson(Plan plan)
        {
            return new
            {
                id = plan.Id, name = plan.Name, product_id = plan.ProductId, price = plan.Price,
                duration = plan.Days, duration_type = "day", type = plan == FreePlan ? "free" : "premium"
            };
        }

        #endregion

        #region Servers

        string FlagUrl(Server server)
        {
            return prefix + "flags/" + server.Slug + ".png";
        }

        object ServerJson(Server server)
        {
            return new
            {
                name = server.Name, country = server.Country, slug = server.Slug, flag = FlagUrl(server),
                serverIp = server.Ip, signalCount = server.SignalCount, isPro = false
            };
        }

        /// <summary>
        /// AES-CBC, PKCS7, the client's key and IV, base64: what Common.GET_AES_DecryptedString reverses.
        /// </summary>
        static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(AESPublicKey), Encoding.UTF8.GetBytes(AESIVKey)))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        #endregion

        #region Billing

        void MakeOrder(HttpListenerContext context, Account account, JObject req)
        {
            Plan plan = plans.FirstOrDefault(p => p.ProductId == (string)req["productId"]);
            if (plan == null)
            {
                Reply(context, 200, false, "Unknown package.", null);
                return;
            }
            var order = new Order
            {
                TransactionNo = "T" + DateTime.Now.ToString("yyyyMMdd") + (++lastOrder).ToString("D6"),
                PaymentId = (int?)req["paymentId"] ?? 0, Account = account, Plan = plan, CreatedAt = DateTime.Now
            };
            orders.Add(order);
            Reply(context, 200, true, "Order created.", new { transactionNo = order.TransactionNo, url = prefix + "order/" + order.TransactionNo });
        }

        /// <summary>
        /// check-payment-success and notify: unpaid until MarkPaid; the first answer after it adds the plan's time.
        /// </summary>
        void CheckPayment(HttpListenerContext context, Account account, string transactionNo)
        {
            Order order = orders.FirstOrDefault(o => o.TransactionNo == transactionNo && o.Account == account);
            if (order == null)
            {
                Reply(context, 200, false, "Unknown transaction.", null);
                return;
            }
            if (!order.Paid)
            {
                Reply(context, 200, true, "The payment is not completed yet.", new { transactionNo, paymentSuccess = false });
                return;
            }
            if (!order.Applied)
            {
                DateTime from = account.ExpiresAt > DateTime.Now ? account.ExpiresAt : DateTime.Now;
                account.ExpiresAt = from.AddDays(order.Plan.Days);
                account.Package = order.Plan;
                order.Applied = true;
            }
            Reply(context, 200, true, "Payment successful.", new
            {
                transactionNo, paymentId = order.PaymentId, packageId = order.Plan.Id, packagePrice = order.Plan.Price,
                packageYuanPrice = order.Plan.YuanPrice, packageName = order.Plan.Name,
                expiredDate = account.ExpiresAt.ToString("yyyy-MM-dd HH:mm:ss"), paymentSuccess = true
            });
        }

        /// <summary>
        /// The gateway's orderquery: fxsign is the MD5 (lower-case hex) of fxid + fxddh + fxaction + fxkey.
        /// </summary>
        void GatewayOrderQuery(HttpListenerContext context, JObject req)
        {
            string fxid = (string)req["fxid"], fxddh = (string)req["fxddh"], fxaction = (string)req["fxaction"];
            string sign;
            using (MD5 md5 = MD5.Create())
            {
                sign = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(fxid + fxddh + fxaction + FxKey))).Replace("-", "").ToLower();
            }
            Order order = orders.FirstOrDefault(o => o.TransactionNo == fxddh);
            object answer;
            if (fxid != FxId || fxaction != "orderquery" || (string)req["fxsign"] != sign)
                answer = new { status = "error", msg = "sign error" };
            else if (order == null)
                answer = new { status = "error", msg = "no such order" };
            else
                answer = new
                {
                    fxid, fxddh, fxorder = "GW" + order.TransactionNo, fxfee = order.Plan.YuanPrice.ToString(),
                    fxstatus = order.Paid ? "paid" : "unpaid", fxtime = order.CreatedAt.ToString("yyyy-MM-dd HH:mm:ss")
                };
            Send(context, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)));
        }

        /// <summary>
        /// The pay page that process-transaction's url opens: the order and its state.
        /// </summary>
        void OrderPage(HttpListenerContext context, string transactionNo)
        {
            Order order = orders.FirstOrDefault(o => o.TransactionNo == transactionNo);
            string html = order == null ? "<p>No such order.</p>" : "<h1>Order " + order.TransactionNo + "</h1><p>" + order.Plan.Name
                + ": $" + order.Plan.Price + " / &#165;" + order.Plan.YuanPrice + "</p><p>" + (order.Paid ? "Paid" : "Unpaid") + "</p>";
            Send(context, order == null ? 404 : 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }

        #endregion

        #region Replies

        static void Reply(HttpListenerContext context, int status, bool success, string message, object data)
        {
            string json = JsonConvert.SerializeObject(new { success, message, data });
            Send(context, status, "application/json", Encoding.UTF8.GetBytes(json));
        }

        static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        #endregion
    }
}
