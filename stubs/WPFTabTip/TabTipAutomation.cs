// Stand-in for the WPFTabTip package, which opens the Windows touch keyboard (TabTip) when a text
// control gets focus. It is not served; here the kiosk's own KeyboardControl is the keyboard, so
// this stand-in only records which controls and options MainWindow asked for.
using System;
using System.Collections.Generic;
using System.Windows;

namespace WPFTabTip
{
    [Flags]
    public enum HardwareKeyboardIgnoreOptions
    {
        None = 0,
        IgnoreAll = 1
    }

    public static class TabTipAutomation
    {
        public static HardwareKeyboardIgnoreOptions IgnoreHardwareKeyboard { get; set; }

        public static List<Type> BoundTypes { get; } = new List<Type>();

        public static void BindTo<T>() where T : UIElement
        {
            BoundTypes.Add(typeof(T));
        }
    }
}
