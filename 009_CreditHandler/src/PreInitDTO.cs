/*
 * Holds a transaction timestamp and a session id, with no logic.
 */
using System;

namespace CreditHandler
{
    public class PreInitDTO
    {
        public DateTime TranDateTime { get; set; }
        public string SessionID { get; set; }
    }
}
