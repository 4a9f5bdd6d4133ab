// Stand-in for the card-management SOAP service (psPortType) that DalteLinService reaches at the
// CardRegistrationUri of ELBENEXConfiguration.json: SOAP 1.2, MTOM or text, on /elbenex/ps. getUser signs a
// consumer in; createUserWithMobile creates the consumer and registerAnotherCard adds a card, each registering a
// prepaid card of elbenex.json (number and security code, not yet registered) to the consumer.
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Payments
{
    public static class CardManagement
    {
        private static readonly XNamespace Xsd = "http://ps.alvaza.com/xsd";

        public static void Map(WebApplication app, string dataFolder)
        {
            var store = ElbenexStore.For(dataFolder);
            app.MapPost("/elbenex/ps", async (HttpRequest request) =>
            {
                var operation = await Soap.Operation(request);
                lock (store)
                {
                    var (returnCode, returnMessage) = Do(store, operation);
                    store.Save();
                    return Soap.Answer(operation, Xsd, ("returnCode", returnCode), ("returnMessage", returnMessage));
                }
            });
        }

        private static (int, string) Do(ElbenexStore store, XElement operation)
        {
            var data = store.Data;
            var consumer = data.Consumers.FirstOrDefault(x => x.Username == operation.Text("username") && x.Password == operation.Text("password"));
            var card = store.Card(operation.Text("prepaidCardNum"));
            switch (operation.Name.LocalName)
            {
                case "getUser":
                    return consumer == null ? (0, "Invalid username or password") : (1, "OK");
                case "registerAnotherCard":
                    if (consumer == null) return (0, "Invalid username or password");
                    return Register(card, operation, consumer);
                case "createUserWithMobile":
                    // The sign-in name is the e-mail address or the mobile number, as preferredCommType (1 e-mail) says.
                    var user = new ElbenexConsumer
                    {
                        ConsumerId = data.Consumers.Select(x => x.ConsumerId).DefaultIfEmpty(500).Max() + 1,
                        PreferredCommType = (int)operation.Number("preferredCommType"), Email = operation.Text("email"), Mobile = operation.Text("mobile"),
                        FirstName = operation.Text("firstname"), LastName = operation.Text("lastname"), Password = operation.Text("password")
                    };
                    user.Username = user.PreferredCommType == 1 ? user.Email : user.Mobile;
                    if (string.IsNullOrEmpty(user.Username) || string.IsNullOrEmpty(user.Password)) return (0, "A sign-in name and a password are required");
                    if (user.Password != operation.Text("confirmPassword")) return (0, "The passwords do not match");
                    if (data.Consumers.Any(x => x.Username == user.Username)) return (0, "An account already exists for " + user.Username);
                    var result = Register(card, operation, user);
                    if (result.Item1 == 1) data.Consumers.Add(user);
                    return result;
                default:
                    return (0, "Unsupported operation " + operation.Name.LocalName);
            }
        }

        private static (int, string) Register(ElbenexCard card, XElement operation, ElbenexConsumer consumer)
        {
            if (card == null || card.SecurityCode != operation.Text("prepaidSecurityCode")) return (0, "Invalid card number or security code");
            if (card.ConsumerId != 0) return (0, "This card is already registered");
            card.ConsumerId = consumer.ConsumerId;
            return (1, "Card " + card.CardNumber.Substring(card.CardNumber.Length - 4) + " registered to " + consumer.Username);
        }
    }
}
