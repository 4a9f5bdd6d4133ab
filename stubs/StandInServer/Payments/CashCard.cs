// Stand-in for the cash-card REST service that Heartland and VeCashCard reach at CreditHandler.CashCard.Uri
// (/accounts/{token}/balance/usd and /sales), with "Bearer " + CreditHandler.CashCard.WebToken. Books in cashcard.json.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public static class CashCard
    {
        public static void Map(WebApplication app, string dataFolder)
        {
            var ledger = new Ledger(dataFolder, "cashcard.json");
            var group = app.MapGroup("/cashcard").AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization == "Bearer " + ledger.Data.Token ? await next(context) : Ledger.Refuse(401, "unauthorized", "Unknown token"));

            group.MapGet("/accounts/{token}/balance/usd", (string token) =>
            {
                lock (ledger)
                {
                    var account = ledger.Find(token);
                    // status carries the balance for the older readers, currentBalance for the newer.
                    return account == null ? Ledger.Refuse(404, "account_not_found", "Unknown account")
                        : Results.Json(new { id = account.HolderId, accountHolderId = account.HolderId, token, active = true, status = account.Balance, currentBalance = account.Balance });
                }
            });

            group.MapPost("/sales", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                string token = (string)body["accountToken"], saleType = (string)body["saleType"];
                decimal amount = (decimal)body["totalAmount"];
                lock (ledger)
                {
                    if (ledger.Find(token) == null) return Ledger.Refuse(404, "account_not_found", "Unknown account");
                    if (amount <= 0 || (saleType != "SALE" && saleType != "LOAD")) return Ledger.Refuse(400, "invalid_sale", "Unknown sale type or amount");
                    var entry = ledger.Post(token, saleType, saleType == "SALE" ? -amount : amount, (string)body["id"]);
                    if (entry == null) return Ledger.Refuse(402, "insufficient_funds", "Insufficient Funds");
                    return Results.Json(new { id = Guid.Parse(entry.Reference), accountToken = token, equipmentId = (string)body["equipmentId"], saleType, fundingUnit = "usd",
                        totalAmount = amount, currentBalance = ledger.Find(token).Balance, transactionDate = (string)body["transactionDate"] });
                }
            });
        }
    }
}
