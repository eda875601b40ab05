/*
 * Plain data classes with no methods or validation, used as request bodies and reply shapes. Most
 * replies share one envelope of success, message and data, where data is the only part that
 * changes between replies. message starts as an empty string, while data, lists and most strings
 * stay null unless something assigns them. Request types carry only the fields one call sends, and
 * some reply payloads nest other payload classes, such as HomeObj holding a MarqueeObj.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace BRANOBEX.Models
{
    /// <summary>
    /// Envelope whose data holds the signed-in user and access token. Read data only after checking
    /// success, because data has no default and stays null unless assigned.
    /// </summary>
    public class ResponseObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        /// <summary>
        /// NotMapped, from the data-annotations schema namespace, tells Entity Framework model
        /// building to skip this property. It does not change the property for ordinary get and set
        /// use.
        /// </summary>
        [NotMapped]
        public ResponseData data { get; set; }

    }
    public class ResponseData
    {
        [NotMapped]
        public User user { get; set; }
        /// <summary>
        /// The token comes back beside the user, not inside it, so code that copies the user fields
        /// must read this one separately.
        /// </summary>
        public string accessToken { get; set; }
    }

    /// <summary>
    /// The signed-in account in a login reply. Login copies these into Common's user fields.
    /// </summary>
    public class User
    {
        public string id { get; set; }
        public string accountId { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string ownReferCode { get; set; }
    }

    /// <summary>
    /// Request body for register, login, logout and remove-device; each sends the fields it needs.
    /// </summary>
    public class UserObj
    {
        public string name { get; set; }
        /// <summary>
        /// osType is a bare int with no enum and no range check. Whatever number is set is sent
        /// unchanged.
        /// </summary>
        public int osType { get; set; }
        public string deviceName { get; set; }
        public string deviceId { get; set; }
        public string password { get; set; }
        public string referCode { get; set; }
    }

    /// <summary>
    /// Same envelope shape, but data is a list. An unset list is null, not empty, so check it
    /// before counting or looping.
    /// </summary>
    public class ResponseAnnouncementObj
    {

        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public List<AnnouncementObj> data { get; set; }

    }
    public class AnnouncementObj
    {
        public string title { get; set; }
        public string body { get; set; }
    }

    /// <summary>
    /// Request body naming the running version and OS type. The answer comes back as
    /// ResponseAppVersionObj.
    /// </summary>
    public class RequestAppVersionObj
    {
        public string versionName { get; set; }
        public int osType { get; set; }

    }

    public class ResponseAppVersionObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public AppVersionObj data { get; set; }

    }



    public class AppVersionObj
    {
        public string versionName { get; set; }
        public string versionUpdatedDate { get; set; }
        /// <summary>
        /// A bool that defaults to false. If the field is never set, the version is treated as not
        /// forced.
        /// </summary>
        public bool isForceUpdate { get; set; }
        /// <summary>
        /// appUrl is text with no format check.
        /// </summary>
        public string appUrl { get; set; }
    }

    /// <summary>
    /// deviceId is a string here, and id is a separate int. The two are not interchangeable.
    /// </summary>
    public class DeviceObj
    {
        public int id { get; set; }
        public string deviceId { get; set; }
        public string deviceName { get; set; }
        public int deviceType { get; set; }
    }

    public class ResponseDeviceObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public List<DeviceObj> data { get; set; }

    }

    public class ResponseHomeObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public HomeObj data { get; set; }
    }

    /// <summary>
    /// Mixed flag types: appstoreReview and isReferCode are bools defaulting to false, but
    /// isPremiumUser is a string, so it must be compared as text.
    /// </summary>
    public class HomeObj
    {
        public MarqueeObj marquee { get; set; }
        public bool appstoreReview { get; set; } = false;
        public string subscribeUrl { get; set; }
        public string deviceName { get; set; }
        public string referTitle { get; set; }
        public string referDesc { get; set; }
        public string isPremiumUser { get; set; }
        public string websiteUrl { get; set; }
        public bool isReferCode { get; set; } = false;
        public string customerSupportLink { get; set; }
    }

    public class MarqueeObj
    {
        public string description { get; set; }
        /// <summary>
        /// icons is a list of strings with no default, so it is null when not supplied.
        /// </summary>
        public List<string> icons { get; set; }
    }

    public class PurchasePackageObj
    {
        public int id { get; set; }
        public string name { get; set; }
        public string productId { get; set; }
        /// <summary>
        /// price, promotionPrice and yuanPrice are whole ints with no currency or scale stored
        /// beside them.
        /// </summary>
        public int price { get; set; }   // Price
        public int promotionPrice { get; set; }   //Promotion Price
        public string duration { get; set; }   // Duration
        public int recommendedStatus { get; set; } = 0;  // RecommendedStatus
        public string createdAt { get; set; }   // CreatedAt
        public bool isSubscription { get; set; }
        /// <summary>
        /// remainingTime is nullable but starts at 0. It becomes null only if null is assigned
        /// explicitly, so readers must handle both 0 and null.
        /// </summary>
        public int? remainingTime { get; set; } = 0;
        public string expiredDate { get; set; }
        public int yuanPrice { get; set; }
    }

    public class ResponsePurchasePackageObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public List<PurchasePackageObj> data { get; set; }
    }
    /// <summary>
    /// Names the payment method by paymentId and the product by productId. The reply carries a url
    /// and a transactionNo.
    /// </summary>
    public class RequestPaymentObj
    {
        public int paymentId { get; set; }
        public string productId { get; set; }
    }
    public class ResponsePaymentObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public PaymentObj data { get; set; }
    }
    public class PaymentObj
    {
        public string url { get; set; }
        public string transactionNo { get; set; }
    }
    /// <summary>
    /// paymentId, packageId and transactionNo here match the fields echoed back in CheckPaymentObj.
    /// </summary>
    public class RequestCheckPaymentObj
    {
        public int paymentId { get; set; }
        public int packageId { get; set; }
        public string transactionNo { get; set; }
    }

    public class ResponseCheckPaymentObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public CheckPaymentObj data { get; set; }
    }
    public class CheckPaymentObj
    {

        public string transactionNo { get; set; }
        public int paymentId { get; set; }
        public int packageId { get; set; }
        public int packagePrice { get; set; }
        public int packageYuanPrice { get; set; }
        public string packageName { get; set; }
        public string expiredDate { get; set; }
        /// <summary>
        /// paymentSuccess defaults to false, so an unset flag reads as not paid.
        /// </summary>
        public bool paymentSuccess { get; set; }
    }

    public class WebViewRequestObj
    {
        public string token { get; set; }
        public string lang { get; set; }
    }

    /// <summary>
    /// Every field is a string and nothing checks or builds fxsign here. Whoever fills this object
    /// supplies all four values.
    /// </summary>
    public class RequestCheckAliAndWechatPaymentObj
    {
        public string fxid { get; set; }
        public string fxddh { get; set; }
        public string fxaction { get; set; }
        public string fxsign { get; set; }
    }

    /// <summary>
    /// fee and time are kept as strings too, so any numeric or date use has to parse them first.
    /// </summary>
    public class CheckAliAndWechatPaymentObj
    {
        public string fxid { get; set; }
        public string fxddh { get; set; }
        public string fxorder { get; set; }
        public string fxfee { get; set; }
        public string fxstatus { get; set; }
        public string fxtime { get; set; }
        public string fxsign { get; set; }

    }
    /// <summary>
    /// Identifies a server by slug together with the device and OS type.
    /// </summary>
    public class ConnectionRequestObj
    {
        public int osType { get; set; }
        public string slug { get; set; }
        public string deviceId { get; set; }
    }

    public class RequestRecentServerListObj
    {
        /// <summary>
        /// vpnUserId is an int user key, paired with deviceId to scope the recent list to one
        /// device.
        /// </summary>
        public int vpnUserId { get; set; }
        public string deviceId { get; set; }
    }

    public class ResponseRecentServerListObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public List<RecentServerListObj> data { get; set; }
    }

    public class RecentServerListObj
    {
        public int vpnUserId { get; set; }
        public string slug { get; set; }
        public string serverName { get; set; }
        public string deviceId { get; set; }
        public string country { get; set; }
        public string flag { get; set; }
    }

    /// <summary>
    /// Every string except name defaults to empty, and the counts default to 0. An unset field
    /// therefore reads as blank or zero instead of null, except name.
    /// </summary>
    public class ServerDetailObj
    {
        public string name { get; set; }
        public string flag { get; set; } = "";
        public string country { get; set; } = "";
        public string slug { get; set; } = "";
        public string serverIp { get; set; } = "";
        /// <summary>
        /// isPro is a plain bool, false unless set.
        /// </summary>
        public bool isPro { get; set; }
        public string createdAt { get; set; } = "";
        public int activeUser { get; set; } = 0;
        public int signalCount { get; set; } = 0;
    }
    /// <summary>
    /// A server by slug: config is the AES-encrypted OpenVPN config, written to serverIp.ovpn.
    /// </summary>
    public class ServerDetailObjBySlug
    {
        public string config { get; set; }
        public string serverIp { get; set; }
    }
    public class ResponseServerObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public List<ServerDetailObj> data { get; set; }

    }
    public class ResponseServerDetailObjBySlug
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public ServerDetailObjBySlug data { get; set; }

    }

    /// <summary>
    /// The random pick returns a ServerDetailObj, which has no config field. A connection still
    /// needs a ServerDetailObjBySlug, fetched by its slug.
    /// </summary>
    public class ResponseServerDetailObjByRandom
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public ServerDetailObj data { get; set; }

    }

    public class ResponseUserProfileObj
    {
        public bool success { get; set; }
        public string message { get; set; } = "";
        [NotMapped]
        public UserProfileObj data { get; set; }

    }

    public class UserProfileObj
    {
        public bool vip { get; set; }
        public bool enableWebPay { get; set; }
        /// <summary>
        /// freezeStatus is text defaulting to empty, not a bool.
        /// </summary>
        public string freezeStatus { get; set; } = "";
        public PackageObj package { get; set; }
        public bool isExpired { get; set; }
        /// <summary>
        /// Unlike PurchasePackageObj.remainingTime, this one is a non-nullable int, so a missing
        /// value shows as 0.
        /// </summary>
        public int remainingTime { get; set; }
        public bool appstoreReview { get; set; } = false;


    }

    /// <summary>
    /// Uses snake_case names, unlike PurchasePackageObj. Here duration is an int paired with
    /// duration_type, whereas PurchasePackageObj keeps duration as one string.
    /// </summary>
    public class PackageObj
    {
        public int id { get; set; }
        public string name { get; set; }
        public string product_id { get; set; }
        public string description { get; set; }
        public int price { get; set; }
        public int promotion_price { get; set; }
        public int duration { get; set; }
        public string duration_type { get; set; }
        public string type { get; set; }
        public int recommended_status { get; set; }
        public string name_mm { get; set; }
        public string name_th { get; set; }
        public string name_zh { get; set; }
    }

    /// <summary>
    /// Single-field bodies: each change call sends only its one new value.
    /// </summary>
    public class ChangeUserPasswordObj
    {
        public string newPassword { get; set; }
    }

    public class ChangeUserEmailObj
    {
        public string email { get; set; }
    }

    public class AddReferCodeObj
    {
        public string referCode { get; set; }
    }

}
