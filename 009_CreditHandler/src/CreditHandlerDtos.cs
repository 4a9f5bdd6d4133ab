using System;
using System.Collections.Generic;
using DeviceService.Devices;
// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo

namespace CreditHandler
{
    /// <summary>
    /// These values follow a transaction through its states, from SUBMITTED through to SUCCESS or
    /// FAILURE.
    /// </summary>
    public enum CreditHandlerTransactionStatus
    {
        SUBMITTED = 1,
        PROCESSING = 2,
        OPENAUTH = 3,
        CLOSEBATCH = 4,
        SUCCESS = 5,
        FAILURE = 6,
        // Spellings of the session and UI code for the same states.
        APPROVED = SUCCESS, CONFIRM = SUCCESS, StatusSuccess = SUCCESS, OfflineBalanceSucceeded = SUCCESS,
        RESPONSE_NEGATIVE = FAILURE, StatusError = FAILURE, OfflineBalanceFailed = FAILURE
    }

    /// <summary>
    /// What a transaction asks of the client; stored by name in the Transactions table.
    /// </summary>
    public enum TransactionType
    {
        AUTH_PURCHASE,
        BALANCE_INQUIRY,
        RELOAD,
        REVERSAL,
        REDEEM_PROMO_CODE,
        REGISTER_TOKEN,
        UNREGISTER_TOKEN,
        CLOSEBATCH,
        // Spellings of the session and UI code for the same requests.
        ENTRY_REQUEST = AUTH_PURCHASE, GetInfo = BALANCE_INQUIRY, STORED_VALUE_REPLENISHMENT = RELOAD, REVERSE = REVERSAL,
        RegisterFingerprint = REGISTER_TOKEN, UnregisterFingerprint = UNREGISTER_TOKEN
    }

    public enum TranType
    {
        VEND_MONEY = 4,
        SALE = VEND_MONEY,
        RELOAD = 7,
        INQUIRY = 12
    }

    public enum CardReaderType
    {
        CARD_READER_MAGTEK_MAGNESAFE = 1,       // A_MAGTEK_MAGNESAFE
        CARD_READER_IDTECH_SECUREMAG = 2,       // The CCTL for what used to be called A2000 models
        CARD_READER_INGENICO_TELIUM = 17        // A_INGENICO_TELIUM
    }

    public enum TerminalType
    {
        THIRD_PARTY = 51
    }

    public enum ELBENEXTerminalType
    {
        CARDSWIPE_PROXIMITY = 1,
        ECOMMERCE = 2
    }

    public enum ELBENEXReturnCodeType
    {
        RES_FAILED,
        RES_OK,
        RES_APPROVED,
        RES_DECLINED,
        RES_PARTIALLY_APPROVED,
        RES_OK_NO_UPDATE,
        RES_OK_UPLOAD_FILE,
        RES_RESTRICTED_DEBIT_CARD_TYPE,
        RES_RESTRICTED_PAYMENT_METHOD,
        RES_CVV_MISMATCH,
        RES_AVS_MISMATCH,
        RES_CVV_AND_AVS_MISMATCH,
        RES_FAILED_R8,
        RES_SUCCESS = RES_OK,
        RES_APPROVED_PERFORMED = RES_APPROVED
    }

    public enum ELBENEXActionCodeType
    {
        ACTION_1_TRUE = 1
    }

    public enum CardEntryType
    {
        /// <summary>
        /// Each trailing comment maps one of these values onto a code used by another scheme. For
        /// example, CHIP (3) corresponds to that scheme's EMV contact code, 2.
        /// </summary>
        UNSPECIFIED = 0,                       // ELECTRONIC = 1, EMV CONTACT SWIPE = 2, MANUAL = 3, KEY = 5, EMV CONTACTLESS SWIPE = 7, HOST TOKEN = 8, CREDENTIAL ON FILE = 9 
        CARD_NOT_PRESENT = 1,                  // CARD_NOT_PRESENT = 1 === KEY = 5 OR MANUAL = 3
        SWIPE = 2,                             // CARD_PRESENT = 2     === ELECTRONIC = 1
        CHIP = 3,                              // CHIP = 3             === EMV_CONTACT_SWIPE = 2
        CONTACTLESS = 4                        // CONTACTLESS = 4      === EMV_CONTACTLESS_SWIPE = 7
    }

    /// <summary>
    /// Values outside this set have no member, so they must be mapped to one of these before they
    /// are stored.
    /// </summary>
    public enum TransactionMethod
    {
        // numeric values must match the corresponding G4Op attribute: PaymentMethod (not NULL)
        // string values must match the corresponding G5Op attribute: paymentMethod (values are case sensitive)
        CARD = 1,           // also includes token or barcode from device typed as card
        CASH = 2,           // includes clear, manual, unknown, undefined payment methods
        TOKEN = 3,          // device native token
        /// <summary>
        /// A device barcode counts as BARCODE only when it has no type and is 24 to 97 characters
        /// long.
        /// </summary>
        BARCODE = 4,         // server life cycle barcode OR device barcode with no type and 24-97 characters long
        BADGE = 5,
        // Spellings of the session and UI code for the same methods.
        MAGSTRIPE_READER = CARD, Swipe = CARD, Manual = CARD,
        Token = TOKEN, Biometrics = TOKEN,
        Barcode = BARCODE, Barcode128 = BARCODE
    }

    public enum AccountType
    {
        RAW = 10
    }

    /// <summary>
    /// This contract describes what a payment client supports. The Has* members report optional
    /// payment features.
    /// </summary>
    public interface iCreditHandlerClient
    {
        void ProcessTransaction(TransactionDto transaction);
        void GetCardDataType(CardData cardData);
        void BatchTransactions(List<TransactionDto> transactions);
        bool IsBarcodePayment(string barcode);
        bool HasBarcodePayment();
        bool HasPromotionCodes();
        bool HasFingerprint();
        bool HasNFC();
        bool HasOfflineCC();
        string StoredValueName { get; }
        bool DeviceDriven();
        bool HasAccountManagement();
    }

    public interface iCreditHandlerSwipe
    {
        /// <summary>
        /// A subscriber receives the card data from each swipe. ClearCardSwipe discards any pending
        /// swipe.
        /// </summary>
        event EventHandler<CardData> CardSwiped;
        void ClearCardSwipe();
    }


}
