using System;
using DPUruNet;

namespace DeviceService.Devices
{
    public class CardData
    {
        public string Track1 { get; set; }
        public string Track1Masked { get; set; }
        public string Track2 { get; set; }
        public string Track2Masked { get; set; }
        public string Track3 { get; set; }
        public string Track3Masked { get; set; }
        public string KeySerialNumber { get; set; }
        public string KeyTransmissionBlock { get; set; }
        public string EmvTags { get; set; }
        public bool Contactless { get; set; }
        public FallBackStatus Fallback { get; set; }
        public CardType CardType { get; set; }
    }

    /// <summary>
    /// One meaning, several spellings: each alias has the value of the name it stands for.
    /// </summary>
    public enum CardType
    {
        CREDIT, STORED_VALUE, LOYALTY,
        Credit = CREDIT, CARD = CREDIT, MAG = CREDIT, MAGNETIC = CREDIT, CledcOnboardCC = CREDIT,
        STOREDVALUE = STORED_VALUE, StoredValue = STORED_VALUE, Stored_Value = STORED_VALUE,
        StoredValueCard = STORED_VALUE, SV = STORED_VALUE
    }

    /// <summary>
    /// Each name is also the language key of its message.
    /// </summary>
    public enum CardReadErrorTypes
    {
        CARD_READ_ERROR
    }

    public enum FallBackStatus
    {
        None, MagFallbackFailure
    }

    public class BillValidatorEventArgs : EventArgs
    {
        public int Denomination { get; set; }
    }

    /// <summary>
    /// A captured fingerprint; also the FingerprintScannerEventArgs its older handlers take.
    /// </summary>
    public class FingerprintData : FingerprintScannerEventArgs
    {
        public Fmd Fmd { get; set; }
    }
}
