/*
 * Plain property bag for an inquiry request with session, customer, account, amount and timestamp
 * data; it has no logic, so unset strings stay null, numbers 0 and TranDateTime DateTime.MinValue.
 */
using System;

namespace CreditHandler
{
    public class InquiryDTO
    {

        public string SessionID { get; set; }
        public int CustomerNumber { get; set; }
        public string AccountID { get; set; }
        public int AccountType { get; set; }
        public string TranType { get; set; }
        public int BillType { get; set; }
        public decimal Amount { get; set; }
        public DateTime TranDateTime { get; set; }
        public int SpField { get; set; }
        public bool IsAsync { get; set; }
        public string OneCardTransID { get; set; }
        public bool ReturnPicture { get; set; }
        public int CardEntry { get; set; }
    }
}
