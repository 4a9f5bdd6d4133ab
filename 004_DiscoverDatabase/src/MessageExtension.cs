/*
 * Validates outgoing messages and queues them as rows of the Messages set. CreateNew first
 * serializes an optional sale to JSON, then picks a branch by message type: alerts and events need
 * only a subject, emails need a valid address and texts a valid phone number. Each branch that
 * passes its checks saves one Message in a fresh EfDbContext and reports true. A failed check is
 * logged and reports false, and exceptions inside are caught, logged and reported as false.
 */
using NLog;
using System;
using System.ComponentModel.DataAnnotations;

namespace DatabaseService
{
    public static class MessageExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Creates the new message.
        /// </summary>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="receipient">The receipient.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        /// <param name="sale">The sale the message is about, stored as JSON.</param>
        /// <param name="attachments">Comma-separated DataFile ids.</param>
        public static bool CreateNew(MessageTypes messageType, string receipient, string subject, string body="", Sale sale=null, string attachments=null)
        {
            // This stays false for a failed check and for any type without a case, such as SYSTEM,
            // ORGALERT or None, which save nothing and log nothing.
            bool ret = false;
            try
            {
                // The middleware reads the sale as a SaleDTO, which carries the date as TransactionDateOffset.
                var saleJson = sale == null ? null : Newtonsoft.Json.Linq.JObject.FromObject(sale, Newtonsoft.Json.JsonSerializer.Create(new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore }));
                // The JSON is built for every type, even ones that then save nothing.
                // DateTimeOffset takes its offset from the date's Kind: a Utc date gets +00:00,
                // while a Local or Unspecified one gets the machine's local offset. Reference
                // loops are skipped by the serializer setting, and SaleItem.Sale carries
                // JsonIgnore, so the sale's items do not repeat the sale.
                if (saleJson != null) saleJson["TransactionDateOffset"] = new DateTimeOffset(sale.TransactionDate);
                // Aliases share a case with their values: Vend and Alert go to ALERT,
                // SITESESSION_INFO goes to Event, Email goes to EMAIL and Customer goes to SMS.
                switch (messageType)
                {
                    // ALERT and Event share one branch and write the same fields; only the stored
                    // numeric type keeps them apart.
                    case MessageTypes.ALERT:
                    case MessageTypes.Event:
                        {
                            // The recipient is neither checked nor stored on this path.
                            // IsNullOrEmpty lets a whitespace-only subject through.
                            if (!string.IsNullOrEmpty(subject))
                            {
                                using (EfDbContext ctx = new EfDbContext())
                                {
                                    // MessageTime is taken in UTC at insert, and ProcessedDate is
                                    // left null.
                                    ctx.Messages.Add(new Message
                                    {
                                        MessageType = (int)messageType,
                                        MessageTime = DateTime.UtcNow,
                                        Subject = subject,
                                        Body = body,
                                        Sale = saleJson?.ToString(),
                                        Attachments = attachments
                                    });

                                    // If SaveChanges throws, ret stays false and the catch below
                                    // logs the exception and returns false.
                                    ctx.SaveChanges();
                                    ret = true;
                                }
                            }
                            else
                            {
                                logger.Error($"{ messageType.ToString() } - CreateNew - Unable to create Email with missing subject");
                            }
                        }
                        break;

                    case MessageTypes.EMAIL:
                    case MessageTypes.RECEIPTEMAIL:
                        {
                            EmailAddressAttribute emailValidator = new EmailAddressAttribute();

                            // A null recipient is rejected before EmailAddressAttribute runs, and
                            // an address that fails its pattern is logged, not saved. Both the
                            // recipient and the subject must pass before anything is written.
                            if (!string.IsNullOrEmpty(receipient) && emailValidator.IsValid(receipient))
                            {
                                if (!string.IsNullOrEmpty(subject))
                                {
                                    using (EfDbContext ctx = new EfDbContext())
                                    {
                                        ctx.Messages.Add(new Message
                                        {
                                            MessageType = (int)messageType,
                                            MessageTime = DateTime.UtcNow,
                                            Recipient = receipient,
                                            Subject = subject,
                                            Body = body,
                                            Sale = saleJson?.ToString(),
                                            Attachments = attachments
                                        });

                                        ctx.SaveChanges();
                                        ret = true;
                                    }
                                }
                                else
                                {
                                    logger.Error($"{ messageType.ToString() } - CreateNew - Unable to create Email with missing subject");
                                }
                            }
                            else
                            {
                                // This covers both a missing and a malformed address; the logged
                                // text does not say which.
                                logger.Error($"{ messageType.ToString() } - CreateNew - Unable to create Email with missing/invalid receipent");
                            }
                        }
                        break;

                    case MessageTypes.SMS:
                    case MessageTypes.RECEIPTSMS:
                        {
                            PhoneAttribute phoneValidator = new PhoneAttribute();

                            // The checks run in the same order as in the email branch, with
                            // PhoneAttribute testing the recipient as a phone number.
                            if (!string.IsNullOrEmpty(receipient) && phoneValidator.IsValid(receipient))
                            {
                                if (!string.IsNullOrEmpty(subject))
                                {
                                    using (EfDbContext ctx = new EfDbContext())
                                    {
                                        ctx.Messages.Add(new Message
                                        {
                                            MessageType = (int)messageType,
                                            MessageTime = DateTime.UtcNow,
                                            Recipient = receipient,
                                            Subject = subject,
                                            Body = body,
                                            Sale = saleJson?.ToString(),
                                            Attachments = attachments
                                        });

                                        ctx.SaveChanges();
                                        ret = true;
                                    }
                                }
                                else
                                {
                                    logger.Error($"{ messageType.ToString() } - CreateNew - Unable to create SMS with missing subject");
                                }
                            }
                            else
                            {
                                logger.Error($"{ messageType.ToString() } - CreateNew - Unable to create SMS with missing/invalid receipent");
                            }
                        }
                        break;

                }

                // Returns true only when one Message row was saved in this call.
                return ret;
            }
            catch (Exception ex)
            {
                // Failures from building the JSON, from validation and from saving all land here;
                // nothing is rethrown.
                logger.Error(ex, "Email - CreateNew - An unhandled exception has occurred");
                return false;
            }
        }
    }
}
