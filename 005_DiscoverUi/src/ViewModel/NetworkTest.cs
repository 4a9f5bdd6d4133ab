using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Timers;
using DeviceService;
using DeviceService.Devices;


namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Implements iDevice with no behaviour: Start and Stop do nothing, and Status always returns
    /// true.
    /// </summary>
    public class NetworkTest : iDevice
    {
        

        public event EventHandler<DeviceAlertArgs> DeviceAlert;
       

        public void Start()
        {

        }

        public bool Status()
        {
            return true;
        }

        public void Stop()
        {
            
        }
    }
}
