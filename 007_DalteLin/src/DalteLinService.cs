/*
 * Registers a stored value card with a remote SOAP card service and reports the outcome through an
 * event, a logged entry and an alert. RegisterNewCard starts the work and bounds it with a
 * timeout. DoRegistration runs on a worker task, picks a contact channel, then either adds the
 * card to an existing user or creates a new user. GetClient builds the SOAP client from
 * configuration freshly loaded from file. The masked card suffix is kept in a field that both
 * methods read. CardRegistration carries the caller's input.
 */
using System;
using System.Collections.Generic;
using DalteLin.ELBENEXCardManagementService;
using CreditHandler;
using NLog;
using SessionService;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.ServiceModel.Channels;
using AlertService;
using DatabaseService;

namespace DalteLin
{
    public class DalteLinService : iDalteLinService
    {
        /// <summary>
        /// Loaded once in the constructor and read by DoRegistration to decide whether
        /// registrations run at all. GetClient does not use it.
        /// </summary>
        private ELBENEXConfiguration ELBENEXConfig;

        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the masked suffix used in every log, alert and message text. It is set at the
        /// start of each RegisterNewCard call.
        /// </summary>
        private string cardLast4 = string.Empty;

        private iAlertService alertService;
        /// <summary>
        /// Raised with Success, Failure or Timeout. When registrations are disabled or the
        /// configuration is null, no event is raised.
        /// </summary>
        public event EventHandler<CardRegistrationResult> RegistrationSubmitted;
        /// <summary>
        /// Ten settings with ids "1" through "10", each with value "0". They are sent only when a
        /// new user is created.
        /// </summary>
        private List<PSConsumerSetting> defaultConsumerSettings = new List<PSConsumerSetting>()
        {
            new PSConsumerSetting() { settingId = "1" , value = "0"},
            new PSConsumerSetting() { settingId = "2" , value = "0"},
            new PSConsumerSetting() { settingId = "3" , value = "0"},
            new PSConsumerSetting() { settingId = "4" , value = "0"},
            new PSConsumerSetting() { settingId = "5" , value = "0"},
            new PSConsumerSetting() { settingId = "6" , value = "0"},
            new PSConsumerSetting() { settingId = "7" , value = "0"},
            new PSConsumerSetting() { settingId = "8" , value = "0"},
            new PSConsumerSetting() { settingId = "9" , value = "0"},
            new PSConsumerSetting() { settingId = "10" , value = "0"}
        };
        public DalteLinService(iAlertService alertSvc)
        {
            ELBENEXConfig = new ELBENEXConfiguration().LoadFromFile();
            alertService = alertSvc;
        }

        /// <summary>
        /// Returns void, so a caller cannot await it and learns the outcome only through
        /// RegistrationSubmitted. Only cancellation is caught here, because DoRegistration catches
        /// its own exceptions.
        /// </summary>
        public async void RegisterNewCard(CardRegistration reg)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            // Keeps the last four characters, or the whole string if it is shorter. For example,
            // "4111222233334444" gives "4444", "12" gives Math.Max(0, -2) = 0 and so keeps "12",
            // and null or empty gives "NULL".
            cardLast4 = string.IsNullOrEmpty(reg.CardNumber) ? "NULL" : reg.CardNumber.Substring(Math.Max(0, reg.CardNumber.Length - 4));
            try
            {
                cts.CancelAfter(5000); //--cancel the registration if we don't get finished within 5 seconds
                // WaitAsync ends only the wait. Work already started inside DoRegistration is not
                // stopped by the token, so its own event may still arrive after the Timeout event.
                await DoRegistration(reg, cts).WaitAsync(cts.Token);
            }
            catch (OperationCanceledException ex)
            {
                logger.Error(ex, "New card registratation timed out, Metadata: Card #: ***************" + cardLast4 + ", Email Address: " + reg.EmailAddress + ", Mobile #: " + reg.MobileNumber);
                alertService.CreateNewAlert("NewCardRegistrationFailed", "Card #: ***************" + cardLast4 + ", Email Address: " + reg.EmailAddress + ", Mobile #: " + reg.MobileNumber);
                RegistrationSubmitted?.Invoke(this, new CardRegistrationResult() { RegistrationResult = RegistrationResult.Timeout, Message = "Registration process has timed out." });
            }
        }

        /// <summary>
        /// The token passed to StartNew only prevents the body from starting if the token is
        /// already cancelled. Once running, the body does not check it.
        /// </summary>
        private async Task DoRegistration(CardRegistration reg, CancellationTokenSource cts)
        {
            //wrap the whole call in a Task in order for it to be cancelled
            await Task.Factory.StartNew(() => {
                var login = string.Empty;
                var message = string.Empty;
            var communicationIdentification = string.Empty;

            // Falls back to a fixed site when the configuration is missing or has no registration
            // website.
            var registrationUrl = string.IsNullOrEmpty(ELBENEXConfig?.CardRegistrationWebsite) ? "https://cards.example" : ELBENEXConfig.CardRegistrationWebsite;
            var offlineRegistrationMessage = "Thank you for registering." + System.Environment.NewLine + "Please login to " + registrationUrl + " to complete your new account.";
            // Stays None when neither an email nor a mobile number is given, and that value is
            // later passed to message creation.
            DatabaseService.MessageTypes kMessageType = DatabaseService.MessageTypes.None;
                try
                {
                    if (ELBENEXConfig != null)
                    {
                        if (ELBENEXConfig.CardRegistrationsEnabled)
                        {
                            // Email takes precedence over mobile for the alert text and the
                            // outgoing message. The login chosen below follows CommunicationType
                            // instead, so the two can differ.
                            if (!string.IsNullOrEmpty(reg.EmailAddress))
                            {

                                message = "Card #: ***************" + cardLast4 + ", Email Address: " + reg.EmailAddress;
                                kMessageType = DatabaseService.MessageTypes.Email;
                                communicationIdentification = reg.EmailAddress;
                            }
                            else if (!string.IsNullOrEmpty(reg.MobileNumber))
                            {
                                message = "Card #: ***************" + cardLast4 + ", Mobile #: " + reg.MobileNumber;
                                kMessageType = DatabaseService.MessageTypes.SMS;
                                communicationIdentification = reg.MobileNumber;
                            }
                            else
                            {
                                message = "Card #: ***************" + cardLast4;
                            }

                            // Can be null, which is handled by the else branch that reports
                            // Failure.
                            var client = GetClient();
                            PSTokenResponse resp = null;
                            if (client != null)
                            {
                                // Uses the email address as the login when CommunicationType is
                                // Email. Any other value selects the mobile number.
                                login = reg.CommunicationType == CardRegistrationCommunicationType.Email ? reg.EmailAddress : reg.MobileNumber;

                                // A returnCode of 1 from getUser is taken to mean the credentials
                                // match an existing user, so the card is attached to that account.
                                // Any other code leads to creating a new user with this card.
                                if (client.getUser(login, reg.Password).returnCode == 1)
                                {
                                    resp = client.registerAnotherCard(login, reg.Password, reg.CardNumber, reg.CardSecurityCode);
                                }
                                else
                                {
                                    // The password is passed twice, and the default consumer
                                    // settings are converted to an array for the SOAP call.
                                    resp = client.createUserWithMobile(reg.CardNumber, reg.CardSecurityCode, (int)reg.CommunicationType, reg.EmailAddress, reg.MobileNumber, 4, reg.FirstName, reg.LastName, "YOUR ADDRESS", "YOUR CITY", "OH", "00000", "US", reg.Password, reg.Password, defaultConsumerSettings.ToArray());
                                }

                                // Both service calls return a PSTokenResponse, and returnCode 1 is
                                // treated as success. Any other code reports the service's
                                // returnMessage to the subscriber.
                                if (resp.returnCode == 1)
                                {
                                    logger.Info("New card registration success.  Response Message: " + resp.returnMessage + ", MetaData: " + message);
                                    // The success event carries the offline registration message,
                                    // not the service's response text.
                                    RegistrationSubmitted?.Invoke(this, new CardRegistrationResult() { RegistrationResult = RegistrationResult.Success, Message = offlineRegistrationMessage });
                                    alertService.CreateNewAlert("NewCardRegistrationSuccess", message);
                                    //--send the message
                                    DatabaseService.MessageExtension.CreateNew(kMessageType, communicationIdentification, "ELBENEX New Card Registration", offlineRegistrationMessage);
                                }
                                else
                                {
                                    logger.Warn("New card registration failed.  Response Message: " + resp.returnMessage + ", MetaData: " + message);
                                    RegistrationSubmitted?.Invoke(this, new CardRegistrationResult() { RegistrationResult = RegistrationResult.Failure, Message = resp.returnMessage });
                                    alertService.CreateNewAlert("NewCardRegistrationFailed", message);
                                }
                            }
                            else
                            {
                                logger.Warn("ELBENEX Cardswipe Proximity Credential or ELBENEX Client was null when a registration was attempted");
                                RegistrationSubmitted?.Invoke(this, new CardRegistrationResult() { RegistrationResult = RegistrationResult.Failure, Message = "There was an error processing this request" });
                                alertService.CreateNewAlert("NewCardRegistrationFailed", message);
                            }
                        }
                        else
                        {
                            logger.Warn("ELBENEX Card Registrations are disabled");
                        }
                    }
                    else
                    {
                        logger.Warn("ELBENEX Configuration unavailable for card replenishments");
                    }
                }
                catch (Exception ex)
                {
                    // Catches exceptions from the service calls, event handlers, alerts or message
                    // creation. Subscribers get a generic message rather than the exception text.
                    logger.Error(ex, "An exception was thrown while attempting to register a new stored value card");
                    RegistrationSubmitted?.Invoke(this, new CardRegistrationResult() { RegistrationResult = RegistrationResult.Failure, Message = "There was an error processing this request" });
                    alertService.CreateNewAlert("NewCardRegistrationFailed", message);
                }

            }, cts.Token);

        }

        /// <summary>
        /// The configuration is reloaded from file here rather than taken from ELBENEXConfig. This
        /// returns null when the configuration is missing or building the client throws, so callers
        /// must check for null.
        /// </summary>
        private psPortTypeClient GetClient()
        {
            psPortTypeClient client = null;
            try
            {
                var config = new ELBENEXConfiguration().LoadFromFile();
                if (config != null)
                {
                    // Both limits are raised to int.MaxValue so that large SOAP responses are not
                    // rejected by the transport.
                    var bindingElement = new HttpsTransportBindingElement()
                    {
                        MaxBufferSize = int.MaxValue,
                        MaxReceivedMessageSize = int.MaxValue
                    };

                    // The service is reached with MTOM encoding over SOAP 1.2, and the encoding
                    // element must come before the transport in CustomBinding.
                    var messageEncoding = new MtomMessageEncodingBindingElement()
                    {
                        MessageVersion = MessageVersion.Soap12
                    };
                    var httpBinding = new CustomBinding(messageEncoding, bindingElement);
                    // Reads the endpoint URI from the freshly loaded file. A missing or malformed
                    // URI throws here and ends in the catch below with a null client.
                    var endpointAddress = new EndpointAddress(config.CardRegistrationUri);

                    // ServicePointManager is process-wide, so this sets TLS 1.2 for every
                    // ServicePointManager-based connection in the process, not only this client.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    client = new psPortTypeClient(httpBinding, endpointAddress);
                }
                else
                {
                    logger.Warn("Unable to load client necessary to connect to registration service");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while Creating ELBENEX card registration client");
            }

            // Null is returned if the configuration is missing or any step above throws.
            return client;
        }
    }

    /// <summary>
    /// Input for RegisterNewCard. EmailAddress and MobileNumber choose the alert and message
    /// channel, CommunicationType chooses the login, and CardNumber and CardSecurityCode identify
    /// the card to the service.
    /// </summary>
    public class CardRegistration
    {
        public string CardNumber { get; set; }
        public string CardSecurityCode { get; set; }
        public CardRegistrationCommunicationType CommunicationType { get; set; }
        public string EmailAddress { get; set; }
        public string MobileNumber { get; set; }
        public int MobileCarrierId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Password { get; set; }
    }
}
