/*
 * Reads and writes the vending machine planogram, which is stored as PlanogramSlot rows: Active
 * rows form the live layout, and inactive rows hold pending changes for the same slot numbers.
 * ImportPlanogram stages incoming slots as inactive rows. GetPendingSelections pairs active and
 * pending rows by slot number and builds SelectionViewModel objects with product, price and
 * thumbnail for a side-by-side view. SavePlanogramChanges copies pending values onto active rows
 * and then deletes the inactive rows. Each public method opens its own EfDbContext, logs
 * exceptions through NLog and swallows them, returning null, false or an empty or partial list
 * instead. GetRow and GetRows group slots into rows by dividing the slot number by ten.
 */
using DatabaseService;
using LanguageService;
using MiddlewareService;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Discover.Ui.ViewModel;

namespace Discover.Ui.Extensions
{
    /// <summary>
    /// Stateless helpers over the PlanogramSlots, Products and ProductImages sets; the logger is
    /// the only static member.
    /// </summary>
    public static class PlanogramExtension
    {
        /// <summary>
        /// Shared by every method here to record exceptions that are caught and not rethrown.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the set of current selections for the vending machine planogram.
        /// </summary>
        /// <returns>A list of current selections for the vending machine planogram.</returns>
        public static List<PlanogramSlot> GetCurrentPlanogram() {
            // Stays null if the query throws, so callers must handle null as well as an empty
            // list.
            List<PlanogramSlot> planogramSlots = null;
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    // The context is disposed when the block ends, so the list is materialized
                    // inside it with ToList.
                    planogramSlots = dbContext.PlanogramSlots.Where(p => p.Active).ToList();
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return planogramSlots;
        }

        /// <summary>
        /// Gets the set of pending selections that have not yet been accepted for the vending machine planogram.
        /// </summary>
        /// <returns>A list of pending selections for the vending machine planogram.</returns>
        public static List<PlanogramSlot> GetPendingPlanogram()
        {
            // As in GetCurrentPlanogram, a failure yields null rather than an empty list.
            List<PlanogramSlot> planogramSlots = null;
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    // Inactive rows are the staged changes written by ImportPlanogram and not yet
                    // applied by SavePlanogramChanges.
                    planogramSlots = dbContext.PlanogramSlots.Where(p => !p.Active).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return planogramSlots;
        }

        /// <summary>
        /// Gets a set of planogram slots that have in-progress pending changes to be made.
        /// </summary>
        /// <param name="languageService">The system's current language service for displaying localized strings.</param>
        /// <returns>A list of selections with pending changes to be made.</returns>
        public static List<SelectionViewModel> GetPendingSelections(iLanguageService languageService)
        {
            // Returned empty when there are no slots at all; the catch block returns null instead.
            List<SelectionViewModel> pendingSelections = new List<SelectionViewModel>();
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    // Both sides are loaded into memory first, so the joins below run as LINQ to
                    // Objects rather than as SQL.
                    List<PlanogramSlot> currentActivePlanogramSlots = dbContext.PlanogramSlots.Where(x => x.Active).ToList();
                    List<PlanogramSlot> currentPendingPlanogramSlots = dbContext.PlanogramSlots.Where(x => !x.Active).ToList();

                    // A group join followed by DefaultIfEmpty is a left outer join: every active
                    // slot appears, with result null when no pending row shares its slot number.
                    // Example: active slots 10 and 11 with pending slots 11 and 12 give the pairs
                    // (10, null) and (11, pending 11). A slot with two pending rows yields two
                    // pairs.
                    List<SelectionViewModel> pendingPlanogramSlots = (from x in currentActivePlanogramSlots
                                                                      join y in currentPendingPlanogramSlots
                                                                        on x.SlotNum equals y.SlotNum into t
                                                                      from result in t.DefaultIfEmpty()
                                                                      select new
                                                                      {
                                                                          // The anonymous wrappers only carry the pair through
                                                                          // orderby; the second wrapper adds nothing but
                                                                          // another level of access through j.r.
                                                                          x,
                                                                          result
                                                                      } into r
                                                                      orderby r.x.SlotNum
                                                                      select new
                                                                      {
                                                                          r
                                                                      } into j
                                                                      select new SelectionViewModel(languageService)
                                                                      {
                                                                          CurrentSelection = j.r.x,
                                                                          PendingSelection = j.r.result
                                                                      }).ToList();

                    // The mirror join picks up pending rows for slots that have no active row.
                    // With the example above it yields (null, pending 12). The Where after ToList
                    // drops pairs that already matched an active slot, so pending 11 is not listed
                    // twice.
                    pendingPlanogramSlots.AddRange((from x in currentPendingPlanogramSlots
                                                    join y in currentActivePlanogramSlots
                                                       on x.SlotNum equals y.SlotNum into t
                                                    from result in t.DefaultIfEmpty()
                                                    select new
                                                    {
                                                        x,
                                                        result
                                                    }
                                           into r
                                                    orderby r.x.SlotNum
                                                    select new
                                                    {
                                                        r
                                                    }
                                           into j
                                                    select new SelectionViewModel(languageService)
                                                    {
                                                        // Roles are swapped here: the joined active row, if
                                                        // any, is the current side and the pending row is
                                                        // the pending side.
                                                        CurrentSelection = j.r.result,
                                                        PendingSelection = j.r.x
                                                    }).ToList().Where(x => x.CurrentSelection == null));

                    // The appended pending-only slots come after all active slots, so a pending
                    // slot 5 would be listed after active slot 40.
                    if (pendingPlanogramSlots.Any())
                    {
                        // The same context is passed in so CreateCompare's product lookups run
                        // before the using block disposes it.
                        var selectionSlots = pendingPlanogramSlots.Select(item => item.CreateCompare(dbContext, languageService)).ToList();
                        pendingSelections.AddRange(selectionSlots);
                    }

                    return pendingSelections;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside CreateCompare, discards the partially built
                // list.
                logger.Error(ex, "An exception was thrown while attempting to get pending POG selections");
                return null;
            }
        }

        /// <summary>
        /// Creates a new comparison object for viewing a diff of changes on the planogram.
        /// </summary>
        /// <param name="item">The slot with a pending change to be made.</param>
        /// <param name="dbContext">A DB context for loading additional data.</param>
        /// <param name="languageService">The language service for localized strings.</param>
        static SelectionViewModel CreateCompare(this SelectionViewModel item, EfDbContext dbContext, iLanguageService languageService)
        {
            // Builds a display model for one current/pending pair. It returns null only when the
            // item itself is null.
            if (item != null)
            {
                // When both sides exist they share a slot number because they were joined on it,
                // so either side can supply it.
                var slotId = item.CurrentSelection == null ? item.PendingSelection.SlotNum : item.CurrentSelection.SlotNum;
                // Each thumbnail lookup opens its own context through GetSelectionImage, so
                // loading one pair can mean several separate database round trips.
                ProductImage currentSelectionImage = item.CurrentSelection?.GetSelectionImage(ImageTypes.ProductThumb.ToString());
                ProductImage pendingSelectionImage = item.PendingSelection?.GetSelectionImage(ImageTypes.ProductThumb.ToString());
                // A null ProductCode skips the query. A code with no matching product also leaves
                // the product null.
                Product currentSelectionProduct = item.CurrentSelection?.ProductCode == null ? null : dbContext.Products.Where(x => x.Code == item.CurrentSelection.ProductCode).FirstOrDefault();
                Product pendingSelectionProduct = item.PendingSelection?.ProductCode == null ? null : dbContext.Products.Where(x => x.Code == item.PendingSelection.ProductCode).FirstOrDefault();

                // Image bytes come from the DataFile that GetSelectionImage loaded eagerly; a
                // failed decode gives a null source.
                ImageSource currentImageSource = currentSelectionImage != null ? currentSelectionImage.GetProductImageSource(currentSelectionImage.DataFile.Data) : null;
                ImageSource pendingImageSource = pendingSelectionImage != null ? pendingSelectionImage.GetProductImageSource(pendingSelectionImage.DataFile.Data) : null;
                // A missing product is shown with a price of 0 rather than leaving the label
                // blank.
                decimal currentPrice = currentSelectionProduct == null ? 0M : currentSelectionProduct.Price;
                decimal pendingPrice = pendingSelectionProduct == null ? 0M : pendingSelectionProduct.Price;

                // Both ID labels use the same slot number. Each side's name is shown only when
                // that side exists but has no thumbnail, and its image is shown only when a
                // thumbnail was decoded.
                SelectionViewModel spm = new SelectionViewModel(languageService)
                {
                    CurrentSelection = item.CurrentSelection,
                    CurrentSelectionID = string.Format(languageService.GetValueToUpper("POG_SELECTION_LABEL"), slotId),
                    CurrentSelectionPrice = string.Format(languageService.GetValueToUpper("POG_PRICE_LABEL"), currentPrice),
                    CurrentProduct = currentSelectionProduct,
                    CurrentProductImage = currentImageSource,
                    CurrentImageAvailable = currentImageSource == null ? Visibility.Collapsed : Visibility.Visible,
                    DisplayCurrentProductName = currentImageSource == null && item.CurrentSelection != null ? Visibility.Visible : Visibility.Collapsed,
                    PendingSelection = item.PendingSelection,
                    PendingSelectionID = string.Format(languageService.GetValueToUpper("POG_SELECTION_LABEL"), slotId),
                    PendingSelectionPrice = string.Format(languageService.GetValueToUpper("POG_PRICE_LABEL"), pendingPrice),
                    PendingProduct = pendingSelectionProduct,
                    PendingProductImage = pendingImageSource,
                    PendingImageAvailable = pendingImageSource == null ? Visibility.Collapsed : Visibility.Visible,
                    DisplayPendingProductName = pendingImageSource == null && item.PendingSelection != null ? Visibility.Visible : Visibility.Collapsed
                };

                // A slot with no pending side has nothing to change, so it is marked accepted from
                // the start.
                if (item.PendingSelection == null)
                    spm.Accepted = true;

                return spm;
            }
            return null;
        }

        /// <summary>
        /// Applies each pair's pending values and then clears every staged row. The loop does not
        /// read the Accepted flag, so every item in the list is applied.
        /// </summary>
        public static void SavePlanogramChanges(this List<SelectionViewModel> modifiedSelections)
        {
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    foreach (var item in modifiedSelections)
                    {
                        // Slots are matched by slot number among the active rows. If no row is
                        // found but a pending selection exists, a new active row is created
                        // instead.
                        PlanogramSlot planogramSlot = item.CurrentSelection == null ? null : dbContext.PlanogramSlots.FirstOrDefault(x => x.SlotNum == item.CurrentSelection.SlotNum && x.Active);
                        // An existing active row is kept and updated in place, so its Created date
                        // and identity survive the change.
                        if (planogramSlot != null)
                        {
                            planogramSlot.Active = true;
                            planogramSlot.LastUpdated = DateTime.UtcNow;
                            // Without a pending side, only LastUpdated changes; the product and
                            // par stay as they are.
                            if (item.PendingSelection != null)
                            {
                                planogramSlot.ProductCode = item.PendingSelection.ProductCode;
                                planogramSlot.Par = item.PendingSelection.Par;
                                // FillDate is reset only when a pending value replaces the slot's
                                // contents.
                                planogramSlot.FillDate = DateTime.UtcNow;
                            }
                        }
                        else if (item.PendingSelection != null)
                        {
                            // A new active row is built from the pending values because the slot
                            // had no active row to update.
                            dbContext.PlanogramSlots.Add(new PlanogramSlot
                            {
                                Active = true,
                                Created = DateTime.UtcNow,
                                LastUpdated = DateTime.UtcNow,
                                ProductCode = item.PendingSelection.ProductCode,
                                SlotNum = item.PendingSelection.SlotNum,
                                Par = item.PendingSelection.Par,
                                FillDate = DateTime.UtcNow
                            });
                        }
                    }
                    // Saving here puts the newly added active rows into the database, so the
                    // queries below, which read from the database, can find them.
                    dbContext.SaveChanges();
                    List<PlanogramSlot> planogramSlots = new List<PlanogramSlot>();
                    // This list holds every inactive row in the table, not only those that were in
                    // modifiedSelections.
                    List<PlanogramSlot> inactivePlanogramSlots = dbContext.PlanogramSlots.Where(x => !x.Active).Select(x => x).ToList();
                    // A pending row with an empty product code marks its slot as cleared, so the
                    // active row for that slot is queued for deletion too. This includes an active
                    // row created just above from that same empty pending value.
                    foreach (var slot in inactivePlanogramSlots.Where(x => string.IsNullOrEmpty(x.ProductCode)))
                    {
                        PlanogramSlot modifiedSlot = dbContext.PlanogramSlots.FirstOrDefault(x => x.SlotNum == slot.SlotNum && x.Active);
                        if (modifiedSlot != null)
                            planogramSlots.Add(modifiedSlot);
                    }
                    // Removing all staged rows here leaves no pending changes once the second save
                    // succeeds.
                    if (inactivePlanogramSlots.Any())
                        dbContext.PlanogramSlots.RemoveRange(inactivePlanogramSlots);
                    if (planogramSlots.Any())
                        dbContext.PlanogramSlots.RemoveRange(planogramSlots);

                    // This second save is a separate call from the first, so the updates from the
                    // first save are already stored if it throws.
                    dbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was thrown while attempting to update planogram slots");
            }
        }

        /// <summary>
        /// Returns the first image of the given type for the slot's product, or null for a null
        /// slot, no match or a query error.
        /// </summary>
        private static ProductImage GetSelectionImage(this PlanogramSlot selection, string imageType)
        {
            if (selection != null)
            {
                try
                {
                    using (EfDbContext dbContext = new EfDbContext())
                    {
                        // DataFile is included eagerly because this context is disposed before the
                        // caller reads DataFile.Data.
                        return dbContext.ProductImages.Include("DataFile").FirstOrDefault(x => x.ImageType == imageType && x.ProductCode == selection.ProductCode);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An exception was thrown while attempting to load the product image for product code: {selection.ProductCode}");
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The productImage argument is used only for the null check and the log message; the
        /// pixels come from the bytes argument.
        /// </summary>
        private static ImageSource GetProductImageSource(this ProductImage productImage, byte[] bytes)
        {
            if (productImage != null)
            {
                try
                {
                    // The stream can be disposed on return because CacheOption OnLoad makes
                    // EndInit read all the bytes first.
                    using (MemoryStream memoryStream = new MemoryStream(bytes))
                    {
                        BitmapImage thumbnailImage = new BitmapImage();
                        thumbnailImage.BeginInit();
                        thumbnailImage.StreamSource = memoryStream;
                        thumbnailImage.CacheOption = BitmapCacheOption.OnLoad;
                        // IgnoreColorProfile skips any embedded color profile while decoding.
                        thumbnailImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        thumbnailImage.EndInit();
                        // Freezing makes the bitmap read-only so it can be used on threads other
                        // than the one that created it.
                        thumbnailImage.Freeze();

                        return thumbnailImage;
                    }
                }
                catch (Exception ex)
                {
                    // Undecodable bytes are logged and give null, which the callers show as a
                    // collapsed image.
                    logger.Error(ex, $"An exception was thrown while attempting to load the thumbnail image for Product Code: {productImage.ProductCode}");
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds display models for the given slots, which have only a current side. A null list
        /// throws inside the try, so the method returns an empty list; an error partway through
        /// returns the items built so far.
        /// </summary>
        public static List<SelectionViewModel> GetSelections(List<PlanogramSlot> planogramSlots, iLanguageService languageService)
        {
            List<SelectionViewModel> loadedSelections = new List<SelectionViewModel>();
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    if (planogramSlots.Any())
                    {
                        // Sorting by row and then slot number lists slots row by row. For example,
                        // slots 25, 3, 12 and 10 fall in rows 2, 0, 1 and 1 and come out as 3, 10,
                        // 12, 25.
                        foreach (PlanogramSlot s in planogramSlots.OrderBy(x => GetRow(x.SlotNum)).ThenBy(x => x.SlotNum))
                        {
                            // Find selection product.
                            Product foundProduct = GetProductFromCode(s.ProductCode);

                            // Unlike CreateCompare, this path loads the image from the product
                            // code alone. The product name is shown whenever no thumbnail was
                            // loaded.
                            ImageSource imageSource = s.ProductCode.GetProductImage(ImageTypes.ProductThumb.ToString()).GetProductImageSource();
                            SelectionViewModel selection = new SelectionViewModel(languageService)
                            {
                                CurrentSelection = s,
                                CurrentSelectionID = string.Format(languageService.GetValueToUpper("POG_SELECTION_LABEL"), s.SlotNum),
                                CurrentSelectionPrice = string.Format(languageService.GetValueToUpper("POG_PRICE_LABEL"), foundProduct?.Price),
                                CurrentProduct = foundProduct,
                                CurrentProductImage = imageSource,
                                CurrentImageAvailable = imageSource == null ? Visibility.Collapsed : Visibility.Visible,
                                DisplayCurrentProductName = imageSource == null ? Visibility.Visible : Visibility.Collapsed
                            };

                            loadedSelections.Add(selection);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was thrown while attempting to load current selections for planogram");
            }
            return loadedSelections;
        }

        /// <summary>
        /// Uses a context of its own for each call, so calling it in a loop costs one round trip
        /// per code. It returns null both when no product matches and when the query fails.
        /// </summary>
        public static Product GetProductFromCode(string code)
        {
            Product product = null;
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    product = dbContext.Products.Where(x => x.Code == code).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was thrown while attempting to get a product from product code: " + code);
            }

            return product;
        }

        public static bool ImportPlanogram(List<PlanogramSlotDTO> planogramSlotDTOs)
        {
            // The result is true only after the save succeeds; entries skipped for unknown
            // products do not make it false.
            bool pogImportResult = false;
            try
            {
                using (EfDbContext dbContext = new EfDbContext())
                {
                    // Update POG Items
                    foreach (PlanogramSlotDTO importPlanogramSlot in planogramSlotDTOs)
                    {
                        // Only inactive rows are matched, so imports never touch the live layout
                        // directly. This lookup reads the database, and new rows are saved only at
                        // the end, so two entries with the same slot in one import each add a
                        // separate pending row.
                        PlanogramSlot planogramSlot = dbContext.PlanogramSlots.Where(p => p.SlotNum == importPlanogramSlot.SlotNum && !p.Active).FirstOrDefault();
                        Product product = dbContext.Products.Where(p => p.Code == importPlanogramSlot.ProductCode).FirstOrDefault();
                        // Only an entry whose product code exists in Products is staged; the
                        // stored code is taken from that product row.
                        if (product != null)
                        {
                            if (planogramSlot == null)
                            {
                                // New pending rows get no FillDate; SavePlanogramChanges sets it
                                // when the row is applied.
                                planogramSlot = new PlanogramSlot
                                {
                                    Active = false,
                                    Created = DateTime.UtcNow,
                                    LastUpdated = DateTime.UtcNow,
                                    SlotNum = importPlanogramSlot.SlotNum,
                                    Par = importPlanogramSlot.Par,
                                    ProductCode = product.Code
                                };
                                dbContext.PlanogramSlots.Add(planogramSlot);
                            }
                            else
                            {
                                // An existing pending row gets the imported product code and par.
                                planogramSlot.LastUpdated = DateTime.UtcNow;
                                planogramSlot.ProductCode = product.Code;
                                planogramSlot.Par = importPlanogramSlot.Par;
                            }
                        }
                        else
                        {
                            // A product code with no match is logged and skipped, and the
                            // remaining entries are still imported.
                            logger.Error($"Unmatched planogram product ID:{importPlanogramSlot.ProductCode} Slot:{importPlanogramSlot.SlotNum}, ignoring");
                        }
                    }
                    // A single save covers all entries, so an exception here stages none of them
                    // and the method returns false.
                    dbContext.SaveChanges();
                    pogImportResult = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return pogImportResult;
        }

        /// <summary>
        /// Gets the row number of the stock slot number.
        /// </summary>
        /// <param name="slotNum">The slot number to determine row number.</param>
        /// <returns>The row number from the given slot number.</returns>
        public static int GetRow(int slotNum)
        {
            // Integer division groups slots by tens: slot 47 is in row 4, and slots 0 through 9
            // are in row 0.
            return slotNum / 10;
        }

        /// <summary>
        /// Gets a set of unique row numbers from the given planogram slots.
        /// </summary>
        /// <param name="selections">The set of planogram slots to determine all unique rows that exist.</param>
        /// <returns>The ordered list of unique row numbers.</returns>
        public static List<int> GetRows(List<PlanogramSlot> selections)
        {
            List<int> rows = new List<int>();
            try
            {
                // This uses the same division as GetRow. Slots 11, 15 and 32 give rows [1, 3],
                // distinct and in ascending order.
                rows = (from x in selections
                        select x.SlotNum / 10).Distinct().OrderBy(x => x).ToList();
            }
            catch (Exception ex)
            {
                // A null list ends up here, and the method returns the empty list created above.
                logger.Error(ex, "An exception was thrown while attempting to get all possible POG rows from the DB");
            }
            return rows;
        }
    }
}
