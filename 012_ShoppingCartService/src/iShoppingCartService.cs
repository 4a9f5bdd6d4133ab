using DatabaseService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ShoppingCartService
{
    /// <summary>
    /// Contract for the checkout cart: callers drive it through Start/Stop, AddItem and the Remove
    /// methods, and react to its events rather than to return values.
    /// </summary>
    public interface iShoppingCartService
    {
        event EventHandler ShoppingCartCancelled;
        /// <summary>
        /// The string argument carries a message for the caller to show; the limit itself is not
        /// part of this contract.
        /// </summary>
        event EventHandler<string> ShoppingCartMaxAmountExceeded;
        event EventHandler<string> ShoppingCartMaxQuantityExceeded;
        /// <summary>
        /// Raised with the item in question so the caller can ask the user before it is taken out
        /// of the cart.
        /// </summary>
        event EventHandler<ShoppingCartItem> ConfirmRemoval;

        /// <summary>
        /// Observable so a bound view updates as items are added or removed.
        /// </summary>
        ObservableCollection<ShoppingCartItem> ShoppingCart { get; }

        /// <summary>
        /// Kept apart from ShoppingCart, so promotion lines are not part of the observable
        /// collection.
        /// </summary>
        List<ShoppingCartItem> ShoppingCartPromotions { get; }

        /// <summary>
        /// Stops
        /// </summary>
        void Stop();

        /// <summary>
        /// Start
        /// </summary>
        void Start();

        /// <summary>
        /// Gets the shopping cart
        /// </summary>
        /// <returns>List of ShoppingCartItem</returns>
        List<ShoppingCartItem> GetShoppingCart();

        /// <summary>
        /// Can check out true, false otherwise.
        /// </summary>
        /// <returns></returns>
        bool CanCheckout();

        /// <summary>
        /// Adds an item to the shopping cart
        /// </summary>
        /// <param name="product">Product to be put to the cart</param>
        /// <param name="scannedBarcode">Barcode that has scanned</param>
        /// <param name="slotNum">Optional slot number</param>
        void AddItem(Product product, string scannedBarcode, int slotNum = 0);

        /// <summary>
        /// Removes an item from the shopping cart.
        /// </summary>
        /// <param name="product">Product to be removed from the cart</param>
        /// <param name="confirm">True to decrease the Quantity 1 and false to remove all the Quantity.</param>
        void RemoveItem(Product product, bool confirm = true);

        /// <summary>
        /// Remove all item regardless of quantity from the shopping cart.
        /// </summary>
        /// <param name="product">Product to be removed from the cart</param>
        void RemoveAllItem(Product product);

        /// <summary>
        /// Removes all items in the shopping cart.
        /// </summary>
        void EmptyCart();

        /// <summary>
        /// Checks if there are shopping cart vends
        /// </summary>
        /// <returns></returns>
        bool HasVends();

        /// <summary>
        /// Get the computed total of the shopping cart.
        /// </summary>
        /// <returns></returns>
        ShoppingCartTotal GetShoppingCartTotal();

        /// <summary>
        /// Returns the list of SaleItems from the shopping cart items.
        /// </summary>
        /// <returns>List of SaleItems</returns>
        List<SaleItem> ToSaleItems();
    }
}
