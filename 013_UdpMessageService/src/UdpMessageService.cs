using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ConfigurationService;
using Newtonsoft.Json;
using NLog;

namespace UdpMessageService {
    public class UdpMessageService : iUdpMessageService {
        // Members
        UdpClient  MessageClient;
        string     udpSubnetAddress;
        int        udpPort;

        iConfigurationService configurationService;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public UdpMessageService(iConfigurationService configurationService) {
            // Setup our service
            this.configurationService  = configurationService;
        }

        /// <summary>
        /// Must run before sending; until then every send is silently skipped.
        /// </summary>
        public void Start() {
            // Get our settings from the configuration service
            udpSubnetAddress  = configurationService.GetValue(SettingNames.UDPMESSAGE_SUBNETADDRESS);
            // Falls back to port 5001 when the setting is absent; the same port is used for
            // binding and sending.
            udpPort           = configurationService.GetValue(SettingNames.UDPMESSAGE_PORT, 5001);

            // Setup our client bound to any local address on our port, shared with a listener on
            // the same machine; the exception of a failed bind escapes Start.
            MessageClient = new UdpClient();
            MessageClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            MessageClient.Client.Bind(new IPEndPoint(IPAddress.Any, udpPort));
        }

        /// <summary>
        /// Safe to call twice or before Start, since the client is nulled after closing.
        /// </summary>
        public void Stop() {
            // Nothing to clean up if we were never started
            if (MessageClient == null) {
                return;
            }

            // Clean up and close the UDP client
            MessageClient.Close();
            MessageClient.Dispose();
            MessageClient = null;
        }

        /// <summary>
        /// Never throws; failures and a blank address only produce log entries, and delivery is not
        /// confirmed.
        /// </summary>
        public void SendMessage(string message) {
            try {
                // Only send the message out if we are active
                if (MessageClient != null) {
                    // Only send the message out if we have a subnet address
                    if (!string.IsNullOrEmpty(udpSubnetAddress)) {
                        // Convert our string message into bytes
                        var messageBytes = Encoding.UTF8.GetBytes(message);

                        // Send out our message as a UDP datagram
                        MessageClient.Send(messageBytes, messageBytes.Length, udpSubnetAddress, udpPort);
                    } else {
                        logger.Warn("UdpMessageService - Subnet Address blank, ignoring");
                    }
                }
            } catch (Exception ex) {
                logger.Error(ex, "An exception was thrown while attmpeting to send sales messages out");
            }
        }

        /// <summary>
        /// Serialises with default Json.NET settings, so property names go out as declared, such as
        /// Canceled and Processed.
        /// </summary>
        public void SendMessage(object obj) {
            try {
                SendMessage(JsonConvert.SerializeObject(obj));
            } catch (Exception ex) {
                logger.Error(ex, "An unhandled exception has occurred");
            }
        }
    }
}
