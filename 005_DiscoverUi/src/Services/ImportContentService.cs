/*
 * Watches Windows volume arrival and removal through WMI. When an inserted drive holds a
 * "USBPackage_*.zip" archive with at least one .json entry, it marks content as available, raises
 * ContentChangeEvent and imports the archive at once. Arrival and removal share ContentAvailable,
 * contentDrive and contentFile: arrival sets them, and removal clears them only when the removed
 * drive matches the remembered one. Start must run before Stop, because Stop detaches and disposes
 * the watchers that Start creates. Import extracts to a temp folder and passes products, then
 * planogram, product images and advertisements to extension importers, and the last three run only
 * when products.json exists.
 */
using Discover.Ui.Extensions;
using MiddlewareService;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;

namespace Discover.Ui.Services
{
    internal class ImportContentService : iImportContentService, iService
    {
        private const string SERVICE_NAME = "Import Content Service";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Drive name, as reported by the event's DriveName property, of the volume whose package
        /// was accepted; removal events are compared against it, and it is reset to empty when that
        /// drive goes.
        /// </summary>
        private string contentDrive;
        private string contentFile;

        /// <summary>
        /// Set true when an inserted package passes validation, and false when the drive it came
        /// from is removed.
        /// </summary>
        public bool ContentAvailable { get; set; }

        public event EventHandler ContentChangeEvent;

        public ImportContentService()
        {
        }

        private ManagementEventWatcher volumeArrival;
        private ManagementEventWatcher volumeRemoval;

        /// <summary>
        /// Watches USB volumes coming (EventType 2) and going (EventType 3).
        /// </summary>
        public void Start()
        {
            // Each watcher filters on a single EventType and has its own handler, and it starts
            // listening as soon as it is created.
            volumeArrival = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2"));
            volumeArrival.EventArrived += volumeArrival_VolumeArrival;
            volumeArrival.Start();
            volumeRemoval = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 3"));
            volumeRemoval.EventArrived += volumeRemoval_VolumeRemoval;
            volumeRemoval.Start();
        }

        /// <summary>
        /// Relies on Start having run, since both watchers are created only there.
        /// </summary>
        public void Stop()
        {
            volumeArrival.EventArrived -= volumeArrival_VolumeArrival;
            volumeArrival.Stop();
            volumeArrival.Dispose();
            volumeRemoval.EventArrived -= volumeRemoval_VolumeRemoval;
            volumeRemoval.Stop();
            volumeRemoval.Dispose();
        }

        private void volumeArrival_VolumeArrival(object sender, EventArrivedEventArgs eventArrived)
        {
            try
            {
                var volumeChange = eventArrived.NewEvent;
                var driveName = volumeChange.Properties["DriveName"].Value.ToString();
                // Searches only the top level of the drive root, not its subfolders.
                var packageFiles = Directory.GetFiles(driveName, "USBPackage_*.zip");
                string file = string.Empty;
                if (packageFiles.Count() > 1)
                {
                    logger.Info($"{SERVICE_NAME} - Multiple potential content sources detected on inserted drive - sorting by name");
                    // Names are compared as text, so given USBPackage_2.zip and USBPackage_10.zip
                    // the first wins, because '2' sorts after '1'.
                    file = packageFiles.OrderByDescending(x => x).FirstOrDefault();
                }
                else if (packageFiles.Count() == 1)
                {
                    logger.Info($"{SERVICE_NAME} - Content source detected - validating");
                    file = packageFiles[0];
                }
                else
                {
                    logger.Warn($"{SERVICE_NAME} - Inserted drive does not contain content, ignoring");
                }

                // file stays empty only when the drive held no matching package.
                if (!string.IsNullOrEmpty(file))
                {
                    logger.Info($"{SERVICE_NAME} - validating {file}");
                    using (var archive = ZipFile.OpenRead(file))
                    {
                        // Validation only checks that some entry name ends in .json, ignoring case
                        // and including entries in subfolders; no JSON is read here.
                        if (archive.Entries.Where(x => x.FullName.EndsWith(".json", StringComparison.OrdinalIgnoreCase)).Any())
                        {
                            logger.Info($"{SERVICE_NAME} - valid json data detected marking content as available for import");
                            this.ContentAvailable = true;
                            // Handlers run before contentDrive and contentFile are stored below.
                            this.ContentChangeEvent?.Invoke(this, null);
                            this.contentDrive = driveName;
                            this.contentFile = file;
                            // Must follow the contentFile assignment, because ImportContent reads
                            // that field to find the archive.
                            this.ImportContent();
                        }
                        else
                        {
                            logger.Error($"{SERVICE_NAME} - no valid json data detected in archive - cannot be marked for import");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, $"{SERVICE_NAME} An unhandled exception has occurred while receiving a volume change arrival event");
            }
        }

        private void volumeRemoval_VolumeRemoval(object sender, EventArrivedEventArgs eventArrived)
        {
            try
            {
                // While nothing is marked available, every removal, even of an unrelated drive,
                // only logs this warning.
                if(this.ContentAvailable)
                {
                    var volumeChange = eventArrived.NewEvent;
                    var driveName = volumeChange.Properties["DriveName"].Value.ToString();
                    // An exact string match, so only removal of the drive the package came from
                    // clears the state.
                    if (driveName == this.contentDrive)
                    {
                        logger.Info($"{SERVICE_NAME} - available content removed");
                        this.ContentAvailable = false;
                        this.ContentChangeEvent?.Invoke(this, null);
                        // The chained assignment sets both fields to empty.
                        this.contentDrive = this.contentFile = string.Empty;
                    }
                }
                else
                {
                    logger.Warn($"{SERVICE_NAME} - removed device did not contain available content");
                }   
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"{SERVICE_NAME} An unhandled exception has occurred while receiving a volume change removal event");
            }
        }

        /// <summary>
        /// imports the content from the dvice
        /// </summary>
        private void ImportContent()
        {
            try
            {
                //prep
                var extractPath = Path.GetTempPath() + "\\extract";
                // Deletes the previous extraction recursively so that its files don't mix in, and
                // so that extraction doesn't hit files that already exist.
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }

                // The drive may have been removed since the arrival event, and then nothing is
                // imported.
                if(File.Exists(contentFile))
                {
                    //extract archive
                    ZipFile.ExtractToDirectory(contentFile, extractPath);
                    // Only top-level extracted files are listed, so the JSON files are expected at
                    // the archive root.
                    var extractedFiles = Directory.GetFiles(extractPath);

                    //products
                    if (extractedFiles.Where(x => x.EndsWith("products.json")).Any())
                    {
                        // The products list is kept because the image step below maps image
                        // product ids to product codes.
                        var products = JsonConvert.DeserializeObject<List<ProductDTO>>(File.ReadAllText(extractPath + "\\products.json"));
                        ProductExtension.ImportProducts(products);
                        //planogram
                        if (extractedFiles.Where(x => x.EndsWith("planogram.json")).Any())
                        {
                            var planogram = JsonConvert.DeserializeObject<List<PlanogramSlotDTO>>(File.ReadAllText(extractPath + "\\planogram.json"));
                            PlanogramExtension.ImportPlanogram(planogram);
                        }
                        //product images
                        if (extractedFiles.Where(x => x.EndsWith("productimages.json")).Any())
                        {
                            var productImages = JsonConvert.DeserializeObject<List<ProductImageDTO>>(File.ReadAllText(extractPath + "\\productimages.json"));
                            // Each image gets the Code of the product whose Id equals its
                            // ProductId, or null if none matches. For example, an image with
                            // ProductId 7 and a product {Id 7, Code "A1"} gives "A1".
                            productImages.ForEach(x => x.ProductCode = products.Where(y => y.Id == x.ProductId).Select(y => y.Code).FirstOrDefault());
                            // The importer receives the extracted file paths along with the image
                            // list.
                            productImages.ImportProductImages(extractedFiles);
                        }
                        //promotions
                        if (extractedFiles.Where(x => x.EndsWith("advertisements.json")).Any())
                        {
                            var promos = JsonConvert.DeserializeObject<List<AdvertisementDTO>>(File.ReadAllText(extractPath + "\\advertisements.json"));
                            promos.ImportPromotions();
                            // After the promotions are imported, each promotion reported as
                            // lacking a data file gets the first extracted file whose path
                            // contains its id as text. If none matches, it is skipped.
                            foreach (var missingPromoId in AdvertisementExtension.PromosMissingDataFiles(promos))
                            {
                                var dataFile = extractedFiles.Where(x => x.Contains(missingPromoId.ToString())).FirstOrDefault();
                                if (!string.IsNullOrEmpty(dataFile))
                                {
                                    AdvertisementExtension.ImportDataFile(missingPromoId, File.ReadAllBytes(dataFile));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the import here, and later steps, such as promotions after a
                // failed image import, don't run.
                logger.Error(ex, $"{SERVICE_NAME} An uhandled exception has occurred while importing content archive from drive");
            }
        }
    }
}
