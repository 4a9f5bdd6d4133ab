/*
 * Declares a WCF client and the XML-serialized message types for a point-of-sale gateway. A caller
 * builds a PosRequest: Ver10 holds a Header with credentials and ids, and a Transaction that
 * carries one operation. The caller passes it to PosGatewayInterfaceClient.DoTransaction, which
 * wraps it in a DoTransactionRequest message, sends it over the channel and returns the
 * PosResponse from the reply. In the reply, the Header carries the gateway result code and
 * transaction id. Its Transaction holds one operation-specific body, and ItemElementName names
 * which operation it is.
 */
namespace CreditHandler.HeartlandPorticoService {
    using System.Xml.Serialization;

    // The client, message contracts and data types of PosGatewayInterface that Heartland uses,
    // written from Heartland.cs, HeartlandExtensions.cs and the contract fragment in PosGateway.cs
    // (unwrapped messages carrying PosRequest/PosResponse, namespace http://Hps.Exchange.PosGateway).

    public class PosGatewayInterfaceClient : System.ServiceModel.ClientBase<PosGatewayInterface>, PosGatewayInterface {
        /// <summary>
        /// Binding and endpoint go straight to ClientBase, so the transport and the URL come
        /// entirely from the caller.
        /// </summary>
        public PosGatewayInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        /// <summary>
        /// These explicit interface implementations forward to the ClientBase channel proxy and are
        /// reachable only through a PosGatewayInterface reference.
        /// </summary>
        DoTransactionResponse PosGatewayInterface.DoTransaction(DoTransactionRequest request) => Channel.DoTransaction(request);
        System.Threading.Tasks.Task<DoTransactionResponse> PosGatewayInterface.DoTransactionAsync(DoTransactionRequest request) => Channel.DoTransactionAsync(request);
        DoApiKeyActivationResponse PosGatewayInterface.DoApiKeyActivation(DoApiKeyActivationRequest request) => Channel.DoApiKeyActivation(request);
        System.Threading.Tasks.Task<DoApiKeyActivationResponse> PosGatewayInterface.DoApiKeyActivationAsync(DoApiKeyActivationRequest request) => Channel.DoApiKeyActivationAsync(request);
        /// <summary>
        /// Wraps the request in the message contract and unwraps PosResponse from the reply. The
        /// cast is needed because the message-level DoTransaction is an explicit implementation and
        /// is not visible on the class itself.
        /// </summary>
        public PosResponse DoTransaction(PosRequest PosRequest) => ((PosGatewayInterface)this).DoTransaction(new DoTransactionRequest { PosRequest = PosRequest }).PosResponse;
    }

    /// <summary>
    /// IsWrapped=false puts the PosRequest element directly in the SOAP body with no operation
    /// wrapper element around it.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DoTransactionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Hps.Exchange.PosGateway", Order=0)] public PosRequest PosRequest;
    }
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DoTransactionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Hps.Exchange.PosGateway", Order=0)] public PosResponse PosResponse;
    }
    /// <summary>
    /// Both activation messages have no body members, so they travel as empty SOAP bodies.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DoApiKeyActivationRequest { }
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DoApiKeyActivationResponse { }

    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PrestigiousPropertyLimitType { }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosEBTBalanceInquiryRspType { }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class LodgingDataEditType { }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public enum prestigiousPropertyType { }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public enum advancedDepositTypeType { }
    /// <summary>
    /// XmlSerializer writes these members as the literal text Y and N.
    /// </summary>
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public enum booleanType { Y, N }

    /// <summary>
    /// AnonymousType means PosRequest exists only as this root element, with no named schema type.
    /// </summary>
    [XmlRoot(Namespace="http://Hps.Exchange.PosGateway", IsNullable=false)]
    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosRequest { public PosRequestVer10 Ver10; }

    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosRequestVer10 { public PosRequestVer10Header Header; public PosRequestVer10Transaction Transaction; }

    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosRequestVer10Header {
        public int LicenseId; public int SiteId; public int DeviceId;
        public string UserName; public string Password; public string DeveloperID; public string VersionNbr;
        /// <summary>
        /// Follows the XmlSerializer Specified convention: ClientTxnId is written only when
        /// ClientTxnIdSpecified is true. With the default false it is omitted, even if it holds a
        /// value such as 42, and XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        public long ClientTxnId; [XmlIgnore] public bool ClientTxnIdSpecified;
    }

    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosRequestVer10Transaction {
        /// <summary>
        /// BatchClose and TestCredentials both map to string, so the runtime type of Item cannot
        /// pick the element name. The serializer uses ItemElementName instead, and Item and
        /// ItemElementName must be set to match or serialization fails.
        /// </summary>
        [XmlElement("BatchClose", typeof(string))]
        [XmlElement("CreditAccountVerify", typeof(PosCreditAccountVerifyReqType))]
        [XmlElement("CreditAddToBatch", typeof(PosCreditAddToBatchReqType))]
        [XmlElement("CreditAuth", typeof(PosCreditAuthReqType))]
        [XmlElement("CreditReversal", typeof(PosCreditReversalReqType))]
        [XmlElement("CreditSale", typeof(PosCreditSaleReqType))]
        [XmlElement("TestCredentials", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item;
        /// <summary>
        /// On deserialization this is filled from the element name that was read, so it is never
        /// written as XML.
        /// </summary>
        [XmlIgnore] public ItemChoiceType1 ItemElementName;
    }

    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosCreditSaleReqType { public CreditSaleReqBlock1Type Block1; }
    /// <summary>
    /// Null reference members such as TagData or EMVData are left out of the XML, so a sale without
    /// chip data sends only Amt and CardData.
    /// </summary>
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class CreditSaleReqBlock1Type { public decimal Amt; public CardDataType CardData; public TagDataType TagData; public EMVDataType EMVData; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosCreditAuthReqType { public CreditAuthReqBlock1Type Block1; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class CreditAuthReqBlock1Type { public decimal Amt; public CardDataType CardData; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosCreditAccountVerifyReqType { public CreditAccountVerifyBlock1Type Block1; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class CreditAccountVerifyBlock1Type { public CardDataType CardData; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosCreditReversalReqType { public CreditReversalReqBlock1Type Block1; }
    /// <summary>
    /// A reversal sends ClientTxnId only when ClientTxnIdSpecified is set, under the same rule as
    /// the header field.
    /// </summary>
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class CreditReversalReqBlock1Type { public long ClientTxnId; [XmlIgnore] public bool ClientTxnIdSpecified; public decimal Amt; }
    /// <summary>
    /// Takes the gateway's own transaction id, the GatewayTxnId from an earlier response header,
    /// not the client's id.
    /// </summary>
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosCreditAddToBatchReqType { public long GatewayTxnId; }

    [XmlType(Namespace="http://Hps.Exchange.PosGateway")]
    public class CardDataType {
        /// <summary>
        /// The single XmlElement lets Item hold only a CardDataTypeTrackData, written as a
        /// TrackData element.
        /// </summary>
        [XmlElement("TrackData", typeof(CardDataTypeTrackData))] public object Item;
        public EncryptionDataType EncryptionData;
    }
    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class CardDataTypeTrackData {
        /// <summary>
        /// method becomes an attribute of TrackData only when methodSpecified is true; Value is the
        /// element's text content.
        /// </summary>
        [XmlAttribute] public CardDataTypeTrackDataMethod method; [XmlIgnore] public bool methodSpecified;
        [XmlText] public string Value;
    }
    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")] public enum CardDataTypeTrackDataMethod { SwipedByMSR, NFC }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class EncryptionDataType { public string Version; public string EncryptedTrackNumber; public string KTB; public string KSN; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class TagDataType { public TagDataTypeTagValues TagValues; }
    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class TagDataTypeTagValues { [XmlAttribute] public TagDataTypeTagValuesSource source; [XmlText] public string Value; }
    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")] public enum TagDataTypeTagValuesSource { chip }
    /// <summary>
    /// EMVChipCondition is written only when EMVChipConditionSpecified is true, otherwise the
    /// EMVData element is empty.
    /// </summary>
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class EMVDataType { public emvChipConditionType EMVChipCondition; [XmlIgnore] public bool EMVChipConditionSpecified; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public enum emvChipConditionType { CHIP_FAILED_PREV_SUCCESS, CHIP_FAILED_PREV_FAILED }

    [XmlRoot(Namespace="http://Hps.Exchange.PosGateway", IsNullable=false)]
    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosResponse { public PosResponseVer10 Ver10; }

    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosResponseVer10 { public PosResponseVer10Header Header; public PosResponseVer10Transaction Transaction; }

    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosResponseVer10Header { public int GatewayRspCode; public string GatewayRspMsg; public long GatewayTxnId; public int BatchId; }

    [XmlType(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public class PosResponseVer10Transaction {
        /// <summary>
        /// Four operations share AuthRspStatusType and two share string, so after deserialization
        /// ItemElementName is the only way to tell which operation replied.
        /// </summary>
        [XmlElement("BatchClose", typeof(PosBatchCloseRspType))]
        [XmlElement("CreditAccountVerify", typeof(AuthRspStatusType))]
        [XmlElement("CreditAddToBatch", typeof(string))]
        [XmlElement("CreditAuth", typeof(AuthRspStatusType))]
        [XmlElement("CreditReversal", typeof(AuthRspStatusType))]
        [XmlElement("CreditSale", typeof(AuthRspStatusType))]
        [XmlElement("TestCredentials", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item;
        [XmlIgnore] public ItemChoiceType2 ItemElementName;
    }

    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class AuthRspStatusType { public string RspCode; public string RspText; public string AuthCode; public string CardType; }
    [XmlType(Namespace="http://Hps.Exchange.PosGateway")] public class PosBatchCloseRspType { public int BatchId; public int BatchSeqNbr; public decimal TotalAmt; }
}
