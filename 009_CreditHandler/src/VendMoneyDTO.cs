/*
 * Plain property bag shaped like InquiryDTO, adding ProcessingType, Units and UnitMode and lacking
 * SpField and ReturnPicture; it has no logic, so unset strings stay null and numbers 0.
 */
using System;

namespace CreditHandler
{
    public class VendMoneyDTO
    {
        public string SessionID { get; set; }
        public int CustomerNumber { get; set; }
        public string AccountID { get; set; }
        public int AccountType { get; set; }
        public string TranType { get; set; }
        public string ProcessingType { get; set; }
        public string OneCardTransID { get; set; }
        public int BillType { get; set; }
        public decimal Amount { get; set; }
        public int Units { get; set; }
        public bool UnitMode { get; set; }
        public DateTime TranDateTime { get; set; }
        public bool IsAsync { get; set; }
        public int CardEntry { get; set; }        
    }
}
