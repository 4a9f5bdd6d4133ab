using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ConfigurationService;
using Newtonsoft.Json.Linq;
using UdpMessageService;
using Xunit;

public class UdpMessageTests
{
    [Fact]
    public void SaleMessageReachesAListenerOnTheSubnetAddress()
    {
        var settings = new ConfigurationService.ConfigurationService();
        settings.SaveToDB(SettingNames.UDPMESSAGE_SUBNETADDRESS, "127.0.0.1");
        settings.SaveToDB(SettingNames.UDPMESSAGE_PORT, "5071");

        using (var listener = new UdpClient())
        {
            listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Client.Bind(new IPEndPoint(IPAddress.Loopback, 5071));
            // Makes Receive throw after 5 seconds instead of blocking forever when nothing
            // arrives.
            listener.Client.ReceiveTimeout = 5000;

            var udp = new UdpMessageService.UdpMessageService(settings);
            udp.Start();
            var sale = new SaleData { Processed = DateTime.Now };
            sale.Products.Add(new ProductData { Count = 2, Name = "Cola", Price = "1.50" });
            udp.SendMessage(sale);
            udp.Stop();

            IPEndPoint from = null;
            var json = JObject.Parse(Encoding.UTF8.GetString(listener.Receive(ref from)));
            Assert.Equal("Cola", (string)json["Products"][0]["Name"]);
            // The sale never sets Canceled, so the serialized default must be false.
            Assert.False((bool)json["Canceled"]);
        }
    }
}
