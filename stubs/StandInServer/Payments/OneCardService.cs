// Stand-in for the OneCard REST service that OneCard reaches at CreditHandler.OneCard.Url with the
// CreditHandler.OneCard.DevKey header: operator/login (sessions that expire), transactions/preinit, and
// transactions/onecard/vendmoney/process and inquiry/process. Books in onecard.json.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public static class OneCardService
    {
        public static void Map(WebApplication app, string dataFolder)
        {
            var ledger = new Ledger(dataFolder, "onecard.json");
            var sessions = new Dictionary<string, DateTime>();
            var preinits = new HashSet<string>();
            var group = app.MapGroup("/onecard").AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers["DevKey"] == ledger.Data.Token ? await next(context) : Refuse(401, "Unknown DevKey"));
            bool LoggedIn(JsonNode body) => sessions.TryGetValue((string)body["SessionID"] ?? "", out DateTime expires) && expires > DateTime.Now;

            group.MapPost("/operator/login", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                lock (ledger)
                {
                    if (!ledger.Data.Operators.TryGetValue((string)body["OperatorID"] ?? "", out string pin) || pin != (string)body["PIN"]) return Refuse(401, "Unknown operator or PIN");
                    string session = Guid.NewGuid().ToString("N");
                    sessions[session] = DateTime.Now.AddMinutes((int)body["ExpiredInMinutes"]);
                    return Results.Json(new { Result = session });
                }
            });

            group.MapPost("/transactions/preinit", async (HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                lock (ledger)
                {
                    if (!LoggedIn(body)) return Refuse(401, "Session expired or unknown");
                    string id = Guid.NewGuid().ToString("N");
                    preinits.Add(id);
                    return Results.Json(new { OneCardTransID = id });
                }
            });

            group.MapPost("/transactions/onecard/{kind}/process", async (string kind, HttpRequest request) =>
            {
                var body = await Ledger.Body(request);
                string number = ((string)body["AccountID"] ?? "").TrimStart(';').Split('=')[0], id = (string)body["OneCardTransID"];
                lock (ledger)
                {
                    if (kind != "vendmoney" && kind != "inquiry") return Refuse(404, "Unknown transaction kind");
                    if (!LoggedIn(body)) return Refuse(401, "Session expired or unknown");
                    if (!preinits.Remove(id ?? "")) return Refuse(400, "Unknown OneCardTransID");
                    var account = ledger.Find(number);
                    string message = account == null ? "Account not found" : null;
                    if (account != null && kind == "vendmoney")
                    {
                        // TranType 4 takes money off the account, 7 puts it on.
                        decimal amount = (decimal)body["Amount"];
                        string tranType = (string)body["TranType"];
                        if (tranType != "4" && tranType != "7") message = "Unknown TranType";
                        else if (ledger.Post(number, "vendmoney", tranType == "4" ? -amount : amount, id) == null) message = "Insufficient funds";
                    }
                    return Results.Json(new
                    {
                        Status = "Complete", IsCompleted = true, OneCardTransID = id, StandardAccountID = number, DisplayAccountID = number,
                        Result = new { TransactionPass = message == null, Status = message == null ? 0 : 1, StatusMessage = message ?? "Approved",
                            BalancePlusCredit = account == null ? 0 : account.Balance + account.Credit, BalanceNoCredit = account?.Balance ?? 0 }
                    });
                }
            });
        }

        private static IResult Refuse(int status, string message) => Results.Json(new { ResponseStatus = new { ErrorCode = status.ToString(), Message = message } }, statusCode: status);
    }
}
