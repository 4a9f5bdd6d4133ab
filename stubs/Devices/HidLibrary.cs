// Stand-in for the HidLibrary package (USB HID devices). The USB bus is a list of plugged devices:
// Plug adds one, and a device hands each input report it Receives to the read pending on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HidLibrary
{
    public delegate void InsertedEventHandler();
    public delegate void RemovedEventHandler();
    public delegate void ReadReportCallback(HidReport report);

    public class HidReport
    {
        public byte[] Data { get; }

        public HidReport(byte[] data)
        {
            Data = data;
        }
    }

    public class HidDevice
    {
        public int VendorId { get; }
        public int ProductId { get; }
        public bool IsOpen { get; private set; }
        public bool IsConnected { get; private set; } = true;
        public bool MonitorDeviceEvents { get; set; }
        public event InsertedEventHandler Inserted;
        public event RemovedEventHandler Removed;
        private ReadReportCallback pendingRead;

        public HidDevice(int vendorId, int productId)
        {
            VendorId = vendorId;
            ProductId = productId;
        }

        public void OpenDevice() { IsOpen = true; }

        public void CloseDevice() { IsOpen = false; }

        public void ReadReport(ReadReportCallback callback)
        {
            pendingRead = callback;
        }

        /// <summary>
        /// The device sends an input report: the pending read, if any, gets it.
        /// </summary>
        public void Receive(byte[] data)
        {
            var callback = pendingRead;
            pendingRead = null;
            if (IsOpen && callback != null)
                callback(new HidReport(data));
        }

        public void Unplug()
        {
            IsConnected = false;
            if (MonitorDeviceEvents) Removed?.Invoke();
        }

        public void Replug()
        {
            IsConnected = true;
            if (MonitorDeviceEvents) Inserted?.Invoke();
        }
    }

    public static class HidDevices
    {
        private static readonly List<HidDevice> plugged = new List<HidDevice>();

        public static void Plug(HidDevice device)
        {
            lock (plugged) plugged.Add(device);
        }

        public static IEnumerable<HidDevice> Enumerate(int vendorId, params int[] productIds)
        {
            lock (plugged)
                return plugged.Where(d => d.IsConnected && d.VendorId == vendorId && productIds.Contains(d.ProductId)).ToList();
        }
    }
}
