/*
 * Describes an account with a string id, Guid holder id, token, active flag, and current,
 * CadBalance and VendBalance amounts.
 */
using System;

namespace CreditHandler
{
    public class VECashAccountDetailsDto
    {
        public string Id { get; set; }

        public Guid AccountHolderId { get; set; }

        /// <summary>
        /// LocationId and the three timestamps are nullable, so absent values stay null instead of
        /// taking a default.
        /// </summary>
        public Guid? LocationId { get; set; }

        public string Token { get; set; }

        public bool Active { get; set; }

        public decimal CurrentBalance { get; set; }

        public decimal CadBalance { get; set; }

        public decimal VendBalance { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }
    }
}
