/*
 * Defines a Guid-keyed purchase request with an account token, equipment id, sale type, decimal
 * amount and string date. It also defines a small account-details shape.
 */
using System;

namespace CreditHandler
{
    public class PurchaseVECashDto
    {
        public Guid id { get; set; }
        public string accountToken { get; set; }
        public string equipmentId { get; set; }
        public string saleType { get; set; }
        public decimal totalAmount { get; set; }
        public string transactionDate { get; set; }
    }

    public class VECashAccountDetailsDtoV1
    {
        public Guid id { get; set; }
        public string accountHolderId { get; set; }
        public string locationId { get; set; }
        /// <summary>
        /// status is typed as decimal here, not as an enum or an int.
        /// </summary>
        public decimal status { get; set; }
        public bool active { get; set; }
    }
}
