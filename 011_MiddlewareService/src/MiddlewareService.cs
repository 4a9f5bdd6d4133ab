/*
 * Synchronises a terminal's local Entity Framework database with a remote middleware server
 * through a MiddlewareClient, using one long-running polling loop per job. Start reads interval
 * settings and launches either a single provisioning loop, when no API key is configured, or the
 * heartbeat, product, weather, sales, collection, message, advertisement, badge, reload and
 * metadata loops. All loops share one CancellationTokenSource: each pass runs its job, then waits
 * on the token's wait handle for its interval, so Stop ends them together. Pull jobs reconcile
 * server lists into local tables and raise events afterwards, while push jobs send unprocessed
 * rows in batches and stamp ProcessedDate only after the server accepts them.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Data.Entity;
using DeviceService;
using DatabaseService;
using TemperatureMonitorService;
using CreditHandler;
using ConfigurationService;
using DeviceService.Devices;
using Newtonsoft.Json;

namespace MiddlewareService
{
    public class MiddlewareService : iMiddlewareService
    {
        /// <summary>
        /// Prefix put in front of most log lines so entries from this class can be picked out.
        /// </summary>
        private const string SERVICE_NAME = "Middleware Service";
        /// <summary>
        /// Shared by every worker loop and by the unauthorized restart. Start replaces it with a
        /// new source each time, so Stop needs a prior Start; before the first Start this field is
        /// null.
        /// </summary>
        private CancellationTokenSource cts;
        private Task heartbeatsWorker;
        private Task salesWorker;
        private Task reloadsWorker;
        private Task collectionsWorker;
        private Task alertsWorker;
        private Task updateProductsWorker;
        private Task updateAdvertisementWorker;
        private Task updateWeatherWorker;
        private Task updateBadgesWorker;
        private Task updateMetadataWorker;
        private Task provisioningWorker;

        /// <summary>
        /// Terminal name read from configuration in the constructor and passed as the first
        /// argument to most client calls; a name saved later by provisioning does not change this
        /// field.
        /// </summary>
        private string name;
        /// <summary>
        /// Filled from the MAC address and sent as both MacAddress and Tag in metadata, and as tag
        /// in provisioning requests.
        /// </summary>
        private string serialNumber;
        private string teamViewerId;
        private string uri;
        /// <summary>
        /// Decides in Start whether only provisioning runs (null or empty) or the regular workers
        /// run. It is read once in the constructor, so a key saved by provisioning only takes
        /// effect when a new instance is built.
        /// </summary>
        private string apiKey;
        /// <summary>
        /// Sent in provisioning requests and compared against EquipmentTypes.OMNIA to decide
        /// whether planogram, product image and displayogram syncs run.
        /// </summary>
        private int equipmentTypeId;
        /// <summary>
        /// Built once from the uri and key read at construction; its Unauthorized event drives
        /// Client_Unauthorized.
        /// </summary>
        private MiddlewareClient client;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private iTemperatureMonitorService temperatureMonitorService;
        private iDeviceService deviceService;
        private iCreditHandlerService creditHandlerService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Looked up in Start. Null or a MockSensorBoard means no temperatures go into metadata,
        /// and lets the metadata loop end after one successful send.
        /// </summary>
        private iSensorBoard sensorBoard;
        /// <summary>
        /// Set only by RunUpdateMetadata after a successful send without a real sensor board.
        /// Nothing resets it, so after a later Start on the same instance the metadata loop exits
        /// at once.
        /// </summary>
        private bool metadataSent;
        /// <summary>
        /// Pool scheduler handed to every StartNew call in StartMiddlewareWorker.
        /// </summary>
        private TaskScheduler scheduler = TaskScheduler.Default;

        /// <summary>
        /// Triggered by a Heartbeat or imported file containing updated product data
        /// Clients should call UpdateProducts and refresh their product lists from the database
        /// </summary>
        public event EventHandler ProductUpdate;

        /// <summary>
        /// Triggered by a Heartbeat or imported file containing updated banner image data
        /// Clients should call UpdateAdvertisements and refresh their banner list from the database
        /// </summary>
        public event EventHandler AdvertisementUpdate;

        /// <summary>
        /// For the cart's price promotions; the server sends none, so nothing raises it yet
        /// </summary>
        public event EventHandler PromotionUpdate;

        /// <summary>
        /// Triggered by a Heartbeat reboot command
        /// This will cause the Windows OS to restart the machine
        /// </summary>
        public event EventHandler Reboot;

        /// <summary>
        /// Triggered by a Heartbeat reset command
        /// This will cause the POS Service to restart, if the device is configured to start using Task Manager
        /// </summary>
        public event EventHandler SoftReboot;
        
        /// <summary>
        /// Is the Middleware service successfully authorized to communicate with the server api
        /// </summary>
        public bool Unauthorized { get; set; }

        /// <summary>
        /// Activation code used to link terminal ID from Middleware to GUIDE_Option
        /// </summary>
        public string ActivationCode { get; set; }

        /// <summary>
        /// Timestamp for the terminals last Heartbeat
        /// </summary>
        public DateTime LastHeartbeat { get; set; }

        /// <summary>
        /// Timestamp for the terminals last product update
        /// </summary>
        public DateTime LastProductUpdate { get; private set; }

        /// <summary>
        /// Timestamp for the terminals last cash collection
        /// </summary>
        public DateTime LastCollection { get; private set; }

        /// <summary>
        /// Timestamp for the terminals last cash collection send
        /// </summary>
        public DateTime LastCollectionPosted { get; private set; }

        /// <summary>
        /// Timestamp for the terminals last sales send
        /// </summary>
        public DateTime LastSalePosted { get; private set; }

        /// <summary>
        /// Timestamp for the terminals last Location update
        /// </summary>
        public DateTime LastLocationUpdate { get; private set; }

        /// <summary>
        /// Timestamp for the terminals last banner advertisement update
        /// </summary>
        public DateTime LastAdvertisementUpdate { get; private set; }

        /// <summary>
        /// Timestamp for the terminals last config value update
        /// </summary>
        public DateTime LastConfigurationUpdate { get; private set; }

        /// <summary>
        /// Latest weather values received from the middleware server
        /// </summary>
        public WeatherDTO Weather { get; set; }


        /// <summary>
        /// Stores the services, reads name, key and uri from configuration and builds the client;
        /// no loop runs until Start is called. Most timestamps start at DateTime.MinValue, which
        /// callers can read as never done.
        /// </summary>
        public MiddlewareService(iDeviceService deviceService, iTemperatureMonitorService tempMonitorService, iCreditHandlerService creditHandlerService, iConfigurationService configurationService, int equipmentTypeId)
        {
            this.deviceService = deviceService;
            this.temperatureMonitorService = tempMonitorService;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            this.equipmentTypeId = equipmentTypeId;

            this.name = configurationService.GetValue(ConfigurationService.SettingNames.NAME);
            this.apiKey = configurationService.GetValue(ConfigurationService.SettingNames.MIDDLEWARE_MIDDLEWAREAPIKEY);
            this.uri = configurationService.GetValue(ConfigurationService.SettingNames.MIDDLEWARE_MIDDLEWAREURI);
            this.serialNumber = DeviceHelper.GetMacAddress();
            // A zero id is shown as not installed in the startup log below, but is still stored
            // and sent as the string "0".
            long tvId = DeviceHelper.GetTeamViewerId();
            this.teamViewerId = tvId.ToString();

            this.client = new MiddlewareClient(this.uri, this.apiKey);

            this.Unauthorized = false;
            this.LastHeartbeat = DateTime.MinValue;
            this.LastProductUpdate = DateTime.MinValue;
            this.LastLocationUpdate = DateTime.MinValue;
            this.LastCollectionPosted = DateTime.MinValue;
            // The time of the last collection is determined from looking in the database for the last bills recorded - or if none, then settings.json LastCollection
            this.LastCollection = MiddlewareServceExtension.GetLastCollection();
            this.LastSalePosted = DateTime.MinValue;
            this.LastLocationUpdate = DateTime.MinValue;
            this.LastAdvertisementUpdate = DateTime.MinValue;
            this.LastConfigurationUpdate = DateTime.MinValue;
            // Zero becomes the text "Not Installed"; any other id is written with the
            // digit-grouping format, used only for this log line.
            string formattedTvId = tvId == 0 ? "Not Installed" : tvId.ToString("# 000 000 000");
            // Only whether an API key is set is logged, not the key itself.
            logger.Info(string.Format("{0} - Equpment Name :{1} Uri :{2} Userame:{3} API Key Set: {4} SerialNumber :{5} TVID: {6}", SERVICE_NAME, name, uri, name, !string.IsNullOrEmpty(apiKey), serialNumber, formattedTvId));
        }

        /// <summary>
        /// Handler for the client's Unauthorized event. It stops all loops, flags the service and
        /// schedules one retry. The retry calls Start, which resubscribes this handler and clears
        /// the flag, so a new failure repeats the same 24-hour cycle.
        /// </summary>
        private void Client_Unauthorized(object sender, EventArgs e)
        {
            logger.Error("MiddlewareClient reports authorization failure, suspending Middleware Service");
            // Stop unsubscribes this handler first, so failures reported by loops still finishing
            // their current pass do not queue more restarts.
            Stop();
            // Set after Stop has run and cleared again by Start.
            this.Unauthorized = true;

            // This is a fire and forget thread to start the service again after 24 hours
            // If successful, we need to call Start again to setup the threads
            // If unsuccessful, the client object will go through this process again.
            Task.Factory.StartNew(() =>
            {
                // This wait is not tied to any cancellation token, so calling Stop while it is
                // pending does not cancel the coming Start.
                Thread.Sleep(new TimeSpan(24, 0, 0));
                Start();
            });

        }

        // These need to be put on parallel task threads to allow them to run independently

        /// <summary>
        /// This tells the Middleware Service to start communicating with the Middleware Server
        /// </summary>
        public void Start()
        {
            // A fresh CancellationTokenSource is needed because a cancelled one cannot be reset;
            // loops from an earlier run keep checking the old, cancelled token and exit on their
            // own.
            logger.Info(SERVICE_NAME + " - Starting Service");
            this.cts = new CancellationTokenSource();
            this.Unauthorized = false;
            // Stop removes this subscription, so a Stop then Start pair leaves one handler
            // attached.
            this.client.Unauthorized += Client_Unauthorized;

            // If the sensor board is installed (and not a Mock), upload metadata hourly until we have confirmation we have uploaded the check temp info
            sensorBoard = deviceService.GetDevice<iSensorBoard>();

            // Start terminal provisioning and get an API key if one is not already present
            if (string.IsNullOrEmpty(apiKey))
            {
                // Without a key only this loop runs. 900 is handed to GetValue together with the
                // setting name; at that value the terminal asks for provisioning every 15 minutes.
                StartMiddlewareWorker("Provisioning", provisioningWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWAREPROVISIONING, 900), RunProvision);
            }
            // If we have an API key, then start the regular workers
            else
            {
                // Each call pairs a log label, a setting-driven interval in seconds and the loop
                // method; a resolved interval of 0 disables that loop. At the values shown,
                // heartbeats run every 150 seconds and product updates every 3600 seconds, one
                // hour.
                StartMiddlewareWorker("Heartbeat", heartbeatsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDHEARTBEAT, 150), RunHeartbeat);
                StartMiddlewareWorker("Update Products", updateProductsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWAREUPDATEPRODUCTS, 3600), RunUpdateProducts);
                // Weather polling is driven by the location update setting.
                StartMiddlewareWorker("Update Weather", updateWeatherWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWAREUPDATELOCATION, 1800), RunUpdateWeather);
                StartMiddlewareWorker("Post Sales", salesWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDSALES, 120), RunSales);
                StartMiddlewareWorker("Post Collections", collectionsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDCOLLECTIONS, 120), RunPostCollections);
                StartMiddlewareWorker("Post Messages", alertsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDMESSAGES, 120), RunPostMessages);
                StartMiddlewareWorker("Update Advertisements", updateAdvertisementWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWAREUPDATEADVERTISEMENTS, 3600), RunUpdateUpdateAdvertisements);
                StartMiddlewareWorker("Update Badges", updateBadgesWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWAREUPDATEBADGES, 3600), RunUpdateBadges);
                StartMiddlewareWorker("Post Reloads", reloadsWorker, configurationService.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDRELOADS, 120), RunReloads);
                // Metadata uses a fixed 600-second interval instead of a setting, so configuration
                // cannot switch it off.
                StartMiddlewareWorker("Update Metadata", updateMetadataWorker, 600 /*Every 10 minutes*/, RunUpdateMetadata);
            }
        }

        /// <summary>
        /// This tells the Middleware Service to stop communicating with the Middleware Server
        /// </summary>
        public void Stop()
        {
            // Cancelling wakes every loop out of its WaitOne at once. A loop in the middle of a
            // pass finishes that pass, because the token is only checked at the top of each while
            // and is not passed to the client calls.
            client.Unauthorized -= Client_Unauthorized;
            logger.Info(SERVICE_NAME + " - Stopping Service");
            cts.Cancel();
        }

        /// <summary>
        /// Starts one loop as a LongRunning task, with the interval converted from seconds; for
        /// example 120 becomes a two-minute TimeSpan. The token given to StartNew only prevents a
        /// task that has not started yet; the loop itself watches cts.
        /// </summary>
        private void StartMiddlewareWorker(string name, Task task, int interval, Action<TimeSpan> action)
        {
            // Zero means the loop is turned off: no Task is created and only a warning is logged.
            if (interval != 0)
            {
                logger.Info(string.Format("{0} - Starting {1} Interval ({2} Seconds) from Configuration file", MiddlewareService.SERVICE_NAME, name, interval));
                task = Task.Factory.StartNew(() => action(new TimeSpan(0, 0, interval)), cts.Token, TaskCreationOptions.LongRunning, scheduler);
            }
            else
                logger.Warn("Middleware Service - Disabling " + name + " - Interval set to 0");
        }

        /// <summary>
        /// This is called by the task scheduler on a regular interval to post a heartbeat
        /// </summary>
        public void RunHeartbeat(TimeSpan interval)
        {
            // Each pass posts the terminal heartbeat, acts on any command in the reply, then sends
            // a second heartbeat for an online UPT1000 payment terminal. LastHeartbeat only moves
            // on a successful terminal heartbeat, so a stale value shows the server has not been
            // reached.
            while (cts.IsCancellationRequested == false)
            {
                string cmdJson;
                // cmdJson receives the reply payload. An empty or null payload skips command
                // handling but still counts as a successful heartbeat.
                if (client.Heartbeat(name, out cmdJson, "") == false)
                {
                    logger.Error(SERVICE_NAME + " - PostHeartbeat - Error encountered Sending Heartbeat to Kiosk Middleware");
                }
                else
                {

                    if(!string.IsNullOrEmpty(cmdJson))
                    {
                        logger.Info("Heartbeat contained payload: " + cmdJson);
                        try
                        {
                            // The payload has to read as a string-to-string dictionary, for
                            // example {"Command":"DataSync"}. Anything that cannot be read that
                            // way throws, and the catch below logs it without stopping the loop. A
                            // payload with no Command key is ignored.
                            Dictionary<string, string> jsonDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(cmdJson);

                            if(jsonDictionary.ContainsKey("Command"))
                            {
                                switch(jsonDictionary["Command"])
                                {
                                    // Raising the event only notifies subscribers; with none
                                    // attached, the command has no effect.
                                    case "HardReboot":
                                        Reboot?.Invoke(this, EventArgs.Empty);
                                        break;
                                    case "SoftReboot":
                                        SoftReboot?.Invoke(this, EventArgs.Empty);
                                        break;
                                    // Runs the syncs synchronously on the heartbeat thread, so the
                                    // next heartbeat waits until products, advertisements and
                                    // metadata are done. Only products are refreshed here, not
                                    // planograms, images or displayograms.
                                    case "DataSync":
                                        UpdateProducts();
                                        UpdateAdvertisements();
                                        UpdateMetadata();
                                        // A null weather result keeps the previous Weather value
                                        // instead of clearing it.
                                        Weather = UpdateWeather() ?? Weather;
                                        break;
                                    // Reboots the payment hardware, not this machine; see
                                    // RebootTerminal.
                                    case "ResetTerminal":
                                        RebootTerminal();
                                        break;
                                    default:
                                        logger.Error("Unknown command " + jsonDictionary["Command"] + " received");
                                        break;

                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex, "An unhandled exception occurred while attempting to process Heartbeat Command");
                        }
                    }
                    // Reached for any successful heartbeat, including one whose command failed, so
                    // LastHeartbeat is refreshed even then.
                    logger.Info(SERVICE_NAME + " - PostHeartbeat - Successfully sent Heartbeat to Middleware");
                    this.LastHeartbeat = DateTime.Now;
                }


                // The type test and the cast each call GetDevice; the cast relies on the second
                // call also returning a UPT1000.
                if(deviceService.GetDevice<iCastlesTerminal>() is UPT1000)
                {
                    UPT1000 castlesDevice = (UPT1000)deviceService.GetDevice<iCastlesTerminal>();
                    // An offline terminal is skipped without logging. Its heartbeat identifies it
                    // by serial number and IP address instead of the terminal name.
                    if (!castlesDevice.Offline)
                    {
                        if (client.Heartbeat(castlesDevice.SerialNumber, castlesDevice.IpAddress) == false)
                        {
                            logger.Error(SERVICE_NAME + " - PostHeartbeat - Error encountered Sending Heartbeat to Kiosk Middleware");
                        }
                        else
                        {
                            logger.Info(MiddlewareService.SERVICE_NAME + " - PostHeartbeat - Successfully sent Heartbeat to Middleware");
                        }
                    }
                }

                // Returns early when Stop cancels the token, so the while check ends the loop
                // without waiting out the interval.
                cts.Token.WaitHandle.WaitOne(interval);

            }
        }

        /// <summary>
        /// Reboots any payment terminals that support a remote reboot
        /// </summary>
        public void RebootTerminal()
        {
            // The two checks are independent. If the payment client is a CastlesPay and the card
            // reader is an IngenicoUC285, both get a reboot request; if neither matches, nothing
            // happens.
            if (creditHandlerService.Client is CastlesPay)
            {
                ((CastlesPay)creditHandlerService.Client).RebootTerminal();
            }

            // A null reader, or a reader of another type, fails the is test and nothing is sent.
            iCardReader cardReader = deviceService.GetDevice<iCardReader>();
            if (cardReader is IngenicoUC285)
            {
                ((IngenicoUC285)cardReader).RebootTerminal();
            }
        }

        /// <summary>
        /// This is called by the task scheduler on a regular interval to upload device metadata data
        /// </summary>
        public void RunUpdateMetadata(TimeSpan interval)
        {
            // Only send metadata regularly until we have confirmation it has sent once, with or without the thermal sensor set up
            while (cts.IsCancellationRequested == false && metadataSent == false)
            {
                // With a real sensor board, success does not set metadataSent, so temperatures
                // keep being sent every interval until Stop. Without one, the loop ends after the
                // first success. Failures always retry after the interval.
                if(!UpdateMetadata())
                {
                    logger.Error(SERVICE_NAME + " - PostMetadata - Error encountered Sending metadata to Middleware");
                }
                else
                {
                    logger.Info(SERVICE_NAME + " - PostMetadata - Successfully sent metadata to Middleware");
                    // A MockSensorBoard counts as no board, matching the check in UpdateMetadata.
                    if(sensorBoard == null || sensorBoard is MockSensorBoard)
                    {
                        metadataSent = true;
                        logger.Info(SERVICE_NAME + " - PostMetadata - No thermal probe present, exiting worker task");
                    }
                }

                cts.Token.WaitHandle.WaitOne(interval);

            }
        }

        /// <summary>
        /// Builds and posts one metadata record and returns whether the client reported success.
        /// Any exception, for example from reading the entry assembly's version attribute or from
        /// the temperature service, is logged and reported as false, so callers only need the
        /// return value.
        /// </summary>
        public bool UpdateMetadata()
        {
            bool sent = false;
            try
            {
                MetadataDTO metadata = new MetadataDTO
                {
                    TeamViewerId = this.teamViewerId,
                    MacAddress = serialNumber,
                    Tag = serialNumber,
                    Version = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>().Version ?? "",
                };

                // Logs the version, id and tag just built, before any temperatures are added.
                logger.Info("Metadata - v" + metadata.Version + " tv" + metadata.TeamViewerId + " sn" + metadata.Tag);

                // If no thermal monitors / sensorboard is installed, then we have nothing else to add to the metadata
                if (sensorBoard != null && !(sensorBoard is MockSensorBoard))
                {
                    // Get Current Temperatures
                    metadata.Temperatures = JsonConvert.SerializeObject(temperatureMonitorService.GetTemperatures());
                }

                // Send metadata
                sent = client.MetadataUpdate(name, metadata);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return sent;
        }

        /// <summary>
        /// Repeats the provisioning request every interval until Stop. A non-null reply stores its
        /// activation code; once a reply also carries an API key, the key and name are saved and
        /// SoftReboot is raised. This instance keeps the key read in the constructor, so it has to
        /// be rebuilt before the regular workers start. The loop keeps asking even after a key
        /// arrives.
        /// </summary>
        public void RunProvision(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                ProvisionRequestDTO providionRequest = new ProvisionRequestDTO();
                providionRequest.equipmentTypeId = equipmentTypeId;
                providionRequest.teamViewerId = this.teamViewerId;
                providionRequest.tag = serialNumber;

                // A null response is treated as a failed call and only logged; ActivationCode
                // keeps its earlier value.
                var provisionResponse = client.PostProvision(providionRequest);

                if(provisionResponse != null)
                {
                    // Updated on every reply, including one that carries no API key yet, so
                    // callers can show the latest code.
                    this.ActivationCode = provisionResponse.activationCode;

                    if(!String.IsNullOrEmpty(provisionResponse.apiKey))
                    {
                        // Both values are written through SaveToDB with the same two flags. The
                        // saved name is not copied into this instance's name field.
                        configurationService.SaveToDB(SettingNames.MIDDLEWARE_MIDDLEWAREAPIKEY, provisionResponse.apiKey, true, false);
                        configurationService.SaveToDB(SettingNames.NAME, provisionResponse.name, true, false);
                        // With no subscriber, the saved key stays unused until a new instance is
                        // constructed.
                        this.SoftReboot?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                    logger.Error(MiddlewareService.SERVICE_NAME + " - PostProvision - Error encountered getting provisioning from Middleware");

                cts.Token.WaitHandle.WaitOne(interval);
            }
        }

        /// <summary>
        /// This is called by the task scheduler on a regular interval to get product updates
        /// </summary>
        public void RunUpdateProducts(TimeSpan interval)
        {
            // Each pass refreshes products; for the OMNIA equipment type it then also syncs
            // planograms, product images and displayograms. Products go first so UpdatePlanograms
            // can find the product rows its slots point at.
            while (cts.IsCancellationRequested == false)
            {
                UpdateProducts();

                if (equipmentTypeId == (int)EquipmentTypes.OMNIA)
                {
                    /* Get planogram data if this is a planogram (Omnia) unit */
                    UpdatePlanograms();
                    UpdateProductImages();
                    UpdateDisplayograms();
                }

                cts.Token.WaitHandle.WaitOne(interval);

            }
        }

        /// <summary>
        /// Makes the local Products table match the server list by Code: rows missing from the list
        /// are deleted, new codes are added, and changed fields are copied onto existing rows. A
        /// null list is treated as a failed fetch and changes nothing, including LastProductUpdate
        /// and the event; an empty list deletes every product. All changes are committed in one
        /// SaveChanges.
        /// </summary>
        public void UpdateProducts()
        {
            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    // Get Products
                    List<ProductDTO> importProducts = client.GetProducts(name);

                    if (importProducts != null)
                    {
                        logger.Info(string.Format("{0} - GetProducts - There are {1} Products returned from Middleware", MiddlewareService.SERVICE_NAME, importProducts.Count));

                        // Loaded once so lookups in the loop do not query per product; rows added
                        // during the loop are not in this list.
                        List<Product> oldProducts = context.Products.Select(p => p).ToList();
                        if (importProducts.Any())
                        {
                            // Remove Products that do not/no longer exist
                            var removeProducts = oldProducts.Where(x => !importProducts.Select(y => y.Code).ToList().Contains(x.Code)).ToList();
                            // Example: local codes A, B, C and an import of B, D remove A and C,
                            // update B and add D.
                            context.Products.RemoveRange(removeProducts);

                            foreach (var importProduct in importProducts)
                            {
                                var product = oldProducts.Where(p => p.Code == importProduct.Code).FirstOrDefault();
                                // A new row starts with only Code set. The comparisons below then
                                // copy each import value that differs from the new row's defaults,
                                // which leaves the row equal to the import.
                                if (product == null)
                                {
                                    product = new Product { Code = importProduct.Code };
                                    context.Products.Add(product);
                                }

                                // Each field is assigned only when it differs, so a product that
                                // did not change is left untouched.
                                if (product.Name != importProduct.Name)
                                {
                                    product.Name = importProduct.Name;
                                }
                                if (product.Area != importProduct.Area)
                                {
                                    product.Area = importProduct.Area;
                                }
                                if (product.Deposit != importProduct.Deposit)
                                {
                                    product.Deposit = importProduct.Deposit;
                                }
                                if (product.Discount != importProduct.Discount)
                                {
                                    product.Discount = importProduct.Discount;
                                }
                                if (product.Fee != importProduct.Fee)
                                {
                                    product.Fee = importProduct.Fee;
                                }
                                if (product.Price != importProduct.Price)
                                {
                                    product.Price = importProduct.Price;
                                }
                                if (product.TaxRate1 != importProduct.TaxRate1)
                                {
                                    product.TaxRate1 = importProduct.TaxRate1;
                                }
                                if (product.TaxID1 != importProduct.TaxID1)
                                {
                                    product.TaxID1 = importProduct.TaxID1;
                                }
                                if (product.TaxRate2 != importProduct.TaxRate2)
                                {
                                    product.TaxRate2 = importProduct.TaxRate2;
                                }
                                if (product.TaxID2 != importProduct.TaxID2)
                                {
                                    product.TaxID2 = importProduct.TaxID2;
                                }
                                if (product.TaxRate3 != importProduct.TaxRate3)
                                {
                                    product.TaxRate3 = importProduct.TaxRate3;
                                }
                                if (product.TaxID3 != importProduct.TaxID3)
                                {
                                    product.TaxID3 = importProduct.TaxID3;
                                }
                                if (product.TaxRate4 != importProduct.TaxRate4)
                                {
                                    product.TaxRate4 = importProduct.TaxRate4;
                                }
                                if (product.TaxID4 != importProduct.TaxID4)
                                {
                                    product.TaxID4 = importProduct.TaxID4;
                                }
                                if (product.HotButton != importProduct.HotButton)
                                {
                                    product.HotButton = importProduct.HotButton;
                                }

                                // Barcodes are stored as one comma-joined string: ["123","456"]
                                // becomes "123,456". A null or empty list becomes an empty string,
                                // so a product whose import has no barcodes has its stored
                                // barcodes cleared.
                                string barcodes = string.Empty;
                                if (importProduct.Barcodes != null && importProduct.Barcodes.Any())
                                {
                                    barcodes = string.Join(",", importProduct.Barcodes);
                                }

                                if (product.Barcodes != barcodes)
                                {
                                    product.Barcodes = barcodes;
                                }

                                if (product.Category != importProduct.Category)
                                {
                                    product.Category = importProduct.Category;
                                }
                            }
                        }
                        else
                        {
                            // No/Empty Products List was received, delete all Products
                            context.Products.RemoveRange(oldProducts);
                        }

                        // Saved before the event fires, so subscribers that reload from the
                        // database see the new data.
                        context.SaveChanges();

                        // Fire Product Update Event
                        this.ProductUpdate?.Invoke(this, EventArgs.Empty);
                        // Set after every non-null fetch, even when nothing changed.
                        this.LastProductUpdate = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from the client or from SaveChanges, is logged here; if it
                // happens before SaveChanges nothing is saved, and in either case no event fires.
                logger.Error(ex, "MiddlewareService - RunUpdateProducts: An unhandled error has occurred");
            }
        }

        /// <summary>
        /// Stages planogram changes rather than editing live slots. A slot whose product or par
        /// differs from the server, or whose slot number has no active record, gets a new inactive
        /// record with the server's values. An active slot the server no longer lists gets an
        /// inactive record with an empty ProductCode. Active records are only touched to refresh
        /// LastUpdated. A null or empty list does nothing, and all additions are saved together at
        /// the end.
        /// </summary>
        public void UpdatePlanograms()
        {
            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    List<PlanogramSlotDTO> importPlanogram = client.GetPlanograms(name);

                    // Active slots start here as candidates for clearing; each one matched by the
                    // import is removed from this list in the loop.
                    var localPlanogramSlots = context.PlanogramSlots.Where(x => x.Active).ToList();

                    if (importPlanogram != null && importPlanogram.Any())
                    {
                        logger.Info(string.Format("{0} - GetPlanogram - There are {1} planogram slots returned from Middleware", MiddlewareService.SERVICE_NAME, importPlanogram.Count));
                        foreach (var importPlanogramSlot in importPlanogram)
                        {
                            // These queries go to the database, so records added earlier in this
                            // loop and not yet saved are not found by them.
                            var activePlanogramSlot = context.PlanogramSlots.Where(p => p.SlotNum == importPlanogramSlot.SlotNum && p.Active).FirstOrDefault();
                            var inactivePlanogramSlot = context.PlanogramSlots.Where(p => p.SlotNum == importPlanogramSlot.SlotNum && !p.Active).FirstOrDefault();
                            // A slot whose product code has no local Product is skipped entirely
                            // and stays in localPlanogramSlots, so the cleanup after the loop
                            // stages it as empty.
                            var prod = context.Products.Where(p => p.Code == importPlanogramSlot.ProductCode).FirstOrDefault();

                            if (prod != null)
                            {
                                // No active slot: an inactive one is created only if none is
                                // pending. An existing inactive record is left as it is, even if
                                // its values differ from the import.
                                if (activePlanogramSlot == null)
                                {
                                    if (inactivePlanogramSlot == null)
                                    {
                                        //new planogram slot number - create record
                                        PlanogramSlot newPlanogramSlot = new PlanogramSlot
                                        {
                                            Active = false,
                                            Created = DateTime.UtcNow,
                                            LastUpdated = DateTime.UtcNow,
                                            SlotNum = importPlanogramSlot.SlotNum,
                                            Par = importPlanogramSlot.Par,
                                            FillDate = DateTime.UtcNow,
                                            ProductCode = prod.Code
                                        };
                                        context.PlanogramSlots.Add(newPlanogramSlot);
                                    }
                                }
                                else if (activePlanogramSlot.ProductCode != prod.Code || activePlanogramSlot.Par != importPlanogramSlot.Par)
                                {
                                    // Example: active slot 5 holds product A with par 8 and the
                                    // server sends B with par 8; an inactive slot 5 holding B is
                                    // added unless one is already pending.
                                    if (activePlanogramSlot.Active)
                                    {
                                        if (inactivePlanogramSlot == null)
                                        {
                                            PlanogramSlot newPlanogramSlot = new PlanogramSlot
                                            {
                                                Active = false,
                                                Created = DateTime.UtcNow,
                                                LastUpdated = DateTime.UtcNow,
                                                SlotNum = importPlanogramSlot.SlotNum,
                                                Par = importPlanogramSlot.Par,
                                                FillDate = DateTime.UtcNow,
                                                ProductCode = prod.Code
                                            };

                                            context.PlanogramSlots.Add(newPlanogramSlot);
                                        }
                                    }
                                }
                                else
                                {
                                    // Unchanged slot: only the timestamp moves, marking it as
                                    // confirmed by the server.
                                    activePlanogramSlot.LastUpdated = DateTime.UtcNow;
                                }

                                /* Remove Product Code from localPlanogramSlots list if the import list contains this ProductCode */
                                var updatedSlot = localPlanogramSlots.FirstOrDefault(x => x.SlotNum == importPlanogramSlot.SlotNum);
                                // Matching by slot number keeps a handled slot out of the cleanup
                                // below. When no active slot exists, updatedSlot is null and
                                // List.Remove returns false without changing the list.
                                localPlanogramSlots.Remove(updatedSlot);

                            }
                        }

                        /* Clear out any records in localPlanogramSlots that do not have a matching product in the import list */
                        foreach (var item in localPlanogramSlots)
                        {
                            // Skipped when an inactive record already waits for this slot, so
                            // repeated passes do not pile up empty records.
                            var inactive = context.PlanogramSlots.Where(x => x.Active == false && x.SlotNum == item.SlotNum).FirstOrDefault();
                            if (inactive == null)
                            {
                                PlanogramSlot newPlanogramSlot = new PlanogramSlot
                                {
                                    Active = false,
                                    Created = DateTime.UtcNow,
                                    LastUpdated = DateTime.UtcNow,
                                    SlotNum = item.SlotNum,
                                    Par = item.Par,
                                    FillDate = DateTime.UtcNow,
                                    ProductCode = string.Empty
                                };
                                context.PlanogramSlots.Add(newPlanogramSlot);
                            }
                        }

                        context.SaveChanges();
                    }

                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "MiddlewareService - RunUpdatePlanograms: An unhandled error has occurred");
            }
        }

        /// <summary>
        /// Reconciles local displayograms with the server, identifying each one by Days, StartTime
        /// and EndTime together. Matched ones get Default and their selections updated, new ones
        /// are added with their selections, and local ones the server did not send are removed.
        /// Selections are matched by Row and Position, and selections with a null ProductCode are
        /// ignored. A null or empty import changes nothing.
        /// </summary>
        public void UpdateDisplayograms()
        {
            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    // Get Displayograms
                    List<DisplayogramDTO> importDisplayograms = client.GetDisplayograms(name);

                    if (importDisplayograms != null && importDisplayograms.Any())
                    {
                        logger.Info(string.Format("There are {0} displayograms returned from Middleware", importDisplayograms.Count));

                        // Selections are loaded with each displayogram so they can be compared and
                        // removed without further queries.
                        List<Displayogram> localDisplayograms = context.Displayograms.Include("Selections").ToList();

                        logger.Info(string.Format("There are {0} displayograms returned from local database", localDisplayograms.Count));

                        foreach (var displayogram in importDisplayograms)
                        {
                            // A local row matches only when its Days value and both times equal
                            // the import's; changing any of the three makes the import a new
                            // displayogram and the old row an orphan.
                            var updateDisplayogram = localDisplayograms.Where(x => x.Days == displayogram.Days && x.StartTime == displayogram.StartTime && x.EndTime == displayogram.EndTime).FirstOrDefault();
                            if (updateDisplayogram == null)
                            {
                                updateDisplayogram = new Displayogram();

                                updateDisplayogram.Days = displayogram.Days;
                                updateDisplayogram.StartTime = displayogram.StartTime;
                                updateDisplayogram.EndTime = displayogram.EndTime;
                                updateDisplayogram.Default = displayogram.Default;
                                updateDisplayogram.Selections = new List<DisplayogramSelection>();

                                // Selections without a product code are dropped before copying.
                                displayogram.Selections.Where(x => x.ProductCode != null).ToList().ForEach(x => updateDisplayogram.Selections.Add(new DisplayogramSelection { Row = x.Row, Position = x.Position, ProductCode = x.ProductCode, AlternateName = x.AlternateName }));

                                context.Displayograms.Add(updateDisplayogram);
                            }
                            else
                            {
                                // Taking the match out of the list keeps it from being deleted as
                                // an orphan after the loop.
                                localDisplayograms.Remove(updateDisplayogram);

                                if (updateDisplayogram.Default != displayogram.Default)
                                {
                                    updateDisplayogram.Default = displayogram.Default;
                                }

                                // Copy of the current selections; each one matched by the import
                                // is taken out, and whatever remains is deleted below.
                                var orphanedSelections = updateDisplayogram.Selections.ToList();

                                foreach (var selection in displayogram.Selections.Where(x => x.ProductCode != null).ToList())
                                {
                                    // A selection at a new Row and Position is added; an existing
                                    // one at the same place gets its product code and alternate
                                    // name replaced.
                                    var updateSelection = orphanedSelections.Where(x => x.Row == selection.Row && x.Position == selection.Position).FirstOrDefault();
                                    if (updateSelection == null)
                                    {
                                        updateSelection = new DisplayogramSelection();

                                        updateSelection.Row = selection.Row;
                                        updateSelection.Position = selection.Position;
                                        updateSelection.ProductCode = selection.ProductCode;
                                        updateSelection.AlternateName = selection.AlternateName;

                                        updateDisplayogram.Selections.Add(updateSelection);
                                    }
                                    else
                                    {
                                        orphanedSelections.Remove(updateSelection);

                                        if (updateSelection.ProductCode != selection.ProductCode)
                                        {
                                            updateSelection.ProductCode = selection.ProductCode;
                                        }

                                        if (updateSelection.AlternateName != selection.AlternateName)
                                        {
                                            updateSelection.AlternateName = selection.AlternateName;
                                        }
                                    }
                                }

                                // Removed through DisplayogramSelections, so the rows are marked
                                // deleted rather than only detached from the displayogram.
                                if (orphanedSelections.Any())
                                {
                                    logger.Info(string.Format("There are {0} orphaned displayogram selections to be removed from database", orphanedSelections.Count));
                                    context.DisplayogramSelections.RemoveRange(orphanedSelections);
                                }
                            }
                        }

                        // Anything still in localDisplayograms was not matched by any import entry
                        // during this pass.
                        if (localDisplayograms.Any())
                        {
                            logger.Info(string.Format("There are {0} orphaned displayograms to be removed from database", localDisplayograms.Count));
                            context.Displayograms.RemoveRange(localDisplayograms);
                        }
                        context.SaveChanges();
                    }
                }
            }

            catch (Exception ex)
            {
                logger.Error(ex, "MiddlewareService - RunUpdatePlanograms: An unhandled error has occurred");
            }
        }

        /// <summary>
        /// Syncs product images keyed by ProductCode and ImageType. Local images the server no
        /// longer lists are deleted first, together with their data files. Each listed image whose
        /// server LastUpdated is newer is then downloaded into a new DataFile that replaces the old
        /// one, while an unchanged image only has its file's LastAccessed refreshed. Images of type
        /// Unknown are not imported, and a null or empty list changes nothing.
        /// </summary>
        private void UpdateProductImages()
        {
            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    // Get Product Images
                    List<ProductImageDTO> importImages = client.GetProductImages(name);

                    if (importImages != null && importImages.Any())
                    {
                        logger.Info(string.Format("{0} - GetProductImages - There are {1} ProductImages returned from Middleware", MiddlewareService.SERVICE_NAME, importImages.Count));

                        List<ProductImage> localImages = context.ProductImages.ToList();

                        // Remove Products that do not/no longer exist
                        var removeImages = localImages.Where(x => !importImages.Select(y => x.ProductCode == y.ProductCode && x.ImageType == y.ImageType).ToList().Contains(true)).ToList();

                        // Example: with local images for codes A and B of one type and an import
                        // listing only A of that type, B's image and its data file are deleted and
                        // saved before the download loop.
                        if (removeImages.Any())
                        {
                            context.DataFiles.RemoveRange(removeImages.Where(x => x.DataFile != null).Select(x => x.DataFile));
                            context.ProductImages.RemoveRange(removeImages);
                            context.SaveChanges();
                        }

                        foreach (var importImage in importImages)
                        {
                            // Ignore import for Unknown type of images
                            if (importImage.ImageType != ImageTypes.Unknown.ToString())
                            {
                                // Queried from the database rather than from localImages, so rows
                                // deleted and saved just above are not found.
                                var productImage = context.ProductImages.Where(p => p.ProductCode == importImage.ProductCode && p.ImageType == importImage.ImageType).FirstOrDefault();
                                // A new record starts at DateTime.MinValue, so any server
                                // timestamp is newer and the download below runs for it.
                                if (productImage == null)
                                {
                                    productImage = new ProductImage
                                    {
                                        ProductCode = importImage.ProductCode,
                                        ImageType = importImage.ImageType,
                                        MimeType = importImage.MimeType,
                                        LastUpdated = DateTime.MinValue,
                                    };
                                    context.ProductImages.Add(productImage);
                                }
                                // Looked up by the image's current DataFileId; a record without a
                                // linked file yields null.
                                var existingDataFile = context.DataFiles.Where(f => f.Id == productImage.DataFileId).FirstOrDefault();

                                // Check whether the data in the database is older than that on the Middleware server
                                if (productImage.LastUpdated < importImage.LastUpdated)
                                {
                                    if (productImage.MimeType != importImage.MimeType)
                                    {
                                        productImage.MimeType = importImage.MimeType;
                                    }

                                    // Each image is downloaded by its own call and saved at the
                                    // end of its iteration, so images already stored are kept if a
                                    // later iteration throws.
                                    var productDataFile = client.GetProductImage(name, importImage.ProductCode, importImage.ImageType);

                                    if (productDataFile != null)
                                    {
                                        // If an existing Data File has been found, remove it - since the file has been updated on the server
                                        if (existingDataFile != null)
                                        {
                                            context.DataFiles.Remove(existingDataFile);
                                            existingDataFile = null;
                                        }
                                        productImage.LastUpdated = importImage.LastUpdated;

                                        // Add new data file
                                        DataFile newDataFile = new DataFile()
                                        {
                                            Data = productDataFile.Data,
                                            Id = Guid.NewGuid().ToString(),
                                            LastAccessed = DateTime.Now,
                                            Created = DateTime.Now
                                        };
                                        // The new file gets a fresh GUID string as its Id, so the
                                        // image's DataFileId changes on every download.
                                        context.DataFiles.Add(newDataFile);
                                        // If the download fails the record keeps its old
                                        // LastUpdated and data file, so a later pass tries again.
                                        productImage.DataFileId = newDataFile.Id;
                                    }
                                    else
                                        logger.Warn(SERVICE_NAME + " Missing ProductDataFile on middleware server for Product Code " + productImage.ProductCode);
                                }
                                else
                                {
                                    // Refreshing LastAccessed on an unchanged image records that
                                    // its file is still in use.
                                    if (existingDataFile != null)
                                    {
                                        existingDataFile.LastAccessed = DateTime.Now;
                                    }
                                }
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "MiddlewareService - RunUpdateProductImages: An unhandled error has occurred");
            }
        }

        /// <summary>
        /// Marks a cash collection: every bill with neither a collection date nor a processed date
        /// gets one shared timestamp, which also becomes LastCollection. RunPostCollections later
        /// groups bills by that timestamp and posts each group as one collection. With no such
        /// bills nothing changes.
        /// </summary>
        public void PostCollection()
        {
            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    List<Bill> readyForCollection = context.Bills.Where(b => b.CollectionDate == null && b.ProcessedDate == null).ToList();

                    if (readyForCollection.Any())
                    {
                        this.LastCollection = DateTime.Now;

                        // Using one value for all bills keeps them in the same group when posted.
                        readyForCollection.ForEach(x => x.CollectionDate = this.LastCollection);

                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, SERVICE_NAME + " DoCollection - An unhandled error has occurred");
            }
        }

        /// <summary>
        /// Posts unprocessed sales with their items in batches of ten. Example: 23 unsent sales
        /// give passes i = 0, 1, 2 with 10, 10 and 3 sales. Each batch succeeds or fails on its
        /// own: a success stamps ProcessedDate and saves, while a failure leaves the batch for the
        /// next interval and later batches are still tried.
        /// </summary>
        public void RunSales(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                try
                {
                    using (EfDbContext context = new EfDbContext())
                    {

                        // SaleItems are loaded with the sales so the projection below does not
                        // query per sale.
                        List<Sale> unsentSales = context.Sales.Include("SaleItems").Where(s => s.ProcessedDate == null).ToList();
                        List<Sale> portionSales = new List<Sale>();

                        for (int i = 0; ((i * 10) < unsentSales.Count); i++)
                        {
                            portionSales = unsentSales.Skip(i * 10).Take(10).ToList();

                            if (portionSales.Any())
                            {
                                // Set before the post, so it records the last attempt rather than
                                // the last accepted batch.
                                this.LastSalePosted = DateTime.Now;

                                // new DateTimeOffset(DateTime) takes its offset from the value's
                                // Kind: local or unspecified times get the machine's local offset,
                                // and UTC times get zero.
                                var SaleDTOs = portionSales.Select(x => new SaleDTO
                                {
                                    TransactionDateOffset = new DateTimeOffset(x.TransactionDate),
                                    TransactionId = x.TransactionId,
                                    TieredPricing = x.TieredPricing,
                                    PaymentTypeId = (int)x.PaymentTypeId,
                                    GrandTotal = x.GrandTotal,
                                    BadgeNum = x.BadgeNum,
                                    SaleItems = x.SaleItems.Select(y => new SaleItemDTO
                                    {
                                        Deposit = y.Deposit,
                                        Discount = y.Discount,
                                        Fee = y.Fee,
                                        Price = y.Price,
                                        ProductCode = y.ProductCode,
                                        ProductName = y.ProductName,
                                        Quantity = y.Quantity,
                                        Tax1 = y.Tax1,
                                        TaxRate1 = y.TaxRate1,
                                        TaxID1 = y.TaxId1,
                                        Tax2 = y.Tax2,
                                        TaxRate2 = y.TaxRate2,
                                        TaxID2 = y.TaxId2,
                                        Tax3 = y.Tax3,
                                        TaxRate3 = y.TaxRate3,
                                        TaxID3 = y.TaxId3,
                                        Tax4 = y.Tax4,
                                        TaxRate4 = y.TaxRate4,
                                        TaxID4 = y.TaxId4,
                                        ScannedBarcode = y.ScannedBarcode
                                    }).ToList()
                                }).ToList();

                                // Post Sales
                                if (client.PostSales(name, SaleDTOs))
                                {
                                    //We sent the sales successfully, now lets update and save the sales
                                    portionSales.ForEach(x => x.ProcessedDate = DateTime.Now);
                                    // Saving right after each accepted batch means an exception in
                                    // a later batch does not cause this one to be sent again.
                                    context.SaveChanges();

                                    logger.Info(string.Format("MiddlewareService - Successfully Sent {0} Sales records up to Middleware", SaleDTOs.Count));
                                }
                                else
                                {
                                    logger.Warn(string.Format("MiddlewareService - Error encountered Sending {0} Sales records to Middleware", SaleDTOs.Count));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "MiddlewareService - RunSales: An unhandled exception has occured");
                }
                cts.Token.WaitHandle.WaitOne(interval);

            }
        }

        /// <summary>
        /// Same batching as RunSales, applied to unprocessed reloads: ten per post, each batch
        /// stamped only after the server accepts it. No timestamp property tracks reload posts.
        /// </summary>
        public void RunReloads(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                try
                {
                    using (EfDbContext context = new EfDbContext())
                    {

                        List<Reload> unsentReloads = context.Reloads.Where(s => s.ProcessedDate == null).ToList();
                        List<Reload> portionReloads = new List<Reload>();

                        for (int i = 0; ((i * 10) < unsentReloads.Count); i++)
                        {
                            portionReloads = unsentReloads.Skip(i * 10).Take(10).ToList();

                            if (portionReloads.Any())
                            {
                                // The transaction date becomes a DateTimeOffset the same way as
                                // for sales, and the payment type is sent as its integer value.
                                var reloadDTOs = portionReloads.Select(x => new ReloadDTO
                                {
                                    TransactionDateOffset = new DateTimeOffset(x.TransactionDate),
                                    TransactionId = x.TransactionId,
                                    ReloadAmount = x.ReloadAmount,
                                    PaymentTransactionId = x.PaymentTransactionId,
                                    PaymentTypeId = (int)x.PaymentTypeId
                                }).ToList();

                                // Post Reloads
                                if (client.PostReloads(name, reloadDTOs))
                                {
                                    //We sent the reloads successfully, now lets update and save the reloads
                                    portionReloads.ForEach(x => x.ProcessedDate = DateTime.Now);
                                    context.SaveChanges();

                                    logger.Info(string.Format("MiddlewareService - Successfully Sent {0} Reload records up to Middleware", reloadDTOs.Count));
                                }
                                else
                                {
                                    logger.Warn(string.Format("MiddlewareService - Error encountered Sending {0} Reload records to Middleware", reloadDTOs.Count));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "MiddlewareService - RunSales: An unhandled exception has occured");
                }
                cts.Token.WaitHandle.WaitOne(interval);

            }
        }

        /// <summary>
        /// Posts cash collections made by PostCollection. Bills that have a CollectionDate but no
        /// ProcessedDate are grouped by that date, each group becomes one collection, and within a
        /// group bills are counted per denomination. A group the server accepts has its bills
        /// stamped and saved; a rejected group stays for the next interval.
        /// </summary>
        public void RunPostCollections(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                try
                {
                    using (EfDbContext context = new EfDbContext())
                    {

                        IEnumerable<Bill> unsentCollections = context.Bills.Where(s => s.ProcessedDate == null && s.CollectionDate != null).ToList();
                        if (unsentCollections.Any())
                        {
                            // Example: three bills collected at the same moment with denominations
                            // 5, 5 and 20 give Denominations [{5, 2}, {20, 1}]. The TransactionId
                            // is the collection time in Unix seconds, so the same group keeps the
                            // same id on every retry.
                            foreach (var cashCollection in unsentCollections.GroupBy(p => p.CollectionDate).Select(Collections => new CollectionDTO
                            {
                                CollectionDateOffset = new DateTimeOffset(Collections.Key.Value),
                                TransactionId = new DateTimeOffset(Collections.Key.Value).ToUnixTimeSeconds().ToString(),
                                Denominations = Collections.GroupBy(denom => denom.Denomination).Select(denomGrp => new CollectionDenominationDTO
                                {
                                    Denomination = denomGrp.Key,
                                    Quantity = denomGrp.Count()
                                }).ToList()
                            }).ToList())
                            {
                                // Post Collection
                                if (client.PostCashCollection(name, cashCollection))
                                {
                                    // Only bills whose CollectionDate converts to this group's
                                    // offset are stamped, so other groups stay unsent if their own
                                    // post fails.
                                    this.LastCollectionPosted = DateTime.Now;

                                    // Update database collected bills with processed date
                                    unsentCollections.Where(x => new DateTimeOffset(x.CollectionDate.Value) == cashCollection.CollectionDateOffset).ToList().ForEach(x => x.ProcessedDate = DateTime.Now);
                                    context.SaveChanges();

                                    logger.Info("MiddlewareService - Successfully Sent Cash Collection record (ID: " + cashCollection.TransactionId + ") up to Middleware");
                                }
                                else
                                {
                                    logger.Error("MiddlewareService - Error encountered Sending Cash Collection record (ID: " + cashCollection.TransactionId + ") up to Middleware");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "MiddlewareService - An unhandled exception has occured while posting Cash Collections");
                }
                cts.Token.WaitHandle.WaitOne(interval);
            }
        }

        /// <summary>
        /// Runs two passes over unprocessed Message rows. The first sends Email, Customer, Vend,
        /// RECEIPTEMAIL and RECEIPTSMS messages through PostMessages; the second sends Event
        /// messages through PostEvents, with attachments loaded from DataFiles. Both send ten at a
        /// time and stamp ProcessedDate only for accepted batches. Message types outside these two
        /// groups are not picked up here.
        /// </summary>
        public void PostMessages()
        {
            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    List<MessageTypes> messageTypes = new List<MessageTypes>
                    {
                        MessageTypes.Email,
                        MessageTypes.Customer,
                        MessageTypes.Vend,
                        MessageTypes.RECEIPTEMAIL,
                        MessageTypes.RECEIPTSMS
                    };

                    // The stored integer type is cast to MessageTypes to test it against the list
                    // above.
                    List<Message> unsentMessages = context.Messages.Where(s => s.ProcessedDate == null && messageTypes.Contains((MessageTypes)s.MessageType)).ToList();
                    List<Message> portionMessages = new List<Message>();

                    for (int i = 0; ((i * 10) < unsentMessages.Count); i++)
                    {
                        portionMessages = unsentMessages.Skip(i * 10).Take(10).ToList();

                        if (portionMessages.Any())
                        {
                            logger.Info(string.Format("Posting {0} messages to the Middleware", portionMessages.Count));

                            List<MessageDTO> posts = new List<MessageDTO>();
                            foreach (var message in portionMessages)
                            {
                                MessageDTO msgPost = new MessageDTO()
                                {
                                    MessageType = message.MessageType,
                                    MessageTimeOffset = new DateTimeOffset(message.MessageTime),
                                    Recipient = message.Recipient,
                                    Subject = message.Subject,
                                    Body = message.Body
                                };

                                if (!string.IsNullOrEmpty(message.Sale))
                                {
                                    // Sale holds a SaleDTO serialized as JSON. A malformed value
                                    // throws and ends the whole call in the catch, so the
                                    // remaining batches wait for the next run.
                                    msgPost.Sale = JsonConvert.DeserializeObject<SaleDTO>(message.Sale);
                                }

                                posts.Add(msgPost);
                            }

                            if (client.PostMessages(name, posts))
                            {
                                portionMessages.ForEach(x => x.ProcessedDate = DateTime.Now);
                                context.SaveChanges();

                                logger.Info(string.Format("{0} - PostMessages - Successfully Sent {1} message records up to Middleware", MiddlewareService.SERVICE_NAME, portionMessages.Count));
                            }
                            else
                            {
                                logger.Error(string.Format("{0} - PostMessages - Error encountered Sending {1} message records up to Middleware", MiddlewareService.SERVICE_NAME, portionMessages.Count));
                            }
                        }
                    }

                    // Queried after the first pass has finished, so events are sent whether or not
                    // the other messages were accepted.
                    List<Message> unsentEvents = context.Messages.Where(s => s.ProcessedDate == null && s.MessageType == (int)MessageTypes.Event).ToList();

                    for (int i = 0; ((i * 10) < unsentEvents.Count); i++)
                    {
                        List<Message> messages = unsentEvents.Skip(i * 10).Take(10).ToList();

                        if (messages.Any())
                        {
                            logger.Info(string.Format("Posting {0} events to the Middleware", messages.Count));

                            List<EventDTO> posts = new List<EventDTO>();
                            foreach (var message in messages)
                            {
                                EventDTO eventPost = new EventDTO()
                                {
                                    EventTimeOffset = new DateTimeOffset(message.MessageTime),
                                    Subject = message.Subject,
                                    Body = message.Body
                                };

                                if (!string.IsNullOrEmpty(message.Sale))
                                {
                                    eventPost.Sale = JsonConvert.DeserializeObject<SaleDTO>(message.Sale);
                                }
                                if (!string.IsNullOrEmpty(message.Attachments))
                                {
                                    List<DataFileDTO> attachments = new List<DataFileDTO>();
                                    // Attachments holds comma-separated DataFile ids. A listed id
                                    // with no DataFile row is skipped.
                                    foreach (string dataFileGuid in message.Attachments.Split(','))
                                    {
                                        var dataFile = context.DataFiles.Where(y => y.Id == dataFileGuid).FirstOrDefault();
                                        if (dataFile == null)
                                        {
                                            logger.Warn(SERVICE_NAME + " - PostEvents - Missing attachment data file " + dataFileGuid);
                                            continue;
                                        }

                                        // Each attachment is sent with its stored bytes and a
                                        // fixed image/jpg type. Guid.Parse needs the DataFile id
                                        // in GUID form; any other id throws and ends the call in
                                        // the catch.
                                        attachments.Add(new DataFileDTO()
                                        {
                                            Data = dataFile.Data,
                                            DataFileGuid = Guid.Parse(dataFile.Id),
                                            MimeType = "image/jpg",
                                            Filename = dataFile.Id,
                                        });
                                    }
                                    eventPost.Attachments = attachments.ToArray();
                                }

                                posts.Add(eventPost);
                            }

                            if (client.PostEvents(name, posts))
                            {
                                messages.ForEach(x => x.ProcessedDate = DateTime.Now);
                                context.SaveChanges();

                                logger.Info(string.Format("{0} - PostEvents - Successfully Sent {1} message records up to Middleware", MiddlewareService.SERVICE_NAME, messages.Count));
                            }
                            else
                            {
                                logger.Error(string.Format("{0} - PostEvents - Error encountered Sending {1} message records up to Middleware", MiddlewareService.SERVICE_NAME, messages.Count));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Middleware Service - An unhandled exception has occured while posting Cash Collections");
            }
        }

        /// <summary>
        /// Calls PostMessages each interval; PostMessages catches its own exceptions, so one failed
        /// pass does not end this loop.
        /// </summary>
        public void RunPostMessages(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                PostMessages();
                cts.Token.WaitHandle.WaitOne(interval);
            }
        }

        /// <summary>
        /// A null result, whether from the client or from an exception caught in UpdateWeather,
        /// keeps the last good Weather.
        /// </summary>
        public void RunUpdateWeather(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                WeatherDTO tempWeather = UpdateWeather();

                if (tempWeather != null)
                {
                    this.Weather = tempWeather;
                }
                else
                {
                    logger.Error("MiddlewareService RunUpdateWeather - Null Weather Received");
                }

                cts.Token.WaitHandle.WaitOne(interval);
            }
        }

        /// <summary>
        /// Get Weather values from the middleware server
        /// </summary>
        /// <returns></returns>
        public WeatherDTO UpdateWeather()
        {
            // Returns whatever the client gives, or null if it throws. It does not assign Weather
            // itself, so each caller decides whether to keep the old value.
            WeatherDTO tempWeather = null;

            try
            {
                tempWeather = client.GetWeather(name);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled error has occurred");
            }
            return tempWeather;
        }

        /// <summary>
        /// Reconciles local advertisements with the server list by Id. Missing ones are removed,
        /// new ones added and changed fields copied. A changed DataFileGuid deletes the old data
        /// file and points the ad at the new id, whose file GetDataFiles fetches afterwards. A null
        /// list changes nothing; an empty one removes every advertisement.
        /// </summary>
        public void UpdateAdvertisements()
        {
            try
            {
                var importAds = client.GetAdvertisements(name);

                if (importAds != null)
                {
                    using (EfDbContext context = new EfDbContext())
                    {
                        var localAds = context.Advertisements.Select(p => p).ToList();

                        var removeAds = localAds.Where(x => !importAds.Select(y => y.Id).ToList().Contains(x.Id)).ToList();
                        if (removeAds.Any())
                        {
                            logger.Info(string.Format("Removing {0} Advertisements", removeAds.Count()));
                            // Also dropped from localAds, so the lookup in the loop only sees ads
                            // that remain.
                            removeAds.ForEach(x => localAds.Remove(x));
                            context.Advertisements.RemoveRange(removeAds);
                        }

                        foreach (var importAd in importAds)
                        {
                            var ad = localAds.Where(p => p.Id == importAd.Id).FirstOrDefault();

                            if (ad == null)
                            {
                                //Add local advertisement if it doesnt exist
                                ad = new DatabaseService.Advertisement { Id = importAd.Id };
                                context.Advertisements.Add(ad);
                            }

                            // PlacementType arrives as an integer and is stored as
                            // AdvertisementTypes by cast.
                            if ((int)ad.AdvertisementType != importAd.PlacementType)
                            {
                                ad.AdvertisementType = (AdvertisementTypes)importAd.PlacementType;
                            }
                            if (ad.Title != importAd.Title)
                            {
                                ad.Title = importAd.Title;
                            }
                            if (ad.Description != importAd.Description)
                            {
                                ad.Description = importAd.Description;
                            }
                            if (ad.StartDate != importAd.StartDate)
                            {
                                ad.StartDate = importAd.StartDate;
                            }
                            if (ad.EndDate != importAd.EndDate)
                            {
                                ad.EndDate = importAd.EndDate;
                            }
                            if (ad.ScreenSaver != importAd.ScreenSaver)
                            {
                                ad.ScreenSaver = importAd.ScreenSaver;
                            }
                            if (ad.HomeScreen != importAd.HomeScreen)
                            {
                                ad.HomeScreen = importAd.HomeScreen;
                            }
                            if (ad.FullScreen != importAd.FullScreen)
                            {
                                ad.FullScreen = importAd.FullScreen;
                            }
                            if (ad.ShowTitle != importAd.ShowTitle)
                            {
                                ad.ShowTitle = importAd.ShowTitle;
                            }
                            // A new ad starts without a DataFileGuid, so this branch runs for it
                            // and records the server's id.
                            if (ad.DataFileGuid != importAd.DataFileGuid.ToString())
                            {
                                // Remove advertisement data file
                                var existingDataFile = context.DataFiles.Where(x => x.Id == ad.DataFileGuid).FirstOrDefault();
                                if (existingDataFile != null)
                                {
                                    // The old file is deleted before the new one is downloaded, so
                                    // until GetDataFiles fetches it the ad may point at an id with
                                    // no local file.
                                    context.DataFiles.Remove(existingDataFile);
                                }

                                ad.DataFileGuid = importAd.DataFileGuid.ToString();
                            }
                            if (ad.LastUpdatedUtc != importAd.LastUpdated)
                            {
                                ad.LastUpdatedUtc = importAd.LastUpdated;
                            }

                            if (ad.ProductId != importAd.ProductId)
                            {
                                ad.ProductId = importAd.ProductId;
                            }
                        }

                        context.SaveChanges();

                        // Fire Advertisement Update Event
                        this.AdvertisementUpdate?.Invoke(this, EventArgs.Empty);

                        logger.Info(string.Format("MiddlewareService UpdateAdvertisements - Saved {0} Advertisements to the Database", importAds.Count()));

                        // Send Advertisement list to get data files - we need to do this after we commit to the database because the GetFile function needs to be able to read the advertisement records stored in the database
                        if (importAds.Any())
                        {
                            // Every imported id is passed; GetDataFiles skips those already
                            // stored.
                            GetDataFiles(importAds.Select(x => x.DataFileGuid.ToString()).ToList());
                        }
                    }
                }
                else
                {
                    logger.Error("MiddlewareService UpdateAdvertisements - Null Advertisement List Received");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "MiddlewareService UpdateAdvertisements - An unhandled Exception has occurred");
            }
        }

        public void RunUpdateUpdateAdvertisements(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                UpdateAdvertisements();
                cts.Token.WaitHandle.WaitOne(interval);
            }
        }

        /// <summary>
        /// Syncs badges by BadgeNum each interval, copying VendLimit. An empty list removes all
        /// badges. A null list makes Any throw; the catch logs it and the badges stay as they were.
        /// </summary>
        public void RunUpdateBadges(TimeSpan interval)
        {
            while (cts.IsCancellationRequested == false)
            {
                try
                {
                    var importedBadges = client.GetBadges(name);

                    using (EfDbContext context = new EfDbContext())
                    {
                        if (importedBadges.Any())
                        {
                            var localBadges = context.Badges.Select(p => p).ToList();

                            //Remove orphaned badges (ie badges that are not included on middleware terminal detail record)
                            var removeBadges = localBadges.Where(x => !importedBadges.Select(b => b.BadgeNum).Contains(x.BadgeNum)).ToList();
                            // Example: local badges 1, 2, 3 and an import of 2, 4 remove 1 and 3,
                            // update 2 and add 4.
                            if (removeBadges.Any())
                            {
                                logger.Info(string.Format("Removing {0} Badges that were absent/orphaned", removeBadges.Count()));
                                removeBadges.ForEach(x => localBadges.Remove(x));
                                context.Badges.RemoveRange(removeBadges);
                            }

                            foreach (var importedBadge in importedBadges)
                            {
                                var localBadge = localBadges.Where(b => b.BadgeNum == importedBadge.BadgeNum).FirstOrDefault();
                                if (localBadge == null)
                                {
                                    localBadge = new Badge { BadgeNum = importedBadge.BadgeNum };
                                    context.Badges.Add(localBadge);
                                }

                                // Update VendLimit
                                if (localBadge.VendLimit != importedBadge.VendLimit)
                                {
                                    localBadge.VendLimit = importedBadge.VendLimit;
                                }
                            }
                        }
                        else
                        {
                            // RemoveRange over the DbSet loads every badge and marks it deleted;
                            // the rows are deleted at the SaveChanges below.
                            context.Badges.RemoveRange(context.Badges);
                            logger.Warn("MiddlewareService RunUpdateBadges - Empty Badge List Received");
                        }


                        // The logged count is the imported count, written before the save, which
                        // can still fail.
                        logger.Info(string.Format("MiddlewareService UpdateBadges - Saved {0} Badge records to the Database", importedBadges.Count()));
                        context.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "An exception was thrown while attempting to update badges");
                }
                cts.Token.WaitHandle.WaitOne(interval);
            }
        }

        /// <summary>
        /// Downloads the data files named by the given ids that are not yet stored and adds each
        /// one to DataFiles. A null or empty list does nothing. A file the client returns as null
        /// is skipped and is requested again on the next call with that id.
        /// </summary>
        public void GetDataFiles(List<string> dataFileGuids)
        {
            if (dataFileGuids != null && dataFileGuids.Any())
            {
                // The join below starts from the in-memory list, so it runs as LINQ to Objects
                // over context.DataFiles instead of as a single database query; ids with no
                // matching row are kept for download.
                using (EfDbContext context = new EfDbContext())
                {
                    // Find any data files that are not already in the database - we only want to download the files we don't already have
                    var downloadDataFiles = (from guid in dataFileGuids
                                             join file in context.DataFiles on guid equals file.Id into files
                                             from file in files.DefaultIfEmpty()
                                             where file == null
                                             select guid).ToList();

                    // Get data files
                    foreach (var dataFileGuid in downloadDataFiles)
                    {
                        // Each file is saved on its own, so earlier downloads stay stored if a
                        // later one fails. The stored Id is the returned DataFileGuid in its
                        // default lowercase hyphenated form, the same form UpdateAdvertisements
                        // writes into ad records.
                        DataFileDTO dataFile = client.GetFile(name, dataFileGuid);

                        if (dataFile != null)
                        {
                            logger.Info("MiddlewareService GetDataFiles - Downloaded " + dataFile.DataFileGuid.ToString() + " (" + dataFile.Data.Length.ToString() + " bytes)");
                            context.DataFiles.Add(new DataFile { Id = dataFile.DataFileGuid.ToString(), Data = dataFile.Data, Created = DateTime.Now, LastAccessed = DateTime.Now });
                            context.SaveChanges();
                        }
                    }
                }
            }
        }
    }
}
