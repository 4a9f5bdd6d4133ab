/*
 * Declares the response types of one SOAP namespace as a class hierarchy for XmlSerializer. Every
 * reply shares the return code, message and serial number of EC2Response. The XmlInclude list on
 * the base lets the serializer map an xsi:type in the XML to the matching subclass, so a call
 * typed to return EC2Response can hand back any of the derived types.
 */
namespace CreditHandler.EPortConnectService {
    // Data types of ec2PortType, written from the members ELBENEX reads.

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EC2AuthResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EC2ReplenishResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EC2CardInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EC2CardId))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EC2TokenResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EC2ProcessUpdatesResponse))]
    public partial class EC2Response {
        public int returnCode { get; set; }
        public string returnMessage { get; set; }
        public string serialNumber { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class EC2AuthResponse : EC2Response {
        public int actionCode { get; set; }
        public long newTranId { get; set; }
        public long cardId { get; set; }
        public long consumerId { get; set; }
        public long balanceAmount { get; set; }
        public string attributes { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class EC2ReplenishResponse : EC2AuthResponse {
        /// <summary>
        /// Inherits every authorization field and adds only the balance after replenishment.
        /// </summary>
        public long replenishBalanceAmount { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class EC2CardId : EC2Response {
        public long cardId { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class EC2CardInfo : EC2CardId {
        /// <summary>
        /// Repeats consumerId, balanceAmount and attributes from EC2AuthResponse but derives from
        /// EC2CardId, so a type test for EC2AuthResponse does not match an EC2CardInfo.
        /// </summary>
        public long consumerId { get; set; }
        public long balanceAmount { get; set; }
        public string attributes { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class EC2TokenResponse : EC2CardId {
        /// <summary>
        /// Gets cardId and the base reply fields through EC2CardId and adds only the token string.
        /// </summary>
        public string tokenHex { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class EC2ProcessUpdatesResponse : EC2Response {
        public string newPassword { get; set; }
    }
}
