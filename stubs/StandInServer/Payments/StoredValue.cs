// Stand-in for the stored-value REST service Heartland reaches at CreditHandler.Heartland.TalveNoUri
// (migrate/account, purchase, load, redeem/promotion, reversal), with the raw key of
// CreditHandler.Heartland.TalveNoToken in the Authorization header. Books in storedvalue.json.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public static class StoredValue
    {
        public static void Map(WebApplication app, string dataFolder)
        {
            var ledger = new Ledger(dataFolder, "storedvalue.json");
            var group = app.MapGroup("/storedvalue/migrate").AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization == ledger.Data.Token ? await next(context) : Ledger.Refuse(401, "unauthorized", "Unknown key"));

            group.MapGet("/account/{card}", (string card) =>
            {
                lock (ledger)
                {
                    var account = ledger.Find(card);
                    return account == null ? Ledger.Refuse(404, "account_not_found", "Unknown account")
                        : Results.Json(new { account_Id = card, active = true, aliases = new string[0], available_balance = account.Balance, current_balance = account.Balance, points_balance = account.Points });
                }
            });

            group.MapPost("/purchase", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                string number = (string)body["card_number"] ?? ((string)body["account_info"])?.Split('~').Last();
                string reference = (string)body["external_reference_id"];
                decimal total = body["items"].AsArray().Sum(x => ((decimal)x["price"] + (decimal)x["tax"] + (decimal)x["deposit"]) * (int)x["quantity"]);
                lock (ledger)
                {
                    if (ledger.Find(number) == null) return Ledger.Refuse(404, "account_not_found", "Unknown account");
                    // A retry with the same reference gets the first answer and is not charged again.
                    var entry = ledger.Data.Entries.FirstOrDefault(x => x.Reference == reference && x.Type == "purchase") ?? ledger.Post(number, "purchase", -total, reference);
                    return entry == null ? Ledger.Refuse(402, "insufficient_funds", "Insufficient Funds") : Answer(ledger, entry);
                }
            });

            group.MapPost("/load", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                string number = (string)body["card_number"], reference = (string)body["external_reference_id"];
                decimal amount = (decimal)body["amount"];
                lock (ledger)
                {
                    if (ledger.Find(number) == null) return Ledger.Refuse(404, "account_not_found", "Unknown account");
                    if (amount <= 0) return Ledger.Refuse(400, "invalid_amount", "Amount must be above zero");
                    return Answer(ledger, ledger.Data.Entries.FirstOrDefault(x => x.Reference == reference && x.Type == "load") ?? ledger.Post(number, "load", amount, reference));
                }
            });

            group.MapPost("/redeem/promotion", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                string code = (string)body["promo_code"], number = (string)body["card"] ?? (string)body["oan"];
                lock (ledger)
                {
                    var account = ledger.Find(number);
                    if (account == null) return Ledger.Refuse(404, "account_not_found", "Unknown account");
                    if (code == null || !ledger.Data.Promotions.TryGetValue(code, out decimal credit)) return Ledger.Refuse(404, "promotion_not_found", "Unknown promotion code");
                    if (account.Redeemed.Contains(code)) return Ledger.Refuse(409, "promotion_redeemed", "Promotion already redeemed");
                    account.Redeemed.Add(code);
                    var entry = ledger.Post(number, "promotion", credit, code);
                    return Results.Json(new { redeemed_code = code, redeemed_credit = credit, transaction_id = entry.Id, new_balance = account.Balance, oan = (string)body["oan"] });
                }
            });

            group.MapPost("/reversal", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                string original = (string)body["original_external_reference_id"];
                lock (ledger)
                {
                    // The original is found by its own reference or by the transaction id it was given.
                    var purchase = ledger.Data.Entries.FirstOrDefault(x => x.Type == "purchase" && !x.Reversed && (x.Reference == original || x.Id.ToString() == original));
                    if (purchase == null) return Ledger.Refuse(404, "transaction_not_found", "No purchase to reverse");
                    purchase.Reversed = true;
                    return Answer(ledger, ledger.Post(purchase.Account, "reversal", -purchase.Amount, (string)body["external_reference_id"]));
                }
            });
        }

        private static IResult Answer(Ledger ledger, LedgerEntry entry)
        {
            var account = ledger.Find(entry.Account);
            return Results.Json(new { account_id = entry.Account, transaction_id = entry.Id, net_transaction_amount = entry.Amount, new_available_balance = account.Balance, new_points_balance = account.Points });
        }
    }
}
