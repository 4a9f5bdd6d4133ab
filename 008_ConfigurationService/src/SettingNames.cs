/*
 * Constants holding the row names that ConfigurationService.GetValue, GetValue<T> and SaveToDB
 * take, so that a read and a save of one setting reach the same row. A misspelt name finds no row,
 * and GetValue<T> then returns the caller's default without any error, so callers should use these
 * constants rather than literals. Because they are const, C# copies each value into every assembly
 * that uses it when that assembly is compiled; changing a string here reaches another assembly
 * only after that assembly is rebuilt too. Some constants share one string, and so they read and
 * write a single setting.
 */
namespace ConfigurationService
{
    /// <summary>
    /// Setting names as DiscoverConfiguration spells them: each constant is its name upper-cased
    /// with dots turned into underscores (SESSIONTIMEOUT reads the "Session.Timeout" row). Each
    /// client's stored-value name reads the one seeded "CreditHandler.StoredValueName", and the
    /// advertisements' interval the row seeded as "Middleware.MiddlewareUpdatePromotions".
    /// </summary>
    public static class SettingNames
    {
        /// <summary>
        /// AdminPassword and Password are separate rows. SaveToDB on either one keeps an existing
        /// row's label, description and LocalOnly flag and replaces only its value.
        /// </summary>
        public const string ADMINPASSWORD = "AdminPassword";
        public const string AGERESTRICTION_CATEGORY = "AgeRestriction.Category";
        public const string AGERESTRICTION_PIN = "AgeRestriction.Pin";
        /// <summary>
        /// The override has its own row, whose name only extends the pin's name, so reading
        /// AGERESTRICTION_PIN never returns the override.
        /// </summary>
        public const string AGERESTRICTION_PIN_OVERRIDE = "AgeRestriction.Pin.Override";
        /// <summary>
        /// With GetValue&lt;bool&gt;, "true" or " TRUE " parses because the value is trimmed and
        /// the converter ignores case. "1" or "yes" fails: a warning is logged and the default is
        /// returned, which is false unless the caller passes another.
        /// </summary>
        public const string CAMERAENABLED = "CameraEnabled";
        public const string CAMERASNAPSHOTPATH = "CameraSnapshotPath";
        public const string CAMERASNAPSHOTUPLOAD = "CameraSnapshotUpload";
        public const string CREDITHANDLER_CANCELATIONAUDIOALERT = "CreditHandler.CancelationAudioAlert";
        public const string CREDITHANDLER_CASHCARD_LENGTH = "CreditHandler.CashCard.Length";
        public const string CREDITHANDLER_CASHCARD_PREFIX = "CreditHandler.CashCard.Prefix";
        /// <summary>
        /// This name, CREDITHANDLER_ELBENEX_STOREDVALUENAME and
        /// CREDITHANDLER_HEARTLAND_STOREDVALUENAME are the same string, so SaveToDB through any one
        /// of them changes what all three read.
        /// </summary>
        public const string CREDITHANDLER_CASHCARD_STOREDVALUENAME = "CreditHandler.StoredValueName";
        public const string CREDITHANDLER_CASHCARD_URI = "CreditHandler.CashCard.Uri";
        public const string CREDITHANDLER_CASHCARD_WEBTOKEN = "CreditHandler.CashCard.WebToken";
        /// <summary>
        /// With GetValue&lt;creditHandlerClientTypes&gt;, the trimmed label is matched ignoring
        /// case, so "demo" gives 0. A digit string also parses, so "3" gives Rfid.
        /// </summary>
        public const string CREDITHANDLER_CLIENT = "CreditHandler.Client";
        /// <summary>
        /// Only the raw string from GetValue(name) is useful here. GetValue&lt;T&gt; does not split
        /// a value into several amounts.
        /// </summary>
        public const string CREDITHANDLER_CREDITHANDLERCCRELOADAMOUNTS = "CreditHandler.CreditHandlerCCReloadAmounts";
        public const string CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Password";
        public const string CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.SerialNumber";
        public const string CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_TOKEN = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Token";
        public const string CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_URI = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Uri";
        public const string CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Username";
        public const string CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD = "CreditHandler.ELBENEX.ECOMMERCE.Password";
        public const string CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER = "CreditHandler.ELBENEX.ECOMMERCE.SerialNumber";
        public const string CREDITHANDLER_ELBENEX_ECOMMERCE_TOKEN = "CreditHandler.ELBENEX.ECOMMERCE.Token";
        public const string CREDITHANDLER_ELBENEX_ECOMMERCE_URI = "CreditHandler.ELBENEX.ECOMMERCE.Uri";
        public const string CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME = "CreditHandler.ELBENEX.ECOMMERCE.Username";
        public const string CREDITHANDLER_ELBENEX_STOREDVALUENAME = "CreditHandler.StoredValueName";
        public const string CREDITHANDLER_HEARTLAND_DEVELOPERID = "CreditHandler.Heartland.DeveloperId";
        public const string CREDITHANDLER_HEARTLAND_DEVICEID = "CreditHandler.Heartland.DeviceId";
        public const string CREDITHANDLER_HEARTLAND_ENCRYPTIONVERSIONTYPE = "CreditHandler.Heartland.EncryptionVersionType";
        public const string CREDITHANDLER_HEARTLAND_LICENSEID = "CreditHandler.Heartland.LicenseId";
        public const string CREDITHANDLER_HEARTLAND_PASSWORD = "CreditHandler.Heartland.Password";
        public const string CREDITHANDLER_HEARTLAND_SITEID = "CreditHandler.Heartland.SiteId";
        public const string CREDITHANDLER_HEARTLAND_STOREDVALUENAME = "CreditHandler.StoredValueName";
        public const string CREDITHANDLER_HEARTLAND_TALVENOTOKEN = "CreditHandler.Heartland.TalveNoToken";
        public const string CREDITHANDLER_HEARTLAND_TALVENOURI = "CreditHandler.Heartland.TalveNoUri";
        public const string CREDITHANDLER_HEARTLAND_URI = "CreditHandler.Heartland.Uri";
        public const string CREDITHANDLER_HEARTLAND_USERNAME = "CreditHandler.Heartland.Username";
        public const string CREDITHANDLER_HEARTLAND_VERSIONNBR = "CreditHandler.Heartland.VersionNbr";
        public const string CREDITHANDLER_LYNK_MAXNUMBERATTEMPTS = "CreditHandler.Lynk.MaxNumberAttempts";
        public const string CREDITHANDLER_LYNK_MAXNUMBERPIGGYBACKATTEMPTS = "CreditHandler.Lynk.MaxNumberPiggybackAttempts";
        /// <summary>
        /// CreditHandler.Lynk.RetryInterval and CreditHandler.RetryIntervalSeconds are two distinct
        /// rows. Only the second one states its unit in its name.
        /// </summary>
        public const string CREDITHANDLER_LYNK_RETRYINTERVAL = "CreditHandler.Lynk.RetryInterval";
        public const string CREDITHANDLER_MAXLIFETIME = "CreditHandler.MaxLifetime";
        public const string CREDITHANDLER_MAXNUMBEROFATTEMPTS = "CreditHandler.MaxNumberOfAttempts";
        public const string CREDITHANDLER_NAYAXLYNX_PASSWORD = "CreditHandler.NayaxLynx.Password";
        public const string CREDITHANDLER_NAYAXLYNX_TOKENID = "CreditHandler.NayaxLynx.TokenId";
        public const string CREDITHANDLER_NAYAXLYNX_URL = "CreditHandler.NayaxLynx.Url";
        public const string CREDITHANDLER_NAYAXLYNX_USERNAME = "CreditHandler.NayaxLynx.Username";
        public const string CREDITHANDLER_OFFLINECREDITCARDSALES = "CreditHandler.OfflineCreditCardSales";
        public const string CREDITHANDLER_OFFLINESALES = "CreditHandler.OfflineSales";
        public const string CREDITHANDLER_OFFLINESALESDEFAULTBALANCE = "CreditHandler.OfflineSalesDefaultBalance";
        public const string CREDITHANDLER_ONECARD_DEVKEY = "CreditHandler.OneCard.DevKey";
        public const string CREDITHANDLER_ONECARD_OPERATORID = "CreditHandler.OneCard.OperatorId";
        public const string CREDITHANDLER_ONECARD_ORIGINID = "CreditHandler.OneCard.OriginId";
        public const string CREDITHANDLER_ONECARD_PIN = "CreditHandler.OneCard.Pin";
        public const string CREDITHANDLER_ONECARD_TERMINALID = "CreditHandler.OneCard.TerminalId";
        public const string CREDITHANDLER_ONECARD_URL = "CreditHandler.OneCard.Url";
        public const string CREDITHANDLER_RETRYINTERVALSECONDS = "CreditHandler.RetryIntervalSeconds";
        public const string CREDITHANDLER_SWIPE_PREFIX = "CreditHandler.Swipe.Prefix";
        public const string CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS = "CreditHandler.TransactionTimeoutSeconds";
        public const string DEVICES_BARCODESCANNERPLAYSOUND = "Devices.BarcodeScannerPlaySound";
        public const string DEVICES_DP4500COMPARISONTHRESHOLD = "Devices.DP4500ComparisonThreshold";
        /// <summary>
        /// An empty value returns the caller's default and is never parsed. With
        /// GetValue&lt;magneticStripeReaderTypes&gt;(name) alone, that default is default(T), which
        /// is None (0).
        /// </summary>
        public const string DEVICES_MAGNETICSTRIPEREADER = "Devices.MagneticStripeReader";
        public const string DEVICES_NAYAXTERMINALSESSIONTIMEOUT = "Devices.NayaxTerminalSessionTimeout";
        public const string DEVICES_NAYAXTERMINALTIMEOUT = "Devices.NayaxTerminalTimeout";
        public const string DISPLAYRECEIPTOPTIONAL = "DisplayReceiptOptional";
        public const string DISPLAYRECEIPTTIMEOUT = "DisplayReceiptTimeout";
        public const string MIDDLEWARE_MIDDLEWAREAPIKEY = "Middleware.MiddlewareApiKey";
        public const string MIDDLEWARE_MIDDLEWAREPROVISIONING = "Middleware.MiddlewareProvisioning";
        public const string MIDDLEWARE_MIDDLEWARESENDCOLLECTIONS = "Middleware.MiddlewareSendCollections";
        public const string MIDDLEWARE_MIDDLEWARESENDHEARTBEAT = "Middleware.MiddlewareSendHeartbeat";
        public const string MIDDLEWARE_MIDDLEWARESENDMESSAGES = "Middleware.MiddlewareSendMessages";
        public const string MIDDLEWARE_MIDDLEWARESENDRELOADS = "Middleware.MiddlewareSendReloads";
        public const string MIDDLEWARE_MIDDLEWARESENDSALES = "Middleware.MiddlewareSendSales";
        public const string MIDDLEWARE_MIDDLEWAREUPDATEADVERTISEMENTS = "Middleware.MiddlewareUpdatePromotions";
        public const string MIDDLEWARE_MIDDLEWAREUPDATEBADGES = "Middleware.MiddlewareUpdateBadges";
        public const string MIDDLEWARE_MIDDLEWAREUPDATELOCATION = "Middleware.MiddlewareUpdateLocation";
        public const string MIDDLEWARE_MIDDLEWAREUPDATEPRODUCTS = "Middleware.MiddlewareUpdateProducts";
        public const string MIDDLEWARE_MIDDLEWAREURI = "Middleware.MiddlewareUri";
        public const string MULTILANGUAGEENABLED = "MultiLanguageEnabled";
        /// <summary>
        /// The bare row "Name" is distinct from every dotted name. SaveToDB treats a stored setting
        /// with a null Name as a missing row, so only a new row takes the localOnly argument.
        /// </summary>
        public const string NAME = "Name";
        public const string OUTOFSERVICELOCKENABLED = "OutOfServiceLockEnabled";
        public const string PASSWORD = "Password";
        public const string SCREENSAVER_VOLUME = "ScreenSaver.Volume";
        /// <summary>
        /// With GetValue&lt;int&gt;, " 30 " gives 30 after trimming. "30s" fails conversion: the
        /// warning logs both the setting name and the raw value, and the default is used.
        /// </summary>
        public const string SESSIONTIMEOUT = "Session.Timeout";
        /// <summary>
        /// With GetValue&lt;decimal&gt;, the text is parsed with the invariant culture, so "12.50"
        /// gives 12.50 whatever the machine's regional settings are.
        /// </summary>
        public const string SHOPPINGCART_MAXAMOUNT = "ShoppingCart.MaxAmount";
        public const string SHOPPINGCART_MAXQUANTITY = "ShoppingCart.MaxQuantity";
        /// <summary>
        /// With GetValue&lt;themeTypes&gt;, "kiosk" gives Kiosk. An unknown label makes
        /// Enum.TryParse return false, and the default is returned with no log entry, unlike a
        /// failed conversion to a non-enum type.
        /// </summary>
        public const string THEME = "Theme";
        public const string TIEREDPRICING_TIEREDPRICINGFEE = "TieredPricing.TieredPricingFee";
        /// <summary>
        /// With GetValue&lt;tieredPricingFeeTypes&gt;, "Flat" gives FIXED (0). "percentage" matches
        /// PERCENTAGE or its alias Percentage, and both are 1.
        /// </summary>
        public const string TIEREDPRICING_TIEREDPRICINGFEETYPE = "TieredPricing.TieredPricingFeeType";
        /// <summary>
        /// With GetValue&lt;tieredPricingTypes&gt;, "CASH" and "Credit" give Discount (1),
        /// "CREDITCARD" and "Standard" give Fee (2), and "Disabled" gives None (0).
        /// </summary>
        public const string TIEREDPRICING_TIEREDPRICINGTYPE = "TieredPricing.TieredPricingType";
        public const string TRANSACTIONFEE = "TransactionFee";
        /// <summary>
        /// With GetValue&lt;int&gt;, "9000" gives 9000. A value that does not convert to an int is
        /// logged and replaced by the default.
        /// </summary>
        public const string UDPMESSAGE_PORT = "UdpMessage.Port";
        public const string UDPMESSAGE_SUBNETADDRESS = "UdpMessage.SubnetAddress";
        public const string VENGO_ADUNITID = "Vengo.AdUnitId";
        public const string VENGO_ENABLED = "Vengo.Enabled";
        public const string VENGO_ORGID = "Vengo.OrgId";
        public const string VENGO_RATIO = "Vengo.Ratio";
        public const string VENGO_URI = "Vengo.Uri";
    }
}
