using System;

namespace DeviceService.Devices
{
    /// <summary>
    /// Card results arrive only through the events; the getters identify the hardware.
    /// </summary>
    public interface iCardReader : iDevice
    {
        event EventHandler<CardData> CardRead;
        event EventHandler<CardReadErrorTypes> CardReadError;

        string GetSerialNumber();
        string GetMfgSerialNumber();
        string GetManufacturer();
    }

    /// <summary>
    /// The swipe reader under its older name, whose callers listen for MagstripeScanned: the same
    /// event as CardRead.
    /// </summary>
    public interface iMagneticStripeReader : iCardReader
    {
        event EventHandler<CardData> MagstripeScanned { add { CardRead += value; } remove { CardRead -= value; } }
    }
}
