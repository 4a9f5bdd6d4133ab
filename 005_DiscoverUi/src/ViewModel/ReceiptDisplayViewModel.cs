/*
 * Shows a finished transaction as an on-screen receipt and lets the customer close it or ask for
 * an email or text copy. The view runs ViewLoadedCommand to fill the localized labels. The caller
 * passes the finished sale to SetTransaction, which builds the header lines and the success
 * message and then calls DisplayReceipt to fill the line items and the totals list. The stored
 * Transaction is also read by the email and SMS commands, so SetTransaction has to run before
 * either is used. Each action leaves this screen by sending a dialog message through the messenger
 * rather than closing a window itself.
 */
using CreditHandler;
using DatabaseService;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ConfigurationService;
using CreditHandler.Helpers;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Bindable state for the receipt screen; each setter raises change notification so the bound
    /// view refreshes when a value is replaced.
    /// </summary>
    public class ReceiptDisplayViewModel : ViewModelBase
    {
        /// <summary>
        /// Takes the view's command parameter, which Cancel ignores.
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        public ICommand EmailCommand { get; private set; }
        public ICommand SMSCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public string EquipmentName
        {
            get
            {
                return equipmentName;
            }
            set
            {
                equipmentName = value;
                RaisePropertyChanged("EquipmentName");
            }
        }

        public string TransactionID
        {
            get { return _transactionID; }
            set
            {
                _transactionID = value;
                RaisePropertyChanged(nameof(TransactionID));
            }
        }
        public string CurrentDateTime
        {
            get { return _currentDateTime; }
            set
            {
                _currentDateTime = value;
                RaisePropertyChanged(nameof(CurrentDateTime));
            }
        }
        /// <summary>
        /// Rows shown under the line items, built by DisplayReceipt in a fixed order: subtotal,
        /// optional fee, optional discount, tax, optional deposit.
        /// </summary>
        public List<CartTotal> CartTotals
        {
            get { return _cartTotals; }
            set
            {
                _cartTotals = value;
                RaisePropertyChanged(nameof(CartTotals));
            }
        }
        /// <summary>
        /// Stays null until DisplayReceipt assigns the computed total.
        /// </summary>
        public decimal? GrandTotalValue
        {
            get { return _grandTotalValue; }
            set
            {
                _grandTotalValue = value;
                RaisePropertyChanged(nameof(GrandTotalValue));
            }
        }
        public string CheckoutSuccessMessage
        {
            get { return checkoutSuccessMessage; }
            set
            {
                checkoutSuccessMessage = value;
                RaisePropertyChanged("CheckoutSuccessMessage");
            }
        }
        public string ReceiptText
        {
            get { return _receiptText; }
            set
            {
                _receiptText = value;
                RaisePropertyChanged(nameof(ReceiptText));
            }
        }
        public string DescriptionText
        {
            get { return _descriptionText; }
            set
            {
                _descriptionText = value;
                RaisePropertyChanged(nameof(DescriptionText));
            }
        }
        public string QTYText
        {
            get { return _qtyText; }
            set
            {
                _qtyText = value;
                RaisePropertyChanged(nameof(QTYText));
            }
        }
        public string PriceText
        {
            get { return _priceText; }
            set
            {
                _priceText = value;
                RaisePropertyChanged(nameof(PriceText));
            }
        }
        public string SubtotalText
        {
            get { return _subtotalText; }
            set
            {
                _subtotalText = value;
                RaisePropertyChanged(nameof(SubtotalText));
            }
        }
        public string TotalText
        {
            get { return _totalText; }
            set
            {
                _totalText = value;
                RaisePropertyChanged(nameof(TotalText));
            }
        }
        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
                RaisePropertyChanged(nameof(CancelText));
            }
        }
        public string EmailText
        {
            get { return _emailText; }
            set
            {
                _emailText = value;
                RaisePropertyChanged(nameof(EmailText));
            }
        }
        public string SendSMSText
        {
            get { return _sendSMSText; }
            set
            {
                _sendSMSText = value;
                RaisePropertyChanged(nameof(SendSMSText));
            }
        }
        /// <summary>
        /// One row per sale item, with amounts already formatted as currency strings for display.
        /// </summary>
        public List<ReceiptLineItem> ReceiptItems
        {
            get { return _receiptItems; }
            set
            {
                _receiptItems = value;
                RaisePropertyChanged(nameof(ReceiptItems));
            }
        }
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private string equipmentName;
        private string _transactionID;
        private string _currentDateTime;
        private List<CartTotal> _cartTotals;
        private decimal? _grandTotalValue;
        private string checkoutSuccessMessage;
        private string _receiptText;
        private string _descriptionText;
        private string _qtyText;
        private string _priceText;
        private string _subtotalText;
        private string _totalText;
        private string _cancelText;
        private string _emailText;
        private string _sendSMSText;
        private List<ReceiptLineItem> _receiptItems;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Set by SetTransaction, read by DisplayReceipt and passed on by Email and SMS, so it is
        /// null until SetTransaction has run.
        /// </summary>
        private TransactionDto Transaction;

        /// <summary>
        /// Creates the commands here so they exist when the view binds to them.
        /// </summary>
        public ReceiptDisplayViewModel(iLanguageService languageService, iConfigurationService configurationService)
        {
            this.languageService = languageService;
            this.configurationService = configurationService;
            CancelCommand = new RelayCommand<object>(Cancel);
            EmailCommand = new RelayCommand(Email);
            SMSCommand = new RelayCommand(SMS);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }
        /// <summary>
        /// Fills the uppercase localized labels, falling back to an English literal when a lookup
        /// returns null; SEND_TEXT_MESSAGE falls back to "SEND TEXT" rather than to its key. The
        /// equipment line joins the localized word and the configured NAME setting, for example
        /// "DISCOVER: " followed by that setting's value.
        /// </summary>
        private void ViewLoaded()
        {
            EquipmentName = (languageService.GetValueToUpper("DISCOVER") ?? "DISCOVER") + ": " + configurationService.GetValue(SettingNames.NAME);
            CancelText = languageService.GetValueToUpper("CANCEL") ?? "CANCEL";
            DescriptionText = languageService.GetValueToUpper("DESCRIPTION") ?? "DESCRIPTION";
            EmailText = languageService.GetValueToUpper("EMAIL") ?? "EMAIL";
            PriceText = languageService.GetValueToUpper("PRICE") ?? "PRICE";
            QTYText = languageService.GetValueToUpper("QTY") ?? "QTY";
            ReceiptText = languageService.GetValueToUpper("RECEIPT") ?? "RECEIPT";
            SendSMSText = languageService.GetValueToUpper("SEND_TEXT_MESSAGE") ?? "SEND TEXT";
            SubtotalText = languageService.GetValueToUpper("SUBTOTAL") ?? "SUBTOTAL";
            TotalText = languageService.GetValueToUpper("TOTAL") ?? "TOTAL";
        }
        /// <summary>
        /// Stores the sale, stamps the current local date and time, picks the success message and
        /// rebuilds the receipt. The transaction must not be null, because its id, sale items and
        /// totals are read straight away.
        /// </summary>
        public void SetTransaction(TransactionDto transaction)
        {
            Transaction = transaction;
            CurrentDateTime = (languageService.GetValueToUpper("DATE") ?? "DATE") + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            TransactionID = (languageService.GetValueToUpper("TRANSACTION") ?? "TRANSACTION") + ": " + Transaction.TransactionId;
            // Stored-value payments show the remaining balance, formatted as currency for the
            // current culture and placed at {0} of the localized template; other payments get a
            // plain thank-you.
            if (Transaction.IsStoredValue())
            {
                CheckoutSuccessMessage = string.Format(languageService.GetValueToUpper("CHECKOUT_SUCCESS_BALANCE_MESSAGE") ??
                "THANK YOU!  YOUR NEW BALANCE IS {0}.", transaction.StoredValueInfo.Balance.ToString("c"));
            }
            else
            {
                CheckoutSuccessMessage = languageService.GetValueToUpper("CHECKOUT_SUCCESS_CREDIT_MESSAGE") ?? "THANK YOU!";
            }
            
            // Rebuilds the rows and totals from the stored transaction, so the field has to be
            // assigned first, as it is above.
            DisplayReceipt();
        }
        /// <summary>
        /// The parameter is not used. The receiver picks this message out by its token string, so
        /// the exact spelling of the token matters.
        /// </summary>
        private void Cancel(object obj)
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "ExitReciptDisplay"));
        }
        /// <summary>
        /// Hands the transaction to the container's shared ReceiptEmailViewModel before asking the
        /// host to show the email control, so the form already has the sale when it opens.
        /// </summary>
        private void Email()
        {
            SimpleIoc.Default.GetInstance<ReceiptEmailViewModel>()
                 .Transaction = Transaction;

            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
            {
                UserControlType = typeof(ReceiptEmailControl)
            }
                    , "EmailReceipt"));
        }
        /// <summary>
        /// Same handoff as Email, but to the SMS view model and the SMS control.
        /// </summary>
        private void SMS()
        {
            SimpleIoc.Default.GetInstance<ReceiptSMSViewModel>()
                 .Transaction = Transaction;

            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
            {
                UserControlType = typeof(ReceiptSMSControl)
            }
                    , "SMSReceipt"));
        }
        /// <summary>
        /// Turns the stored transaction into display rows and totals. Each row's amount is computed
        /// here, but the summary figures come from GetSaleTotal and are not summed from those rows.
        /// </summary>
        private void DisplayReceipt()
        {
            decimal subtotal = 0.00M;

            ReceiptItems = new List<ReceiptLineItem>();
            foreach (var item in Transaction.Sale.SaleItems)
            {
                // A row's amount is that item's price times its quantity, rounded to cents with
                // halves going away from zero. The variable is overwritten on each pass, not added
                // to. Example: price 0.375 and quantity 3 give 1.125, which is shown as 1.13,
                // where banker's rounding would give 1.12.
                subtotal = Math.Round(subtotal = item.Price * item.Quantity, 2, MidpointRounding.AwayFromZero);
                ReceiptItems.Add(new ReceiptLineItem
                {
                    ProductName = item.ProductName,
                    Quantity = item.Quantity.ToString(),
                    Price = item.Price.ToString("c"),
                    SubTotal = subtotal.ToString("c")
                });
            }
            SaleTotal saleTotals = Transaction.GetSaleTotal();
            CartTotals = new List<CartTotal>();
            CartTotals.Add(new CartTotal()
            {
                Name = (languageService.GetValueToUpper("SUBTOTAL") ?? "SUBTOTAL"),
                Amount = saleTotals.SubTotal
            });
            // Fee, discount and deposit rows appear only when non-zero, while the subtotal and tax
            // rows are always added.
            if (saleTotals.TotalFees != 0.00M)
            {
                CartTotals.Add(new CartTotal()
                {
                    Name = (languageService.GetValueToUpper("FEE") ?? "FEE"),
                    Amount = saleTotals.TotalFees
                });
            }
            if (saleTotals.TotalDiscounts != 0.00M)
            {
                CartTotals.Add(new CartTotal()
                {
                    Name = (languageService.GetValueToUpper("DISCOUNT") ?? "DISCOUNT"),
                    Amount = saleTotals.TotalDiscounts
                });
            }
            string taxName = languageService.GetValueToUpper("TAX") ?? "TAX";
            // The rate is appended only for a single non-zero rate, since one percentage cannot
            // describe several rates. Example: TaxRate 0.0825 formats with "p" as about 8.25 %
            // depending on culture, giving a label such as TAX (8.25 %).
            if (saleTotals.TaxRate != 0.00M && !saleTotals.MultipleTaxRates) taxName += " (" + saleTotals.TaxRate.ToString("p") + ")";
            CartTotals.Add(new CartTotal()
            {
                Name = taxName,
                Amount = saleTotals.TotalTaxes
            });
            if (saleTotals.TotalDeposits != 0.00M)
            {
                CartTotals.Add(new CartTotal()
                {
                    Name = (languageService.GetValueToUpper("DEPOSIT") ?? "DEPOSIT"),
                    Amount = saleTotals.TotalDeposits
                });
            }
            // Comes straight from the computed sale totals, not from adding up the rows above.
            GrandTotalValue = saleTotals.Total;
        }
    }
}
