namespace Discover.Ui.Model
{
    /// <summary>
    /// Notification tokens of the FenraRex keypad's dialog messages (sent as ToString()).
    /// </summary>
    public enum MessageType
    {
        LoginMenu,
        Close
    }
}
