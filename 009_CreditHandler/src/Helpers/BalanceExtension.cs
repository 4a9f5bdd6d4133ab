/*
 * Converts a database balance into an AccountInfo, copying the account id and amount and parsing
 * the Attributes JSON into a string dictionary. A null or empty Attributes value gives an empty
 * dictionary. Any exception, for example invalid JSON or a null balance, is logged and null is
 * returned, so callers must check for null.
 */
using DatabaseService;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;

namespace CreditHandler.Helpers
{
    public static class BalanceExtension
    {
        public static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static AccountInfo ToAccountInfo(this DatabaseService.Balance balance)
        {
            AccountInfo accountInfo = null;
            try
            {
                accountInfo = new AccountInfo()
                {
                    AccountId = balance.AccountId,
                    Balance = balance.Amount,
                    Attributes = string.IsNullOrEmpty(balance.Attributes) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(balance.Attributes)
                };
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while attemting to deserialize balance to AccountInfo");
            }
            return accountInfo;
        }
    }
}
