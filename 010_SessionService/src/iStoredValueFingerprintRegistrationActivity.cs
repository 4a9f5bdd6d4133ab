/*
 * Declares a session activity contract for enrolling or removing fingerprints for a stored-value
 * transaction, signalling results through events.
 */
using System;
using System.Collections.Generic;
using DeviceService.Devices;
using CreditHandler;

namespace SessionService
{
    public interface iStoredValueFingerprintRegistrationActivity : iSessionActivity
    {
			/// <summary>
			/// The failure event carries a string payload, while the success event carries none.
			/// </summary>
			event EventHandler<string> FingerprintRegistrationFailure;
			event EventHandler FingerprintRegistrationSuccess;
			void SetInfoTransaction (TransactionDto infoTransaction);
			void RegisterFingerprint (List<FingerprintData> enrollment, string zipCode);
			void UnregisterFingerprint ();
	}
}
