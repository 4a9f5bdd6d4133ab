/*
 * Declares the contracts the session uses to drive fingerprint registration and removal: each
 * takes card details through SetInfoTransaction, is started by one method, and reports through
 * success and failure events.
 */
using CreditHandler;
using System;

namespace SessionService
{
    public interface iStoredValueRegisterFingerprintActivity : iSessionActivity
    {
        void SetInfoTransaction(CreditHandler.TransactionDto infoTransaction);
        event EventHandler<TransactionDto> RegisterFingerprintSuccess;
        event EventHandler<TransactionDto> RegisterFingerprintFailure;
        event EventHandler RegisterFingerprintDuplicateIdentity;

        /// <summary>
        /// Callers going through this interface must pass both arguments, because no default value
        /// for the postal code is declared here.
        /// </summary>
        void RegisterFingerprint(string identity, string billingZipCode);
    }



    public interface iStoredValueUnregisterFingerprintActivity : iSessionActivity
    {
        void SetInfoTransaction(CreditHandler.TransactionDto infoTransaction);
        event EventHandler<TransactionDto> UnregisterFingerprintSuccess;
        event EventHandler<TransactionDto> UnregisterFingerprintFailure;

        void UnregisterFingerprint();
    }

}
