namespace DalteLin.ELBENEXCardManagementService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class psPortTypeClient : System.ServiceModel.ClientBase<psPortType>, psPortType {
        
        public psPortTypeClient() {
        }
        
        public psPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getRegionsResponse DalteLin.ELBENEXCardManagementService.psPortType.getRegions(getRegionsRequest request) {
            return base.Channel.getRegions(request);
        }
        
        public PSRegions getRegions(string username, string password) {
            getRegionsRequest inValue = new getRegionsRequest();
            inValue.username = username;
            inValue.password = password;
            getRegionsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getRegions(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getRegionsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getRegionsAsync(getRegionsRequest request) {
            return base.Channel.getRegionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getRegionsResponse> getRegionsAsync(string username, string password) {
            getRegionsRequest inValue = new getRegionsRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getRegionsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resetPasswordResponse DalteLin.ELBENEXCardManagementService.psPortType.resetPassword(resetPasswordRequest request) {
            return base.Channel.resetPassword(request);
        }
        
        public PSResponse resetPassword(string username, string password) {
            resetPasswordRequest inValue = new resetPasswordRequest();
            inValue.username = username;
            inValue.password = password;
            resetPasswordResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).resetPassword(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<resetPasswordResponse> DalteLin.ELBENEXCardManagementService.psPortType.resetPasswordAsync(resetPasswordRequest request) {
            return base.Channel.resetPasswordAsync(request);
        }
        
        public System.Threading.Tasks.Task<resetPasswordResponse> resetPasswordAsync(string username, string password) {
            resetPasswordRequest inValue = new resetPasswordRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).resetPasswordAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getConsumerSettingsResponse DalteLin.ELBENEXCardManagementService.psPortType.getConsumerSettings(getConsumerSettingsRequest request) {
            return base.Channel.getConsumerSettings(request);
        }
        
        public PSConsumerSettings getConsumerSettings(string username, string password) {
            getConsumerSettingsRequest inValue = new getConsumerSettingsRequest();
            inValue.username = username;
            inValue.password = password;
            getConsumerSettingsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getConsumerSettings(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getConsumerSettingsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getConsumerSettingsAsync(getConsumerSettingsRequest request) {
            return base.Channel.getConsumerSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getConsumerSettingsResponse> getConsumerSettingsAsync(string username, string password) {
            getConsumerSettingsRequest inValue = new getConsumerSettingsRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getConsumerSettingsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        registerAnotherCreditCardKeyedResponse DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCreditCardKeyed(registerAnotherCreditCardKeyedRequest request) {
            return base.Channel.registerAnotherCreditCardKeyed(request);
        }
        
        public PSTokenResponse registerAnotherCreditCardKeyed(string username, string password, string cardNum, string securityCode, int expMonth, int expYear, string billingCountry, string billingAddress, string billingPostalCode, string promoCode) {
            registerAnotherCreditCardKeyedRequest inValue = new registerAnotherCreditCardKeyedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardNum = cardNum;
            inValue.securityCode = securityCode;
            inValue.expMonth = expMonth;
            inValue.expYear = expYear;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.promoCode = promoCode;
            registerAnotherCreditCardKeyedResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCreditCardKeyed(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<registerAnotherCreditCardKeyedResponse> DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCreditCardKeyedAsync(registerAnotherCreditCardKeyedRequest request) {
            return base.Channel.registerAnotherCreditCardKeyedAsync(request);
        }
        
        public System.Threading.Tasks.Task<registerAnotherCreditCardKeyedResponse> registerAnotherCreditCardKeyedAsync(string username, string password, string cardNum, string securityCode, int expMonth, int expYear, string billingCountry, string billingAddress, string billingPostalCode, string promoCode) {
            registerAnotherCreditCardKeyedRequest inValue = new registerAnotherCreditCardKeyedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardNum = cardNum;
            inValue.securityCode = securityCode;
            inValue.expMonth = expMonth;
            inValue.expYear = expYear;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.promoCode = promoCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCreditCardKeyedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        registerAnotherCardResponse DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCard(registerAnotherCardRequest request) {
            return base.Channel.registerAnotherCard(request);
        }
        
        public PSTokenResponse registerAnotherCard(string username, string password, string prepaidCardNum, string prepaidSecurityCode) {
            registerAnotherCardRequest inValue = new registerAnotherCardRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.prepaidCardNum = prepaidCardNum;
            inValue.prepaidSecurityCode = prepaidSecurityCode;
            registerAnotherCardResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCard(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<registerAnotherCardResponse> DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCardAsync(registerAnotherCardRequest request) {
            return base.Channel.registerAnotherCardAsync(request);
        }
        
        public System.Threading.Tasks.Task<registerAnotherCardResponse> registerAnotherCardAsync(string username, string password, string prepaidCardNum, string prepaidSecurityCode) {
            registerAnotherCardRequest inValue = new registerAnotherCardRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.prepaidCardNum = prepaidCardNum;
            inValue.prepaidSecurityCode = prepaidSecurityCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCardAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getChargedCardsResponse DalteLin.ELBENEXCardManagementService.psPortType.getChargedCards(getChargedCardsRequest request) {
            return base.Channel.getChargedCards(request);
        }
        
        public PSChargedCardArray getChargedCards(string username, string password) {
            getChargedCardsRequest inValue = new getChargedCardsRequest();
            inValue.username = username;
            inValue.password = password;
            getChargedCardsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getChargedCards(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getChargedCardsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getChargedCardsAsync(getChargedCardsRequest request) {
            return base.Channel.getChargedCardsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getChargedCardsResponse> getChargedCardsAsync(string username, string password) {
            getChargedCardsRequest inValue = new getChargedCardsRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getChargedCardsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getUserResponse DalteLin.ELBENEXCardManagementService.psPortType.getUser(getUserRequest request) {
            return base.Channel.getUser(request);
        }
        
        public PSUser getUser(string username, string password) {
            getUserRequest inValue = new getUserRequest();
            inValue.username = username;
            inValue.password = password;
            getUserResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getUser(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getUserResponse> DalteLin.ELBENEXCardManagementService.psPortType.getUserAsync(getUserRequest request) {
            return base.Channel.getUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<getUserResponse> getUserAsync(string username, string password) {
            getUserRequest inValue = new getUserRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        retokenizeResponse DalteLin.ELBENEXCardManagementService.psPortType.retokenize(retokenizeRequest request) {
            return base.Channel.retokenize(request);
        }
        
        public PSTokenResponse retokenize(string username, string password, long cardId, string securityCode, string attributes) {
            retokenizeRequest inValue = new retokenizeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.securityCode = securityCode;
            inValue.attributes = attributes;
            retokenizeResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).retokenize(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<retokenizeResponse> DalteLin.ELBENEXCardManagementService.psPortType.retokenizeAsync(retokenizeRequest request) {
            return base.Channel.retokenizeAsync(request);
        }
        
        public System.Threading.Tasks.Task<retokenizeResponse> retokenizeAsync(string username, string password, long cardId, string securityCode, string attributes) {
            retokenizeRequest inValue = new retokenizeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.securityCode = securityCode;
            inValue.attributes = attributes;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).retokenizeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        verifyUserResponse DalteLin.ELBENEXCardManagementService.psPortType.verifyUser(verifyUserRequest request) {
            return base.Channel.verifyUser(request);
        }
        
        public PSResponse verifyUser(string username, string password, string passcode) {
            verifyUserRequest inValue = new verifyUserRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.passcode = passcode;
            verifyUserResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).verifyUser(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<verifyUserResponse> DalteLin.ELBENEXCardManagementService.psPortType.verifyUserAsync(verifyUserRequest request) {
            return base.Channel.verifyUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<verifyUserResponse> verifyUserAsync(string username, string password, string passcode) {
            verifyUserRequest inValue = new verifyUserRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.passcode = passcode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).verifyUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getLocationsByLocationResponse DalteLin.ELBENEXCardManagementService.psPortType.getLocationsByLocation(getLocationsByLocationRequest request) {
            return base.Channel.getLocationsByLocation(request);
        }
        
        public PSPromoCampaigns getLocationsByLocation(string username, string password, string postal, string country, float maxProximityMiles, bool discountsOnly) {
            getLocationsByLocationRequest inValue = new getLocationsByLocationRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.postal = postal;
            inValue.country = country;
            inValue.maxProximityMiles = maxProximityMiles;
            inValue.discountsOnly = discountsOnly;
            getLocationsByLocationResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getLocationsByLocation(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getLocationsByLocationResponse> DalteLin.ELBENEXCardManagementService.psPortType.getLocationsByLocationAsync(getLocationsByLocationRequest request) {
            return base.Channel.getLocationsByLocationAsync(request);
        }
        
        public System.Threading.Tasks.Task<getLocationsByLocationResponse> getLocationsByLocationAsync(string username, string password, string postal, string country, float maxProximityMiles, bool discountsOnly) {
            getLocationsByLocationRequest inValue = new getLocationsByLocationRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.postal = postal;
            inValue.country = country;
            inValue.maxProximityMiles = maxProximityMiles;
            inValue.discountsOnly = discountsOnly;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getLocationsByLocationAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getLocationsByUsageResponse DalteLin.ELBENEXCardManagementService.psPortType.getLocationsByUsage(getLocationsByUsageRequest request) {
            return base.Channel.getLocationsByUsage(request);
        }
        
        public PSPromoCampaigns getLocationsByUsage(string username, string password) {
            getLocationsByUsageRequest inValue = new getLocationsByUsageRequest();
            inValue.username = username;
            inValue.password = password;
            getLocationsByUsageResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getLocationsByUsage(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getLocationsByUsageResponse> DalteLin.ELBENEXCardManagementService.psPortType.getLocationsByUsageAsync(getLocationsByUsageRequest request) {
            return base.Channel.getLocationsByUsageAsync(request);
        }
        
        public System.Threading.Tasks.Task<getLocationsByUsageResponse> getLocationsByUsageAsync(string username, string password) {
            getLocationsByUsageRequest inValue = new getLocationsByUsageRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getLocationsByUsageAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        registerAnotherCardKeyedResponse DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCardKeyed(registerAnotherCardKeyedRequest request) {
            return base.Channel.registerAnotherCardKeyed(request);
        }
        
        public PSTokenResponse registerAnotherCardKeyed(string username, string password, string cardNum, string securityCode, int expMonth, int expYear, string billingCountry, string billingAddress, string billingPostalCode) {
            registerAnotherCardKeyedRequest inValue = new registerAnotherCardKeyedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardNum = cardNum;
            inValue.securityCode = securityCode;
            inValue.expMonth = expMonth;
            inValue.expYear = expYear;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            registerAnotherCardKeyedResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCardKeyed(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<registerAnotherCardKeyedResponse> DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCardKeyedAsync(registerAnotherCardKeyedRequest request) {
            return base.Channel.registerAnotherCardKeyedAsync(request);
        }
        
        public System.Threading.Tasks.Task<registerAnotherCardKeyedResponse> registerAnotherCardKeyedAsync(string username, string password, string cardNum, string securityCode, int expMonth, int expYear, string billingCountry, string billingAddress, string billingPostalCode) {
            registerAnotherCardKeyedRequest inValue = new registerAnotherCardKeyedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardNum = cardNum;
            inValue.securityCode = securityCode;
            inValue.expMonth = expMonth;
            inValue.expYear = expYear;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCardKeyedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPrepaidActivitiesResponse DalteLin.ELBENEXCardManagementService.psPortType.getPrepaidActivities(getPrepaidActivitiesRequest request) {
            return base.Channel.getPrepaidActivities(request);
        }
        
        public PSPrepaidActivities getPrepaidActivities(string username, string password, long cardId, System.Nullable<System.DateTime> startTime, System.Nullable<System.DateTime> endTime, int maxRows) {
            getPrepaidActivitiesRequest inValue = new getPrepaidActivitiesRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.startTime = startTime;
            inValue.endTime = endTime;
            inValue.maxRows = maxRows;
            getPrepaidActivitiesResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPrepaidActivities(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPrepaidActivitiesResponse> DalteLin.ELBENEXCardManagementService.psPortType.getPrepaidActivitiesAsync(getPrepaidActivitiesRequest request) {
            return base.Channel.getPrepaidActivitiesAsync(request);
        }
        
        public System.Threading.Tasks.Task<getPrepaidActivitiesResponse> getPrepaidActivitiesAsync(string username, string password, long cardId, System.Nullable<System.DateTime> startTime, System.Nullable<System.DateTime> endTime, int maxRows) {
            getPrepaidActivitiesRequest inValue = new getPrepaidActivitiesRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.startTime = startTime;
            inValue.endTime = endTime;
            inValue.maxRows = maxRows;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPrepaidActivitiesAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getReplenishInfoResponse DalteLin.ELBENEXCardManagementService.psPortType.getReplenishInfo(getReplenishInfoRequest request) {
            return base.Channel.getReplenishInfo(request);
        }
        
        public PSReplenishInfoArray getReplenishInfo(string username, string password, long cardId, long replenishId) {
            getReplenishInfoRequest inValue = new getReplenishInfoRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishId = replenishId;
            getReplenishInfoResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getReplenishInfo(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getReplenishInfoResponse> DalteLin.ELBENEXCardManagementService.psPortType.getReplenishInfoAsync(getReplenishInfoRequest request) {
            return base.Channel.getReplenishInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<getReplenishInfoResponse> getReplenishInfoAsync(string username, string password, long cardId, long replenishId) {
            getReplenishInfoRequest inValue = new getReplenishInfoRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishId = replenishId;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getReplenishInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUserKeyedResponse DalteLin.ELBENEXCardManagementService.psPortType.createUserKeyed(createUserKeyedRequest request) {
            return base.Channel.createUserKeyed(request);
        }
        
        public PSTokenResponse createUserKeyed(string cardNum, string securityCode, int expMonth, int expYear, string billingCountry, string billingAddress, string billingPostalCode, int preferredCommType, string email, string mobile, int carrierId, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings, string promoCode) {
            createUserKeyedRequest inValue = new createUserKeyedRequest();
            inValue.cardNum = cardNum;
            inValue.securityCode = securityCode;
            inValue.expMonth = expMonth;
            inValue.expYear = expYear;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            inValue.promoCode = promoCode;
            createUserKeyedResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserKeyed(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createUserKeyedResponse> DalteLin.ELBENEXCardManagementService.psPortType.createUserKeyedAsync(createUserKeyedRequest request) {
            return base.Channel.createUserKeyedAsync(request);
        }
        
        public System.Threading.Tasks.Task<createUserKeyedResponse> createUserKeyedAsync(string cardNum, string securityCode, int expMonth, int expYear, string billingCountry, string billingAddress, string billingPostalCode, int preferredCommType, string email, string mobile, int carrierId, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings, string promoCode) {
            createUserKeyedRequest inValue = new createUserKeyedRequest();
            inValue.cardNum = cardNum;
            inValue.securityCode = securityCode;
            inValue.expMonth = expMonth;
            inValue.expYear = expYear;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            inValue.promoCode = promoCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserKeyedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateUserWithMobileResponse DalteLin.ELBENEXCardManagementService.psPortType.updateUserWithMobile(updateUserWithMobileRequest request) {
            return base.Channel.updateUserWithMobile(request);
        }
        
        public PSResponse updateUserWithMobile(string oldUsername, int preferredCommType, string email, string mobile, int carrierId, string password, string firstname, string lastname, string address1, string city, string state, string postal, string country, PSConsumerSetting[] consumerSettings) {
            updateUserWithMobileRequest inValue = new updateUserWithMobileRequest();
            inValue.oldUsername = oldUsername;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.password = password;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.consumerSettings = consumerSettings;
            updateUserWithMobileResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateUserWithMobile(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateUserWithMobileResponse> DalteLin.ELBENEXCardManagementService.psPortType.updateUserWithMobileAsync(updateUserWithMobileRequest request) {
            return base.Channel.updateUserWithMobileAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateUserWithMobileResponse> updateUserWithMobileAsync(string oldUsername, int preferredCommType, string email, string mobile, int carrierId, string password, string firstname, string lastname, string address1, string city, string state, string postal, string country, PSConsumerSetting[] consumerSettings) {
            updateUserWithMobileRequest inValue = new updateUserWithMobileRequest();
            inValue.oldUsername = oldUsername;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.password = password;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.consumerSettings = consumerSettings;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateUserWithMobileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        requestReplenishResponse DalteLin.ELBENEXCardManagementService.psPortType.requestReplenish(requestReplenishRequest request) {
            return base.Channel.requestReplenish(request);
        }
        
        public PSResponse requestReplenish(string username, string password, long cardId, long replenishId, System.Nullable<decimal> amount) {
            requestReplenishRequest inValue = new requestReplenishRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishId = replenishId;
            inValue.amount = amount;
            requestReplenishResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).requestReplenish(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<requestReplenishResponse> DalteLin.ELBENEXCardManagementService.psPortType.requestReplenishAsync(requestReplenishRequest request) {
            return base.Channel.requestReplenishAsync(request);
        }
        
        public System.Threading.Tasks.Task<requestReplenishResponse> requestReplenishAsync(string username, string password, long cardId, long replenishId, System.Nullable<decimal> amount) {
            requestReplenishRequest inValue = new requestReplenishRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishId = replenishId;
            inValue.amount = amount;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).requestReplenishAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateUserResponse DalteLin.ELBENEXCardManagementService.psPortType.updateUser(updateUserRequest request) {
            return base.Channel.updateUser(request);
        }
        
        public PSResponse updateUser(string oldUsername, string username, string password, string firstname, string lastname, string address1, string city, string state, string postal, string country, PSConsumerSetting[] consumerSettings) {
            updateUserRequest inValue = new updateUserRequest();
            inValue.oldUsername = oldUsername;
            inValue.username = username;
            inValue.password = password;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.consumerSettings = consumerSettings;
            updateUserResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateUser(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateUserResponse> DalteLin.ELBENEXCardManagementService.psPortType.updateUserAsync(updateUserRequest request) {
            return base.Channel.updateUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateUserResponse> updateUserAsync(string oldUsername, string username, string password, string firstname, string lastname, string address1, string city, string state, string postal, string country, PSConsumerSetting[] consumerSettings) {
            updateUserRequest inValue = new updateUserRequest();
            inValue.oldUsername = oldUsername;
            inValue.username = username;
            inValue.password = password;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.consumerSettings = consumerSettings;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setupReplenishResponse DalteLin.ELBENEXCardManagementService.psPortType.setupReplenish(setupReplenishRequest request) {
            return base.Channel.setupReplenish(request);
        }
        
        public PSResponse setupReplenish(string username, string password, long cardId, string replenishCardNum, int replenishExpMonth, int replenishExpYear, string replenishSecurityCode, string address1, string city, string state, string postal, string country, System.Nullable<decimal> amount, int replenishType, System.Nullable<decimal> threshhold) {
            setupReplenishRequest inValue = new setupReplenishRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishCardNum = replenishCardNum;
            inValue.replenishExpMonth = replenishExpMonth;
            inValue.replenishExpYear = replenishExpYear;
            inValue.replenishSecurityCode = replenishSecurityCode;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.amount = amount;
            inValue.replenishType = replenishType;
            inValue.threshhold = threshhold;
            setupReplenishResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).setupReplenish(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setupReplenishResponse> DalteLin.ELBENEXCardManagementService.psPortType.setupReplenishAsync(setupReplenishRequest request) {
            return base.Channel.setupReplenishAsync(request);
        }
        
        public System.Threading.Tasks.Task<setupReplenishResponse> setupReplenishAsync(string username, string password, long cardId, string replenishCardNum, int replenishExpMonth, int replenishExpYear, string replenishSecurityCode, string address1, string city, string state, string postal, string country, System.Nullable<decimal> amount, int replenishType, System.Nullable<decimal> threshhold) {
            setupReplenishRequest inValue = new setupReplenishRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishCardNum = replenishCardNum;
            inValue.replenishExpMonth = replenishExpMonth;
            inValue.replenishExpYear = replenishExpYear;
            inValue.replenishSecurityCode = replenishSecurityCode;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.amount = amount;
            inValue.replenishType = replenishType;
            inValue.threshhold = threshhold;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).setupReplenishAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPromoCampaignsResponse DalteLin.ELBENEXCardManagementService.psPortType.getPromoCampaigns(getPromoCampaignsRequest request) {
            return base.Channel.getPromoCampaigns(request);
        }
        
        public PSPromoCampaigns getPromoCampaigns(string username, string password) {
            getPromoCampaignsRequest inValue = new getPromoCampaignsRequest();
            inValue.username = username;
            inValue.password = password;
            getPromoCampaignsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPromoCampaigns(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPromoCampaignsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getPromoCampaignsAsync(getPromoCampaignsRequest request) {
            return base.Channel.getPromoCampaignsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getPromoCampaignsResponse> getPromoCampaignsAsync(string username, string password) {
            getPromoCampaignsRequest inValue = new getPromoCampaignsRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPromoCampaignsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateConsumerSettingsResponse DalteLin.ELBENEXCardManagementService.psPortType.updateConsumerSettings(updateConsumerSettingsRequest request) {
            return base.Channel.updateConsumerSettings(request);
        }
        
        public PSResponse updateConsumerSettings(string username, string password, PSConsumerSetting[] consumerSettings) {
            updateConsumerSettingsRequest inValue = new updateConsumerSettingsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.consumerSettings = consumerSettings;
            updateConsumerSettingsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateConsumerSettings(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateConsumerSettingsResponse> DalteLin.ELBENEXCardManagementService.psPortType.updateConsumerSettingsAsync(updateConsumerSettingsRequest request) {
            return base.Channel.updateConsumerSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateConsumerSettingsResponse> updateConsumerSettingsAsync(string username, string password, PSConsumerSetting[] consumerSettings) {
            updateConsumerSettingsRequest inValue = new updateConsumerSettingsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.consumerSettings = consumerSettings;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateConsumerSettingsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        registerAnotherCardEncryptedResponse DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCardEncrypted(registerAnotherCardEncryptedRequest request) {
            return base.Channel.registerAnotherCardEncrypted(request);
        }
        
        public PSTokenResponse registerAnotherCardEncrypted(string username, string password, string entryType, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingCountry, string billingAddress, string billingPostalCode) {
            registerAnotherCardEncryptedRequest inValue = new registerAnotherCardEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.entryType = entryType;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            registerAnotherCardEncryptedResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCardEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<registerAnotherCardEncryptedResponse> DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCardEncryptedAsync(registerAnotherCardEncryptedRequest request) {
            return base.Channel.registerAnotherCardEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<registerAnotherCardEncryptedResponse> registerAnotherCardEncryptedAsync(string username, string password, string entryType, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingCountry, string billingAddress, string billingPostalCode) {
            registerAnotherCardEncryptedRequest inValue = new registerAnotherCardEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.entryType = entryType;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCardEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAuthHoldsResponse DalteLin.ELBENEXCardManagementService.psPortType.getAuthHolds(getAuthHoldsRequest request) {
            return base.Channel.getAuthHolds(request);
        }
        
        public PSAuthHoldArray getAuthHolds(string username, string password, long cardId) {
            getAuthHoldsRequest inValue = new getAuthHoldsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            getAuthHoldsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getAuthHolds(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAuthHoldsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getAuthHoldsAsync(getAuthHoldsRequest request) {
            return base.Channel.getAuthHoldsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getAuthHoldsResponse> getAuthHoldsAsync(string username, string password, long cardId) {
            getAuthHoldsRequest inValue = new getAuthHoldsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getAuthHoldsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPostalInfoResponse DalteLin.ELBENEXCardManagementService.psPortType.getPostalInfo(getPostalInfoRequest request) {
            return base.Channel.getPostalInfo(request);
        }
        
        public PSPostalInfo getPostalInfo(string postalCd, string countryCd) {
            getPostalInfoRequest inValue = new getPostalInfoRequest();
            inValue.postalCd = postalCd;
            inValue.countryCd = countryCd;
            getPostalInfoResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPostalInfo(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPostalInfoResponse> DalteLin.ELBENEXCardManagementService.psPortType.getPostalInfoAsync(getPostalInfoRequest request) {
            return base.Channel.getPostalInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<getPostalInfoResponse> getPostalInfoAsync(string postalCd, string countryCd) {
            getPostalInfoRequest inValue = new getPostalInfoRequest();
            inValue.postalCd = postalCd;
            inValue.countryCd = countryCd;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPostalInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUserEncryptedResponse DalteLin.ELBENEXCardManagementService.psPortType.createUserEncrypted(createUserEncryptedRequest request) {
            return base.Channel.createUserEncrypted(request);
        }
        
        public PSTokenResponse createUserEncrypted(string entryType, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingCountry, string billingAddress, string billingPostalCode, int preferredCommType, string email, string mobile, int carrierId, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings, string promoCode) {
            createUserEncryptedRequest inValue = new createUserEncryptedRequest();
            inValue.entryType = entryType;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            inValue.promoCode = promoCode;
            createUserEncryptedResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createUserEncryptedResponse> DalteLin.ELBENEXCardManagementService.psPortType.createUserEncryptedAsync(createUserEncryptedRequest request) {
            return base.Channel.createUserEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<createUserEncryptedResponse> createUserEncryptedAsync(string entryType, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingCountry, string billingAddress, string billingPostalCode, int preferredCommType, string email, string mobile, int carrierId, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings, string promoCode) {
            createUserEncryptedRequest inValue = new createUserEncryptedRequest();
            inValue.entryType = entryType;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            inValue.promoCode = promoCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateReplenishResponse DalteLin.ELBENEXCardManagementService.psPortType.updateReplenish(updateReplenishRequest request) {
            return base.Channel.updateReplenish(request);
        }
        
        public PSResponse updateReplenish(string username, string password, long cardId, long replenishId, System.Nullable<decimal> amount, int replenishType, System.Nullable<decimal> threshhold, int replenCount) {
            updateReplenishRequest inValue = new updateReplenishRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishId = replenishId;
            inValue.amount = amount;
            inValue.replenishType = replenishType;
            inValue.threshhold = threshhold;
            inValue.replenCount = replenCount;
            updateReplenishResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateReplenish(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateReplenishResponse> DalteLin.ELBENEXCardManagementService.psPortType.updateReplenishAsync(updateReplenishRequest request) {
            return base.Channel.updateReplenishAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateReplenishResponse> updateReplenishAsync(string username, string password, long cardId, long replenishId, System.Nullable<decimal> amount, int replenishType, System.Nullable<decimal> threshhold, int replenCount) {
            updateReplenishRequest inValue = new updateReplenishRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.replenishId = replenishId;
            inValue.amount = amount;
            inValue.replenishType = replenishType;
            inValue.threshhold = threshhold;
            inValue.replenCount = replenCount;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateReplenishAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changePasswordResponse DalteLin.ELBENEXCardManagementService.psPortType.changePassword(changePasswordRequest request) {
            return base.Channel.changePassword(request);
        }
        
        public PSResponse changePassword(string username, string password, string newPassword, string newPasswordConfirm) {
            changePasswordRequest inValue = new changePasswordRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.newPassword = newPassword;
            inValue.newPasswordConfirm = newPasswordConfirm;
            changePasswordResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).changePassword(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<changePasswordResponse> DalteLin.ELBENEXCardManagementService.psPortType.changePasswordAsync(changePasswordRequest request) {
            return base.Channel.changePasswordAsync(request);
        }
        
        public System.Threading.Tasks.Task<changePasswordResponse> changePasswordAsync(string username, string password, string newPassword, string newPasswordConfirm) {
            changePasswordRequest inValue = new changePasswordRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.newPassword = newPassword;
            inValue.newPasswordConfirm = newPasswordConfirm;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).changePasswordAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUserWithMobileResponse DalteLin.ELBENEXCardManagementService.psPortType.createUserWithMobile(createUserWithMobileRequest request) {
            return base.Channel.createUserWithMobile(request);
        }
        
        public PSTokenResponse createUserWithMobile(string prepaidCardNum, string prepaidSecurityCode, int preferredCommType, string email, string mobile, int carrierId, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings) {
            createUserWithMobileRequest inValue = new createUserWithMobileRequest();
            inValue.prepaidCardNum = prepaidCardNum;
            inValue.prepaidSecurityCode = prepaidSecurityCode;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            createUserWithMobileResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserWithMobile(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createUserWithMobileResponse> DalteLin.ELBENEXCardManagementService.psPortType.createUserWithMobileAsync(createUserWithMobileRequest request) {
            return base.Channel.createUserWithMobileAsync(request);
        }
        
        public System.Threading.Tasks.Task<createUserWithMobileResponse> createUserWithMobileAsync(string prepaidCardNum, string prepaidSecurityCode, int preferredCommType, string email, string mobile, int carrierId, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings) {
            createUserWithMobileRequest inValue = new createUserWithMobileRequest();
            inValue.prepaidCardNum = prepaidCardNum;
            inValue.prepaidSecurityCode = prepaidSecurityCode;
            inValue.preferredCommType = preferredCommType;
            inValue.email = email;
            inValue.mobile = mobile;
            inValue.carrierId = carrierId;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserWithMobileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getReplenishmentsResponse DalteLin.ELBENEXCardManagementService.psPortType.getReplenishments(getReplenishmentsRequest request) {
            return base.Channel.getReplenishments(request);
        }
        
        public PSReplenishmentArray getReplenishments(string username, string password, long cardId, System.Nullable<System.DateTime> startTime, System.Nullable<System.DateTime> endTime, int maxRows) {
            getReplenishmentsRequest inValue = new getReplenishmentsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.startTime = startTime;
            inValue.endTime = endTime;
            inValue.maxRows = maxRows;
            getReplenishmentsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getReplenishments(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getReplenishmentsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getReplenishmentsAsync(getReplenishmentsRequest request) {
            return base.Channel.getReplenishmentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getReplenishmentsResponse> getReplenishmentsAsync(string username, string password, long cardId, System.Nullable<System.DateTime> startTime, System.Nullable<System.DateTime> endTime, int maxRows) {
            getReplenishmentsRequest inValue = new getReplenishmentsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.cardId = cardId;
            inValue.startTime = startTime;
            inValue.endTime = endTime;
            inValue.maxRows = maxRows;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getReplenishmentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        addPromoCodeResponse DalteLin.ELBENEXCardManagementService.psPortType.addPromoCode(addPromoCodeRequest request) {
            return base.Channel.addPromoCode(request);
        }
        
        public PSResponse addPromoCode(string username, string password, string promoCode) {
            addPromoCodeRequest inValue = new addPromoCodeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.promoCode = promoCode;
            addPromoCodeResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).addPromoCode(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<addPromoCodeResponse> DalteLin.ELBENEXCardManagementService.psPortType.addPromoCodeAsync(addPromoCodeRequest request) {
            return base.Channel.addPromoCodeAsync(request);
        }
        
        public System.Threading.Tasks.Task<addPromoCodeResponse> addPromoCodeAsync(string username, string password, string promoCode) {
            addPromoCodeRequest inValue = new addPromoCodeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.promoCode = promoCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).addPromoCodeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPrepaidAccountsResponse DalteLin.ELBENEXCardManagementService.psPortType.getPrepaidAccounts(getPrepaidAccountsRequest request) {
            return base.Channel.getPrepaidAccounts(request);
        }
        
        public PSPrepaidAccounts getPrepaidAccounts(string username, string password) {
            getPrepaidAccountsRequest inValue = new getPrepaidAccountsRequest();
            inValue.username = username;
            inValue.password = password;
            getPrepaidAccountsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPrepaidAccounts(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPrepaidAccountsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getPrepaidAccountsAsync(getPrepaidAccountsRequest request) {
            return base.Channel.getPrepaidAccountsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getPrepaidAccountsResponse> getPrepaidAccountsAsync(string username, string password) {
            getPrepaidAccountsRequest inValue = new getPrepaidAccountsRequest();
            inValue.username = username;
            inValue.password = password;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getPrepaidAccountsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getLocationsResponse DalteLin.ELBENEXCardManagementService.psPortType.getLocations(getLocationsRequest request) {
            return base.Channel.getLocations(request);
        }
        
        public PSPromoCampaigns getLocations(string username, string password, System.Nullable<decimal> longitude, System.Nullable<decimal> latitude) {
            getLocationsRequest inValue = new getLocationsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.longitude = longitude;
            inValue.latitude = latitude;
            getLocationsResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getLocations(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getLocationsResponse> DalteLin.ELBENEXCardManagementService.psPortType.getLocationsAsync(getLocationsRequest request) {
            return base.Channel.getLocationsAsync(request);
        }
        
        public System.Threading.Tasks.Task<getLocationsResponse> getLocationsAsync(string username, string password, System.Nullable<decimal> longitude, System.Nullable<decimal> latitude) {
            getLocationsRequest inValue = new getLocationsRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.longitude = longitude;
            inValue.latitude = latitude;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).getLocationsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUserResponse DalteLin.ELBENEXCardManagementService.psPortType.createUser(createUserRequest request) {
            return base.Channel.createUser(request);
        }
        
        public PSTokenResponse createUser(string prepaidCardNum, string prepaidSecurityCode, string username, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings) {
            createUserRequest inValue = new createUserRequest();
            inValue.prepaidCardNum = prepaidCardNum;
            inValue.prepaidSecurityCode = prepaidSecurityCode;
            inValue.username = username;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            createUserResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUser(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createUserResponse> DalteLin.ELBENEXCardManagementService.psPortType.createUserAsync(createUserRequest request) {
            return base.Channel.createUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<createUserResponse> createUserAsync(string prepaidCardNum, string prepaidSecurityCode, string username, string firstname, string lastname, string address1, string city, string state, string postal, string country, string password, string confirmPassword, PSConsumerSetting[] consumerSettings) {
            createUserRequest inValue = new createUserRequest();
            inValue.prepaidCardNum = prepaidCardNum;
            inValue.prepaidSecurityCode = prepaidSecurityCode;
            inValue.username = username;
            inValue.firstname = firstname;
            inValue.lastname = lastname;
            inValue.address1 = address1;
            inValue.city = city;
            inValue.state = state;
            inValue.postal = postal;
            inValue.country = country;
            inValue.password = password;
            inValue.confirmPassword = confirmPassword;
            inValue.consumerSettings = consumerSettings;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).createUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateRegionResponse DalteLin.ELBENEXCardManagementService.psPortType.updateRegion(updateRegionRequest request) {
            return base.Channel.updateRegion(request);
        }
        
        public PSResponse updateRegion(string username, string password, int regionId) {
            updateRegionRequest inValue = new updateRegionRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.regionId = regionId;
            updateRegionResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateRegion(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<updateRegionResponse> DalteLin.ELBENEXCardManagementService.psPortType.updateRegionAsync(updateRegionRequest request) {
            return base.Channel.updateRegionAsync(request);
        }
        
        public System.Threading.Tasks.Task<updateRegionResponse> updateRegionAsync(string username, string password, int regionId) {
            updateRegionRequest inValue = new updateRegionRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.regionId = regionId;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).updateRegionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        registerAnotherCreditCardEncryptedResponse DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCreditCardEncrypted(registerAnotherCreditCardEncryptedRequest request) {
            return base.Channel.registerAnotherCreditCardEncrypted(request);
        }
        
        public PSTokenResponse registerAnotherCreditCardEncrypted(string username, string password, string entryType, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingCountry, string billingAddress, string billingPostalCode, string promoCode) {
            registerAnotherCreditCardEncryptedRequest inValue = new registerAnotherCreditCardEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.entryType = entryType;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.promoCode = promoCode;
            registerAnotherCreditCardEncryptedResponse retVal = ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCreditCardEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<registerAnotherCreditCardEncryptedResponse> DalteLin.ELBENEXCardManagementService.psPortType.registerAnotherCreditCardEncryptedAsync(registerAnotherCreditCardEncryptedRequest request) {
            return base.Channel.registerAnotherCreditCardEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<registerAnotherCreditCardEncryptedResponse> registerAnotherCreditCardEncryptedAsync(string username, string password, string entryType, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingCountry, string billingAddress, string billingPostalCode, string promoCode) {
            registerAnotherCreditCardEncryptedRequest inValue = new registerAnotherCreditCardEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.entryType = entryType;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingCountry = billingCountry;
            inValue.billingAddress = billingAddress;
            inValue.billingPostalCode = billingPostalCode;
            inValue.promoCode = promoCode;
            return ((DalteLin.ELBENEXCardManagementService.psPortType)(this)).registerAnotherCreditCardEncryptedAsync(inValue);
        }
    }
}
