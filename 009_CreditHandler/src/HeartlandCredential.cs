/*
 * Settings for a Heartland gateway connection, plus a TalveNo endpoint and token, an NFC flag and
 * a stored-value name. The constructor gives every property except Password a starting value.
 */
using System;

namespace CreditHandler
{
    public class HeartlandCredential
    {
        public string Uri { get; set; }
        public int LicenseId { get; set; }
        public int SiteId { get; set; }
        public int DeviceId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DeveloperId { get; set; }
        public string VersionNbr { get; set; }

        public string TalveNoUri { get; set; }
        public string TalveNoToken { get; set; }
        public string EncryptionVersionType { get; set; }
        public bool NFC { get; set; }
        public string StoredValueName { get; set; }

        /// <summary>
        /// Password is not set here, so it stays null until configured; TalveNoToken starts empty
        /// rather than null.
        /// </summary>
        public HeartlandCredential()
        {
            this.Uri = "https://api2-c.heartlandportico.com/Hps.Exchange.PosGateway/PosGatewayService.asmx";
            // LicenseId, SiteId and DeviceId all start at 0, and nothing in this class checks
            // them.
            this.LicenseId = 0;
            this.SiteId = 0;
            this.DeviceId = 0;
            this.Username = "YOUR_USERNAME";
            this.DeveloperId = "YOUR_DEVELOPER_ID";
            this.VersionNbr = "YOUR_VERSION_NUMBER";
            // EncryptionVersionType is kept as a two-character string rather than a number, so its
            // leading zero is preserved.
            this.EncryptionVersionType = "02";
            this.TalveNoUri = "https://hercules.talvenome.com/v1/";
            this.TalveNoToken = String.Empty;
            this.NFC = false;
            this.StoredValueName = "TalveNo";
        }
    }
}
