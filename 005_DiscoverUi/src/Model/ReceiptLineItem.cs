/*
 * Plain data types for UI messages and display. Menu and dialog requests carry the Type of the
 * user control to show, a dialog can also carry a named timeout, and the empty classes act only as
 * signals. CartTotal starts with an empty name and no amount.
 */
using System;

namespace Discover.Ui.Model
{
    public class AdministrativeMenuMessage
    {
        public Type UserControlType { get; set; }
    }

    public class CartTotal
    {
        public string Name { get; set; }

        /// <summary>
        /// Null means no amount is set yet, which is the constructor's starting value.
        /// </summary>
        public decimal? Amount { get; set; }

        public CartTotal()
        {
            Name = string.Empty;
            Amount = null;
        }
    }

    public class ColorSet
    {
        public System.Windows.Media.SolidColorBrush Primary { get; set; }

        public System.Windows.Media.SolidColorBrush Secondary { get; set; }
    }

    public class ConfigurationChangedMessage
    {
    }

    public class DialogTimeoutMessage
    {
        public int Timeout { get; set; }

        public string Name { get; set; }
    }

    public class DialogWindowMessage
    {
        public Type UserControlType { get; set; }

        public DialogTimeoutMessage DialogTimeout { get; set; }
    }

    public class OperatorMenuMessage
    {
        public Type UserControlType { get; set; }
    }

    public class ReceiptLineItem
    {
        /// <summary>
        /// Every field, amounts included, is a string, so values arrive already formatted and no
        /// arithmetic happens here.
        /// </summary>
        public string ProductID { get; set; }

        public string ProductName { get; set; }

        public string Quantity { get; set; }

        public string Price { get; set; }

        public string Fee { get; set; }

        public string FeeDescription { get; set; }

        public string Deposit { get; set; }

        public string DepositDescription { get; set; }

        public string Discount { get; set; }

        public string DiscountDescription { get; set; }

        public string SubTotal { get; set; }
    }

    public class ShoppingCartCancelledMessage
    {
    }
}
