using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace CreditHandler
{
    /// <summary>
    /// A saved card token: the processor's card id and token, kept as XML in TransactionDto.Token.
    /// </summary>
    public class ELBENEXCardToken
    {
        public string Token { get; set; }
        public string CardId { get; set; }
    }

    /// <summary>
    /// Conversions the ePort client needs: ids, amounts in cents, attribute text and XML records.
    /// </summary>
    public static class ELBENEXExtensions
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The processor's tranId: the transaction's own numeric id, or a new timestamp id that is
        /// kept on the transaction so every attempt sends the same one.
        /// </summary>
        public static long GetELBENEXTransactionID(this TransactionDto transaction)
        {
            if (!long.TryParse(transaction.TransactionId, out long transactionId))
            {
                transactionId = transaction.GenerateTimestamp();
                transaction.TransactionId = transactionId.ToString();
            }
            return transactionId;
        }

        /// <summary>
        /// Cents to dollars, the inverse of ToIntegerCurrency.
        /// </summary>
        public static decimal ToCurrency(this long cents) => cents / 100m;

        public static decimal ToCurrency(this int cents) => cents / 100m;

        /// <summary>
        /// The attribute text "name=value" pairs joined by '&amp;', as a dictionary (empty when there
        /// is none).
        /// </summary>
        public static Dictionary<string, string> ELBENEXAttributesToDictionary(this string attributes)
        {
            return (attributes ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split('=', 2))
                .GroupBy(x => Uri.UnescapeDataString(x[0]))
                .ToDictionary(x => x.Key, x => x.Last().Length > 1 ? Uri.UnescapeDataString(x.Last()[1]) : string.Empty);
        }

        /// <summary>
        /// Null when the text is not a saved token.
        /// </summary>
        public static ELBENEXCardToken ToELBENEXCardToken(this string token)
        {
            try
            {
                using (var reader = new StringReader(token))
                {
                    return (ELBENEXCardToken)new XmlSerializer(typeof(ELBENEXCardToken)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unable to read an ELBENEX card token from the transaction token");
                return null;
            }
        }

        /// <summary>
        /// XML record of a processor response or token, without declaration; empty on failure.
        /// </summary>
        public static string ToXml<T>(this T value)
        {
            var stringwriter = new StringWriter();
            try
            {
                using (XmlWriter writer = XmlWriter.Create(stringwriter, new XmlWriterSettings() { OmitXmlDeclaration = true }))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, value);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save " + typeof(T).Name + " to xml");
            }
            return stringwriter.ToString();
        }
    }
}
