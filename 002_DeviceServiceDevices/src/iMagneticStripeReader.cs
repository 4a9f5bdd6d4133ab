using System;

namespace DeviceService.Devices
{
    /// <summary>
    /// Card results arrive only through the events; the getters identify the hardware.
    /// </summary>
    public interface iMagneticStripeReader : iDevice
    {
        event EventHandler<CardData> CardRead;
        event EventHandler<CardReadErrorTypes> CardReadError;

        string GetSerialNumber();
        string GetMfgSerialNumber();
        string GetManufacturer();
    }
}
