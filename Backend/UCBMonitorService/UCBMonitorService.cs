/*
 * Wraps the iUCB device fetched at Start. Its handlers keep a copy of the board's display text and
 * re-raise the display and door events with this service as sender, while Key and Sell pass
 * straight through to the device. Start must run before any other member, since ucb stays null
 * until then.
 */
using System;
using DeviceService;
using DeviceService.Devices;
using NLog;

namespace UCBMonitorService
{
    /// <summary>
    /// The vending board as the screens and checkout use it, over the iUCB device: it mirrors the
    /// board's display and door and passes keys and vends to it.
    /// </summary>
    public class UCBMonitorService : iUCBMonitorService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly iDeviceService deviceService;
        private iUCB ucb;

        public event EventHandler<string> DisplayChanged;
        public event EventHandler DoorOpened;
        public event EventHandler DoorClosed;

        public string Display { get; private set; }

        public UCBMonitorService(iDeviceService deviceService)
        {
            this.deviceService = deviceService;
        }

        public void Start()
        {
            ucb = deviceService.GetDevice<iUCB>();
            // Display is copied before the handlers are attached, so it has a value before the
            // first change arrives.
            Display = ucb.Display;
            ucb.DisplayChanged += Ucb_DisplayChanged;
            ucb.DoorOpened += Ucb_DoorOpened;
            ucb.DoorClosed += Ucb_DoorClosed;
        }

        public void Stop()
        {
            ucb.DisplayChanged -= Ucb_DisplayChanged;
            ucb.DoorOpened -= Ucb_DoorOpened;
            ucb.DoorClosed -= Ucb_DoorClosed;
        }

        public void Key(string key)
        {
            ucb.SendKey(key);
        }

        public void Sell(int slotNum, decimal price)
        {
            logger.Info($"UCBMonitorService - Vending slot {slotNum} at {price:0.00}");
            ucb.Vend(slotNum, price);
        }

        private void Ucb_DisplayChanged(object sender, string display)
        {
            // The cached text is updated before the event is raised, so a handler that reads
            // Display sees the new text.
            Display = display;
            DisplayChanged?.Invoke(this, display);
        }

        private void Ucb_DoorOpened(object sender, EventArgs e)
        {
            DoorOpened?.Invoke(this, EventArgs.Empty);
        }

        private void Ucb_DoorClosed(object sender, EventArgs e)
        {
            DoorClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
