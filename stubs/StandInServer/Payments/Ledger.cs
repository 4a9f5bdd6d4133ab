// Stand-in for the account books of the stored-value, cash-card and OneCard services: each service keeps
// its token, accounts, promotions and postings in its own JSON file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public class LedgerAccount
    {
        public decimal Balance { get; set; }
        /// <summary>How far the account may go below zero (OneCard's "plus credit").</summary>
        public decimal Credit { get; set; }
        public int Points { get; set; }
        public string HolderId { get; set; } = Guid.NewGuid().ToString();
        public List<string> Redeemed { get; set; } = new List<string>();
    }

    public class LedgerEntry
    {
        public int Id { get; set; }
        public string Reference { get; set; }
        public string Account { get; set; }
        public string Type { get; set; }
        public decimal Amount { get; set; }
        public bool Reversed { get; set; }
    }

    public class LedgerData
    {
        public string Token { get; set; }
        public Dictionary<string, LedgerAccount> Accounts { get; set; } = new Dictionary<string, LedgerAccount>();
        /// <summary>Promotion code and the credit it gives, once per account.</summary>
        public Dictionary<string, decimal> Promotions { get; set; } = new Dictionary<string, decimal>();
        public List<LedgerEntry> Entries { get; set; } = new List<LedgerEntry>();
        /// <summary>Operator id and PIN (OneCard logins).</summary>
        public Dictionary<string, string> Operators { get; set; } = new Dictionary<string, string>();
    }

    public class Ledger
    {
        private readonly string file;
        public LedgerData Data { get; }

        public Ledger(string folder, string name)
        {
            file = Path.Combine(folder, name);
            Data = File.Exists(file) ? JsonSerializer.Deserialize<LedgerData>(File.ReadAllText(file)) : new LedgerData();
        }

        public LedgerAccount Find(string number) => number != null && Data.Accounts.TryGetValue(number, out var account) ? account : null;

        public LedgerEntry FindEntry(string reference) => Data.Entries.FirstOrDefault(x => x.Reference == reference || x.Id.ToString() == reference);

        /// <summary>Puts amount on the account (a negative amount takes it off) and records it; null when the
        /// account would go below its balance plus credit.</summary>
        public LedgerEntry Post(string number, string type, decimal amount, string reference)
        {
            var account = Find(number);
            if (account.Balance + account.Credit + amount < 0)
            {
                return null;
            }
            account.Balance += amount;
            var entry = new LedgerEntry { Id = Data.Entries.Count + 1, Reference = reference, Account = number, Type = type, Amount = amount };
            Data.Entries.Add(entry);
            Save();
            return entry;
        }

        public void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Data));

        public static async Task<JsonNode> Body(HttpRequest request) => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());

        public static IResult Refuse(int status, string code, string message) => Results.Json(new { code, message }, statusCode: status);
    }
}
