/*
 * Tracks one transaction over its life: identifiers, type and method, card swipes, token and badge
 * data, reload details, sale, stored-value info, promo code and retry bookkeeping. Only Status
 * raises PropertyChanged, and only when its value actually changes. Listeners therefore see status
 * transitions but no other edits to the object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DatabaseService;

namespace CreditHandler
{
    public class TransactionDto
    {
        /// <summary>
        /// Starts with an empty swipe list, the current local time as TransactionDate, and Offline
        /// set to false. Every other member keeps its default, so Status starts at the enum's zero
        /// value.
        /// </summary>
        public TransactionDto()
        {
            CardSwipes = new List<DeviceService.Devices.CardData>();
            TransactionDate = System.DateTime.Now;
            Offline = false;
        }

        private CreditHandlerTransactionStatus _status;
        public int Id;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in propertyName with the caller's member name, so the Status
        /// setter reports "Status" without passing it.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        public CreditHandlerTransactionStatus Status 
        {
            get { return _status; }
            set
            {
                // Skipping equal values means that setting the same status again raises no event.
                if(value != _status)
                {
                    _status = value;
                    OnPropertyChanged();
                }
            }
        }

        public string TransactionId { get; set; }
        public string AuthorizationCode { get; set; }
        public string TransactionId2 { get; set; }

        public System.DateTime TransactionDate { get; set; }
        public TransactionType TransactionType { get; set; }
        public TransactionMethod TransactionMethod { get; set; }

        public List<DeviceService.Devices.CardData> CardSwipes { get; set; }
        public string Barcode { get; set; }

        public string BadgeNum { get; set; }
        public string Token { get; set; }
        public string TokenIdentity { get; set; }

        public decimal ReloadAmount { get; set; }

        public int ReloadTransactionId { get; set; }

        public TransactionDto ReloadTransaction { get; set; }

        public Sale Sale { get; set; }

        public string TransactionData { get; set; }

        public string TransactionResult { get; set; }

        public AccountInfo StoredValueInfo { get; set; }

        public string PromoCode { get; set; }

        public bool Offline { get; set; }
        public bool InsufficientFunds { get; set; }

        public int NumberOfAttempts { get; set; }

        public System.DateTime LastAttempt { get; set; }

    }
}
