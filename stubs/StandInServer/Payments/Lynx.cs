// Stand-in for the Nayax Lynx REST service that Nayax reaches at CreditHandler.NayaxLynx.Url (ending in "/"):
// token/auth hands a bearer token to a known user (Operators: Usr and Pwd), cards/{n}/credit gives a card's
// credit and cards/{n}/credit/add?CardCredit= adds to it. Books in lynx.json.
using System;
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public static class Lynx
    {
        public static void Map(WebApplication app, string dataFolder)
        {
            var ledger = new Ledger(dataFolder, "lynx.json");
            app.MapPost("/lynx/token/auth", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                lock (ledger)
                {
                    if (!ledger.Data.Operators.TryGetValue((string)body["Usr"] ?? "", out var password) || password != (string)body["Pwd"])
                        return Ledger.Refuse(401, "unauthorized", "Unknown user or password");
                    ledger.Data.Token = Guid.NewGuid().ToString("N");
                    ledger.Save();
                    return Results.Json(new { Token = ledger.Data.Token, ExpirationUTC = DateTime.UtcNow.AddHours(12).ToString("u"), TokenId = (string)body["TokenId"] });
                }
            });

            var cards = app.MapGroup("/lynx/cards/{card}/credit").AddEndpointFilter(async (context, next) =>
                ledger.Data.Token != null && context.HttpContext.Request.Headers.Authorization == "Bearer " + ledger.Data.Token ? await next(context) : Ledger.Refuse(401, "unauthorized", "Unknown token"));

            cards.MapGet("", (string card) =>
            {
                lock (ledger)
                {
                    var account = ledger.Find(card);
                    return account == null ? Ledger.Refuse(404, "card_not_found", "Unknown card") : Results.Json(new { value = account.Balance });
                }
            });

            cards.MapPost("/add", (string card, string CardCredit, string CreditChangeRemarks) =>
            {
                lock (ledger)
                {
                    if (ledger.Find(card) == null) return Ledger.Refuse(404, "card_not_found", "Unknown card");
                    if (!decimal.TryParse(CardCredit, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount) || amount <= 0)
                        return Ledger.Refuse(400, "invalid_amount", "CardCredit must be a positive amount");
                    ledger.Post(card, "credit", amount, CreditChangeRemarks);
                    return Results.Json(new { value = ledger.Find(card).Balance });
                }
            });
        }
    }
}
