/*
 * Registers cards through DalteLinService, first at the HTTPS registration endpoint of the shared
 * PaymentServers fixture, then at a local listener that accepts connections and never answers.
 * Each phase rewrites ELBENEXConfiguration.json in the working directory, and the file is deleted
 * at the end. Results arrive through the RegistrationSubmitted event rather than from the call.
 * Queued messages are found by polling the database.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CreditHandler;
using DalteLin;
using DatabaseService;
using Newtonsoft.Json;
using Xunit;

public class CardRegistrationTests : IClassFixture<PaymentServers>
{
    private readonly PaymentServers servers;

    public CardRegistrationTests(PaymentServers servers) => this.servers = servers;

    /// <summary>
    /// Overwrites the whole file, so the second call changes only the endpoint. The website given
    /// here is the link the success message must contain.
    /// </summary>
    private static void Configure(string uri) => File.WriteAllText("ELBENEXConfiguration.json",
        JsonConvert.SerializeObject(new ELBENEXConfiguration { CardRegistrationsEnabled = true, CardRegistrationUri = uri, CardRegistrationWebsite = "https://cards.test" }));

    /// <summary>
    /// Polls every 50 ms for up to 5 seconds, with a fresh context on each pass. The recipient may
    /// be in the Recipient column or appear in the body, while type and subject must match exactly.
    /// </summary>
    private static bool Queued(MessageTypes type, string recipient, string subject)
    {
        var until = DateTime.Now.AddSeconds(5);
        while (DateTime.Now < until)
        {
            using (var db = new EfDbContext())
                if (db.Messages.Any(x => x.MessageType == (int)type && (x.Recipient == recipient || x.Body.Contains(recipient)) && x.Subject == subject))
                    return true;
            Thread.Sleep(50);
        }
        return false;
    }

    [Fact]
    public void RegisterNewCardAddsTheCardToTheUserOrCreatesOneQueuesTheMessageAndTimesOut()
    {
        Configure($"https://127.0.0.1:{servers.HttpsPort}/elbenex/ps");
        // Port 0 takes any free loopback port. The finally block stops the listener even when an
        // earlier assert fails.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        try
        {
            using var kiosk = new SessionKiosk();
            var dalteLin = new DalteLinService(kiosk.Alerts);
            var results = new BlockingCollection<CardRegistrationResult>();
            dalteLin.RegistrationSubmitted += (s, result) => results.Add(result);
            // Waits up to 10000 ms for the event's result. That is longer than the registration's
            // own 5-second limit, so the timeout case still reports back before this wait gives
            // up.
            CardRegistrationResult Register(CardRegistration registration)
            {
                dalteLin.RegisterNewCard(registration);
                Assert.True(results.TryTake(out var result, 10000));
                return result;
            }

            var added = Register(new CardRegistration { CardNumber = "6396210000000012", CardSecurityCode = "12", CommunicationType = CardRegistrationCommunicationType.Email, EmailAddress = "pat@example.com", Password = "pat-secret" });
            Assert.Equal(RegistrationResult.Success, added.RegistrationResult);
            Assert.Contains("https://cards.test", added.Message);
            Assert.True(Queued(MessageTypes.EMAIL, "pat@example.com", "ELBENEX New Card Registration"));

            // A random suffix makes it unlikely that the SMS and alert checks match rows an
            // earlier run left in the shared database.
            string mobile = "614555" + Random.Shared.Next(1000, 9999);
            var created = new CardRegistration { CardNumber = "6396210000000013", CardSecurityCode = "13", CommunicationType = CardRegistrationCommunicationType.Mobile, MobileNumber = mobile, FirstName = "Sam", LastName = "Roe", Password = "sam-secret" };
            Assert.Equal(RegistrationResult.Success, Register(created).RegistrationResult);
            Assert.True(Queued(MessageTypes.SMS, mobile, "ELBENEX New Card Registration"));
            Assert.True(Queued(MessageTypes.ALERT, mobile, "NewCardRegistrationSuccess"));
            var again = Register(created);
            Assert.Equal(RegistrationResult.Failure, again.RegistrationResult);
            Assert.Equal("This card is already registered", again.Message);

            // A service that takes the connection and never answers: the registration gives up after its 5 seconds.
            silent.Start();
            Configure($"https://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/elbenex/ps");
            Assert.Equal(RegistrationResult.Timeout, Register(new CardRegistration { CardNumber = "6396210000000014", EmailAddress = "lee@example.com", Password = "x" }).RegistrationResult);
        }
        finally
        {
            silent.Stop();
            File.Delete("ELBENEXConfiguration.json");
        }
    }
}
