/*
 * Payload types: a visibility flag for the menu control, a user control Type with an untyped
 * argument for product info, and three empty signal types.
 */
using System;

namespace Discover.Ui.Model
{
    public class MenuControlVisible
    {
        public bool Visible { get; set; }
    }

    public class OutOfServiceMessage
    {
    }

    public class ProductInfoMessage
    {
        public Type UserControlType { get; set; }

        public object args { get; set; }
    }

    public class ScreenSaverMessage
    {
    }

    public class TakeSnapshotMessage
    {
    }
}
