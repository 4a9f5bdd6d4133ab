#pragma warning disable 1591

namespace CreditHandler.EPortConnectService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ec2PortTypeClient : System.ServiceModel.ClientBase<ec2PortType>, ec2PortType {
        
        public ec2PortTypeClient() {
        }
        
        public ec2PortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replenishEncryptedResponse ec2PortType.replenishEncrypted(replenishEncryptedRequest request) {
            return base.Channel.replenishEncrypted(request);
        }
        
        public EC2ReplenishResponse replenishEncrypted(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, long replenishCardId, long replenishConsumerId, string attributes) {
            replenishEncryptedRequest inValue = new replenishEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.replenishCardId = replenishCardId;
            inValue.replenishConsumerId = replenishConsumerId;
            inValue.attributes = attributes;
            replenishEncryptedResponse retVal = ((ec2PortType)(this)).replenishEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<replenishEncryptedResponse> ec2PortType.replenishEncryptedAsync(replenishEncryptedRequest request) {
            return base.Channel.replenishEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<replenishEncryptedResponse> replenishEncryptedAsync(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, long replenishCardId, long replenishConsumerId, string attributes) {
            replenishEncryptedRequest inValue = new replenishEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.replenishCardId = replenishCardId;
            inValue.replenishConsumerId = replenishConsumerId;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).replenishEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replenishPlainResponse ec2PortType.replenishPlain(replenishPlainRequest request) {
            return base.Channel.replenishPlain(request);
        }
        
        public EC2ReplenishResponse replenishPlain(string username, string password, string serialNumber, long tranId, long amount, string cardData, string entryType, long replenishCardId, long replenishConsumerId, string attributes) {
            replenishPlainRequest inValue = new replenishPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.replenishCardId = replenishCardId;
            inValue.replenishConsumerId = replenishConsumerId;
            inValue.attributes = attributes;
            replenishPlainResponse retVal = ((ec2PortType)(this)).replenishPlain(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<replenishPlainResponse> ec2PortType.replenishPlainAsync(replenishPlainRequest request) {
            return base.Channel.replenishPlainAsync(request);
        }
        
        public System.Threading.Tasks.Task<replenishPlainResponse> replenishPlainAsync(string username, string password, string serialNumber, long tranId, long amount, string cardData, string entryType, long replenishCardId, long replenishConsumerId, string attributes) {
            replenishPlainRequest inValue = new replenishPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.replenishCardId = replenishCardId;
            inValue.replenishConsumerId = replenishConsumerId;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).replenishPlainAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCardInfoEncryptedResponse ec2PortType.getCardInfoEncrypted(getCardInfoEncryptedRequest request) {
            return base.Channel.getCardInfoEncrypted(request);
        }
        
        public EC2CardInfo getCardInfoEncrypted(string username, string password, string serialNumber, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            getCardInfoEncryptedRequest inValue = new getCardInfoEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            getCardInfoEncryptedResponse retVal = ((ec2PortType)(this)).getCardInfoEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCardInfoEncryptedResponse> ec2PortType.getCardInfoEncryptedAsync(getCardInfoEncryptedRequest request) {
            return base.Channel.getCardInfoEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCardInfoEncryptedResponse> getCardInfoEncryptedAsync(string username, string password, string serialNumber, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            getCardInfoEncryptedRequest inValue = new getCardInfoEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).getCardInfoEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        batchResponse ec2PortType.batch(batchRequest request) {
            return base.Channel.batch(request);
        }
        
        public EC2Response batch(string username, string password, string serialNumber, long tranId, long amount, string tranResult, string tranDetails, string attributes) {
            batchRequest inValue = new batchRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            batchResponse retVal = ((ec2PortType)(this)).batch(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<batchResponse> ec2PortType.batchAsync(batchRequest request) {
            return base.Channel.batchAsync(request);
        }
        
        public System.Threading.Tasks.Task<batchResponse> batchAsync(string username, string password, string serialNumber, long tranId, long amount, string tranResult, string tranDetails, string attributes) {
            batchRequest inValue = new batchRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).batchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCardInfoPlainResponse ec2PortType.getCardInfoPlain(getCardInfoPlainRequest request) {
            return base.Channel.getCardInfoPlain(request);
        }
        
        public EC2CardInfo getCardInfoPlain(string username, string password, string serialNumber, string cardData, string entryType, string attributes) {
            getCardInfoPlainRequest inValue = new getCardInfoPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            getCardInfoPlainResponse retVal = ((ec2PortType)(this)).getCardInfoPlain(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCardInfoPlainResponse> ec2PortType.getCardInfoPlainAsync(getCardInfoPlainRequest request) {
            return base.Channel.getCardInfoPlainAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCardInfoPlainResponse> getCardInfoPlainAsync(string username, string password, string serialNumber, string cardData, string entryType, string attributes) {
            getCardInfoPlainRequest inValue = new getCardInfoPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).getCardInfoPlainAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        tokenizeEncryptedResponse ec2PortType.tokenizeEncrypted(tokenizeEncryptedRequest request) {
            return base.Channel.tokenizeEncrypted(request);
        }
        
        public EC2TokenResponse tokenizeEncrypted(string username, string password, string serialNumber, long tranId, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingPostalCode, string billingAddress, string attributes) {
            tokenizeEncryptedRequest inValue = new tokenizeEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingPostalCode = billingPostalCode;
            inValue.billingAddress = billingAddress;
            inValue.attributes = attributes;
            tokenizeEncryptedResponse retVal = ((ec2PortType)(this)).tokenizeEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<tokenizeEncryptedResponse> ec2PortType.tokenizeEncryptedAsync(tokenizeEncryptedRequest request) {
            return base.Channel.tokenizeEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<tokenizeEncryptedResponse> tokenizeEncryptedAsync(string username, string password, string serialNumber, long tranId, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string billingPostalCode, string billingAddress, string attributes) {
            tokenizeEncryptedRequest inValue = new tokenizeEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.billingPostalCode = billingPostalCode;
            inValue.billingAddress = billingAddress;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).tokenizeEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        tokenizePlainResponse ec2PortType.tokenizePlain(tokenizePlainRequest request) {
            return base.Channel.tokenizePlain(request);
        }
        
        public EC2TokenResponse tokenizePlain(string username, string password, string serialNumber, long tranId, string cardNumber, string expirationDate, string securityCode, string cardHolder, string billingPostalCode, string billingAddress, string attributes) {
            tokenizePlainRequest inValue = new tokenizePlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.cardNumber = cardNumber;
            inValue.expirationDate = expirationDate;
            inValue.securityCode = securityCode;
            inValue.cardHolder = cardHolder;
            inValue.billingPostalCode = billingPostalCode;
            inValue.billingAddress = billingAddress;
            inValue.attributes = attributes;
            tokenizePlainResponse retVal = ((ec2PortType)(this)).tokenizePlain(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<tokenizePlainResponse> ec2PortType.tokenizePlainAsync(tokenizePlainRequest request) {
            return base.Channel.tokenizePlainAsync(request);
        }
        
        public System.Threading.Tasks.Task<tokenizePlainResponse> tokenizePlainAsync(string username, string password, string serialNumber, long tranId, string cardNumber, string expirationDate, string securityCode, string cardHolder, string billingPostalCode, string billingAddress, string attributes) {
            tokenizePlainRequest inValue = new tokenizePlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.cardNumber = cardNumber;
            inValue.expirationDate = expirationDate;
            inValue.securityCode = securityCode;
            inValue.cardHolder = cardHolder;
            inValue.billingPostalCode = billingPostalCode;
            inValue.billingAddress = billingAddress;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).tokenizePlainAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        processUpdatesResponse ec2PortType.processUpdates(processUpdatesRequest request) {
            return base.Channel.processUpdates(request);
        }
        
        public EC2ProcessUpdatesResponse processUpdates(string username, string password, string serialNumber, int updateStatus, int protocolVersion, string appType, string appVersion, string attributes) {
            processUpdatesRequest inValue = new processUpdatesRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.updateStatus = updateStatus;
            inValue.protocolVersion = protocolVersion;
            inValue.appType = appType;
            inValue.appVersion = appVersion;
            inValue.attributes = attributes;
            processUpdatesResponse retVal = ((ec2PortType)(this)).processUpdates(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<processUpdatesResponse> ec2PortType.processUpdatesAsync(processUpdatesRequest request) {
            return base.Channel.processUpdatesAsync(request);
        }
        
        public System.Threading.Tasks.Task<processUpdatesResponse> processUpdatesAsync(string username, string password, string serialNumber, int updateStatus, int protocolVersion, string appType, string appVersion, string attributes) {
            processUpdatesRequest inValue = new processUpdatesRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.updateStatus = updateStatus;
            inValue.protocolVersion = protocolVersion;
            inValue.appType = appType;
            inValue.appVersion = appVersion;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).processUpdatesAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        replenishCashResponse ec2PortType.replenishCash(replenishCashRequest request) {
            return base.Channel.replenishCash(request);
        }
        
        public EC2ReplenishResponse replenishCash(string username, string password, string serialNumber, long tranId, long amount, long replenishCardId, long replenishConsumerId, string attributes) {
            replenishCashRequest inValue = new replenishCashRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.replenishCardId = replenishCardId;
            inValue.replenishConsumerId = replenishConsumerId;
            inValue.attributes = attributes;
            replenishCashResponse retVal = ((ec2PortType)(this)).replenishCash(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<replenishCashResponse> ec2PortType.replenishCashAsync(replenishCashRequest request) {
            return base.Channel.replenishCashAsync(request);
        }
        
        public System.Threading.Tasks.Task<replenishCashResponse> replenishCashAsync(string username, string password, string serialNumber, long tranId, long amount, long replenishCardId, long replenishConsumerId, string attributes) {
            replenishCashRequest inValue = new replenishCashRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.replenishCardId = replenishCardId;
            inValue.replenishConsumerId = replenishConsumerId;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).replenishCashAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCardIdPlainResponse ec2PortType.getCardIdPlain(getCardIdPlainRequest request) {
            return base.Channel.getCardIdPlain(request);
        }
        
        public EC2CardId getCardIdPlain(string username, string password, string serialNumber, string cardData, string entryType, string attributes) {
            getCardIdPlainRequest inValue = new getCardIdPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            getCardIdPlainResponse retVal = ((ec2PortType)(this)).getCardIdPlain(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCardIdPlainResponse> ec2PortType.getCardIdPlainAsync(getCardIdPlainRequest request) {
            return base.Channel.getCardIdPlainAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCardIdPlainResponse> getCardIdPlainAsync(string username, string password, string serialNumber, string cardData, string entryType, string attributes) {
            getCardIdPlainRequest inValue = new getCardIdPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).getCardIdPlainAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCardIdEncryptedResponse ec2PortType.getCardIdEncrypted(getCardIdEncryptedRequest request) {
            return base.Channel.getCardIdEncrypted(request);
        }
        
        public EC2CardId getCardIdEncrypted(string username, string password, string serialNumber, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            getCardIdEncryptedRequest inValue = new getCardIdEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            getCardIdEncryptedResponse retVal = ((ec2PortType)(this)).getCardIdEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCardIdEncryptedResponse> ec2PortType.getCardIdEncryptedAsync(getCardIdEncryptedRequest request) {
            return base.Channel.getCardIdEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCardIdEncryptedResponse> getCardIdEncryptedAsync(string username, string password, string serialNumber, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            getCardIdEncryptedRequest inValue = new getCardIdEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).getCardIdEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        cashResponse ec2PortType.cash(cashRequest request) {
            return base.Channel.cash(request);
        }
        
        public EC2Response cash(string username, string password, string serialNumber, long tranId, long amount, long tranUTCTimeMs, int tranUTCOffsetMs, string tranResult, string tranDetails, string attributes) {
            cashRequest inValue = new cashRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.tranUTCTimeMs = tranUTCTimeMs;
            inValue.tranUTCOffsetMs = tranUTCOffsetMs;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            cashResponse retVal = ((ec2PortType)(this)).cash(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<cashResponse> ec2PortType.cashAsync(cashRequest request) {
            return base.Channel.cashAsync(request);
        }
        
        public System.Threading.Tasks.Task<cashResponse> cashAsync(string username, string password, string serialNumber, long tranId, long amount, long tranUTCTimeMs, int tranUTCOffsetMs, string tranResult, string tranDetails, string attributes) {
            cashRequest inValue = new cashRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.tranUTCTimeMs = tranUTCTimeMs;
            inValue.tranUTCOffsetMs = tranUTCOffsetMs;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).cashAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        chargePlainResponse ec2PortType.chargePlain(chargePlainRequest request) {
            return base.Channel.chargePlain(request);
        }
        
        public EC2AuthResponse chargePlain(string username, string password, string serialNumber, long tranId, long amount, string cardData, string entryType, string tranResult, string tranDetails, string attributes) {
            chargePlainRequest inValue = new chargePlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            chargePlainResponse retVal = ((ec2PortType)(this)).chargePlain(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<chargePlainResponse> ec2PortType.chargePlainAsync(chargePlainRequest request) {
            return base.Channel.chargePlainAsync(request);
        }
        
        public System.Threading.Tasks.Task<chargePlainResponse> chargePlainAsync(string username, string password, string serialNumber, long tranId, long amount, string cardData, string entryType, string tranResult, string tranDetails, string attributes) {
            chargePlainRequest inValue = new chargePlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).chargePlainAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        authEncryptedResponse ec2PortType.authEncrypted(authEncryptedRequest request) {
            return base.Channel.authEncrypted(request);
        }
        
        public EC2AuthResponse authEncrypted(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            authEncryptedRequest inValue = new authEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            authEncryptedResponse retVal = ((ec2PortType)(this)).authEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<authEncryptedResponse> ec2PortType.authEncryptedAsync(authEncryptedRequest request) {
            return base.Channel.authEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<authEncryptedResponse> authEncryptedAsync(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            authEncryptedRequest inValue = new authEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).authEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        chargeEncryptedResponse ec2PortType.chargeEncrypted(chargeEncryptedRequest request) {
            return base.Channel.chargeEncrypted(request);
        }
        
        public EC2AuthResponse chargeEncrypted(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string tranResult, string tranDetails, string attributes) {
            chargeEncryptedRequest inValue = new chargeEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            chargeEncryptedResponse retVal = ((ec2PortType)(this)).chargeEncrypted(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<chargeEncryptedResponse> ec2PortType.chargeEncryptedAsync(chargeEncryptedRequest request) {
            return base.Channel.chargeEncryptedAsync(request);
        }
        
        public System.Threading.Tasks.Task<chargeEncryptedResponse> chargeEncryptedAsync(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string tranResult, string tranDetails, string attributes) {
            chargeEncryptedRequest inValue = new chargeEncryptedRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardReaderType = cardReaderType;
            inValue.decryptedCardDataLen = decryptedCardDataLen;
            inValue.encryptedCardDataHex = encryptedCardDataHex;
            inValue.ksnHex = ksnHex;
            inValue.entryType = entryType;
            inValue.tranResult = tranResult;
            inValue.tranDetails = tranDetails;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).chargeEncryptedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        uploadFileResponse ec2PortType.uploadFile(uploadFileRequest request) {
            return base.Channel.uploadFile(request);
        }
        
        public EC2Response uploadFile(string username, string password, string serialNumber, string fileName, int fileType, long fileSize, byte[] fileContent, string attributes) {
            uploadFileRequest inValue = new uploadFileRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.fileName = fileName;
            inValue.fileType = fileType;
            inValue.fileSize = fileSize;
            inValue.fileContent = fileContent;
            inValue.attributes = attributes;
            uploadFileResponse retVal = ((ec2PortType)(this)).uploadFile(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<uploadFileResponse> ec2PortType.uploadFileAsync(uploadFileRequest request) {
            return base.Channel.uploadFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<uploadFileResponse> uploadFileAsync(string username, string password, string serialNumber, string fileName, int fileType, long fileSize, byte[] fileContent, string attributes) {
            uploadFileRequest inValue = new uploadFileRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.fileName = fileName;
            inValue.fileType = fileType;
            inValue.fileSize = fileSize;
            inValue.fileContent = fileContent;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).uploadFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        uploadDeviceInfoResponse ec2PortType.uploadDeviceInfo(uploadDeviceInfoRequest request) {
            return base.Channel.uploadDeviceInfo(request);
        }
        
        public EC2Response uploadDeviceInfo(string username, string password, string serialNumber, string attributes) {
            uploadDeviceInfoRequest inValue = new uploadDeviceInfoRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.attributes = attributes;
            uploadDeviceInfoResponse retVal = ((ec2PortType)(this)).uploadDeviceInfo(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<uploadDeviceInfoResponse> ec2PortType.uploadDeviceInfoAsync(uploadDeviceInfoRequest request) {
            return base.Channel.uploadDeviceInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<uploadDeviceInfoResponse> uploadDeviceInfoAsync(string username, string password, string serialNumber, string attributes) {
            uploadDeviceInfoRequest inValue = new uploadDeviceInfoRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).uploadDeviceInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        untokenizeResponse ec2PortType.untokenize(untokenizeRequest request) {
            return base.Channel.untokenize(request);
        }
        
        public EC2Response untokenize(string username, string password, string serialNumber, long cardId, string tokenHex, string attributes) {
            untokenizeRequest inValue = new untokenizeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardId = cardId;
            inValue.tokenHex = tokenHex;
            inValue.attributes = attributes;
            untokenizeResponse retVal = ((ec2PortType)(this)).untokenize(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<untokenizeResponse> ec2PortType.untokenizeAsync(untokenizeRequest request) {
            return base.Channel.untokenizeAsync(request);
        }
        
        public System.Threading.Tasks.Task<untokenizeResponse> untokenizeAsync(string username, string password, string serialNumber, long cardId, string tokenHex, string attributes) {
            untokenizeRequest inValue = new untokenizeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardId = cardId;
            inValue.tokenHex = tokenHex;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).untokenizeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        authPlainResponse ec2PortType.authPlain(authPlainRequest request) {
            return base.Channel.authPlain(request);
        }
        
        public EC2AuthResponse authPlain(string username, string password, string serialNumber, long tranId, long amount, string cardData, string entryType, string attributes) {
            authPlainRequest inValue = new authPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            authPlainResponse retVal = ((ec2PortType)(this)).authPlain(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<authPlainResponse> ec2PortType.authPlainAsync(authPlainRequest request) {
            return base.Channel.authPlainAsync(request);
        }
        
        public System.Threading.Tasks.Task<authPlainResponse> authPlainAsync(string username, string password, string serialNumber, long tranId, long amount, string cardData, string entryType, string attributes) {
            authPlainRequest inValue = new authPlainRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.tranId = tranId;
            inValue.amount = amount;
            inValue.cardData = cardData;
            inValue.entryType = entryType;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).authPlainAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        retokenizeResponse ec2PortType.retokenize(retokenizeRequest request) {
            return base.Channel.retokenize(request);
        }
        
        public EC2TokenResponse retokenize(string username, string password, string serialNumber, long cardId, string securityCode, string cardHolder, string billingPostalCode, string billingAddress, string attributes) {
            retokenizeRequest inValue = new retokenizeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardId = cardId;
            inValue.securityCode = securityCode;
            inValue.cardHolder = cardHolder;
            inValue.billingPostalCode = billingPostalCode;
            inValue.billingAddress = billingAddress;
            inValue.attributes = attributes;
            retokenizeResponse retVal = ((ec2PortType)(this)).retokenize(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<retokenizeResponse> ec2PortType.retokenizeAsync(retokenizeRequest request) {
            return base.Channel.retokenizeAsync(request);
        }
        
        public System.Threading.Tasks.Task<retokenizeResponse> retokenizeAsync(string username, string password, string serialNumber, long cardId, string securityCode, string cardHolder, string billingPostalCode, string billingAddress, string attributes) {
            retokenizeRequest inValue = new retokenizeRequest();
            inValue.username = username;
            inValue.password = password;
            inValue.serialNumber = serialNumber;
            inValue.cardId = cardId;
            inValue.securityCode = securityCode;
            inValue.cardHolder = cardHolder;
            inValue.billingPostalCode = billingPostalCode;
            inValue.billingAddress = billingAddress;
            inValue.attributes = attributes;
            return ((ec2PortType)(this)).retokenizeAsync(inValue);
        }
    }
}
#pragma warning restore 1591
