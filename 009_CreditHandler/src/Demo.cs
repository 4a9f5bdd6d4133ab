/*
 * Simulates a payment and stored-value processor entirely in memory. ProcessTransaction resolves
 * the account number, dispatches on the transaction type to a private handler, and each handler
 * changes balances held in a dictionary, sets status and a transaction id, and persists through
 * the transaction's own save methods. Account numbers come from GetStoredValueCardNumber, which
 * first classifies every card swipe through GetCardDataType and then prefers barcode, then a
 * stored-value swipe, then token. IsBarcodePayment sets a flag that HasAccountManagement later
 * reads, so that answer follows the most recent barcode check.
 */
using ConfigurationService;
using DatabaseService;
using DeviceService.Devices;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CreditHandler
{
  public class Demo : iCreditHandlerClient
  {
    #region Private Members

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Balances keyed by account number, living only as long as this instance; entries appear with
    /// a zero balance on first reload, promo, inquiry or declined purchase.
    /// </summary>
    private Dictionary<string, AccountInfo> db = new Dictionary<string, AccountInfo>();
    /// <summary>
    /// Written only by IsBarcodePayment and read only by HasAccountManagement.
    /// </summary>
    private bool isVECard = false;
    private iConfigurationService configurationService;

    #endregion Private Members

    #region Public Members

    public string StoredValueName { get; private set; }

    #endregion Public Members

    #region Constructors

    public Demo(iConfigurationService configurationService)
    {
      StoredValueName = "Demo Stored Value";
      this.configurationService = configurationService;
    }

    #endregion Constructors

    #region Public Methods

    public void BatchTransactions(List<TransactionDto> transactions)
    {
    }

    /// <summary>
    /// Identifies if Barcode reading device has read in a barcode that can be handled as a payment
    /// </summary>
    /// <param name="barcode">Barcode read from device</param>
    /// <returns>Barcode is acceptable</returns>
    public bool IsBarcodePayment(string barcode)
    {
      // A 14-character barcode is accepted only when its first six characters match one of these.
      var prefixes = new List<string>() { "212000", "173805", "292303" };
      var isBarcode = false;
      // Cleared on every call so a previous special-card result cannot carry over to this barcode.
      isVECard = false;

      if (!string.IsNullOrEmpty(barcode))
      {
        // Barcodes starting with lowercase "ve" are accepted at any length; the comparison is
        // case-sensitive, so "VE123" falls to the length check and is rejected.
        string checkPrefix = "ve";
        if (!string.IsNullOrEmpty(checkPrefix) && barcode.StartsWith(checkPrefix))
        {
          logger.Info($"IsBarcodePayment = True {barcode} for VECashCard");
          isBarcode = true;
          isVECard = true;
        }
        else if (barcode.Length != 14)
        {
          logger.Warn($"GetStoredValueCardNumber Barcode detected {barcode} is not the correct length {barcode.Length}");
        }
        else if (!prefixes.Contains(barcode.Substring(0, 6)))
        {
          // Substring is in range here because the length was just checked to be exactly 14.
          logger.Warn($"GetStoredValueCardNumber Barcode detected {barcode.Substring(0, 6)} is not a known prefix (ex. {string.Join(", ", prefixes)})");
        }
        else
        {
          // Example: "21200012345678" has 14 characters and prefix "212000", so it is accepted.
          logger.Info($"IsBarcodePayment = True {barcode} is within known good prefixes for payment {string.Join(",", prefixes)}");

          isBarcode = true;
        }
      }

      return isBarcode;
    }

    public bool HasBarcodePayment()
    {
      return true;
    }

    public void GetCardDataType(CardData cardData)
    {
      // Entries with asterisks match masked track data in which those digits are already starred
      // out.
      var cardStartNumberPrefix = new List<string> { "627722", "627700", "6277**", "639621", "639600", "6396**" };

      try
      {
        if (!string.IsNullOrEmpty(cardData.Track2Masked))
        {
          // Substring(1) skips the first track character (the start sentinel), then six characters
          // are compared; ";627700..." gives "627700" and becomes stored value, anything unmatched
          // becomes credit.
          if (cardStartNumberPrefix.Contains(new string(cardData.Track2Masked.Substring(1).Take(6).ToArray())))
          {
            cardData.CardType = CardType.Stored_Value;
          }
          else
          {
            cardData.CardType = CardType.Credit;
          }
        }
        else
        {
          // CardType is left as it was when there is no track 2 data.
          logger.Error("Heartland Attempt to get Card Type failed for Card Swipe - No valid payment information entered");
        }
      }
      catch (Exception error)
      {
        // Exceptions are swallowed, so the card keeps whatever type it had.
        logger.Error(error, "An unhandled exception has occurred while deterimining Card Type");
      }
    }

    public void ProcessTransaction(TransactionDto transaction)
    {
      transaction.NewAttempt();
      // Resolved for every transaction type before the switch; it throws when there is no barcode,
      // stored-value swipe or token, and that exception leaves this method before any status is
      // set or saved.
      var barcode = transaction.GetStoredValueCardNumber();
      //Check if this is VECashCard
      var DefaultVECashCardPrefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX);
      // A length of 0 means the length is not checked.
      var DefaultVECashCardLength = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_LENGTH, 0);

      switch (transaction.TransactionType)
      {
        // Order matters: any credit swipe wins, then the configured special-card prefix and
        // length, and only then the ordinary stored-value purchase.
        case TransactionType.AUTH_PURCHASE:
          //Gift check to make gift perform gift - this goes up here because stored value now supports scanning of credit cards under
          // newer third pary app versions
          transaction.CardSwipes.ForEach(x => GetCardDataType(x));

          //Checking for Credit Card to perform Credit card payment like Heartland
          if (transaction.CardSwipes.Where(x => x.CardType == CardType.Credit).Any())
          {
            CreditSale(transaction);
            break;
          }

          //Check if this is VECashCard - let's start assuming this is a VECashCard unless it isn't
          if (!string.IsNullOrEmpty(DefaultVECashCardPrefix) && barcode.StartsWith(DefaultVECashCardPrefix))
          {
            // Example: with length 16 configured, a 12-character barcode carrying the prefix falls
            // through to StoredValuePurchase.
            if (DefaultVECashCardLength.Equals(0) || barcode.Length.Equals(DefaultVECashCardLength))
            {
              StoredValueVECardPurchase(transaction);
              break;
            }
          }

          //Check for Stored Value
          StoredValuePurchase(transaction);
          break;

        // Only the prefix decides here; the configured length is not checked for inquiries.
        case TransactionType.BALANCE_INQUIRY:
          //Check if this is VECashCard - let's start assuming this is a VECashCard unless it isn't
          if (!string.IsNullOrEmpty(DefaultVECashCardPrefix) && barcode.StartsWith(DefaultVECashCardPrefix))
          {
            StoredValueVECardAccountDetails(transaction);
            break;
          }

          StoredValueAccountDetails(transaction);
          break;

        case TransactionType.RELOAD:
          StoredValueLoad(transaction);
          break;

        case TransactionType.REDEEM_PROMO_CODE:
          StoredValueRedeemPromoCode(transaction);
          break;

        case TransactionType.REGISTER_TOKEN:
          RegisterToken(transaction);
          break;

        case TransactionType.UNREGISTER_TOKEN:
          UnregisterToken(transaction);
          break;

        case TransactionType.REVERSAL:
          // Reversals are recorded as failures rather than undoing a prior purchase.
          logger.Error($"Demo - TransactionType: {transaction.TransactionType} is unsupported");
          transaction.Status = CreditHandlerTransactionStatus.FAILURE;
          transaction.SaveToDb();
          break;

        default:
          logger.Error($"Demo - Transaction Type: { transaction.TransactionType} - is unknown");
          transaction.Status = CreditHandlerTransactionStatus.FAILURE;
          transaction.SaveToDb();
          break;
      }
    }

    /// <summary>
    /// Accepts only "VEKIOSK", compared case-insensitively through ToUpper, and adds 0.87 to the
    /// balance; an unknown account is created with zero balance even when the code is rejected.
    /// </summary>
    private void StoredValueRedeemPromoCode(TransactionDto transaction)
    {
      var account = GetStoredValueCardNumber(transaction);
      AccountInfo accountInfo;
      if (!db.TryGetValue(account, out accountInfo))
      {
        accountInfo = new AccountInfo
        {
          Balance = 0M
        };

        db.Add(account, accountInfo);
      }

      if (transaction.PromoCode.ToUpper() == "VEKIOSK")
      {
        accountInfo.Balance = accountInfo.Balance + 0.87M;
        transaction.StoredValueInfo = accountInfo;
        // Attributes are replaced on each redemption rather than accumulated.
        accountInfo.Attributes = new Dictionary<string, string> { { "Redeemed_Credit", "0.87" } };
        // The id is the current Unix time in seconds, so two transactions within the same second
        // get the same id.
        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
      }
      else
      {
        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
      }

      transaction.SaveToDb();
    }

    /// <summary>
    /// Adds ReloadAmount with no upper limit and builds a Sale for logging, paid as cash notes when
    /// the method is CASH and as credit card otherwise; SaveReloadToDB runs before the general
    /// SaveToDb.
    /// </summary>
    private void StoredValueLoad(TransactionDto transaction)
    {
      var account = GetStoredValueCardNumber(transaction);
      AccountInfo accountInfo;
      if (!db.TryGetValue(account, out accountInfo))
      {
        accountInfo = new AccountInfo
        {
          Balance = 0M
        };

        db.Add(account, accountInfo);
      }

      accountInfo.Balance = accountInfo.Balance + transaction.ReloadAmount;
      //Setting up Sale Object for Reload Logging
      transaction.Sale = new Sale
      {
        TransactionDate = DateTime.Now,
        SaleItems = new List<SaleItem>
          {
            new SaleItem
            {
              Price = transaction.ReloadAmount,
              Quantity = 1,
              ProductName = "Demo - Stored Value Reload",
              ProductCode = "StoredValueReload"
            }
          },
        PaymentTypeId = transaction.TransactionMethod == TransactionMethod.CASH ? PaymentTypes.Cash_Notes : PaymentTypes.Credit_Card,
        GrandTotal = transaction.ReloadAmount
      };
      transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
      transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
      transaction.SaveReloadToDB();
      transaction.SaveToDb();
    }

    /// <summary>
    /// Debits the grand total only when the balance covers it; equality is allowed. Example:
    /// balance 10 and total 10 leaves 0 and succeeds; total 12 fails with InsufficientFunds and the
    /// balance stays 10.
    /// </summary>
    private void StoredValuePurchase(TransactionDto transaction)
    {
      var account = GetStoredValueCardNumber(transaction);
      AccountInfo accountInfo;
      var purchaseAmount = transaction.GetGrandTotal();
      if (db.TryGetValue(account, out accountInfo))
      {
        if (accountInfo.Balance >= purchaseAmount)
        {
          accountInfo.Balance = accountInfo.Balance - purchaseAmount;
          transaction.StoredValueInfo = accountInfo;
          transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
          transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
          // Sales are saved only on success, while SaveToDb below runs on every outcome.
          transaction.SaveSalesToDB();
        }
        else
        {
          transaction.TransactionResult = $"Purchase Amount: {purchaseAmount.ToString("c")} exceeds Current Balance: {accountInfo.Balance.ToString("c")} - Transaction Declined, Insufficient Funds";
          transaction.InsufficientFunds = true;
          transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        }
      }
      else
      {
        // An unknown account is registered with zero balance and the purchase is declined.
        db.Add(account, new AccountInfo
        {
          Balance = 0M
        });
        transaction.TransactionResult = $"Purchase Amount: {purchaseAmount.ToString("c")} exceeds Current Balance: {0M.ToString("c")} - Transaction Declined, Insufficient Funds";
        transaction.InsufficientFunds = true;
        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
      }

      transaction.SaveToDb();
    }

    /// <summary>
    /// Builds a fresh account each call and never touches the dictionary, so any total up to
    /// 1,000,000 succeeds; AccountId takes the transaction id from before a new one is assigned.
    /// </summary>
    private void StoredValueVECardPurchase(TransactionDto transaction)
    {
      var account = GetStoredValueCardNumber(transaction);
      AccountInfo accountInfo = new AccountInfo {
        AccountId = transaction.TransactionId,
        Balance = 1000000.00M
      }; //GSN reports a fixed amount in all cases so we set it here so we can do pretend stuff w/o derailing the rest of the tests
      var purchaseAmount = transaction.GetGrandTotal();
        if (accountInfo.Balance >= purchaseAmount)
        {
          accountInfo.Balance = 1000000.00M; //GSN reports a fixed amount in all cases so we set it here so we can do pretend stuff w/o derailing the rest of the tests
        transaction.StoredValueInfo = accountInfo;
          transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
          transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
          transaction.SaveSalesToDB();
        }
        else
        {
          // Unlike the ordinary purchase path, InsufficientFunds is not set on this decline.
          transaction.TransactionResult = $"Purchase Amount: {purchaseAmount.ToString("c")} exceeds Current VECashCard Balance: {accountInfo.Balance.ToString("c")} - Transaction Declined, Insufficient Funds";
          transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        }

      transaction.SaveToDb();
    }

    /// <summary>
    /// Approves every credit sale with no amount or balance check.
    /// </summary>
    private void CreditSale(TransactionDto transaction)
    {
      transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
      transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
      transaction.SaveSalesToDB();
      transaction.SaveToDb();
    }

    /// <summary>
    /// Reports the stored balance, creating a zero-balance account for numbers not seen before.
    /// </summary>
    public void StoredValueAccountDetails(TransactionDto transaction)
    {
      AccountInfo accountInfo;
      var account = GetStoredValueCardNumber(transaction);
      if (!db.TryGetValue(account, out accountInfo))
      {
        accountInfo = new AccountInfo
        {
          Balance = 0M
        };

        db.Add(account, accountInfo);
      }

      transaction.StoredValueInfo = accountInfo;
      transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
      transaction.SaveToDb();
    }

    public void StoredValueVECardAccountDetails(TransactionDto transaction)
    {
      //GSN reports a fixed amount in all cases so we set it here so we can do pretend stuff w/o derailing the rest of the tests
      AccountInfo accountInfo = new AccountInfo {
        AccountId = transaction.TransactionId,
        Balance = 1000000.00M
      };

      var account = GetStoredValueCardNumber(transaction);
      // The indexer overwrites any earlier entry, so later ordinary purchases or reloads on this
      // account start from the fixed balance.
      db[account] = accountInfo;
      

      transaction.StoredValueInfo = accountInfo;
      transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
      transaction.SaveToDb();
    }

    /// <summary>
    /// Classifies swipes first because the stored-value branch depends on CardType; this also
    /// mutates the CardType of every swipe on the transaction.
    /// </summary>
    public string GetStoredValueCardNumber(TransactionDto transaction)
    {
      string storedValueNumber = string.Empty;
      transaction.CardSwipes.ForEach(x => GetCardDataType(x));

      if (!string.IsNullOrEmpty(transaction.Barcode))
      {
        storedValueNumber = transaction.Barcode;
      }
      else if (transaction.CardSwipes.Where(x => x.CardType == CardType.Stored_Value).Any())
      {
        var track2 = transaction.CardSwipes.Where(x => x.CardType == CardType.Stored_Value).FirstOrDefault().Track2Masked;
        // Takes the 16 characters after the first ';'; with no ';' IndexOf gives -1 and extraction
        // starts at 0. Example: ";6277001234567890=..." gives "6277001234567890". Fewer than 16
        // remaining characters throws.
        storedValueNumber = track2.Substring(track2.IndexOf(';') + 1, 16);
      }
      else if (!string.IsNullOrEmpty(transaction.Token))
      {
        storedValueNumber = transaction.Token;
      }
      else
      {
        throw new Exception("GetStoredValueCardNumber Error - Unable to determine a valid Stored Value account number from the given transaction");
      }

      return storedValueNumber;
    }

    /// <summary>
    /// CARD needs a stored-value swipe with at least 17 track characters (sentinel plus 16 digits);
    /// BARCODE needs exactly 14 characters. An exception marks failure but skips SaveToDb.
    /// </summary>
    private void RegisterToken(TransactionDto transaction)
    {
      try
      {
        switch (transaction.TransactionMethod)
        {
          case TransactionMethod.CARD:
            // Relies on CardType already set, which the account lookup in ProcessTransaction has
            // done. The token comes from GetStoredValueCardNumber, so a non-empty barcode would be
            // used ahead of the swipe.
            var cardStruct = transaction.CardSwipes.Where(x => x.CardType == CardType.Stored_Value)?.FirstOrDefault();
            if (cardStruct != null)
            {
              if (cardStruct.Track2Masked.Length >= 17)
              {
                transaction.Token = GetStoredValueCardNumber(transaction);
                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
              }
            }

            break;

          case TransactionMethod.BARCODE:
            if (transaction.Barcode.Length == 14)
            {
              transaction.Token = transaction.Barcode;
              transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
            }

            break;

          default:
            transaction.Status = CreditHandlerTransactionStatus.FAILURE;

            break;
        }

        // A card or barcode that failed its check ends the registration as a failure.
        if (transaction.Status != CreditHandlerTransactionStatus.SUCCESS)
          transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        transaction.SaveToDb();
      }
      catch (Exception error)
      {
        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        logger.Error(error, "RegisterToken - An unhandled exception has occurred");
      }
    }

    private void UnregisterToken(TransactionDto transaction)
    {
      try
      {
        // Any non-empty token succeeds; no account data is removed.
        if (!string.IsNullOrEmpty(transaction.Token))
        {
          transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
        }
        else
        {
          logger.Error($"UnregisterToken - No Token provided");
          transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        }

        transaction.SaveToDb();
      }
      catch (Exception error)
      {
        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
        logger.Error(error, "UnregisterToken - An unhandled exception has occurred");
      }
    }

    /// <summary>
    /// Capability answers are fixed: promo codes and NFC are reported as supported, fingerprint,
    /// offline credit and device-driven operation are not.
    /// </summary>
    public bool HasPromotionCodes()
    {
      return true;
    }

    public bool HasFingerprint()
    {
      return false;
    }

    public bool HasOfflineCC()
    {
      return false;
    }

    public bool HasNFC()
    {
      return true;
    }

    public bool DeviceDriven()
    {
      return false;
    }

    public bool HasAccountManagement()
    {
      // Reflects the most recent IsBarcodePayment call: false after a "ve" barcode, true
      // otherwise, including before any barcode is checked.
      if (isVECard)
      {
        return false;
      }

      return true;
    }

    #endregion Public Methods
  }
}
