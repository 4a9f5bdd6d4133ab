/*
 * Declares the WCF contract that a client channel or proxy uses to exchange SOAP messages with the
 * card-management service, with one request object in and one response object out per call. Every
 * operation is declared twice: a blocking method, and a Task-returning method whose name adds an
 * Async suffix. Both declarations carry the same Action and ReplyAction, so WCF merges them into
 * one operation on the wire. WCF reads these attributes when a channel factory or client for the
 * interface is built. A wrong attribute value therefore raises an exception at that point, not at
 * a later call. Nothing here holds state; the message contents come from the request and response
 * types.
 */
namespace DalteLin.ELBENEXCardManagementService {
    // Service contract of the card-management service, written from the operations psPortTypeClient
    // implements (document/literal wrapped, XmlSerializer; actions "urn:<operation>").
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ps.alvaza.com", ConfigurationName="ELBENEXCardManagementService.psPortType")]
    public interface psPortType {
        /// <summary>
        /// The service dispatches each incoming message on its Action string, and the client checks
        /// the reply against ReplyAction. Changing either string on one side only makes calls fail
        /// with an action mismatch. Across this contract, every ReplyAction is its Action with
        /// "Response" appended; for example, "urn:getRegions" pairs with "urn:getRegionsResponse".
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getRegions", ReplyAction="urn:getRegionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getRegionsResponse getRegions(getRegionsRequest request);
        /// <summary>
        /// WCF pairs this method with getRegions because three things hold: the name is the
        /// synchronous name plus Async, the return type is a Task of the same response type, and
        /// the Action matches. Awaiting it frees the calling thread for the length of the round
        /// trip.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getRegions", ReplyAction="urn:getRegionsResponse")]
        System.Threading.Tasks.Task<getRegionsResponse> getRegionsAsync(getRegionsRequest request);
        /// <summary>
        /// With XmlSerializerFormatAttribute, this operation's messages are serialized by
        /// XmlSerializer instead of the DataContractSerializer. SupportFaults=true extends that to
        /// the detail of any fault declared for the operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:resetPassword", ReplyAction="urn:resetPasswordResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        resetPasswordResponse resetPassword(resetPasswordRequest request);
        /// <summary>
        /// There is no CancellationToken parameter, so the caller cannot cancel the request once it
        /// is sent. The call ends only when the reply arrives, the binding's send timeout expires,
        /// or the channel is aborted.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:resetPassword", ReplyAction="urn:resetPasswordResponse")]
        System.Threading.Tasks.Task<resetPasswordResponse> resetPasswordAsync(resetPasswordRequest request);
        /// <summary>
        /// IsOneWay is left at its default of false. The synchronous call therefore blocks until
        /// the reply arrives or the send timeout raises a TimeoutException.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getConsumerSettings", ReplyAction="urn:getConsumerSettingsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getConsumerSettingsResponse getConsumerSettings(getConsumerSettingsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getConsumerSettings", ReplyAction="urn:getConsumerSettingsResponse")]
        System.Threading.Tasks.Task<getConsumerSettingsResponse> getConsumerSettingsAsync(getConsumerSettingsRequest request);
        /// <summary>
        /// The Keyed and Encrypted registration variants are separate operations, each with its own
        /// Action and request type. Calling a different variant sends a different action, and the
        /// service dispatches on that action, so the choice of method decides which handling runs.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCreditCardKeyed", ReplyAction="urn:registerAnotherCreditCardKeyedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        registerAnotherCreditCardKeyedResponse registerAnotherCreditCardKeyed(registerAnotherCreditCardKeyedRequest request);
        /// <summary>
        /// If the service answers with a SOAP fault, the returned Task faults, typically with a
        /// FaultException. The exception surfaces only when the task is awaited or its Result is
        /// read.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCreditCardKeyed", ReplyAction="urn:registerAnotherCreditCardKeyedResponse")]
        System.Threading.Tasks.Task<registerAnotherCreditCardKeyedResponse> registerAnotherCreditCardKeyedAsync(registerAnotherCreditCardKeyedRequest request);
        /// <summary>
        /// Within one contract, two distinct operations may not share an Action, or the contract is
        /// rejected when loaded. Only a sync/async pair like this one may repeat an Action.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCard", ReplyAction="urn:registerAnotherCardResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        registerAnotherCardResponse registerAnotherCard(registerAnotherCardRequest request);
        /// <summary>
        /// Renaming only this method, for instance to registerCardAsync, breaks the pairing. WCF
        /// would then see a second operation with the same Action as registerAnotherCard and reject
        /// the contract. Sync and async names must change together.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCard", ReplyAction="urn:registerAnotherCardResponse")]
        System.Threading.Tasks.Task<registerAnotherCardResponse> registerAnotherCardAsync(registerAnotherCardRequest request);
        /// <summary>
        /// No Name is set on the attribute, so WCF derives the operation name from the method name.
        /// Renaming the method changes that name, but the Action string keeps the wire action
        /// fixed.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getChargedCards", ReplyAction="urn:getChargedCardsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getChargedCardsResponse getChargedCards(getChargedCardsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getChargedCards", ReplyAction="urn:getChargedCardsResponse")]
        System.Threading.Tasks.Task<getChargedCardsResponse> getChargedCardsAsync(getChargedCardsRequest request);
        /// <summary>
        /// The order in which operations appear in this interface has no effect on the messages
        /// sent, so entries can be reordered or grouped freely.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getUser", ReplyAction="urn:getUserResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getUserResponse getUser(getUserRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getUser", ReplyAction="urn:getUserResponse")]
        System.Threading.Tasks.Task<getUserResponse> getUserAsync(getUserRequest request);
        /// <summary>
        /// Each operation takes exactly one request parameter and returns exactly one response
        /// object. Any new field is added to the request or response type, not as a further method
        /// parameter.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:retokenize", ReplyAction="urn:retokenizeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        retokenizeResponse retokenize(retokenizeRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:retokenize", ReplyAction="urn:retokenizeResponse")]
        System.Threading.Tasks.Task<retokenizeResponse> retokenizeAsync(retokenizeRequest request);
        /// <summary>
        /// The same channel instance can serve both the blocking and the Task-returning call of
        /// this operation, because they share one operation description.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:verifyUser", ReplyAction="urn:verifyUserResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        verifyUserResponse verifyUser(verifyUserRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:verifyUser", ReplyAction="urn:verifyUserResponse")]
        System.Threading.Tasks.Task<verifyUserResponse> verifyUserAsync(verifyUserRequest request);
        /// <summary>
        /// getLocationsByLocation, getLocationsByUsage and getLocations each use their own Action,
        /// so each one reaches a separate handler on the service even though their names overlap.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLocationsByLocation", ReplyAction="urn:getLocationsByLocationResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getLocationsByLocationResponse getLocationsByLocation(getLocationsByLocationRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLocationsByLocation", ReplyAction="urn:getLocationsByLocationResponse")]
        System.Threading.Tasks.Task<getLocationsByLocationResponse> getLocationsByLocationAsync(getLocationsByLocationRequest request);
        /// <summary>
        /// On the blocking overload, a communication failure such as a dropped connection surfaces
        /// as a CommunicationException thrown by the call itself.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLocationsByUsage", ReplyAction="urn:getLocationsByUsageResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getLocationsByUsageResponse getLocationsByUsage(getLocationsByUsageRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLocationsByUsage", ReplyAction="urn:getLocationsByUsageResponse")]
        System.Threading.Tasks.Task<getLocationsByUsageResponse> getLocationsByUsageAsync(getLocationsByUsageRequest request);
        /// <summary>
        /// registerAnotherCardKeyed and registerAnotherCreditCardKeyed differ in their Action
        /// strings. Both Action and ReplyAction must match the service exactly, character by
        /// character.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCardKeyed", ReplyAction="urn:registerAnotherCardKeyedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        registerAnotherCardKeyedResponse registerAnotherCardKeyed(registerAnotherCardKeyedRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCardKeyed", ReplyAction="urn:registerAnotherCardKeyedResponse")]
        System.Threading.Tasks.Task<registerAnotherCardKeyedResponse> registerAnotherCardKeyedAsync(registerAnotherCardKeyedRequest request);
        /// <summary>
        /// To add an operation, declare both members: the synchronous one with OperationContract
        /// and XmlSerializerFormat, and the Async one with the same Action and ReplyAction.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPrepaidActivities", ReplyAction="urn:getPrepaidActivitiesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getPrepaidActivitiesResponse getPrepaidActivities(getPrepaidActivitiesRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPrepaidActivities", ReplyAction="urn:getPrepaidActivitiesResponse")]
        System.Threading.Tasks.Task<getPrepaidActivitiesResponse> getPrepaidActivitiesAsync(getPrepaidActivitiesRequest request);
        /// <summary>
        /// The response type here is bound to the reply by ReplyAction. A reply carrying any other
        /// action is not accepted as this operation's answer.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getReplenishInfo", ReplyAction="urn:getReplenishInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getReplenishInfoResponse getReplenishInfo(getReplenishInfoRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getReplenishInfo", ReplyAction="urn:getReplenishInfoResponse")]
        System.Threading.Tasks.Task<getReplenishInfoResponse> getReplenishInfoAsync(getReplenishInfoRequest request);
        /// <summary>
        /// createUserKeyed, createUserEncrypted, createUserWithMobile and createUser are four
        /// independent operations, each reached through its own Action.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUserKeyed", ReplyAction="urn:createUserKeyedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createUserKeyedResponse createUserKeyed(createUserKeyedRequest request);
        /// <summary>
        /// Every Task-returning member of this contract repeats its synchronous partner's
        /// OperationContract values, so the two declarations describe one operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUserKeyed", ReplyAction="urn:createUserKeyedResponse")]
        System.Threading.Tasks.Task<createUserKeyedResponse> createUserKeyedAsync(createUserKeyedRequest request);
        /// <summary>
        /// updateUserWithMobile and updateUser have distinct Actions, so the service treats them as
        /// separate requests even though the names are similar.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateUserWithMobile", ReplyAction="urn:updateUserWithMobileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        updateUserWithMobileResponse updateUserWithMobile(updateUserWithMobileRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateUserWithMobile", ReplyAction="urn:updateUserWithMobileResponse")]
        System.Threading.Tasks.Task<updateUserWithMobileResponse> updateUserWithMobileAsync(updateUserWithMobileRequest request);
        /// <summary>
        /// requestReplenish, setupReplenish, updateReplenish, getReplenishInfo and
        /// getReplenishments each carry their own Action, and none of these strings is shared.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:requestReplenish", ReplyAction="urn:requestReplenishResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        requestReplenishResponse requestReplenish(requestReplenishRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:requestReplenish", ReplyAction="urn:requestReplenishResponse")]
        System.Threading.Tasks.Task<requestReplenishResponse> requestReplenishAsync(requestReplenishRequest request);
        /// <summary>
        /// A blocking call made from a UI thread holds that thread until the reply or timeout. The
        /// Async overload avoids this.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateUser", ReplyAction="urn:updateUserResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        updateUserResponse updateUser(updateUserRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateUser", ReplyAction="urn:updateUserResponse")]
        System.Threading.Tasks.Task<updateUserResponse> updateUserAsync(updateUserRequest request);
        /// <summary>
        /// Serialization follows the XmlSerializer attributes on setupReplenishRequest and
        /// setupReplenishResponse, so the element names on the wire come from those types.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:setupReplenish", ReplyAction="urn:setupReplenishResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        setupReplenishResponse setupReplenish(setupReplenishRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:setupReplenish", ReplyAction="urn:setupReplenishResponse")]
        System.Threading.Tasks.Task<setupReplenishResponse> setupReplenishAsync(setupReplenishRequest request);
        /// <summary>
        /// Any change to the service's expected action for getPromoCampaigns must be copied into
        /// both the sync and async declarations.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPromoCampaigns", ReplyAction="urn:getPromoCampaignsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getPromoCampaignsResponse getPromoCampaigns(getPromoCampaignsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPromoCampaigns", ReplyAction="urn:getPromoCampaignsResponse")]
        System.Threading.Tasks.Task<getPromoCampaignsResponse> getPromoCampaignsAsync(getPromoCampaignsRequest request);
        /// <summary>
        /// updateConsumerSettings sends a different Action from getConsumerSettings, so the two
        /// never reach the same handler.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateConsumerSettings", ReplyAction="urn:updateConsumerSettingsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        updateConsumerSettingsResponse updateConsumerSettings(updateConsumerSettingsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateConsumerSettings", ReplyAction="urn:updateConsumerSettingsResponse")]
        System.Threading.Tasks.Task<updateConsumerSettingsResponse> updateConsumerSettingsAsync(updateConsumerSettingsRequest request);
        /// <summary>
        /// The Encrypted registration variant uses its own request type,
        /// registerAnotherCardEncryptedRequest, which is separate from the Keyed request type.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCardEncrypted", ReplyAction="urn:registerAnotherCardEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        registerAnotherCardEncryptedResponse registerAnotherCardEncrypted(registerAnotherCardEncryptedRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCardEncrypted", ReplyAction="urn:registerAnotherCardEncryptedResponse")]
        System.Threading.Tasks.Task<registerAnotherCardEncryptedResponse> registerAnotherCardEncryptedAsync(registerAnotherCardEncryptedRequest request);
        /// <summary>
        /// Faults raised by getAuthHolds reach the caller as exceptions; they are not returned
        /// through getAuthHoldsResponse.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getAuthHolds", ReplyAction="urn:getAuthHoldsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getAuthHoldsResponse getAuthHolds(getAuthHoldsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getAuthHolds", ReplyAction="urn:getAuthHoldsResponse")]
        System.Threading.Tasks.Task<getAuthHoldsResponse> getAuthHoldsAsync(getAuthHoldsRequest request);
        /// <summary>
        /// getPostalInfo follows the same pattern as every other operation here: one request type,
        /// one response type, and one Action string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPostalInfo", ReplyAction="urn:getPostalInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getPostalInfoResponse getPostalInfo(getPostalInfoRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPostalInfo", ReplyAction="urn:getPostalInfoResponse")]
        System.Threading.Tasks.Task<getPostalInfoResponse> getPostalInfoAsync(getPostalInfoRequest request);
        /// <summary>
        /// createUserEncrypted is a separate operation from createUser, so choosing between the two
        /// sends a different action to the service.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUserEncrypted", ReplyAction="urn:createUserEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createUserEncryptedResponse createUserEncrypted(createUserEncryptedRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUserEncrypted", ReplyAction="urn:createUserEncryptedResponse")]
        System.Threading.Tasks.Task<createUserEncryptedResponse> createUserEncryptedAsync(createUserEncryptedRequest request);
        /// <summary>
        /// The Async overload that follows must keep "urn:updateReplenish" as its Action; otherwise
        /// WCF would no longer merge the two into one operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateReplenish", ReplyAction="urn:updateReplenishResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        updateReplenishResponse updateReplenish(updateReplenishRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateReplenish", ReplyAction="urn:updateReplenishResponse")]
        System.Threading.Tasks.Task<updateReplenishResponse> updateReplenishAsync(updateReplenishRequest request);
        /// <summary>
        /// On the blocking overload, changePassword waits for the reply, and any fault is thrown as
        /// an exception from the call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:changePassword", ReplyAction="urn:changePasswordResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        changePasswordResponse changePassword(changePasswordRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:changePassword", ReplyAction="urn:changePasswordResponse")]
        System.Threading.Tasks.Task<changePasswordResponse> changePasswordAsync(changePasswordRequest request);
        /// <summary>
        /// createUserWithMobile has its own Action and request type, separate from those of
        /// createUser.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUserWithMobile", ReplyAction="urn:createUserWithMobileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createUserWithMobileResponse createUserWithMobile(createUserWithMobileRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUserWithMobile", ReplyAction="urn:createUserWithMobileResponse")]
        System.Threading.Tasks.Task<createUserWithMobileResponse> createUserWithMobileAsync(createUserWithMobileRequest request);
        /// <summary>
        /// The response type is fixed by the signature, and the reply is matched to it through
        /// "urn:getReplenishmentsResponse".
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getReplenishments", ReplyAction="urn:getReplenishmentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getReplenishmentsResponse getReplenishments(getReplenishmentsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getReplenishments", ReplyAction="urn:getReplenishmentsResponse")]
        System.Threading.Tasks.Task<getReplenishmentsResponse> getReplenishmentsAsync(getReplenishmentsRequest request);
        /// <summary>
        /// addPromoCode is reached through its own Action, which no other operation in this
        /// contract shares.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:addPromoCode", ReplyAction="urn:addPromoCodeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        addPromoCodeResponse addPromoCode(addPromoCodeRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:addPromoCode", ReplyAction="urn:addPromoCodeResponse")]
        System.Threading.Tasks.Task<addPromoCodeResponse> addPromoCodeAsync(addPromoCodeRequest request);
        /// <summary>
        /// getPrepaidAccounts and getPrepaidActivities are separate operations with distinct
        /// Actions and distinct request types.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPrepaidAccounts", ReplyAction="urn:getPrepaidAccountsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getPrepaidAccountsResponse getPrepaidAccounts(getPrepaidAccountsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getPrepaidAccounts", ReplyAction="urn:getPrepaidAccountsResponse")]
        System.Threading.Tasks.Task<getPrepaidAccountsResponse> getPrepaidAccountsAsync(getPrepaidAccountsRequest request);
        /// <summary>
        /// getLocations has its own Action, separate from those of the ByLocation and ByUsage
        /// operations.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLocations", ReplyAction="urn:getLocationsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getLocationsResponse getLocations(getLocationsRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:getLocations", ReplyAction="urn:getLocationsResponse")]
        System.Threading.Tasks.Task<getLocationsResponse> getLocationsAsync(getLocationsRequest request);
        /// <summary>
        /// createUser is the plain member of the create-user family, and it is dispatched on
        /// "urn:createUser".
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUser", ReplyAction="urn:createUserResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createUserResponse createUser(createUserRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:createUser", ReplyAction="urn:createUserResponse")]
        System.Threading.Tasks.Task<createUserResponse> createUserAsync(createUserRequest request);
        /// <summary>
        /// updateRegion's Action differs from getRegions', so each is handled as a separate
        /// request.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateRegion", ReplyAction="urn:updateRegionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        updateRegionResponse updateRegion(updateRegionRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="urn:updateRegion", ReplyAction="urn:updateRegionResponse")]
        System.Threading.Tasks.Task<updateRegionResponse> updateRegionAsync(updateRegionRequest request);
        /// <summary>
        /// registerAnotherCreditCardEncrypted is the final operation. Like every operation above
        /// it, it has a blocking declaration and an Async declaration with identical Action and
        /// ReplyAction.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCreditCardEncrypted", ReplyAction="urn:registerAnotherCreditCardEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        registerAnotherCreditCardEncryptedResponse registerAnotherCreditCardEncrypted(registerAnotherCreditCardEncryptedRequest request);
        /// <summary>
        /// Awaiting this Task yields registerAnotherCreditCardEncryptedResponse, or rethrows the
        /// fault or communication error that the call produced.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="urn:registerAnotherCreditCardEncrypted", ReplyAction="urn:registerAnotherCreditCardEncryptedResponse")]
        System.Threading.Tasks.Task<registerAnotherCreditCardEncryptedResponse> registerAnotherCreditCardEncryptedAsync(registerAnotherCreditCardEncryptedRequest request);
    }
}
