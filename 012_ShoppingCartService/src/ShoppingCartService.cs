/*
 * Holds a cart of products with per-product quantities, works out which promotions apply whenever
 * the cart changes, and prices the cart with taxes and an optional tiered fee. Promotions are
 * loaded from the database on Start and again on each middleware PromotionUpdate. ShoppingCart's
 * CollectionChanged then drives UpdateCartPromos, which rebuilds ShoppingCartPromotions. AddItem
 * and RemoveItem change quantities by replacing the item at its index so that the collection
 * raises that event. GetShoppingCartTotal and ToSaleItems both read the cart together with
 * ShoppingCartPromotions, whose copied products carry the promotion discount in their Discount
 * field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ShoppingCartService
{
    /// <summary>
    /// Cart state lives in ShoppingCart, with one item per Product.Id and a Quantity, and in
    /// ShoppingCartPromotions, with one item per applied promotion. The constructor only stores
    /// dependencies; Start must run before promotions are loaded or cart changes recompute them.
    /// </summary>
    public class ShoppingCartService : iShoppingCartService
    {
        private const string SERVICE_NAME = "Shopping Cart Service";

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private ConfigurationService.iConfigurationService configurationService;
        private MiddlewareService.iMiddlewareService middlewareService;
        /// <summary>
        /// Used only by GetShoppingCartTotal to skip the credit tiered discount when its client is
        /// device driven; a null value is tolerated there through the null-conditional check.
        /// </summary>
        private CreditHandler.iCreditHandlerService creditHandlerService;

        /// <summary>
        /// Replaced as a whole by UpdatePromos and read by UpdateCartPromos; empty until Start
        /// runs.
        /// </summary>
        private List<DatabaseService.Promotion> promotions;

        public ObservableCollection<ShoppingCartItem> ShoppingCart { get; set; }
        /// <summary>
        /// Rebuilt from scratch by UpdateCartPromos: one item per promotion that applied, its
        /// Quantity counting applications and its Product a copy whose Discount is the discount per
        /// application.
        /// </summary>
        public List<ShoppingCartItem> ShoppingCartPromotions { get; set; }

        /// <summary>
        /// Raised by RemoveItem when taking out the last unit empties the cart; RemoveAllItem and
        /// EmptyCart do not raise it.
        /// </summary>
        public event EventHandler ShoppingCartCancelled;
        public event EventHandler<string> ShoppingCartMaxAmountExceeded;
        public event EventHandler<string> ShoppingCartMaxQuantityExceeded;
        /// <summary>
        /// Raised instead of removing when RemoveItem is asked to take out a line's last unit with
        /// confirm left true; the item passed is the cart line, which is still in the cart.
        /// </summary>
        public event EventHandler<ShoppingCartItem> ConfirmRemoval;

        public ShoppingCartService(ConfigurationService.iConfigurationService configuration, MiddlewareService.iMiddlewareService middlewareService, CreditHandler.iCreditHandlerService creditHandlerService)
        {
            ShoppingCart = new ObservableCollection<ShoppingCartItem>();
            ShoppingCartPromotions = new List<ShoppingCartItem>();
            configurationService = configuration;
            this.middlewareService = middlewareService;
            this.creditHandlerService = creditHandlerService;
            promotions = new List<DatabaseService.Promotion>();
        }

        /// <summary>
        /// Loads promotions before subscribing, so the first cart change already sees them.
        /// </summary>
        public void Start()
        {
            UpdatePromos();
            middlewareService.PromotionUpdate += MiddlewareService_PromotionUpdate;
            // From here on every Add, Remove, Clear or index replacement on ShoppingCart reruns
            // UpdateCartPromos.
            ShoppingCart.CollectionChanged += ShoppingCart_CollectionChanged;
        }

        private void ShoppingCart_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCartPromos();
        }

        /// <summary>
        /// Unhooks only the promotion update; the CollectionChanged handler stays attached, so the
        /// Clear in EmptyCart still reruns UpdateCartPromos on the now empty cart.
        /// </summary>
        public void Stop()
        {
            // Unsubscibe from Event Handlers
            middlewareService.PromotionUpdate -= MiddlewareService_PromotionUpdate;

            EmptyCart();
        }

        /// <summary>
        /// Returns a new list holding the same item objects as the cart.
        /// </summary>
        public List<ShoppingCartItem> GetShoppingCart() => ShoppingCart.ToList();

        public bool CanCheckout() => ShoppingCart.Any();

        /// <summary>
        /// A promotion reload does not rerun UpdateCartPromos; the new list takes effect at the
        /// next cart change.
        /// </summary>
        private void MiddlewareService_PromotionUpdate(object sender, EventArgs e)
        {
            UpdatePromos();
        }

        /// <summary>
        /// Adds one unit of product, merging it into the existing line with the same Id, then
        /// enforces the configured cart limits by taking that unit back out. A slotNum of 0 means
        /// no slot is recorded.
        /// </summary>
        public void AddItem(DatabaseService.Product product, string scannedBarcode = null, int slotNum = 0)
        {
            if (product != null)
            {
                // Lines are matched by Product.Id here, while promotions match products by
                // Product.Code.
                var i = ShoppingCart.Where(x => x.Product.Id == product.Id).FirstOrDefault();

                if (i == null)
                {
                    // SlotNumbers maps a 1-based unit position to the slot that unit came from; a
                    // new line's first unit is position 1.
                    var slotNumbers = new Dictionary<int, int>();

                    if (slotNum != 0)
                    {
                        slotNumbers.Add(1, slotNum);
                    }

                    ShoppingCart.Add(i = new ShoppingCartItem() { Product = product, Quantity = 1, ScannedBarcode = scannedBarcode, SlotNumbers = slotNumbers });
                }
                else
                {
                    i.Quantity++;

                    if (slotNum != 0)
                    {
                        // Keyed by the new quantity. A removal leaves its key in place, so a later
                        // unit at that position takes it over.
                        i.SlotNumbers[i.Quantity] = slotNum;
                    }

                    // Assigning the same object at its index raises a Replace CollectionChanged,
                    // which is what reruns UpdateCartPromos after the quantity change;
                    // ObservableCollection does not report property changes on its items.
                    ShoppingCart[ShoppingCart.IndexOf(i)] = i;
                }

                // Both limits default to 0, which disables them. The quantity limit is read as a
                // decimal and compared with the summed unit count.
                decimal shoppingCartMaxAmount = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXAMOUNT, 0.00M);
                decimal shoppingCartMaxQuantity = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXQUANTITY, 0.00M);

                if (shoppingCartMaxAmount > 0)
                {
                    // The check uses the full Total, with taxes and any Standard tiered fee
                    // included. Example: with a limit of 10.00 and a cart at 9.00, adding a 1.50
                    // unit gives 10.50, which is over 10.00, so that unit is removed and the event
                    // fires.
                    if (GetShoppingCartTotal().Total > shoppingCartMaxAmount)
                    {
                        // The unit that broke the limit is taken out without asking.
                        RemoveItem(product, false);
                        ShoppingCartMaxAmountExceeded?.Invoke(this, "Adding item causes cart to exceed maximum amount of " + shoppingCartMaxAmount.ToString("c"));
                        return;
                    }
                }

                if (shoppingCartMaxQuantity > 0)
                {
                    // Example: limit 10 with 10 units already in the cart; the 11th unit makes the
                    // sum 11 and is taken out again.
                    if (GetShoppingCart().Sum(x => x.Quantity) > shoppingCartMaxQuantity)
                    {
                        RemoveItem(product, false);
                        ShoppingCartMaxQuantityExceeded?.Invoke(this, $"Adding item causes cart to exceed maximum quantity of {shoppingCartMaxQuantity}");
                        return;
                    }
                }

                // Only reached when both limits pass.
                logger.Info(SERVICE_NAME + $" - Added ({product?.Name} x 1) to the cart, the current quantity in cart is: {i.Quantity}");

                return;
            }

            // A null product changes nothing and is only logged.
            logger.Error("Shopping Cart Service - Attempted to add NULL product to cart");
        }

        /// <summary>
        /// Takes one unit off the line matching product.Id. A quantity above 1 is decremented in
        /// place. The last unit is removed only when confirm is false; otherwise ConfirmRemoval is
        /// raised and the cart is left unchanged.
        /// </summary>
        public void RemoveItem(DatabaseService.Product product, bool confirm = true)
        {
            if (product != null)
            {
                var i = ShoppingCart.Where(x => x.Product.Id == product.Id).FirstOrDefault();

                if (i != null)
                {
                    if (i.Quantity <= 1)
                    {
                        if (!confirm)
                        {
                            ShoppingCart.Remove(i);

                            // Only this path raises ShoppingCartCancelled.
                            if (ShoppingCart.Count == 0) //cart empty
                            {
                                logger.Warn("Last item from cart removed - firing Cancelled event");
                                ShoppingCartCancelled?.Invoke(this, EventArgs.Empty);
                            }
                        }
                        else
                        {
                            ConfirmRemoval?.Invoke(this, i);
                        }
                    }
                    else
                    {
                        i.Quantity--;
                        // Uses the same index replacement as AddItem, so promotions are
                        // recomputed.
                        ShoppingCart[ShoppingCart.IndexOf(i)] = i;
                    }
                }

                // Also runs when no line matched or when only ConfirmRemoval was raised; with no
                // match the quantity prints empty.
                logger.Info(SERVICE_NAME + $" - Removed ({product?.Name} x 1) from the cart, the current quantity is {i?.Quantity}");

                return;
            }

            logger.Error("Shopping Cart Service - Attempted to remove NULL product from cart");
        }

        /// <summary>
        /// Removes the whole line regardless of quantity and without confirmation; the single
        /// Remove raises one CollectionChanged. No cancel event fires if the cart becomes empty.
        /// </summary>
        public void RemoveAllItem(DatabaseService.Product product)
        {
            var i = ShoppingCart.Where(x => x.Product.Id == product.Id).FirstOrDefault();

            if (i != null)
            {
                ShoppingCart.Remove(i);
                logger.Info(SERVICE_NAME + $" - Removed all quantity of {product?.Name} from the cart");
                return;
            }

            logger.Error("Shopping Cart Service - Attempted to remove non-existant product from cart");
        }

        /// <summary>
        /// When Start has run, Clear raises CollectionChanged, whose UpdateCartPromos already
        /// empties the promotion list. The explicit Clear on ShoppingCartPromotions covers the case
        /// where Start never ran.
        /// </summary>
        public void EmptyCart()
        {
            ShoppingCart.Clear();
            ShoppingCartPromotions.Clear();
            logger.Info(SERVICE_NAME + " - ShoppingCart has been emptied");
        }

        /// <summary>
        /// True when any unit in the cart has a recorded slot above 0; items added with slotNum 0
        /// have empty SlotNumbers and never count.
        /// </summary>
        public bool HasVends()
        {
            return GetShoppingCart().Any(x => x.SlotNumbers.Any(y => y.Value > 0));
        }

        /// <summary>
        /// Reads every promotion row with its PromotionProducts loaded eagerly, because the context
        /// is disposed before the list is used. Whether each promotion is active is checked later,
        /// per use, by IsPromoActive.
        /// </summary>
        public void UpdatePromos()
        {
            using (var db = new DatabaseService.EfDbContext())
            {
                promotions = db.Promotions.Include("PromotionProducts").ToList();
            }
        }

        /// <summary>
        /// A promotion counts as active unless a check below fails. Without Days it runs every day,
        /// without EndTime to the end of the day. If anything throws, the error is logged and the
        /// promotion is still treated as active.
        /// </summary>
        public bool IsPromoActive(DatabaseService.Promotion promotion)
        {
            bool active = true;

            try
            {
                DateTime now = DateTime.Now;
                // This is the lower-case English day name, for example "monday". Days is matched
                // by substring, so a value such as "monday,friday" matches either day.
                string today = now.DayOfWeek.ToString().ToLower();

                // A missing StartDate or EndDate leaves that side of the range open.
                DateTime beginDate = !promotion.StartDate.HasValue ? DateTime.MinValue : promotion.StartDate.Value;
                DateTime finDate = !promotion.EndDate.HasValue ? DateTime.MaxValue : promotion.EndDate.Value;

                DateTime from = DateTime.Today;
                DateTime fromtime;
                // StartTime is appended to today's date. If the text fails to parse, fromtime
                // stays DateTime.MinValue and never blocks.
                DateTime.TryParse(from.ToString("yyyy-MM-dd") + " " + promotion.StartTime, out fromtime);
                DateTime to = DateTime.Today.AddDays(1).AddSeconds(-1);
                DateTime totime;
                // The end defaults to 23:59:59, the time of day of to. The date comes from
                // fromtime, so it is today only when the start time parsed. If this parse fails,
                // totime is DateTime.MinValue and the promotion reads as inactive.
                DateTime.TryParse(fromtime.ToString("yyyy-MM-dd") + " " + (string.IsNullOrEmpty(promotion.EndTime) ? to.TimeOfDay.ToString() : promotion.EndTime), out totime);

                // A null Days means today, which always contains itself.
                string days = promotion.Days?.ToLower() ?? today;

                // Example: StartTime 09:00, EndTime 17:00 and Days "saturday,sunday". On a
                // Saturday at 18:30, totime is 17:00 today, which is earlier than now, so the
                // promotion is inactive.
                if ((beginDate > now) || (finDate < now) || (!days.Contains(today)) || (fromtime > now) || (totime < now))
                {
                    active = false;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return active;
        }

        /// <summary>
        /// Recomputes ShoppingCartPromotions by handing out units from a shared count per product
        /// code to each active promotion in turn, repeating a promotion until it no longer applies
        /// or no units are left. Units consumed by one promotion are not seen by later ones, so the
        /// order of the promotions list decides which promotion gets them. Discounts go on copies
        /// from GetCartPromoProduct, never on the cart's own products.
        /// </summary>
        public void UpdateCartPromos()
        {
            try
            {
                // Keyed by Product.Code. Two cart lines with the same code make ToDictionary throw
                // before the promotion list is cleared, and the catch below logs it.
                Dictionary<string, int> shoppingCartItems = ShoppingCart.ToDictionary(x => x.Product.Code, x => x.Quantity);
                ShoppingCartPromotions.Clear();

                bool applied = false;
                foreach (var promotion in promotions)
                {
                    if (IsPromoActive(promotion) && shoppingCartItems.Any())
                    {
                        // Each pass applies the promotion at most once and sets applied; the loop
                        // repeats while it applied and units remain.
                        do
                        {
                            applied = false;
                            DatabaseService.Product promoProduct = null;
                            string promotionProduct = string.Empty;

                            switch (promotion.PromotionTypeId)
                            {
                                case DatabaseService.PromotionTypes.Free:
                                    // Only the first PromotionProducts row is used for this type
                                    // and for the next two.
                                    promotionProduct = promotion.PromotionProducts.FirstOrDefault().ProductCode;

                                    if (!string.IsNullOrEmpty(promotionProduct) && shoppingCartItems.ContainsKey(promotionProduct))
                                    {
                                        promoProduct = GetCartPromoProduct(promotionProduct);

                                        // This is the price of one unit after its own discount; it
                                        // becomes the promotion discount, which makes the unit
                                        // free. Example: Price 2.00, Deposit 0.10, Fee 0 and
                                        // Discount 0 give a Discount of 2.10 on the copy.
                                        decimal totalProduct = promoProduct.Price + promoProduct.Deposit + promoProduct.Fee - promoProduct.Discount;
                                        System.Diagnostics.Trace.WriteLine("Product Total Price " + totalProduct.ToString("c"));
                                        promoProduct.Discount = totalProduct;
                                        System.Diagnostics.Trace.WriteLine("Final Adjustment Price: " + promoProduct.Price.ToString("c"));

                                        // Consumes one unit per pass, so across the passes every
                                        // unit of the product in the cart ends up covered.
                                        if (shoppingCartItems[promotionProduct] == 1)
                                        {
                                            shoppingCartItems.Remove(promotionProduct);
                                        }
                                        else
                                        {
                                            shoppingCartItems[promotionProduct]--;
                                        }

                                        applied = true;
                                    }

                                    break;

                                case DatabaseService.PromotionTypes.EveryOtherFree:
                                    promotionProduct = promotion.PromotionProducts.FirstOrDefault().ProductCode;

                                    // Needs two remaining units for each application.
                                    if (!string.IsNullOrEmpty(promotionProduct) && shoppingCartItems.ContainsKey(promotionProduct) && (shoppingCartItems[promotionProduct] >= 2))
                                    {
                                        promoProduct = GetCartPromoProduct(promotionProduct);
                                        decimal totalProduct = promoProduct.Price + promoProduct.Deposit + promoProduct.Fee - promoProduct.Discount;
                                        System.Diagnostics.Trace.WriteLine("Product Total Price " + totalProduct.ToString("c"));
                                        decimal adjustmentAmount = totalProduct * ((promotion.Adjustment ?? 0) / 100);

                                        System.Diagnostics.Trace.WriteLine("Is Adjustment " + adjustmentAmount.ToString("c") + " >  Product " + totalProduct.ToString("c") + "?");
                                        // One full unit total is discounted per application, and
                                        // each application consumes two units. Example: 4 units of
                                        // a 1.00 product apply twice, giving a promotion entry
                                        // with Quantity 2 and Discount 1.00.
                                        promoProduct.Discount = totalProduct;
                                        System.Diagnostics.Trace.WriteLine("Final Adjustment Price: " + adjustmentAmount.ToString("c"));

                                        if (shoppingCartItems[promotionProduct] == 2)
                                        {
                                            shoppingCartItems.Remove(promotionProduct);
                                        }
                                        else
                                        {
                                            shoppingCartItems[promotionProduct] -= 2;
                                        }

                                        applied = true;
                                    }
                                    break;

                                case DatabaseService.PromotionTypes.Percentage:
                                    promotionProduct = promotion.PromotionProducts.FirstOrDefault().ProductCode;

                                    // Every unit is discounted: one unit per application.
                                    if (!string.IsNullOrEmpty(promotionProduct) && shoppingCartItems.ContainsKey(promotionProduct))
                                    {
                                        promoProduct = GetCartPromoProduct(promotionProduct);

                                        decimal totalProduct = promoProduct.Price + promoProduct.Deposit + promoProduct.Fee - promoProduct.Discount;
                                        System.Diagnostics.Trace.WriteLine("Product Total Price " + totalProduct.ToString("c"));
                                        // Adjustment is a percentage of the unit total. Example: a
                                        // total of 2.10 with Adjustment 10 gives 0.21. The
                                        // discount is capped at the unit total, so values over 100
                                        // make the unit free.
                                        decimal adjustmentAmount = totalProduct * ((promotion.Adjustment ?? 0) / 100);

                                        System.Diagnostics.Trace.WriteLine("Is Adjustment " + adjustmentAmount.ToString("c") + " >  Product " + totalProduct.ToString("c") + "?");
                                        promoProduct.Discount = adjustmentAmount > totalProduct ? totalProduct : adjustmentAmount;
                                        System.Diagnostics.Trace.WriteLine("Final Adjustment Price: " + adjustmentAmount.ToString("c"));

                                        if (shoppingCartItems[promotionProduct] == 1)
                                        {
                                            shoppingCartItems.Remove(promotionProduct);
                                        }
                                        else
                                        {
                                            shoppingCartItems[promotionProduct]--;
                                        }

                                        applied = true;
                                    }
                                    break;

                                case DatabaseService.PromotionTypes.PromotionalProducts:

                                    // Applies only while every listed product code still has units
                                    // left.
                                    bool allitemscontained = true;

                                    promotion.PromotionProducts.ForEach(x => allitemscontained = allitemscontained && shoppingCartItems.ContainsKey(x.ProductCode));

                                    if (allitemscontained)
                                    {
                                        // Sums one unit of each cart line whose code is in the
                                        // promotion; line quantity is ignored here.
                                        List<DatabaseService.Product> products = ShoppingCart.Where(x => promotion.PromotionProducts.Select(y => y.ProductCode).Contains(x.Product.Code)).Select(x => x.Product).ToList();
                                        decimal totalProduct = products.Sum(x => x.Price + x.Deposit + x.Fee - x.Discount);
                                        System.Diagnostics.Trace.WriteLine($"Products: {products.Count} = Product Total Price {totalProduct.ToString("c")}");
                                        // The discount lands on the product flagged Adjust.
                                        promotionProduct = promotion.PromotionProducts.Where(x => x.Adjust == true).FirstOrDefault().ProductCode;
                                        promoProduct = GetCartPromoProduct(promotionProduct);
                                        decimal adjustmentPrice = promoProduct.Price + promoProduct.Deposit + promoProduct.Fee - promoProduct.Discount;
                                        // Adjustment acts as the bundle price: the discount is the
                                        // bundle's unit total minus it, capped at the flagged
                                        // product's own total. Example: units at 1.50 and 2.00
                                        // with Adjustment 3.00 give a 0.50 discount. With
                                        // Adjustment 0.50, the 3.00 difference is capped at 2.00
                                        // when the flagged product is the 2.00 one.
                                        decimal adjustmentAmount = (totalProduct - (promotion.Adjustment ?? 0));
                                        System.Diagnostics.Trace.WriteLine("Is Adjustment " + adjustmentAmount.ToString("c") + " >  Product " + adjustmentPrice.ToString("c") + "?");
                                        promoProduct.Discount = adjustmentAmount > adjustmentPrice ? adjustmentPrice : adjustmentAmount;
                                        System.Diagnostics.Trace.WriteLine("Final Adjustment Price: " + adjustmentAmount.ToString("c"));

                                        // Consumes one unit of every listed product per
                                        // application.
                                        promotion.PromotionProducts.ForEach(x =>
                                        {
                                            if (shoppingCartItems[x.ProductCode] == 1)
                                            {
                                                shoppingCartItems.Remove(x.ProductCode);
                                            }
                                            else
                                            {
                                                shoppingCartItems[x.ProductCode]--;
                                            }
                                        });

                                        applied = true;
                                    }

                                    break;
                            }

                            if (applied)
                            {
                                // Repeat applications of a promotion share one entry; its Product
                                // stays the copy from the first application and only Quantity
                                // grows.
                                var cartPromo = ShoppingCartPromotions.Where(x => x.Promotion.Id == promotion.Id).FirstOrDefault();

                                if (cartPromo == null)
                                {
                                    ShoppingCartPromotions.Add(new ShoppingCartItem()
                                    {
                                        Quantity = 1,
                                        Promotion = promotion,
                                        Product = promoProduct
                                    });
                                }
                                else
                                {
                                    cartPromo.Quantity++;
                                }
                            }
                        }
                        while (applied && shoppingCartItems.Any());
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the promotion list keeps whatever was added before the exception.
                logger.Error(ex, "An unhandled Exception has occured");
            }
        }

        /// <summary>
        /// Returns a fresh Product copied field by field from the first cart line with that code,
        /// so promotion discounts written to it leave the cart's product untouched. Fields not
        /// listed, such as Id, keep their defaults. Returns null when no line has the code or the
        /// query throws.
        /// </summary>
        public DatabaseService.Product GetCartPromoProduct(string productCode)
        {
            DatabaseService.Product product = null;

            try
            {
                product = ShoppingCart.Where(x => x.Product.Code == productCode)
                            .Select(x => new DatabaseService.Product()
                            {
                                Name = x.Product.Name,
                                Code = x.Product.Code,
                                Deposit = x.Product.Deposit,
                                Discount = x.Product.Discount,
                                Fee = x.Product.Fee,
                                Price = x.Product.Price,
                                TaxRate1 = x.Product.TaxRate1,
                                TaxRate2 = x.Product.TaxRate2,
                                TaxRate3 = x.Product.TaxRate3,
                                TaxRate4 = x.Product.TaxRate4
                            })
                            .FirstOrDefault();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return product;
        }

        /// <summary>
        /// Builds a ShoppingCartTotal from the cart lines and from ShoppingCartPromotions, where
        /// each promotion entry counts its per-application Discount times its Quantity. An empty
        /// cart returns the object untouched. The tiered pricing settings are read on every call.
        /// </summary>
        public ShoppingCartTotal GetShoppingCartTotal()
        {
            ShoppingCartTotal total = new ShoppingCartTotal();

            decimal tieredPricingFee = configurationService.GetValue(ConfigurationService.SettingNames.TIEREDPRICING_TIEREDPRICINGFEE, 0.00M);
            ConfigurationService.tieredPricingFeeTypes tieredPricingFeeType = configurationService.GetValue(ConfigurationService.SettingNames.TIEREDPRICING_TIEREDPRICINGFEETYPE, ConfigurationService.tieredPricingFeeTypes.Flat);
            ConfigurationService.tieredPricingTypes tieredPricingType = configurationService.GetValue(ConfigurationService.SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, ConfigurationService.tieredPricingTypes.Disabled);

            if (ShoppingCart.Any())
            {
                total.TotalItems = ShoppingCart.Sum(x => x.Quantity);
                // Deposits are included in the product total, but below they are left out of the
                // taxed amount.
                total.TotalProducts = ShoppingCart.Sum(x => (x.Product.Price + x.Product.Fee - x.Product.Discount + x.Product.Deposit) * x.Quantity);
                // Subtracts the promotion discounts. Example: 3 units at 2.00 with a Free
                // promotion applied 3 times give 6.00 - 6.00 = 0.
                total.TotalProducts += ShoppingCartPromotions.Sum(x => (-x.Product.Discount) * x.Quantity);

                total.SubTotal = ShoppingCart.Sum(x => (x.Product.Price) * x.Quantity);

                total.TotalDiscounts = ShoppingCart.Sum(x => x.Product.Discount * x.Quantity);
                total.TotalDiscounts += ShoppingCartPromotions.Sum(x => x.Product.Discount * x.Quantity);

                total.TotalFees = ShoppingCart.Sum(x => x.Product.Fee * x.Quantity);
                total.TotalDeposits = ShoppingCart.Sum(x => x.Product.Deposit * x.Quantity);

                // Each of the four rates taxes price plus fee minus the line's own discount;
                // promotion discounts then lower the taxed amount at the same rate. Example: 3
                // units at 2.00 with TaxRate1 0.07 give 0.42, and one promotion application worth
                // 2.00 removes 0.14, leaving 0.28.
                total.TotalTaxes = ShoppingCart.Sum(x => ((x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate1) * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => ((x.Product.Discount) * x.Product.TaxRate1) * x.Quantity);

                total.TotalTaxes += ShoppingCart.Sum(x => ((x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate2) * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => ((x.Product.Discount) * x.Product.TaxRate2) * x.Quantity);

                total.TotalTaxes += ShoppingCart.Sum(x => ((x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate3) * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => ((x.Product.Discount) * x.Product.TaxRate3) * x.Quantity);

                total.TotalTaxes += ShoppingCart.Sum(x => ((x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate4) * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => ((x.Product.Discount) * x.Product.TaxRate4) * x.Quantity);

                // Clamped at zero before any tiered fee tax is added.
                if (total.TotalTaxes < 0)
                {
                    total.TotalTaxes = 0;
                }

                total.Total = total.TotalProducts;

                // A cart priced at zero or less gets no tiered fee or discount.
                if (total.Total > 0)
                {
                    // Check to see if Tiered Pricing is enabled, greater than zero, and to see if it's type is standard and applied on the cart
                    if (tieredPricingFee > 0 && tieredPricingType == ConfigurationService.tieredPricingTypes.Standard)
                    {
                        if (tieredPricingFeeType == ConfigurationService.tieredPricingFeeTypes.Flat)
                        {
                            // A flat fee per unit. Example: a fee of 0.25 on 3 units gives 0.75,
                            // taxed at each line's rates.
                            total.TieredFee = ShoppingCart.Sum(x => tieredPricingFee * x.Quantity);
                            ShoppingCart.ToList().ForEach(x => {
                                total.TieredFeeTaxes += (tieredPricingFee * x.Product.TaxRate1) * x.Quantity;
                                total.TieredFeeTaxes += (tieredPricingFee * x.Product.TaxRate2) * x.Quantity;
                                total.TieredFeeTaxes += (tieredPricingFee * x.Product.TaxRate3) * x.Quantity;
                                total.TieredFeeTaxes += (tieredPricingFee * x.Product.TaxRate4) * x.Quantity;
                            });

                            total.TotalFees += total.TieredFee;
                            total.TotalTaxes += total.TieredFeeTaxes;
                            total.Total += total.TieredFee;
                        }

                        if (tieredPricingFeeType == ConfigurationService.tieredPricingFeeTypes.Percentage)
                        {
                            // A percentage of the base price per line, rounded to cents after
                            // multiplying by quantity. Example: 5 percent on 3 units at 1.99 gives
                            // 0.2985, which rounds to 0.30. The fee taxes stay unrounded until
                            // TotalTaxes is rounded below.
                            total.TieredFee = ShoppingCart.Sum(x => Math.Round((x.Product.Price * (tieredPricingFee/100)) * x.Quantity, 2, MidpointRounding.AwayFromZero));
                            ShoppingCart.ToList().ForEach(x => {
                                total.TieredFeeTaxes += (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate1) * x.Quantity;
                                total.TieredFeeTaxes += (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate2) * x.Quantity;
                                total.TieredFeeTaxes += (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate3) * x.Quantity;
                                total.TieredFeeTaxes += (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate4) * x.Quantity;
                            });

                            total.TotalFees += total.TieredFee;
                            total.TotalTaxes += total.TieredFeeTaxes;
                            total.Total += total.TieredFee;
                        }
                    }
                    else if (tieredPricingFee > 0 && tieredPricingType == ConfigurationService.tieredPricingTypes.Credit && creditHandlerService?.Client.DeviceDriven() != true)
                    {
                        if (tieredPricingFeeType == ConfigurationService.tieredPricingFeeTypes.Flat)
                        {
                            // TieredDiscount is only recorded on the result; Total is not changed
                            // by it here.
                            total.TieredDiscount = ShoppingCart.Sum(x => tieredPricingFee * x.Quantity);
                        }

                        if (tieredPricingFeeType == ConfigurationService.tieredPricingFeeTypes.Percentage)
                        {
                            total.TieredDiscount = ShoppingCart.Sum(x => (x.Product.Price * (tieredPricingFee / 100)) * x.Quantity);
                        }
                    }
                }

                // Rounding happens once, on the summed taxes, after the tiered fee taxes are in;
                // Total then gains the rounded tax.
                total.TotalTaxes = Math.Round(total.TotalTaxes, 2, MidpointRounding.AwayFromZero);
                total.Total += total.TotalTaxes;
            }

            return total;
        }

        /// <summary>
        /// Method that converts Shopping Cart into a list of SaleItems
        /// Promotions are handled seperately and thus have to be accounted for
        /// </summary>
        public List<DatabaseService.SaleItem> ToSaleItems()
        {
            List<DatabaseService.SaleItem> saleItems = new List<DatabaseService.SaleItem>();

            try
            {
                List<DatabaseService.SaleItem> cartItems = new List<DatabaseService.SaleItem>();

                // Creates one sale item per cart line at its full quantity; promotion units are
                // split off from these below.
                ShoppingCart.ToList().ForEach(x => cartItems.Add(x.ToSaleItem()));

                // Get Promotional Items and process
                ShoppingCartItem item = null;
                DatabaseService.SaleItem saleItem = null;
                DatabaseService.SaleItem cartItem = null;

                foreach (ShoppingCartItem shoppingCartPromo in ShoppingCartPromotions)
                {
                    // The cart line is found by Product.Code, since the promotion's Product is a
                    // copy that does not carry the cart's Id.
                    item = ShoppingCart.Where(x => x.Product.Code == shoppingCartPromo.Product.Code).FirstOrDefault();
                    saleItem = item.ToSaleItem();
                    saleItem.Quantity = shoppingCartPromo.Quantity;
                    saleItem.PromotionId = shoppingCartPromo.Promotion.PromotionCode;
                    // The promotion's per-application discount is added to the line's own
                    // discount.
                    saleItem.Discount += shoppingCartPromo.Product.Discount;

                    saleItems.Add(saleItem);

                    cartItem = cartItems.Where(x => x.ProductCode == saleItem.ProductCode).FirstOrDefault();

                    // Takes the promotion's quantity off the plain line, or drops the line when
                    // nothing is left. Example: 4 units with EveryOtherFree applied twice give a
                    // promotion sale item of Quantity 2 and a plain item of Quantity 2. A
                    // Percentage promotion applied to all 3 units of a product removes that plain
                    // item.
                    if (saleItem.Quantity < cartItem.Quantity)
                    {
                        cartItem.Quantity -= saleItem.Quantity;
                    }
                    else
                    {
                        cartItems.Remove(cartItem);
                    }
                }

                // Get Normal Items and add
                if (cartItems.Any())
                {
                    // Plain items come after all promotion items in the result.
                    saleItems.AddRange(cartItems);
                }
            }
            catch (Exception ex)
            {
                // On failure, the items gathered so far are returned; plain items are only added
                // at the end, so in that case they are missing.
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return saleItems;
        }
    }
}
