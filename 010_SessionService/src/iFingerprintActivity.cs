/*
 * Extends the session activity contract with a fingerprint scan method, its two result events, and
 * a settable identity.
 */
namespace SessionService
{
    using System;

    public interface iFingerprintActivity : iSessionActivity
    {
        event EventHandler FingerprintScanned;
        event EventHandler InvalidFingerprint;

        string Identity { get; set; }

        void ScanFingerprint();
    }
}
