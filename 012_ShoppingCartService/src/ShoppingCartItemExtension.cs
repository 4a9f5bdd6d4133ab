/*
 * Turns shopping cart items into sale lines and computes totals for a plain list of items.
 * ToSaleItem copies one item and its product into a SaleItem, and ToSaleItems maps a list through
 * it. GetShoppingCartTotal reuses the cart service's own total logic by running it over a
 * temporary service whose cart is a copy of the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ConfigurationService;
using NLog;
using DatabaseService;

namespace ShoppingCartService
{
    public static class ShoppingCartItemExtension
    {       
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies the quantity and scanned barcode from the item, and the price, discount, deposit,
        /// fee, code, name and four tax, rate and id slots from its Product.
        /// </summary>
        public static SaleItem ToSaleItem(this ShoppingCartItem shoppingCartItem)
        {
            SaleItem saleItem = null;

            try
            {
                saleItem = new SaleItem
                {
                    Quantity = shoppingCartItem.Quantity,
                    ScannedBarcode = shoppingCartItem.ScannedBarcode,
                    // product details
                    Deposit = shoppingCartItem.Product.Deposit,
                    Discount = shoppingCartItem.Product.Discount,
                    Fee = shoppingCartItem.Product.Fee,
                    Price = shoppingCartItem.Product.Price,
                    ProductCode = shoppingCartItem.Product.Code,
                    ProductName = shoppingCartItem.Product.Name,
                    // tax details
                    Tax1 = shoppingCartItem.Product.Tax1,
                    TaxRate1 = shoppingCartItem.Product.TaxRate1,
                    TaxId1 = shoppingCartItem.Product.TaxID1,
                    Tax2 = shoppingCartItem.Product.Tax2,
                    TaxRate2 = shoppingCartItem.Product.TaxRate2,
                    TaxId2 = shoppingCartItem.Product.TaxID2,
                    Tax3 = shoppingCartItem.Product.Tax3,
                    TaxRate3 = shoppingCartItem.Product.TaxRate3,
                    TaxId3 = shoppingCartItem.Product.TaxID3,
                    Tax4 = shoppingCartItem.Product.Tax4,
                    TaxRate4 = shoppingCartItem.Product.TaxRate4,
                    TaxId4 = shoppingCartItem.Product.TaxID4,
                };
            }
            catch (Exception ex)
            {
                // A failure while copying, for instance a null Product, is logged and swallowed,
                // so the caller gets null instead of an exception.
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return saleItem;
        }

        /// <summary>
        /// Sale lines of a list of cart items, one per item; promotion lines are the cart
        /// service's own (iShoppingCartService.ToSaleItems).
        /// </summary>
        public static List<SaleItem> ToSaleItems(this List<ShoppingCartItem> shoppingCartItems)
        {
            // Each element comes from ToSaleItem, so a failed conversion shows up as a null entry
            // in the list and the mapping carries on.
            return shoppingCartItems.Select(x => x.ToSaleItem()).ToList();
        }

        /// <summary>
        /// Totals of a list of cart items, computed as the cart service computes its own cart,
        /// without promotions.
        /// </summary>
        public static ShoppingCartTotal GetShoppingCartTotal(this List<ShoppingCartItem> shoppingCartItems, iConfigurationService configurationService)
        {
            // The temporary service is given only the configuration service, with null for its
            // other two constructor arguments. Its cart is set after construction to a new
            // collection copied from the list.
            return new ShoppingCartService(configurationService, null, null) { ShoppingCart = new ObservableCollection<ShoppingCartItem>(shoppingCartItems) }.GetShoppingCartTotal();
        }
    }
}
