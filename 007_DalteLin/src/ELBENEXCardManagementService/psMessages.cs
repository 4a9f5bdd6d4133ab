/*
 * Gives every psPortType operation a request class and a response class, so that WCF can write and
 * read wrapped SOAP bodies for the client. Each request is written as one wrapper element named
 * after its operation, with its public fields as child elements in ascending Order, all in one
 * namespace. Each response is read from a wrapper named after the operation plus "Response", whose
 * single child is named return. Field names, types, Order values and wrapper names together form
 * the wire contract, so changing any of them changes what goes over the wire. Most requests open
 * with a username and password pair; the createUser, updateUser and getPostalInfo families do not.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalteLin.ELBENEXCardManagementService {
    // Message contracts of psPortType, written from the fields psPortTypeClient sets (names, types and
    // order) and the type each operation returns.
    [MessageContract(WrapperName="getRegions", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getRegionsRequest {
        /// <summary>
        /// Order 0 and 1 make username the first child of the getRegions wrapper and password the
        /// second. WCF writes body members by ascending Order, so these numbers fix the sequence,
        /// not the order of declaration.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getRegionsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getRegionsResponse {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSRegions @return;
    }
    [MessageContract(WrapperName="resetPassword", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class resetPasswordRequest {
        /// <summary>
        /// The body is the same as getRegions; only the wrapper element name resetPassword tells
        /// the two operations apart on the wire.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="resetPasswordResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class resetPasswordResponse {
        /// <summary>
        /// Typed as the base PSResponse itself, as in ten other operations here, all of them
        /// updates, password calls, verifyUser, requestReplenish or addPromoCode.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="getConsumerSettings", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getConsumerSettingsRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getConsumerSettingsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getConsumerSettingsResponse {
        /// <summary>
        /// This is the read side of consumer settings. The write calls send PSConsumerSetting
        /// arrays instead of this type.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSConsumerSettings @return;
    }
    [MessageContract(WrapperName="registerAnotherCreditCardKeyed", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCreditCardKeyedRequest {
        /// <summary>
        /// Matches registerAnotherCardKeyedRequest member for member through Order 8; promoCode at
        /// Order 9 is its only extra child.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// Keyed card data goes as plain strings and ints. The Encrypted variants carry five
        /// encrypted-card members in place of cardNum, securityCode, expMonth and expYear.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string cardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string securityCode;
        /// <summary>
        /// expMonth and expYear are non-nullable ints, so they are always written; an unset field
        /// goes out as 0 rather than being left out.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public int expMonth;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int expYear;
        /// <summary>
        /// The billing members come as country, address, postal code, here and in every other keyed
        /// or encrypted card request in this file.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string billingCountry;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string billingAddress;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string billingPostalCode;
        /// <summary>
        /// This is the last child. A member given Order 10 or above would follow it; a lower value
        /// would move that member ahead of existing children.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string promoCode;
    }
    [MessageContract(WrapperName="registerAnotherCreditCardKeyedResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCreditCardKeyedResponse {
        /// <summary>
        /// PSTokenResponse derives from PSResponse. Ten operations here answer with it, and each of
        /// them creates a user, registers a card or retokenizes.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="registerAnotherCard", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCardRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// registerAnotherCard names the card by prepaid number and security code only, with no
        /// expiry or billing members.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string prepaidCardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string prepaidSecurityCode;
    }
    [MessageContract(WrapperName="registerAnotherCardResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCardResponse {
        /// <summary>
        /// It returns the same token type as the keyed and encrypted registrations, although its
        /// request is much smaller.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="getChargedCards", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getChargedCardsRequest {
        /// <summary>
        /// Only the credential pair is sent; the response names no card, so the result covers
        /// whatever the service links to these credentials.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getChargedCardsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getChargedCardsResponse {
        /// <summary>
        /// The result arrives as one return element typed PSChargedCardArray, a PSResponse
        /// subclass, rather than as a C# array.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSChargedCardArray @return;
    }
    [MessageContract(WrapperName="getUser", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getUserRequest {
        /// <summary>
        /// The credential-only shape is the same as getRegions and getChargedCards; only the
        /// wrapper name differs.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getUserResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getUserResponse {
        /// <summary>
        /// The user record comes back typed PSUser, a PSResponse subclass.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSUser @return;
    }
    [MessageContract(WrapperName="retokenize", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class retokenizeRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// cardId is a long here and in every other request that carries one, so it is always
        /// written, as 0 when unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        /// <summary>
        /// Unlike the keyed registrations, retokenize sends a security code but no card number or
        /// expiry; the card is named by cardId instead.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string securityCode;
        /// <summary>
        /// attributes travels as a single string; nothing in this class builds or checks its
        /// content.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public string attributes;
    }
    [MessageContract(WrapperName="retokenizeResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class retokenizeResponse {
        /// <summary>
        /// Retokenizing answers with the same PSTokenResponse as the create and register calls.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="verifyUser", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class verifyUserRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// passcode is a third child after the credential pair, and the answer is the plain
        /// PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string passcode;
    }
    [MessageContract(WrapperName="verifyUserResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class verifyUserResponse {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="getLocationsByLocation", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getLocationsByLocationRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// This search is keyed on postal and country strings, unlike getLocations, which takes
        /// longitude and latitude.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string country;
        /// <summary>
        /// A non-nullable float, so 0 is sent when it is unset; this contract has no way to leave
        /// the radius out.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public float maxProximityMiles;
        /// <summary>
        /// Also a value type, so it is always written, and false when not set.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public bool discountsOnly;
    }
    [MessageContract(WrapperName="getLocationsByLocationResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getLocationsByLocationResponse {
        /// <summary>
        /// getLocationsByLocation, getLocationsByUsage, getLocations and getPromoCampaigns all
        /// answer with PSPromoCampaigns, so the four results share one shape.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPromoCampaigns @return;
    }
    [MessageContract(WrapperName="getLocationsByUsage", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getLocationsByUsageRequest {
        /// <summary>
        /// Only credentials are sent; no location or filter members exist for this operation.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getLocationsByUsageResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getLocationsByUsageResponse {
        /// <summary>
        /// Same return type as the other location and campaign queries.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPromoCampaigns @return;
    }
    [MessageContract(WrapperName="registerAnotherCardKeyed", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCardKeyedRequest {
        /// <summary>
        /// Nine members, Order 0 to 8. Compared with registerAnotherCreditCardKeyedRequest, it
        /// lacks only promoCode.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string cardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string securityCode;
        /// <summary>
        /// Always written like the other int expiry fields, so callers must fill it even when the
        /// card data is incomplete.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public int expMonth;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int expYear;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string billingCountry;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string billingAddress;
        /// <summary>
        /// This is the last child here. The credit-card variant puts promoCode after it at Order 9.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string billingPostalCode;
    }
    [MessageContract(WrapperName="registerAnotherCardKeyedResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCardKeyedResponse {
        /// <summary>
        /// Answers with PSTokenResponse, like each card registration in this file.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="getPrepaidActivities", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPrepaidActivitiesRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// The activity query is scoped to one card, identified by this long.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        /// <summary>
        /// Under XmlSerializer, IsNullable makes a null startTime go out as an element marked
        /// xsi:nil instead of being dropped, so the element is always present.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] [XmlElement(IsNullable=true)] public System.Nullable<System.DateTime> startTime;
        /// <summary>
        /// endTime is handled the same way, so a null on either side is sent as nil rather than as
        /// a default date.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] [XmlElement(IsNullable=true)] public System.Nullable<System.DateTime> endTime;
        /// <summary>
        /// A plain int, so 0 is sent when maxRows is not set.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int maxRows;
    }
    [MessageContract(WrapperName="getPrepaidActivitiesResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPrepaidActivitiesResponse {
        /// <summary>
        /// The activity list comes back as a single PSPrepaidActivities element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPrepaidActivities @return;
    }
    [MessageContract(WrapperName="getReplenishInfo", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getReplenishInfoRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// getReplenishInfo narrows the query to one card and one replenishId, and both are longs,
        /// always written.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public long replenishId;
    }
    [MessageContract(WrapperName="getReplenishInfoResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getReplenishInfoResponse {
        /// <summary>
        /// The result is an array type that is itself carried in the one return element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSReplenishInfoArray @return;
    }
    [MessageContract(WrapperName="createUserKeyed", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserKeyedRequest {
        /// <summary>
        /// There is no credential pair at the start: the body opens with the card fields, and
        /// password and confirmPassword come late, at Order 18 and 19.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string cardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string securityCode;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public int expMonth;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public int expYear;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public string billingCountry;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string billingAddress;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string billingPostalCode;
        /// <summary>
        /// preferredCommType and carrierId are ints, so both are always sent, as 0 when unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public int preferredCommType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string email;
        /// <summary>
        /// email and mobile sit between preferredCommType and carrierId, the same order used by the
        /// other create and update requests that carry them.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string mobile;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public int carrierId;
        /// <summary>
        /// firstname and lastname come before the five address members here, as in every user
        /// create and update request.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=11)] public string firstname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=12)] public string lastname;
        /// <summary>
        /// address1, city, state, postal and country form the same five-member run, in the same
        /// order, in each user create and update request and in setupReplenish.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=13)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=14)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=15)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=16)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=17)] public string country;
        /// <summary>
        /// Both password fields are sent as given; this class does not compare them.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=18)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=19)] public string confirmPassword;
        /// <summary>
        /// The PSConsumerSetting[] type appears in each create and update call that takes settings,
        /// at a different Order in each: 20 here, 13, 10, 2, 21, 15 and 12 elsewhere.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=20)] public PSConsumerSetting[] consumerSettings;
        /// <summary>
        /// The last child, at Order 21, brings the member count to 22.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=21)] public string promoCode;
    }
    [MessageContract(WrapperName="createUserKeyedResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserKeyedResponse {
        /// <summary>
        /// A successful create answers with the same token type as card registration.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="updateUserWithMobile", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateUserWithMobileRequest {
        /// <summary>
        /// The account is named by oldUsername, and unlike updateUser this request has no username
        /// member.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string oldUsername;
        /// <summary>
        /// preferredCommType comes second here, ahead of the contact fields, matching its place
        /// relative to email in the create requests.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public int preferredCommType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string email;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string mobile;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public int carrierId;
        /// <summary>
        /// password is at Order 5, after the contact fields and before the name fields, a different
        /// slot from updateUser's Order 2.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string firstname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string lastname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=11)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=12)] public string country;
        /// <summary>
        /// Settings come last here at Order 13. There is no promoCode, unlike the keyed and
        /// encrypted creates.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=13)] public PSConsumerSetting[] consumerSettings;
    }
    [MessageContract(WrapperName="updateUserWithMobileResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateUserWithMobileResponse {
        /// <summary>
        /// Answers with plain PSResponse, like updateUser.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="requestReplenish", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class requestReplenishRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// The card and the replenishId together select what is requested, both as longs.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public long replenishId;
        /// <summary>
        /// amount is the only member of this request that can be null. Under XmlSerializer a null
        /// is still written, as a nil element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> amount;
    }
    [MessageContract(WrapperName="requestReplenishResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class requestReplenishResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="updateUser", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateUserRequest {
        /// <summary>
        /// Both oldUsername and username are sent, at Order 0 and 1, followed by password at Order
        /// 2.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string oldUsername;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string password;
        /// <summary>
        /// The name and address run follows password with the same member names as
        /// updateUserWithMobile, but without the contact members.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string firstname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public string lastname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string country;
        /// <summary>
        /// Settings are the last child, at Order 10.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public PSConsumerSetting[] consumerSettings;
    }
    [MessageContract(WrapperName="updateUserResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateUserResponse {
        /// <summary>
        /// Same answer type as updateUserWithMobile.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="setupReplenish", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class setupReplenishRequest {
        /// <summary>
        /// setupReplenish is the longest replenish request, with 15 members from Order 0 to 14.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        /// <summary>
        /// The replenish card's number, expiry and security code take Order 3 to 6, with the
        /// security code after the expiry, unlike the keyed card requests, which put securityCode
        /// before expMonth.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string replenishCardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public int replenishExpMonth;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int replenishExpYear;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string replenishSecurityCode;
        /// <summary>
        /// The address here uses unprefixed member names, not the billing ones used by the card
        /// registrations.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=11)] public string country;
        /// <summary>
        /// Under XmlSerializer a null amount goes out as nil.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=12)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> amount;
        /// <summary>
        /// A non-nullable int between the two nullable decimals, so it is always written, as 0 when
        /// unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=13)] public int replenishType;
        /// <summary>
        /// The element sent is named exactly threshhold, taken from the field name; renaming the
        /// field renames the element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=14)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> threshhold;
    }
    [MessageContract(WrapperName="setupReplenishResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class setupReplenishResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="getPromoCampaigns", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPromoCampaignsRequest {
        /// <summary>
        /// Credential-only request; the campaigns returned are not filtered by any member here.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getPromoCampaignsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPromoCampaignsResponse {
        /// <summary>
        /// Same PSPromoCampaigns shape as the three location queries.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPromoCampaigns @return;
    }
    [MessageContract(WrapperName="updateConsumerSettings", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateConsumerSettingsRequest {
        /// <summary>
        /// Only the settings array follows the credential pair, so the other profile fields are not
        /// sent.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// The same array type that the create and update user calls send.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public PSConsumerSetting[] consumerSettings;
    }
    [MessageContract(WrapperName="updateConsumerSettingsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateConsumerSettingsResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="registerAnotherCardEncrypted", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCardEncryptedRequest {
        /// <summary>
        /// Instead of keyed card fields, Order 2 to 6 carry entryType, cardReaderType,
        /// decryptedCardDataLen, encryptedCardDataHex and ksnHex.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string entryType;
        /// <summary>
        /// cardReaderType and decryptedCardDataLen are ints, so they are always written, as 0 when
        /// unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public int cardReaderType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public int decryptedCardDataLen;
        /// <summary>
        /// The value is sent as the string given; nothing here converts it or checks its hex form.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string encryptedCardDataHex;
        /// <summary>
        /// ksnHex is also passed through as a plain string right after the card data.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string ksnHex;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string billingCountry;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string billingAddress;
        /// <summary>
        /// The billing members follow the encrypted data in the same country, address, postal code
        /// order as the keyed requests.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string billingPostalCode;
    }
    [MessageContract(WrapperName="registerAnotherCardEncryptedResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCardEncryptedResponse {
        /// <summary>
        /// Answers with PSTokenResponse, like the keyed registration.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="getAuthHolds", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getAuthHoldsRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// The holds query is scoped to one card by this long.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
    }
    [MessageContract(WrapperName="getAuthHoldsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getAuthHoldsResponse {
        /// <summary>
        /// PSAuthHoldArray arrives as one return element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSAuthHoldArray @return;
    }
    [MessageContract(WrapperName="getPostalInfo", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPostalInfoRequest {
        /// <summary>
        /// This request takes no credentials at all, just postalCd and countryCd.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string postalCd;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string countryCd;
    }
    [MessageContract(WrapperName="getPostalInfoResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPostalInfoResponse {
        /// <summary>
        /// PSPostalInfo is a PSResponse subclass.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPostalInfo @return;
    }
    [MessageContract(WrapperName="createUserEncrypted", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserEncryptedRequest {
        /// <summary>
        /// This request has 23 members, Order 0 to 22. The five encrypted-card members replace the
        /// four keyed card members of createUserKeyed, and from billingCountry on the sequence
        /// matches createUserKeyed.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string entryType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public int cardReaderType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public int decryptedCardDataLen;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string encryptedCardDataHex;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public string ksnHex;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string billingCountry;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string billingAddress;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string billingPostalCode;
        /// <summary>
        /// From here to consumerSettings, each member is one Order higher than in createUserKeyed,
        /// because of the extra encrypted member.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public int preferredCommType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string email;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public string mobile;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=11)] public int carrierId;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=12)] public string firstname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=13)] public string lastname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=14)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=15)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=16)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=17)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=18)] public string country;
        /// <summary>
        /// The password pair sits at Order 19 and 20 here, against 18 and 19 in createUserKeyed.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=19)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=20)] public string confirmPassword;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=21)] public PSConsumerSetting[] consumerSettings;
        /// <summary>
        /// promoCode is the last child, at Order 22.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=22)] public string promoCode;
    }
    [MessageContract(WrapperName="createUserEncryptedResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserEncryptedResponse {
        /// <summary>
        /// Answers with PSTokenResponse, like the other creates.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="updateReplenish", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateReplenishRequest {
        /// <summary>
        /// The request shares the amount, replenishType and threshhold run with setupReplenish and
        /// adds replenCount at Order 7, but it carries no card or address fields.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        /// <summary>
        /// replenishId picks which replenishment is changed, together with cardId.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public long replenishId;
        /// <summary>
        /// Under XmlSerializer a null amount is written as nil.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> amount;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int replenishType;
        /// <summary>
        /// Same element name, threshhold, as in setupReplenish.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> threshhold;
        /// <summary>
        /// An int member that setupReplenish does not have; it is always written, as 0 when unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public int replenCount;
    }
    [MessageContract(WrapperName="updateReplenishResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateReplenishResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="changePassword", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class changePasswordRequest {
        /// <summary>
        /// The current credentials come first, then the new pair.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// newPassword and newPasswordConfirm are both sent; this class does not compare them.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string newPassword;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string newPasswordConfirm;
    }
    [MessageContract(WrapperName="changePasswordResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class changePasswordResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="createUserWithMobile", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserWithMobileRequest {
        /// <summary>
        /// Opens with prepaidCardNum and prepaidSecurityCode like createUser, but has no username
        /// member; email, mobile and carrierId take Order 3 to 5 instead.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string prepaidCardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string prepaidSecurityCode;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public int preferredCommType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string email;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public string mobile;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int carrierId;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string firstname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string lastname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=11)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=12)] public string country;
        /// <summary>
        /// The password pair is at Order 13 and 14, after the address run.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=13)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=14)] public string confirmPassword;
        /// <summary>
        /// Settings are the last child, with no promoCode after them.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=15)] public PSConsumerSetting[] consumerSettings;
    }
    [MessageContract(WrapperName="createUserWithMobileResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserWithMobileResponse {
        /// <summary>
        /// Answers with PSTokenResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="getReplenishments", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getReplenishmentsRequest {
        /// <summary>
        /// Same six-member shape as getPrepaidActivitiesRequest: credentials, cardId, startTime,
        /// endTime and maxRows at Order 0 to 5.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public long cardId;
        /// <summary>
        /// Under XmlSerializer a null bound is sent as a nil element, as in getPrepaidActivities.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] [XmlElement(IsNullable=true)] public System.Nullable<System.DateTime> startTime;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] [XmlElement(IsNullable=true)] public System.Nullable<System.DateTime> endTime;
        /// <summary>
        /// An int, so 0 is written when it is unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public int maxRows;
    }
    [MessageContract(WrapperName="getReplenishmentsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getReplenishmentsResponse {
        /// <summary>
        /// PSReplenishmentArray arrives as the single return child.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSReplenishmentArray @return;
    }
    [MessageContract(WrapperName="addPromoCode", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class addPromoCodeRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// The code is the third child, after the credential pair. The answer is plain PSResponse,
        /// so no campaign data comes back here.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string promoCode;
    }
    [MessageContract(WrapperName="addPromoCodeResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class addPromoCodeResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="getPrepaidAccounts", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPrepaidAccountsRequest {
        /// <summary>
        /// Credential-only request, the same shape as getRegions.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
    }
    [MessageContract(WrapperName="getPrepaidAccountsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getPrepaidAccountsResponse {
        /// <summary>
        /// PSPrepaidAccounts arrives as one return element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPrepaidAccounts @return;
    }
    [MessageContract(WrapperName="getLocations", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getLocationsRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// longitude is at Order 2 and latitude at Order 3. Both are nullable decimals, so the
        /// types would not catch values put in the wrong field.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> longitude;
        /// <summary>
        /// Under XmlSerializer a null coordinate is written as nil rather than omitted.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] [XmlElement(IsNullable=true)] public System.Nullable<decimal> latitude;
    }
    [MessageContract(WrapperName="getLocationsResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class getLocationsResponse {
        /// <summary>
        /// Same PSPromoCampaigns shape as the other location queries.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSPromoCampaigns @return;
    }
    [MessageContract(WrapperName="createUser", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserRequest {
        /// <summary>
        /// createUser is the only create request with a username member, at Order 2 after the
        /// prepaid card pair.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string prepaidCardNum;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string prepaidSecurityCode;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public string firstname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public string lastname;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string address1;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string city;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string state;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string postal;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string country;
        /// <summary>
        /// The password pair sits at Order 10 and 11, just before the settings.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=11)] public string confirmPassword;
        /// <summary>
        /// Settings are the last child, at Order 12.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=12)] public PSConsumerSetting[] consumerSettings;
    }
    [MessageContract(WrapperName="createUserResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class createUserResponse {
        /// <summary>
        /// Answers with PSTokenResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
    [MessageContract(WrapperName="updateRegion", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateRegionRequest {
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        /// <summary>
        /// regionId is an int, unlike the long cardId and replenishId members, and is always
        /// written, as 0 when unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public int regionId;
    }
    [MessageContract(WrapperName="updateRegionResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class updateRegionResponse {
        /// <summary>
        /// Answers with plain PSResponse.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSResponse @return;
    }
    [MessageContract(WrapperName="registerAnotherCreditCardEncrypted", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCreditCardEncryptedRequest {
        /// <summary>
        /// The first ten members match registerAnotherCardEncryptedRequest in name and Order, and
        /// promoCode follows at Order 10.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public string username;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=1)] public string password;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=2)] public string entryType;
        /// <summary>
        /// cardReaderType and decryptedCardDataLen are ints here too, so both are always sent.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=3)] public int cardReaderType;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=4)] public int decryptedCardDataLen;
        /// <summary>
        /// The encrypted data and ksnHex go as the strings given.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=5)] public string encryptedCardDataHex;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=6)] public string ksnHex;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=7)] public string billingCountry;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=8)] public string billingAddress;
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=9)] public string billingPostalCode;
        /// <summary>
        /// The last child; it is the only member that registerAnotherCardEncryptedRequest does not
        /// have.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=10)] public string promoCode;
    }
    [MessageContract(WrapperName="registerAnotherCreditCardEncryptedResponse", WrapperNamespace="http://ps.alvaza.com", IsWrapped=true)]
    public partial class registerAnotherCreditCardEncryptedResponse {
        /// <summary>
        /// Answers with PSTokenResponse, like every other card registration here.
        /// </summary>
        [MessageBodyMember(Namespace="http://ps.alvaza.com", Order=0)] public PSTokenResponse @return;
    }
}
