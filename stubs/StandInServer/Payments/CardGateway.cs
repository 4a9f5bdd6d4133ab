// Stand-in for the card gateway's SOAP service (PosGatewayInterface.DoTransaction: SOAP 1.2, an unwrapped
// PosRequest/PosResponse in namespace http://Hps.Exchange.PosGateway) that Heartland reaches over HTTPS at
// CreditHandler.Heartland.Uri. It authorises sales and auths against the track sent (Luhn check, expiry,
// and the AmountLimit of gateway.json), keeps them for reversal (by ClientTxnId), add-to-batch and batch close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public class CardGateway
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope", Hps = "http://Hps.Exchange.PosGateway";

        private class GatewayTransaction
        {
            public long GatewayTxnId, ClientTxnId;
            public string Kind;
            public decimal Amount;
            public bool Approved, Reversed;
            public int BatchId;
        }

        /// <summary>
        /// Transactions and the open batch are held only in this object's memory, so a restart of
        /// the server forgets them all. After that, reversal, add-to-batch and batch close find
        /// nothing, whereas a real card gateway keeps its transactions.
        /// </summary>
        private readonly List<GatewayTransaction> transactions = new List<GatewayTransaction>();
        private readonly decimal amountLimit;
        private long lastGatewayTxnId = 1000;
        private int openBatchId, lastBatchId;

        private CardGateway(string dataFolder)
        {
            string file = Path.Combine(dataFolder, "gateway.json");
            amountLimit = File.Exists(file) ? (decimal)JsonNode.Parse(File.ReadAllText(file))["AmountLimit"] : 100m;
        }

        public static void Map(WebApplication app, string dataFolder)
        {
            var gateway = new CardGateway(dataFolder);
            app.MapPost("/heartland/gateway", async (HttpRequest request) =>
            {
                var envelope = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                XElement response;
                lock (gateway)
                    response = gateway.Do(envelope.Descendants(Hps + "Header").FirstOrDefault(), envelope.Descendants(Hps + "Transaction").Elements().FirstOrDefault());
                var reply = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", new XElement(Hps + "PosResponse", response)));
                return Results.Text(reply.ToString(SaveOptions.DisableFormatting), "application/soap+xml; charset=utf-8");
            });
        }

        /// <summary>Also serves on https://127.0.0.1:{httpsPort}, with a self-signed certificate for 127.0.0.1 kept as
        /// gateway.pfx in the data folder (the kiosk has to trust it).</summary>
        public static void ListenHttps(IWebHostBuilder host, int port, int httpsPort, string dataFolder)
        {
            var certificate = Certificate(dataFolder);
            host.ConfigureKestrel(o =>
            {
                o.Listen(IPAddress.Loopback, port);
                o.Listen(IPAddress.Loopback, httpsPort, l => l.UseHttps(certificate));
            });
        }

        public static X509Certificate2 Certificate(string dataFolder)
        {
            string file = Path.Combine(dataFolder, "gateway.pfx");
            if (!File.Exists(file))
            {
                using var key = RSA.Create(2048);
                var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                names.AddDnsName("localhost");
                request.CertificateExtensions.Add(names.Build());
                using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
                Directory.CreateDirectory(dataFolder);
                File.WriteAllBytes(file, certificate.Export(X509ContentType.Pfx));
            }
            return X509CertificateLoader.LoadPkcs12FromFile(file, null);
        }

        private XElement Do(XElement header, XElement transaction)
        {
            long gatewayTxnId = ++lastGatewayTxnId;
            string kind = transaction?.Name.LocalName;
            int rspCode = 0;
            string rspMsg = "Success";
            XElement item = null;
            switch (kind)
            {
                case "CreditSale":
                case "CreditAuth":
                case "CreditAccountVerify":
                    var authorised = new GatewayTransaction
                    {
                        GatewayTxnId = gatewayTxnId, Kind = kind, ClientTxnId = (long?)header?.Element(Hps + "ClientTxnId") ?? 0,
                        Amount = (decimal?)transaction.Descendants(Hps + "Amt").FirstOrDefault() ?? 0
                    };
                    string track = transaction.Descendants(Hps + "TrackData").FirstOrDefault()?.Value ?? "";
                    string pan = track.TrimStart(';', '%', 'B').Split('=', '^')[0];
                    // Approval here depends only on the track: the card number must have at least
                    // 12 digits and pass the Luhn check, the YYMM expiry must not be before the
                    // current month, and the amount must not exceed AmountLimit (100 when
                    // gateway.json is absent). A real gateway has the card's issuer decide
                    // instead.
                    string[] answer = Authorise(pan, track.Contains('=') ? track.Split('=')[1] : "", authorised.Amount);
                    authorised.Approved = answer[0] == "00";
                    // An approved sale joins the open batch at once; an auth waits for CreditAddToBatch.
                    if (authorised.Approved && kind == "CreditSale") authorised.BatchId = OpenBatch();
                    transactions.Add(authorised);
                    // The AuthCode is a random six-digit number rather than one from the issuer,
                    // and the card type comes from the first digit alone: 4 gives Visa, 5 gives
                    // MC, 3 gives Amex and any other digit gives Disc.
                    item = Element(kind, ("RspCode", answer[0]), ("RspText", answer[1]), ("AuthCode", authorised.Approved ? Random.Shared.Next(100000, 999999).ToString() : ""),
                        ("CardType", pan.StartsWith("4") ? "Visa" : pan.StartsWith("5") ? "MC" : pan.StartsWith("3") ? "Amex" : "Disc"));
                    break;
                case "CreditAddToBatch":
                    var auth = transactions.FirstOrDefault(x => x.GatewayTxnId == ((long?)transaction.Element(Hps + "GatewayTxnId") ?? 0) && x.Kind == "CreditAuth" && x.Approved && !x.Reversed && x.BatchId == 0);
                    if (auth == null) (rspCode, rspMsg) = (3, "Transaction not found or already batched");
                    else auth.BatchId = OpenBatch();
                    item = new XElement(Hps + kind);
                    break;
                case "CreditReversal":
                    long clientTxnId = (long?)transaction.Descendants(Hps + "ClientTxnId").FirstOrDefault() ?? 0;
                    var original = transactions.FirstOrDefault(x => x.ClientTxnId == clientTxnId && clientTxnId != 0 && x.Approved && !x.Reversed);
                    if (original == null) (rspCode, rspMsg) = (3, "Transaction not found");
                    else
                    {
                        original.Reversed = true;
                        item = Element(kind, ("RspCode", "00"), ("RspText", "APPROVAL"));
                    }
                    break;
                case "BatchClose":
                    if (openBatchId == 0) (rspCode, rspMsg) = (5, "No open batch");
                    else
                    {
                        var batch = transactions.Where(x => x.BatchId == openBatchId && !x.Reversed).ToList();
                        item = Element(kind, ("BatchId", openBatchId.ToString()), ("BatchSeqNbr", openBatchId.ToString()), ("TotalAmt", batch.Sum(x => x.Amount).ToString("0.00")));
                        openBatchId = 0;
                    }
                    break;
                case "TestCredentials":
                    break;
                default:
                    (rspCode, rspMsg) = (1, "Unsupported transaction " + kind);
                    break;
            }
            return new XElement(Hps + "Ver10",
                Element("Header", ("GatewayRspCode", rspCode.ToString()), ("GatewayRspMsg", rspMsg), ("GatewayTxnId", gatewayTxnId.ToString()), ("BatchId", openBatchId.ToString())),
                item == null ? null : new XElement(Hps + "Transaction", item));
        }

        private int OpenBatch() => openBatchId == 0 ? openBatchId = ++lastBatchId : openBatchId;

        /// <summary>Response code and text for a card number, its YYMM expiry and an amount.</summary>
        private string[] Authorise(string pan, string expiry, decimal amount)
        {
            int sum = pan.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d);
            if (pan.Length < 12 || !pan.All(char.IsDigit) || sum % 10 != 0) return new[] { "14", "INVALID CARD" };
            if (expiry.Length < 4 || string.Compare(expiry.Substring(0, 4), DateTime.Now.ToString("yyMM")) < 0) return new[] { "54", "EXPIRED CARD" };
            if (amount > amountLimit) return new[] { "61", "EXCEEDS AMOUNT LIMIT" };
            return new[] { "00", "APPROVAL" };
        }

        private static XElement Element(string name, params (string Name, string Value)[] children) =>
            new XElement(Hps + name, children.Select(x => new XElement(Hps + x.Name, x.Value)));
    }
}
