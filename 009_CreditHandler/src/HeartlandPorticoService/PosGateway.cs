namespace CreditHandler.HeartlandPorticoService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Hps.Exchange.PosGateway", ConfigurationName="HeartlandPorticoService.PosGatewayInterface")]
    public interface PosGatewayInterface {
        
        // CODEGEN: Generating message contract since the operation DoTransaction is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownType(typeof(PrestigiousPropertyLimitType))]
        [System.ServiceModel.ServiceKnownType(typeof(PosEBTBalanceInquiryRspType))]
        HeartlandPorticoService.DoTransactionResponse DoTransaction(HeartlandPorticoService.DoTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<HeartlandPorticoService.DoTransactionResponse> DoTransactionAsync(HeartlandPorticoService.DoTransactionRequest request);
        
        // CODEGEN: Generating message contract since the operation DoApiKeyActivation is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownType(typeof(PrestigiousPropertyLimitType))]
        [System.ServiceModel.ServiceKnownType(typeof(PosEBTBalanceInquiryRspType))]
        HeartlandPorticoService.DoApiKeyActivationResponse DoApiKeyActivation(HeartlandPorticoService.DoApiKeyActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<HeartlandPorticoService.DoApiKeyActivationResponse> DoApiKeyActivationAsync(HeartlandPorticoService.DoApiKeyActivationRequest request);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public enum GiftCardAliasReqBlock1TypeAction {
        
        /// <remarks/>
        DELETE,
        
        /// <remarks/>
        ADD,
        
        /// <remarks/>
        CREATE,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public enum DestinationTypeDataType {
        
        /// <remarks/>
        EMAIL_TO,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway", IncludeInSchema=false)]
    public enum ItemChoiceType2 {
        
        /// <remarks/>
        AddAttachment,
        
        /// <remarks/>
        AltPaymentAuth,
        
        /// <remarks/>
        AltPaymentCapture,
        
        /// <remarks/>
        AltPaymentCreateAuth,
        
        /// <remarks/>
        AltPaymentCreateSession,
        
        /// <remarks/>
        AltPaymentOrder,
        
        /// <remarks/>
        AltPaymentReturn,
        
        /// <remarks/>
        AltPaymentReversal,
        
        /// <remarks/>
        AltPaymentSale,
        
        /// <remarks/>
        AltPaymentSessionInfo,
        
        /// <remarks/>
        AltPaymentVoid,
        
        /// <remarks/>
        Authenticate,
        
        /// <remarks/>
        BatchClose,
        
        /// <remarks/>
        CancelImpersonation,
        
        /// <remarks/>
        CashReturn,
        
        /// <remarks/>
        CashSale,
        
        /// <remarks/>
        CheckSale,
        
        /// <remarks/>
        CheckVoid,
        
        /// <remarks/>
        ChipCardDecline,
        
        /// <remarks/>
        CreditAccountVerify,
        
        /// <remarks/>
        CreditAddToBatch,
        
        /// <remarks/>
        CreditAdditionalAuth,
        
        /// <remarks/>
        CreditAuth,
        
        /// <remarks/>
        CreditCPCEdit,
        
        /// <remarks/>
        CreditCapture,
        
        /// <remarks/>
        CreditIncrementalAuth,
        
        /// <remarks/>
        CreditOfflineAuth,
        
        /// <remarks/>
        CreditOfflineSale,
        
        /// <remarks/>
        CreditReturn,
        
        /// <remarks/>
        CreditReversal,
        
        /// <remarks/>
        CreditSale,
        
        /// <remarks/>
        CreditTxnEdit,
        
        /// <remarks/>
        CreditVoid,
        
        /// <remarks/>
        DebitAddValue,
        
        /// <remarks/>
        DebitReturn,
        
        /// <remarks/>
        DebitReversal,
        
        /// <remarks/>
        DebitSale,
        
        /// <remarks/>
        EBTBalanceInquiry,
        
        /// <remarks/>
        EBTCashBackPurchase,
        
        /// <remarks/>
        EBTCashBenefitWithdrawal,
        
        /// <remarks/>
        EBTFSPurchase,
        
        /// <remarks/>
        EBTFSReturn,
        
        /// <remarks/>
        EBTFSReversal,
        
        /// <remarks/>
        EBTVoucherPurchase,
        
        /// <remarks/>
        EndToEndTest,
        
        /// <remarks/>
        FindTransactions,
        
        /// <remarks/>
        GetAttachments,
        
        /// <remarks/>
        GetTransactionStatus,
        
        /// <remarks/>
        GetUserDeviceSettings,
        
        /// <remarks/>
        GetUserSettings,
        
        /// <remarks/>
        GiftCardActivate,
        
        /// <remarks/>
        GiftCardAddValue,
        
        /// <remarks/>
        GiftCardAlias,
        
        /// <remarks/>
        GiftCardBalance,
        
        /// <remarks/>
        GiftCardCurrentDayTotals,
        
        /// <remarks/>
        GiftCardDeactivate,
        
        /// <remarks/>
        GiftCardPreviousDayTotals,
        
        /// <remarks/>
        GiftCardReplace,
        
        /// <remarks/>
        GiftCardReversal,
        
        /// <remarks/>
        GiftCardReward,
        
        /// <remarks/>
        GiftCardSale,
        
        /// <remarks/>
        GiftCardTip,
        
        /// <remarks/>
        GiftCardVoid,
        
        /// <remarks/>
        Impersonate,
        
        /// <remarks/>
        InteracDeviceKeys,
        
        /// <remarks/>
        InvalidateAuthentication,
        
        /// <remarks/>
        ManageSettings,
        
        /// <remarks/>
        ManageUsers,
        
        /// <remarks/>
        ParameterDownload,
        
        /// <remarks/>
        PrePaidAddValue,
        
        /// <remarks/>
        PrePaidBalanceInquiry,
        
        /// <remarks/>
        RecurringBilling,
        
        /// <remarks/>
        RecurringBillingAuth,
        
        /// <remarks/>
        ReportActivity,
        
        /// <remarks/>
        ReportBatchDetail,
        
        /// <remarks/>
        ReportBatchHistory,
        
        /// <remarks/>
        ReportBatchSummary,
        
        /// <remarks/>
        ReportOpenAuths,
        
        /// <remarks/>
        ReportSearch,
        
        /// <remarks/>
        ReportTxnDetail,
        
        /// <remarks/>
        SendReceipt,
        
        /// <remarks/>
        TestCredentials,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway", IncludeInSchema=false)]
    public enum ItemChoiceType1 {
        
        /// <remarks/>
        AddAttachment,
        
        /// <remarks/>
        AltPaymentAuth,
        
        /// <remarks/>
        AltPaymentCapture,
        
        /// <remarks/>
        AltPaymentCreateAuth,
        
        /// <remarks/>
        AltPaymentCreateSession,
        
        /// <remarks/>
        AltPaymentOrder,
        
        /// <remarks/>
        AltPaymentReturn,
        
        /// <remarks/>
        AltPaymentReversal,
        
        /// <remarks/>
        AltPaymentSale,
        
        /// <remarks/>
        AltPaymentSessionInfo,
        
        /// <remarks/>
        AltPaymentVoid,
        
        /// <remarks/>
        Authenticate,
        
        /// <remarks/>
        BatchClose,
        
        /// <remarks/>
        CancelImpersonation,
        
        /// <remarks/>
        CashReturn,
        
        /// <remarks/>
        CashSale,
        
        /// <remarks/>
        CheckSale,
        
        /// <remarks/>
        CheckVoid,
        
        /// <remarks/>
        ChipCardDecline,
        
        /// <remarks/>
        CreditAccountVerify,
        
        /// <remarks/>
        CreditAddToBatch,
        
        /// <remarks/>
        CreditAdditionalAuth,
        
        /// <remarks/>
        CreditAuth,
        
        /// <remarks/>
        CreditCPCEdit,
        
        /// <remarks/>
        CreditCapture,
        
        /// <remarks/>
        CreditIncrementalAuth,
        
        /// <remarks/>
        CreditOfflineAuth,
        
        /// <remarks/>
        CreditOfflineSale,
        
        /// <remarks/>
        CreditReturn,
        
        /// <remarks/>
        CreditReversal,
        
        /// <remarks/>
        CreditSale,
        
        /// <remarks/>
        CreditTxnEdit,
        
        /// <remarks/>
        CreditVoid,
        
        /// <remarks/>
        DebitAddValue,
        
        /// <remarks/>
        DebitReturn,
        
        /// <remarks/>
        DebitReversal,
        
        /// <remarks/>
        DebitSale,
        
        /// <remarks/>
        EBTBalanceInquiry,
        
        /// <remarks/>
        EBTCashBackPurchase,
        
        /// <remarks/>
        EBTCashBenefitWithdrawal,
        
        /// <remarks/>
        EBTFSPurchase,
        
        /// <remarks/>
        EBTFSReturn,
        
        /// <remarks/>
        EBTFSReversal,
        
        /// <remarks/>
        EBTVoucherPurchase,
        
        /// <remarks/>
        EndToEndTest,
        
        /// <remarks/>
        FindTransactions,
        
        /// <remarks/>
        GetAttachments,
        
        /// <remarks/>
        GetTransactionStatus,
        
        /// <remarks/>
        GetUserDeviceSettings,
        
        /// <remarks/>
        GetUserSettings,
        
        /// <remarks/>
        GiftCardActivate,
        
        /// <remarks/>
        GiftCardAddValue,
        
        /// <remarks/>
        GiftCardAlias,
        
        /// <remarks/>
        GiftCardBalance,
        
        /// <remarks/>
        GiftCardCurrentDayTotals,
        
        /// <remarks/>
        GiftCardDeactivate,
        
        /// <remarks/>
        GiftCardPreviousDayTotals,
        
        /// <remarks/>
        GiftCardReplace,
        
        /// <remarks/>
        GiftCardReversal,
        
        /// <remarks/>
        GiftCardReward,
        
        /// <remarks/>
        GiftCardSale,
        
        /// <remarks/>
        GiftCardTip,
        
        /// <remarks/>
        GiftCardVoid,
        
        /// <remarks/>
        Impersonate,
        
        /// <remarks/>
        InteracDeviceKeys,
        
        /// <remarks/>
        InvalidateAuthentication,
        
        /// <remarks/>
        ManageSettings,
        
        /// <remarks/>
        ManageTokens,
        
        /// <remarks/>
        ManageUsers,
        
        /// <remarks/>
        OverrideFraudDecline,
        
        /// <remarks/>
        ParameterDownload,
        
        /// <remarks/>
        PrePaidAddValue,
        
        /// <remarks/>
        PrePaidBalanceInquiry,
        
        /// <remarks/>
        RecurringBilling,
        
        /// <remarks/>
        RecurringBillingAuth,
        
        /// <remarks/>
        ReportActivity,
        
        /// <remarks/>
        ReportBatchDetail,
        
        /// <remarks/>
        ReportBatchHistory,
        
        /// <remarks/>
        ReportBatchSummary,
        
        /// <remarks/>
        ReportOpenAuths,
        
        /// <remarks/>
        ReportSearch,
        
        /// <remarks/>
        ReportTxnDetail,
        
        /// <remarks/>
        SendReceipt,
        
        /// <remarks/>
        TestCredentials,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public enum PaymentDataSourceType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("AMEX 3DSecure")]
        AMEX3DSecure,
        
        /// <remarks/>
        ApplePay,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Discover 3DSecure")]
        Discover3DSecure,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("MasterCard 3DSecure")]
        MasterCard3DSecure,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Visa 3DSecure")]
        Visa3DSecure,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        Alias,
        
        /// <remarks/>
        CardNbr,
        
        /// <remarks/>
        TokenValue,
        
        /// <remarks/>
        TrackData,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public enum EBTBalanceInquiryType {
        
        /// <remarks/>
        CASH,
        
        /// <remarks/>
        FOODSTAMP,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public enum EncodingType {
        
        /// <remarks/>
        base16,
        
        /// <remarks/>
        base64,
    }
}
