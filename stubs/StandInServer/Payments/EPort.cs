// Stand-in for the ePort SOAP service (ec2PortType, namespace urn:ec2.usatech.com) that ELBENEX reaches at
// CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Uri and CreditHandler.ELBENEX.ECOMMERCE.Uri: SOAP 1.2 requests, as
// MTOM or text, on /elbenex/ec2. Terminals (serial number, username, password), prepaid cards (card id, consumer,
// security code, balance in cents), card tokens and the authorisations kept for batch are in elbenex.json, which
// the card-management stand-in shares. Amounts are cents; return codes as the kiosk reads them (0 failed, 1 ok,
// 5 ok without update).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace StandInServer.Payments
{
    public class ElbenexTerminal
    {
        public string SerialNumber { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>A password older than this many days is replaced on the next processUpdates.</summary>
        public int PasswordDays { get; set; } = 90;
        public DateTime PasswordChanged { get; set; } = DateTime.Now;
    }

    public class ElbenexCard
    {
        public string CardNumber { get; set; }
        public long CardId { get; set; }
        public long ConsumerId { get; set; }
        public string SecurityCode { get; set; }
        public long Balance { get; set; }
    }

    public class ElbenexAuthorisation
    {
        public string SerialNumber { get; set; }
        public long TranId { get; set; }
        public long CardId { get; set; }
        public string CardNumber { get; set; }
        public long Amount { get; set; }
        /// <summary>Open, then Settled or Cancelled by batch.</summary>
        public string State { get; set; } = "Open";
    }

    public class ElbenexConsumer
    {
        public long ConsumerId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public int PreferredCommType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class ElbenexData
    {
        public List<ElbenexTerminal> Terminals { get; set; } = new List<ElbenexTerminal>();
        public List<ElbenexCard> Cards { get; set; } = new List<ElbenexCard>();
        public List<ElbenexConsumer> Consumers { get; set; } = new List<ElbenexConsumer>();
        /// <summary>Token hex by card id.</summary>
        public Dictionary<string, long> Tokens { get; set; } = new Dictionary<string, long>();
        public List<ElbenexAuthorisation> Authorisations { get; set; } = new List<ElbenexAuthorisation>();
    }

    /// <summary>The books of elbenex.json, shared by the ePort and card-management stand-ins.</summary>
    public class ElbenexStore
    {
        private static readonly Dictionary<string, ElbenexStore> stores = new Dictionary<string, ElbenexStore>();
        private readonly string file;
        public ElbenexData Data { get; }

        private ElbenexStore(string dataFolder)
        {
            file = Path.Combine(dataFolder, "elbenex.json");
            Data = File.Exists(file) ? JsonSerializer.Deserialize<ElbenexData>(File.ReadAllText(file)) : new ElbenexData();
        }

        public static ElbenexStore For(string dataFolder)
        {
            lock (stores)
                return stores.TryGetValue(dataFolder, out var store) ? store : stores[dataFolder] = new ElbenexStore(dataFolder);
        }

        public void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Data));

        /// <summary>The card of track or card-number text: the digits before the field separator.</summary>
        public ElbenexCard Card(string cardData)
        {
            string number = new string((cardData ?? "").TrimStart(';', '%', 'B').TakeWhile(char.IsDigit).ToArray());
            return Data.Cards.FirstOrDefault(x => x.CardNumber == number);
        }
    }

    /// <summary>Reads SOAP requests (MTOM or text) and writes SOAP 1.2 answers.</summary>
    public static class Soap
    {
        public static readonly XNamespace Envelope = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>The operation's wrapper element of the request body.</summary>
        public static async Task<XElement> Operation(HttpRequest request)
        {
            string text;
            var contentType = MediaTypeHeaderValue.Parse(request.ContentType);
            if (contentType.MediaType.Equals("multipart/related", StringComparison.OrdinalIgnoreCase))
            {
                // MTOM: the envelope is the first (root) part.
                var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(contentType.Boundary).Value, request.Body);
                text = await new StreamReader((await reader.ReadNextSectionAsync()).Body).ReadToEndAsync();
            }
            else
            {
                text = await new StreamReader(request.Body).ReadToEndAsync();
            }
            return XDocument.Parse(text).Root.Element(Envelope + "Body").Elements().First();
        }

        public static string Text(this XElement operation, string name) => operation.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;

        public static long Number(this XElement operation, string name) => long.TryParse(operation.Text(name), out long value) ? value : 0;

        /// <summary>{operation}Response holding return, its members in the data types' namespace.</summary>
        public static IResult Answer(XElement operation, XNamespace typeNamespace, params (string Name, object Value)[] members)
        {
            XNamespace ns = operation.Name.Namespace;
            var answer = new XElement(Envelope + "Envelope", new XElement(Envelope + "Body", new XElement(ns + (operation.Name.LocalName + "Response"),
                new XElement(ns + "return", members.Where(x => x.Value != null).Select(x => new XElement(typeNamespace + x.Name, x.Value))))));
            return Results.Text(answer.ToString(SaveOptions.DisableFormatting), "application/soap+xml; charset=utf-8");
        }
    }

    public static class EPort
    {
        private static readonly XNamespace Ec2 = "urn:ec2.usatech.com";

        public static void Map(WebApplication app, string dataFolder)
        {
            var store = ElbenexStore.For(dataFolder);
            app.MapPost("/elbenex/ec2", async (HttpRequest request) =>
            {
                var operation = await Soap.Operation(request);
                lock (store)
                {
                    var answer = Do(store, operation);
                    store.Save();
                    return Soap.Answer(operation, Ec2, answer.ToArray());
                }
            });
        }

        private static List<(string, object)> Do(ElbenexStore store, XElement operation)
        {
            var data = store.Data;
            string serialNumber = operation.Text("serialNumber");
            var terminal = data.Terminals.FirstOrDefault(x => x.SerialNumber == serialNumber && x.Username == operation.Text("username") && x.Password == operation.Text("password"));
            if (terminal == null) return Result(0, "Authentication failure", serialNumber);
            string kind = operation.Name.LocalName;
            long tranId = operation.Number("tranId"), amount = operation.Number("amount");
            // Card-present calls carry the track; token calls carry "cardId|tokenHex".
            var card = operation.Text("entryType") == "K" ? TokenCard(data, operation.Text("cardData"))
                : store.Card(operation.Text("encryptedCardDataHex") ?? operation.Text("cardData"));
            switch (kind)
            {
                case "processUpdates":
                    var updates = Result(5, "No updates", serialNumber);
                    if (terminal.PasswordChanged.AddDays(terminal.PasswordDays) < DateTime.Now)
                    {
                        terminal.Password = Guid.NewGuid().ToString("N").Substring(0, 16);
                        terminal.PasswordChanged = DateTime.Now;
                        updates.Add(("newPassword", terminal.Password));
                    }
                    return updates;
                case "getCardInfoEncrypted":
                case "getCardInfoPlain":
                    if (card == null) return Result(0, "Card not found", serialNumber);
                    return Result(1, "OK", serialNumber, ("cardId", card.CardId), ("consumerId", card.ConsumerId), ("balanceAmount", card.Balance), ("attributes", ""));
                case "chargeEncrypted":
                case "chargePlain":
                    if (data.Authorisations.Any(x => x.SerialNumber == serialNumber && x.TranId == tranId))
                        return Result(0, "Duplicate transaction id", serialNumber, ("actionCode", 1), ("newTranId", data.Authorisations.Max(x => x.TranId) + 1));
                    string cardData = operation.Text("encryptedCardDataHex") ?? operation.Text("cardData");
                    if (card == null && !Luhn(cardData)) return Result(3, "Invalid card", serialNumber);
                    if (card != null && card.Balance < amount)
                        return Result(3, "Insufficient funds. Please replenish your MORE card", serialNumber, ("cardId", card.CardId));
                    if (card != null) card.Balance -= amount;
                    data.Authorisations.Add(new ElbenexAuthorisation { SerialNumber = serialNumber, TranId = tranId, CardId = card?.CardId ?? 0, CardNumber = card?.CardNumber, Amount = amount });
                    return Result(1, "Approved", serialNumber, ("cardId", card?.CardId ?? 0), ("consumerId", card?.ConsumerId ?? 0),
                        ("attributes", card == null ? "" : "adjustedBalanceAmount=" + card.Balance));
                case "replenishEncrypted":
                case "replenishCash":
                    var replenished = data.Cards.FirstOrDefault(x => x.CardId == operation.Number("replenishCardId") && x.ConsumerId == operation.Number("replenishConsumerId"));
                    if (replenished == null) return Result(0, "Card not found", serialNumber);
                    // A replenish by card pays with the card swiped; cash needs nothing more.
                    if (kind == "replenishEncrypted" && !Luhn(operation.Text("encryptedCardDataHex"))) return Result(3, "Invalid card", serialNumber, ("cardId", replenished.CardId));
                    replenished.Balance += amount;
                    return Result(1, "Approved", serialNumber, ("cardId", replenished.CardId), ("replenishBalanceAmount", replenished.Balance));
                case "batch":
                    var authorisation = data.Authorisations.FirstOrDefault(x => x.SerialNumber == serialNumber && x.TranId == tranId && x.State == "Open");
                    if (authorisation == null) return Result(0, "Transaction not found", serialNumber);
                    // The settled amount may be less than authorised; a cancelled one gives everything back.
                    long kept = operation.Text("tranResult") == "S" ? Math.Min(amount, authorisation.Amount) : 0;
                    var charged = data.Cards.FirstOrDefault(x => x.CardNumber == authorisation.CardNumber);
                    if (charged != null) charged.Balance += authorisation.Amount - kept;
                    authorisation.Amount = kept;
                    authorisation.State = kept > 0 ? "Settled" : "Cancelled";
                    return Result(1, "OK", serialNumber);
                case "tokenizeEncrypted":
                    if (card == null) return Result(12, "Card not found", serialNumber);
                    string tokenHex = Convert.ToHexString(Guid.NewGuid().ToByteArray());
                    data.Tokens[tokenHex] = card.CardId;
                    return Result(1, "OK", serialNumber, ("cardId", card.CardId), ("tokenHex", tokenHex));
                case "untokenize":
                    string token = operation.Text("tokenHex") ?? "";
                    if (!data.Tokens.TryGetValue(token, out long tokenCardId) || tokenCardId != operation.Number("cardId")) return Result(0, "Token not found", serialNumber);
                    data.Tokens.Remove(token);
                    return Result(1, "OK", serialNumber);
                default:
                    return Result(0, "Unsupported operation " + kind, serialNumber);
            }
        }

        private static ElbenexCard TokenCard(ElbenexData data, string cardData)
        {
            var parts = (cardData ?? "").Split('|');
            return parts.Length == 2 && data.Tokens.TryGetValue(parts[1], out long cardId) && cardId.ToString() == parts[0] ? data.Cards.FirstOrDefault(x => x.CardId == cardId) : null;
        }

        private static bool Luhn(string cardData)
        {
            string pan = new string((cardData ?? "").TrimStart(';', '%', 'B').TakeWhile(char.IsDigit).ToArray());
            return pan.Length >= 12 && pan.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;
        }

        private static List<(string, object)> Result(int returnCode, string returnMessage, string serialNumber, params (string, object)[] more) =>
            new List<(string, object)> { ("returnCode", returnCode), ("returnMessage", returnMessage), ("serialNumber", serialNumber) }.Concat(more).ToList();
    }
}
