/*
 * Twenty request classes and twenty matching response classes, one pair per service operation;
 * each request carries the operation's arguments as public fields, and each response carries a
 * single returned value. A client fills in a request's fields, and the serializer writes them
 * inside the wrapper element named by WrapperName, ordered by their Order numbers; the reply is
 * read back into the response class of the same operation. The classes contain no logic and share
 * no state. The wire format therefore depends entirely on the wrapper names, namespaces, field
 * types and Order values, and changing any of them changes what the service receives.
 */
namespace CreditHandler.EPortConnectService {
    // Message contracts of ec2PortType, written from the fields ec2PortTypeClient sets and the
    // types it returns (document/literal wrapped, XmlSerializer, contract namespace urn:ec2.usatech.com).

    [System.ServiceModel.MessageContractAttribute(WrapperName="replenishEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishEncryptedRequest {
        /// <summary>
        /// Every request in this file begins with username, password and serialNumber at Orders 0
        /// to 2. A new field added to a request should keep that prefix and take an Order after it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// tranId is a long. GetELBENEXTransactionID returns the transaction's own numeric id; if
        /// there is none, it stores a new timestamp id on the transaction. A tranId taken from that
        /// method is therefore the same on every retry of one transaction.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        /// <summary>
        /// amount is a whole number, not a decimal. ToCurrency divides by 100m, so an amount of
        /// 1250 reads back as 12.50m and an amount of 5 as 0.05m.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        /// <summary>
        /// The encrypted form replaces the single cardData string with four fields at Orders 5 to
        /// 8: cardReaderType, decryptedCardDataLen, encryptedCardDataHex and ksnHex. In
        /// replenishPlainRequest, cardData alone sits at Order 5.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public int cardReaderType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public int decryptedCardDataLen;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string encryptedCardDataHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string ksnHex;
        /// <summary>
        /// Because of those four fields, entryType is at Order 9 here but at Order 6 in the plain
        /// request. Each contract numbers its own fields, so a field with the same name can have a
        /// different position in another class.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string entryType;
        /// <summary>
        /// replenishCardId and replenishConsumerId are long value types and cannot be null. If one
        /// is left unset, it is sent as 0 rather than left out of the message.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=10)] public long replenishCardId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=11)] public long replenishConsumerId;
        /// <summary>
        /// attributes is the last field of every request. ELBENEXAttributesToDictionary reads text
        /// of the form name=value&amp;name=value and unescapes each part: "a=1&amp;b=x%20y" gives
        /// a="1" and b="x y", a repeated key keeps its last value, and a part with no '=' maps to
        /// an empty string.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=12)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="replenishEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishEncryptedResponse {
        /// <summary>
        /// The @ lets the C# field use the keyword return as its name, so the reply element it
        /// reads is named return. Every response class in this file holds exactly one such field,
        /// at Order 0, and nothing else.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2ReplenishResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="replenishPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishPlainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        /// <summary>
        /// The plain form sends the card as one string instead of the four encrypted fields. That
        /// moves entryType, replenishCardId, replenishConsumerId and attributes to Orders 6 to 9.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string cardData;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public long replenishCardId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public long replenishConsumerId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="replenishPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishPlainResponse {
        /// <summary>
        /// replenishEncrypted, replenishPlain and replenishCash all return EC2ReplenishResponse, so
        /// one piece of code that handles that type can serve all three operations.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2ReplenishResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardInfoEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoEncryptedRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// getCardInfo and getCardId requests carry no tranId or amount, so the encrypted card
        /// fields start at Order 3, right after serialNumber.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public int cardReaderType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public int decryptedCardDataLen;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string encryptedCardDataHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string ksnHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardInfoEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoEncryptedResponse {
        /// <summary>
        /// Card info comes back as EC2CardInfo. The getCardId operations return EC2CardId instead,
        /// although their requests have exactly the same fields as these.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2CardInfo @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="batch", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class batchRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// batch carries tranId and amount but no card fields. tranResult and tranDetails follow as
        /// free strings at Orders 5 and 6, and nothing in this class checks what they contain.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string tranResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string tranDetails;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="batchResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class batchResponse {
        /// <summary>
        /// batch, cash, uploadFile, uploadDeviceInfo and untokenize all reply with the general
        /// EC2Response type, not a type specific to the operation.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2Response @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardInfoPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoPlainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// cardData comes right after serialNumber, at Order 3. getCardIdPlainRequest repeats this
        /// layout exactly: cardData, entryType, attributes.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public string cardData;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardInfoPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoPlainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2CardInfo @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="tokenizeEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizeEncryptedRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// Tokenize requests carry tranId but no amount. If tranId comes from
        /// GetELBENEXTransactionID, a transaction without a numeric id has its timestamp id stored
        /// before this call, and later calls for that transaction reuse it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public int cardReaderType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public int decryptedCardDataLen;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string encryptedCardDataHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string ksnHex;
        /// <summary>
        /// billingPostalCode and billingAddress are at Orders 8 and 9 in both tokenize forms. Here
        /// they follow the encrypted card fields; in the plain form they follow the card number,
        /// expiration date, security code and card holder.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string billingPostalCode;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string billingAddress;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=10)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="tokenizeEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizeEncryptedResponse {
        /// <summary>
        /// tokenizeEncrypted, tokenizePlain and retokenize return EC2TokenResponse. An
        /// ELBENEXCardToken holds a card id and a token as strings. ToXml writes it as XML with no
        /// declaration, and ToELBENEXCardToken reads it back, returning null instead of throwing
        /// when the text is not such a record.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2TokenResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="tokenizePlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizePlainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        /// <summary>
        /// The plain tokenize form sends the card number, expiration date and security code as
        /// separate strings at Orders 4 to 6, not as one cardData string. This class neither sets
        /// nor checks a format for them.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public string cardNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string expirationDate;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string securityCode;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string cardHolder;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string billingPostalCode;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string billingAddress;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=10)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="tokenizePlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizePlainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2TokenResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="processUpdates", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class processUpdatesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// processUpdates carries no transaction or card data. updateStatus and protocolVersion are
        /// ints, so a value left unset is sent as 0.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public int updateStatus;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public int protocolVersion;
        /// <summary>
        /// appType and appVersion are free strings at Orders 5 and 6, just before attributes.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string appType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string appVersion;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="processUpdatesResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class processUpdatesResponse {
        /// <summary>
        /// EC2ProcessUpdatesResponse is returned by this operation only.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2ProcessUpdatesResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="replenishCash", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishCashRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// replenishCash has the replenish ids but no card or entryType fields. After tranId and
        /// amount come replenishCardId and replenishConsumerId at Orders 5 and 6.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public long replenishCardId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public long replenishConsumerId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="replenishCashResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishCashResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2ReplenishResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardIdPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdPlainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public string cardData;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardIdPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdPlainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2CardId @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardIdEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdEncryptedRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public int cardReaderType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public int decryptedCardDataLen;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string encryptedCardDataHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string ksnHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="getCardIdEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdEncryptedResponse {
        /// <summary>
        /// Both getCardId forms return the same EC2CardId type, so their replies can be handled the
        /// same way whichever form was sent.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2CardId @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="cash", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class cashRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        /// <summary>
        /// cash is the only request with time fields. tranUTCTimeMs is a long because an int holds
        /// only about 24.8 days of milliseconds. tranUTCOffsetMs only needs to hold an offset:
        /// minus five hours is -18000000, well within the int range of about ±2.1 billion.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public long tranUTCTimeMs;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public int tranUTCOffsetMs;
        /// <summary>
        /// tranResult and tranDetails appear in batch, cash, chargePlain and chargeEncrypted. In
        /// each of these requests they come just before attributes.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string tranResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string tranDetails;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="cashResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class cashResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2Response @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="chargePlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargePlainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        /// <summary>
        /// chargePlain has the same fields as authPlain, plus tranResult and tranDetails inserted
        /// at Orders 7 and 8, which moves attributes from Order 7 to Order 9.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string cardData;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string tranResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string tranDetails;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="chargePlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargePlainResponse {
        /// <summary>
        /// authPlain, authEncrypted, chargePlain and chargeEncrypted all reply with
        /// EC2AuthResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2AuthResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="authEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authEncryptedRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public int cardReaderType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public int decryptedCardDataLen;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string encryptedCardDataHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string ksnHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string entryType;
        /// <summary>
        /// authEncrypted and chargeEncrypted share Orders 0 to 9. chargeEncrypted adds tranResult
        /// and tranDetails at Orders 10 and 11, so attributes is at Order 10 here and at Order 12
        /// there.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=10)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="authEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authEncryptedResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2AuthResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="chargeEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargeEncryptedRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public int cardReaderType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public int decryptedCardDataLen;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string encryptedCardDataHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string ksnHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=9)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=10)] public string tranResult;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=11)] public string tranDetails;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=12)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="chargeEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargeEncryptedResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2AuthResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadFile", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadFileRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// uploadFile describes the file with fileName, an int fileType and a long fileSize before
        /// the bytes themselves.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public string fileName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public int fileType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public long fileSize;
        /// <summary>
        /// XmlSerializer writes a byte array as base64 text, which makes it about a third larger:
        /// 3000 bytes become 4000 characters. fileSize is set separately, and nothing here ties it
        /// to fileContent.Length.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public byte[] fileContent;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadFileResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadFileResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2Response @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadDeviceInfo", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadDeviceInfoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// uploadDeviceInfo has no arguments other than the three shared fields, so anything else
        /// the call sends has to go in attributes, at Order 3.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="uploadDeviceInfoResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadDeviceInfoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2Response @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="untokenize", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class untokenizeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        /// <summary>
        /// untokenize and retokenize identify a saved card by a long cardId. ELBENEXCardToken
        /// stores CardId as a string, so filling this field from a token means parsing it, for
        /// example "48213" to 48213.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long cardId;
        /// <summary>
        /// tokenHex is a plain string, like ELBENEXCardToken.Token, and is sent unchanged; this
        /// class performs no conversion on it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public string tokenHex;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="untokenizeResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class untokenizeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2Response @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="authPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authPlainRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long tranId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public long amount;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string cardData;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string entryType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="authPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authPlainResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2AuthResponse @return;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="retokenize", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class retokenizeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public string username;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=1)] public string password;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=2)] public string serialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=3)] public long cardId;
        /// <summary>
        /// retokenize takes the card id with a security code, card holder and billing fields, but
        /// no card number, tranId or amount.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=4)] public string securityCode;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=5)] public string cardHolder;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=6)] public string billingPostalCode;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=7)] public string billingAddress;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=8)] public string attributes;
    }
    [System.ServiceModel.MessageContractAttribute(WrapperName="retokenizeResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class retokenizeResponse {
        /// <summary>
        /// The reply is EC2TokenResponse, the same type both tokenize operations return, so one
        /// piece of code can handle the results of all three.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ec2.usatech.com", Order=0)] public EC2TokenResponse @return;
    }
}
