using System;

namespace UCBMonitorService
{
    /// <summary>
    /// The vending board: its display text, its keypad, vending a slot and the operator door.
    /// </summary>
    public interface iUCBMonitorService
    {
        event EventHandler<string> DisplayChanged;
        event EventHandler DoorOpened;
        event EventHandler DoorClosed;

        string Display { get; }

        /// <summary>
        /// Sends one keypad key; "~" toggles the board's menu.
        /// </summary>
        void Key(string key);
        void Sell(int slotNum, decimal price);

        void Start();
        void Stop();
    }
}
