/*
 * Stands in for a real swipe reader: a call to OnMagstripeScanned raises CardRead with fixed
 * sample track data, and the identity methods return constant strings.
 */
using System;

namespace DeviceService.Devices
{
    public class MockMagneticStripeReader : MockCardReader, iMagneticStripeReader
    {
        public event EventHandler<CardData> CardRead;
        public event EventHandler<CardReadErrorTypes> CardReadError;

        /// <summary>
        /// Raises the event synchronously on the caller's thread, and only when a handler is
        /// attached.
        /// </summary>
        public void OnMagstripeScanned()
        {
            var testdata = new CardData()
            {
                Track1 = "A2F1AB502976A52D86839D5AB7D1C87AD4CB264DABA2861B983A21A8373461010C957EA1F864269A658FB81A7994C78116C94102F05C2295",
                Track1Masked = "%B405501******1111^CHASE PAYMENTECH^1812***************?",
                Track2 = "47E29A1E0E8C23C2A79B0DFED599B7E9C19824476912B96D24ACC58A9CD937183E2EA7033B89075B",
                Track2Masked = ";405501******1111=1812****************?",
                Track3 = string.Empty,
                Track3Masked = string.Empty,
                KeySerialNumber = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString()
            };

            CardRead?.Invoke(this, testdata);
        }

        public string GetManufacturer()
        {
            return "Mock";
        }

        public string GetSerialNumber()
        {
            return "01234567890";
        }
        public string GetMfgSerialNumber()
        {
            return "00000000";
        }
    }
}
