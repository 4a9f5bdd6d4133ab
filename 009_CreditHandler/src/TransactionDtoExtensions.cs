/*
 * Persists and rebuilds TransactionDto objects and computes their sale totals. SaveToDb upserts a
 * Transaction row, writing Sale and CardSwipes as XML and StoredValueInfo as JSON, and blanks
 * swipes, barcode and token in the row when the status is SUCCESS, FAILURE or CLOSEBATCH.
 * LoadFromDb reverses this with the same two static XmlSerializer instances, so both sides must
 * agree on the format. SaveSalesToDB and SaveReloadToDB write the Sale entity and a Reload row in
 * their own contexts and log errors rather than throw. GetSaleTotal both returns totals and writes
 * them into the Sale, and ApplyTieredPricing changes item fees or discounts and then recomputes
 * them.
 */
using DatabaseService;
using DeviceService.Devices;
using NLog;
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ConfigurationService;
using System.Collections.Generic;

namespace CreditHandler
{
    public static class TransactionDtoExtensions
    {
        /// <summary>
        /// Used to log the exceptions these methods catch and swallow, plus save and pricing
        /// events.
        /// </summary>
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One serializer per type, created once and shared by SaveToDb and LoadFromDb, so stored
        /// XML is read back with the same mapping it was written with.
        /// </summary>
        private static XmlSerializer xs = new XmlSerializer(typeof(Sale));
        private static XmlSerializer xcs = new XmlSerializer(typeof(List<CardData>));

        /// <summary>
        /// Helper Method to have all transactions generate the same timestamp
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static long GenerateTimestamp(this TransactionDto transaction)
        {
            // The argument is unused; DateTimeOffset takes the local offset from DateTime.Now, so
            // the result is real Unix seconds in UTC, truncated to whole seconds, and is the same
            // for any transaction at the same moment.
            return new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Turns the transaction into a DB row and saves it.
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static bool SaveToDb(this TransactionDto transaction)
        {
            bool success = false;

            StringWriter saleData = new StringWriter();
            // Shared by both writers below; with the declaration omitted, the stored text starts
            // directly at the root element.
            var setting = new XmlWriterSettings() { OmitXmlDeclaration = true };

            using (XmlWriter writer = XmlWriter.Create(saleData, setting))
            {
                xs.Serialize(writer, transaction.Sale);
            }

            // Read only after the using block has disposed the writer, which flushes it; reading
            // inside the block could return partial XML.
            string saleAsXml = saleData.ToString();

            //If we have StoredValueAccount info, save it
            string storedValueAccountInfo = string.Empty;
            if (transaction.StoredValueInfo != null)
            {
                // Without stored-value info, the column gets an empty string rather than null.
                storedValueAccountInfo = JsonConvert.SerializeObject(transaction.StoredValueInfo);
            }

            StringWriter cardSwipeData = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(cardSwipeData, setting))
            {
                // CardSwipes must not be null here, since ToList throws on null; the copy gives
                // the List<CardData> type the serializer was built for.
                xcs.Serialize(writer, transaction.CardSwipes.ToList());
            }

            string cardSwipesAsXml = cardSwipeData.ToString();

            // Copied into locals so that the redaction below changes only what goes into the row;
            // the in-memory transaction keeps its barcode and token.
            string barcode = transaction.Barcode;
            string token = transaction.Token;

            //Redact data if we're storing the transaction
            if(new List<CreditHandlerTransactionStatus>() { CreditHandlerTransactionStatus.SUCCESS, CreditHandlerTransactionStatus.FAILURE, CreditHandlerTransactionStatus.CLOSEBATCH }.Contains(transaction.Status))
            {
                //Clear Cardswipe data

                cardSwipeData = new StringWriter();
                // An empty list is still serialized, so the column keeps valid XML that LoadFromDb
                // turns into an empty CardSwipes list.
                using (XmlWriter writer = XmlWriter.Create(cardSwipeData, setting))
                {
                    xcs.Serialize(writer, new List<CardData>());
                }

                cardSwipesAsXml = cardSwipeData.ToString();

                //Clear Bardocde
                if (!string.IsNullOrEmpty(barcode))
                {
                    // Null or empty barcode and token values are stored unchanged; only non-empty
                    // ones get the placeholder.
                    barcode = "***REDACTED***";
                }

                //Clear Token
                if (!string.IsNullOrEmpty(token))
                {
                    token = "***REDACTED***";
                }
            }

            using (var ctx = new EfDbContext())
            {
                // Upsert keyed on the DB Id: a transaction whose Id matches no row, such as a new
                // one with Id 0, gets a fresh row added to the context.
                var dbTransaction = ctx.Transactions.Where(x => x.Id == transaction.Id).FirstOrDefault();
                if (dbTransaction == null)
                {
                    dbTransaction = new DatabaseService.Transaction();
                    ctx.Transactions.Add(dbTransaction);
                }

                dbTransaction.TransactionId = transaction.TransactionId;
                dbTransaction.TransactionId2 = transaction.TransactionId2;
                dbTransaction.NumberOfAttempts = transaction.NumberOfAttempts;
                dbTransaction.ReloadAmount = transaction.ReloadAmount;
                dbTransaction.ReloadTransactionId = transaction.ReloadTransactionId;
                dbTransaction.TransactionDate = transaction.TransactionDate;
                // Enums are stored by name, which is the form LoadFromDb parses back with
                // Enum.TryParse.
                dbTransaction.TransactionMethod = transaction.TransactionMethod.ToString();
                dbTransaction.TransactionType = transaction.TransactionType.ToString();
                dbTransaction.Status = transaction.Status.ToString();
                dbTransaction.SaleData = saleAsXml;
                dbTransaction.CardSwipeData = cardSwipesAsXml;
                dbTransaction.StoredValueInfo = storedValueAccountInfo;
                dbTransaction.Barcode = barcode;
                dbTransaction.Token = token;
                dbTransaction.TransactionId = transaction.TransactionId;
                dbTransaction.TransactionData = transaction.TransactionData;
                dbTransaction.TransactionResult = transaction.TransactionResult;
                dbTransaction.Offline = transaction.Offline;
                dbTransaction.InsufficientFunds = transaction.InsufficientFunds;
                dbTransaction.LastAttempt = transaction.LastAttempt;

                // For an added row, Entity Framework fills in the generated Id during this call.
                ctx.SaveChanges();

                //Save DB ID to transaction Id for updates
                if (transaction.Id != dbTransaction.Id)
                {
                    // Writing the key back makes the next SaveToDb call on this object, for
                    // example from NewAttempt, update this row instead of inserting another.
                    transaction.Id = dbTransaction.Id;
                }
            }


            return success;
        }

        // Translates local Transaction Model into a DTO model for other services
        public static TransactionDto LoadFromDb(this DatabaseService.Transaction transaction)
        {
            // Stays null if any step below throws, for example when SaleData or CardSwipeData is
            // null or is not XML this serializer can read; the exception is logged, not rethrown.
            TransactionDto rVal = null;

            try
            {
                // Scalar columns are copied first, before the XML and JSON columns that may fail.
                rVal = new TransactionDto()
                {
                    Id = transaction.Id,
                    Barcode = transaction.Barcode,
                    NumberOfAttempts = transaction.NumberOfAttempts,
                    ReloadAmount = transaction.ReloadAmount,
                    Token = transaction.Token,
                    TransactionId = transaction.TransactionId,
                    TransactionId2 = transaction.TransactionId2,
                    TransactionDate = transaction.TransactionDate,
                    LastAttempt = transaction.LastAttempt,
                    Offline = transaction.Offline,
                    TransactionData = transaction.TransactionData,
                    TransactionResult = transaction.TransactionResult,
                    InsufficientFunds = transaction.InsufficientFunds,
                    ReloadTransactionId = transaction.ReloadTransactionId
                };

                using (XmlReader reader = XmlReader.Create(new StringReader(transaction.SaleData)))
                {
                    rVal.Sale = (Sale)xs.Deserialize(reader);
                }

                using (XmlReader reader = XmlReader.Create(new StringReader(transaction.CardSwipeData)))
                {
                    rVal.CardSwipes = (List<CardData>)xcs.Deserialize(reader);
                }

                // StoredValueInfo is the JSON text SaveToDb wrote from the DTO's StoredValueInfo.
                rVal.StoredValueInfo = JsonConvert.DeserializeObject<AccountInfo>(transaction.StoredValueInfo);

                TransactionType transactionType;
                // On a failed parse, the DTO keeps its default for the property and only an error
                // is logged; the same holds for Status and TransactionMethod below.
                if (Enum.TryParse(transaction.TransactionType, out transactionType))
                {
                    rVal.TransactionType = transactionType;
                }
                else
                {
                    logger.Error("Cannot successfully parse TransactionStatus from DB Transaction");
                }

                CreditHandlerTransactionStatus transactionStatus = CreditHandlerTransactionStatus.SUBMITTED;
                if (Enum.TryParse(transaction.Status, out transactionStatus))
                {
                    rVal.Status = transactionStatus;
                }
                else
                {
                    logger.Error("Cannot successfully parse TransactionStatus from DB Transaction");
                }

                TransactionMethod transactionMethod;
                if (Enum.TryParse(transaction.TransactionMethod, out transactionMethod))
                {
                    rVal.TransactionMethod = transactionMethod;
                }
                else
                {
                    logger.Error("Cannot successfully parse TransactionMethod from DB Transaction");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while Loading Transaction from DB");
            }

            return rVal;
        }

        //Loads a list of transactions from DB Model to DTO
        public static List<TransactionDto> LoadFromDb(this List<DatabaseService.Transaction> transactions)
        {
            List<TransactionDto> rVal = new List<TransactionDto>();
            try
            {
                // Each row's own LoadFromDb catches its errors and returns null, so one bad row is
                // skipped without stopping the loop; the result can be shorter than the input.
                foreach (DatabaseService.Transaction transaction in transactions)
                {
                    TransactionDto newTransaction = transaction.LoadFromDb();

                    if (newTransaction != null)
                    {
                        rVal.Add(newTransaction);
                    }
                }
            }
            catch (Exception ex)
            {
                // Whatever was added before the failure is returned, which is an empty list when
                // the input list itself is null.
                logger.Error(ex, "An unhandled exception has occurred while Loading Transactions from DB");
            }

            return rVal;
        }

        /// <summary>
        /// When a sale is completed it needs to be submitted to a different model to the DB for
        /// backend reporting purposes.  This method takes the sale and inserts it into the SaleTransaction
        /// table.  This method may/should be moved into a DB service layer at some point.
        /// </summary>
        /// <param name="transaction"></param>
        public static void SaveSalesToDB(this TransactionDto transaction)
        {
            try
            {
                using (var ctx = new EfDbContext())
                {
                    // A null Sale writes nothing and only logs a warning.
                    if (transaction.Sale != null)
                    {
                        // The Sale row always carries the transaction's current TransactionId.
                        if (transaction.Sale.TransactionId != transaction.TransactionId)
                        {
                            transaction.Sale.TransactionId = transaction.TransactionId;
                        }

                        //Some transactions don't have a badgenum so make sure it's filled in
                        if (transaction.BadgeNum != null)
                        {
                            transaction.Sale.BadgeNum = transaction.BadgeNum;
                        }

                        // Id 0 marks a Sale never saved, so it is inserted; any other Id attaches
                        // it as modified and updates the existing row. After SaveChanges, an
                        // inserted Sale has its generated Id, which the log line shows.
                        ctx.Entry(transaction.Sale).State = ((transaction.Sale.Id == 0) ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified);
                        ctx.SaveChanges();
                        logger.Info($"SaveSalesToDB - SaleID#: {transaction.Sale.Id} TransID#: {transaction.TransactionId} saved to DB");
                    }
                    else
                    {
                        logger.Warn("SaveSalesToDB - TransID#: " + transaction.TransactionId + " does not have a Sales record entered to save");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers get no signal that the Sale was not
                // saved.
                logger.Error(ex, "SaveSalesToDB - An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Saves a reload transaction to the SVT_Reload Table
        /// </summary>
        /// <param name="transaction"></param>
        public static void SaveReloadToDB(this TransactionDto transaction)
        {
            try
            {
                using (var ctx = new EfDbContext())
                {
                    // At most one Reload row per TransactionId: if one exists, nothing is updated
                    // and a warning is logged.
                    var dbReload = ctx.Reloads.Where(r => r.TransactionId == transaction.TransactionId).FirstOrDefault();

                    if (dbReload == null)
                    {
                        dbReload = new DatabaseService.Reload()
                        {
                            TransactionId = transaction.TransactionId,
                            TransactionDate = transaction.TransactionDate,
                            ReloadAmount = transaction.ReloadAmount,
                            PaymentTypeId = (transaction.TransactionMethod == TransactionMethod.CASH) ? PaymentTypes.CASH : PaymentTypes.CREDITCARD
                        };

                        if (dbReload.PaymentTypeId == PaymentTypes.CREDITCARD)
                        {
                            // ReloadTransactionId is matched against the Transactions table's Id
                            // key, not its TransactionId; if no row matches, PaymentTransactionId
                            // is left unset.
                            var submittedTransaction = ctx.Transactions.Where(x => x.Id == transaction.ReloadTransactionId).FirstOrDefault();
                            if (submittedTransaction != null)
                            {
                                // Falls back to the status name when that row has no
                                // TransactionId.
                                dbReload.PaymentTransactionId = submittedTransaction.TransactionId ?? submittedTransaction.Status.ToString();
                            }
                        }

                        ctx.Reloads.Add(dbReload);
                        ctx.SaveChanges();
                        logger.Info("SaveReloadToDB - SaleID#: " + transaction.TransactionId + " TransID#: " + transaction.TransactionId + " saved to DB");
                    }
                    else
                    {
                        logger.Warn("SaveReloadToDB - TransID#: " + transaction.TransactionId + " Has already been saved to the DB");
                    }
                }
            }
            catch (Exception ex)
            {
                // As in SaveSalesToDB, failures are only logged.
                logger.Error(ex, "SaveReloadToDB - An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Computes totals from the Sale's items and also writes them into the Sale's total fields,
        /// so every call, including from GetGrandTotal and ApplyTieredPricing, updates the Sale;
        /// Sale and SaleItems must not be null. Example: one item with Price 10, Fee 1, Discount 2,
        /// Deposit 0.5, TaxRate1 0.07 and Quantity 3 gives TotalProducts (10+1-2)*3 = 27, SubTotal
        /// 30, TotalDiscounts 6, TotalFees 3, TotalDeposits 1.5, TotalTaxes 9*0.07*3 = 1.89 and
        /// Total 27 + 1.5 + 1.89 = 30.39.
        /// </summary>
        public static Helpers.SaleTotal GetSaleTotal(this TransactionDto transaction)
        {
            Helpers.SaleTotal rVal = new Helpers.SaleTotal();

            rVal.TotalItems = transaction.Sale.SaleItems.Sum(x => x.Quantity);

            // Net per-unit value, where fees raise it and discounts lower it; the tax lines below
            // multiply this same base.
            rVal.TotalProducts = transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount) * x.Quantity);
            rVal.SubTotal = transaction.Sale.SaleItems.Sum(x => x.Price * x.Quantity);
            rVal.TotalDiscounts = transaction.Sale.SaleItems.Sum(x => x.Discount * x.Quantity);
            rVal.TotalFees = transaction.Sale.SaleItems.Sum(x => x.Fee * x.Quantity);
            rVal.TotalDeposits = transaction.Sale.SaleItems.Sum(x => x.Deposit * x.Quantity);
            // Takes the highest TaxRate1 among the items only; the other three rate columns are
            // ignored here, and an empty item list gives 0.
            rVal.TaxRate = transaction.Sale.SaleItems.OrderByDescending(x => x.TaxRate1).Select(x => x.TaxRate1).FirstOrDefault();
            // The distinct rates other than 0 over the four rate columns of every item.
            int taxRateCount = transaction.Sale.SaleItems.SelectMany(x => new[] { x.TaxRate1, x.TaxRate2, x.TaxRate3, x.TaxRate4 }).Where(x => x != 0).Distinct().Count();
            rVal.MultipleTaxRates = taxRateCount > 1;
            // Rates are used as plain multipliers, so 0.07 adds 7 percent, and deposits are
            // outside the taxed base; each of the four columns adds its own tax on the same base.
            rVal.TotalTaxes = transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount) * x.TaxRate1 * x.Quantity);
            rVal.TotalTaxes += transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount) * x.TaxRate2 * x.Quantity);
            rVal.TotalTaxes += transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount) * x.TaxRate3 * x.Quantity);
            rVal.TotalTaxes += transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount) * x.TaxRate4 * x.Quantity);

            rVal.Total = rVal.TotalProducts + rVal.TotalDeposits;

            // Rounding happens once on the summed tax, not per item: a raw 1.885 becomes 1.89, and
            // -1.885 becomes -1.89.
            rVal.TotalTaxes = Math.Round(rVal.TotalTaxes, 2, MidpointRounding.AwayFromZero);
            rVal.Total += rVal.TotalTaxes;

            transaction.Sale.FeeTotal = rVal.TotalFees;
            transaction.Sale.DiscountTotal = rVal.TotalDiscounts;
            transaction.Sale.DepositTotal = rVal.TotalDeposits;
            transaction.Sale.ProductTotal = rVal.TotalProducts;
            transaction.Sale.TaxTotal = rVal.TotalTaxes;
            transaction.Sale.GrandTotal = rVal.Total;

            return rVal;
        }

        public static decimal GetGrandTotal(this TransactionDto transaction)
        {
            // Recomputes all totals, so it also rewrites the Sale's total fields.
            return transaction.GetSaleTotal().Total;
        }

        public static void ApplyTieredPricing(this TransactionDto transaction, ConfigurationService.iConfigurationService configuration)
        {
            Helpers.SaleTotal preTotal = transaction.GetSaleTotal();

            // With the default fee of 0, nothing is applied and the warning branch below runs.
            var tieredPricingFee = configuration.GetValue<decimal>(SettingNames.TIEREDPRICING_TIEREDPRICINGFEE, 0);
            var tieredPricingFeeType = configuration.GetValue<tieredPricingFeeTypes>(SettingNames.TIEREDPRICING_TIEREDPRICINGFEETYPE, tieredPricingFeeTypes.FIXED);

            var tieredPricingType = configuration.GetValue<tieredPricingTypes>(SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, tieredPricingTypes.NONE);

            // Only a positive fee on an AUTH_PURCHASE changes prices; otherwise the else branch
            // logs and no item changes.
            if (tieredPricingFee > 0 && transaction.TransactionType == TransactionType.AUTH_PURCHASE)
            {
                switch (tieredPricingType)
                {
                    case tieredPricingTypes.CASH: //Fee for Cash
                        // Applies when there are no swipes or none is of type CARD, so a
                        // transaction with only a stored-value swipe still gets the cash discount.
                        if (transaction.CardSwipes == null || transaction.CardSwipes.Where(x => x.CardType == CardType.CARD).Any() == false)
                        {
                            switch (tieredPricingFeeType)
                            {
                                case tieredPricingFeeTypes.PERCENTAGE:
                                    // Added once per item but counted per unit, because
                                    // GetSaleTotal multiplies Discount by Quantity. Example: Price
                                    // 3.35 with a 3 percent fee gives 0.1005, rounded to 0.10. The
                                    // value is added to the existing Discount, so each call stacks
                                    // another reduction.
                                    transaction.Sale.SaleItems.ForEach(x => x.Discount += Math.Round(x.Price * (tieredPricingFee / 100), 2, MidpointRounding.AwayFromZero));
                                    break;
                                case tieredPricingFeeTypes.FIXED:
                                    // The fixed amount is added to every item's Discount and is
                                    // again weighted by Quantity in the totals.
                                    transaction.Sale.SaleItems.ForEach(x => x.Discount += tieredPricingFee);
                                    break;
                            }
                        }
                        break;
                    case tieredPricingTypes.PROMOTION: //Promotional Pricing
                        // Promotional pricing, like NONE or any unlisted type, leaves the items
                        // unchanged.
                        break;
                    case tieredPricingTypes.CREDITCARD: //Fee for Credit Card
                        // Requires at least one swipe of type CARD, the exact opposite of the cash
                        // condition above.
                        if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.CARD).Any())
                        {
                            switch (tieredPricingFeeType)
                            {
                                case tieredPricingFeeTypes.PERCENTAGE:
                                    // Mirrors the cash case but raises Fee, which also enters the
                                    // taxed base; Price 10 with a 2.5 percent fee adds 0.25 per
                                    // unit.
                                    transaction.Sale.SaleItems.ForEach(x => x.Fee += Math.Round(x.Price * (tieredPricingFee / 100), 2, MidpointRounding.AwayFromZero));
                                    break;
                                case tieredPricingFeeTypes.FIXED:
                                    transaction.Sale.SaleItems.ForEach(x => x.Fee += tieredPricingFee);
                                    break;
                            }
                        }
                        break;
                }

                // Recomputing writes the changed fees or discounts into the Sale's total fields.
                Helpers.SaleTotal postTotal = transaction.GetSaleTotal();
            }
            else
            {
                // Reached whenever the fee is not positive or the transaction type is not
                // AUTH_PURCHASE.
                logger.Warn("Unable to determine Tiered Pricing Type from configuration setting");
            }
        }

        /// <summary>
        /// Resets transaction for a new attempt
        /// </summary>
        /// <param name="transaction"></param>
        public static void NewAttempt(this TransactionDto transaction)
        {
            // PROCESSING is not one of the redacting statuses, so the save below stores swipes,
            // barcode and token as they are.
            transaction.Status = CreditHandlerTransactionStatus.PROCESSING;
            transaction.NumberOfAttempts++;
            transaction.LastAttempt = DateTime.Now;

            // Also writes back the row Id if this is the first save.
            transaction.SaveToDb();
        }

        /// <summary>
        /// Copies the stored value method and data from the original auth transaction.
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="copyFrom"></param>
        public static void CopyStoredValue(this TransactionDto transaction, TransactionDto copyFrom)
        {
            List<TransactionMethod> storedValueMethods = new List<TransactionMethod>() { TransactionMethod.TOKEN, TransactionMethod.CARD, TransactionMethod.BARCODE };

            // Only TOKEN, CARD and BARCODE are copied; any other method leaves the transaction
            // unchanged.
            if (copyFrom.TransactionMethod != TransactionMethod.CASH && storedValueMethods.Contains(copyFrom.TransactionMethod))
            {
                //Sets it the same method that the original purchase used
                transaction.TransactionMethod = copyFrom.TransactionMethod;

                // Only the credential matching the method is copied; fields for the other methods
                // on this transaction keep whatever they held.
                switch (copyFrom.TransactionMethod)
                {
                    case TransactionMethod.BARCODE:
                        transaction.Barcode = copyFrom.Barcode;
                        break;
                    case TransactionMethod.CARD:
                        if (transaction.CardSwipes == null)
                        {
                            // Ensures the list exists and is empty, so the copied swipe replaces
                            // any earlier ones.
                            transaction.CardSwipes = new List<CardData>();
                        }

                        if (transaction.CardSwipes.Any())
                        {
                            transaction.CardSwipes.Clear();
                        }

                        // Adds nothing if the source has no stored-value swipe, and throws if its
                        // CardSwipes is null.
                        transaction.CardSwipes.AddRange(copyFrom.CardSwipes.Where(x => x.CardType == DeviceService.Devices.CardType.STOREDVALUE).Take(1));
                        break;
                    case TransactionMethod.TOKEN:
                        transaction.Token = copyFrom.Token;
                        break;
                }
            }
        }

        public static string ToJson(this Sale sale)
        {
            // Uses Json.NET's default settings.
            return JsonConvert.SerializeObject(sale);
        }

        /// <summary>
        /// Determines what a stored value card number is dependent on how it is entered
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static string GetStoredValueCardNumber(this TransactionDto transaction)
        {
            string rVal = string.Empty;

            //If it's a barcode return the barcode
            if (!string.IsNullOrEmpty(transaction.Barcode))
            {
                rVal = transaction.Barcode;
            }
            else
            {
                //If it's a carddata return the card number
                if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.STOREDVALUE).Any())
                {
                    // Uses the first STOREDVALUE swipe; a null Track2Masked would throw here.
                    var track2 = transaction.CardSwipes.Where(x => x.CardType == CardType.STOREDVALUE).FirstOrDefault().Track2Masked;
                    // IndexOf returns -1 when there is no ';', which makes start 0, so the text is
                    // read from its beginning.
                    int start = track2.IndexOf(";") + 1;
                    // Caps the result at 16 characters. Example: ";1234567890123456=99" gives
                    // start 1 and count 16, returning "1234567890123456", while "ABC" gives start
                    // 0 and count 3.
                    int count = track2.Length - start > 16 ? 16 : track2.Length - start;
                    rVal = track2.Substring(start, count);
                }
                else
                {
                    //If it's a token then return the token
                    if (!string.IsNullOrEmpty(transaction.Token))
                    {
                        rVal = transaction.Token;
                    }
                }
            }

            return rVal;
        }

        /// <summary>
        /// Determines if the transaction is a stored value transaction or not
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static bool IsStoredValue(this TransactionDto transaction)
        {
            // True for a barcode, a stored-value swipe or a token; a swipe of type CARD alone does
            // not count.
            return !string.IsNullOrEmpty(transaction.GetStoredValueCardNumber());
        }
    }
}
