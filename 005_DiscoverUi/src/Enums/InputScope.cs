namespace Discover.Ui.Enums
{
    /// <summary>
    /// Keyboard layouts by name; KeyboardViewModel opens the letter layout for "Default".
    /// </summary>
    public enum InputScope
    {
        Default
    }
}
