/*
 * Holds one cart line (product, quantity, barcode, promotion data and slot map); only setting
 * Quantity raises PropertyChanged, so bound views see quantity edits but not changes to the other
 * properties.
 */
using DatabaseService;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ShoppingCartService
{
    public class ShoppingCartItem : INotifyPropertyChanged
    {
        private int quantity; // Private field to store the quantity

        public Promotion Promotion { get; set; }
        public Dictionary<int, int> PromotionPrice { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public Product Product { get; set; }
        public int Quantity {
            get => quantity;
            set
            {
                // The event fires on every assignment, even when the new value equals the old one.
                quantity = value; // Set the private field
                OnPropertyChanged(); // Notify that the property has changed
            }
        }
        public string ScannedBarcode { get; set; }
        public Dictionary<int, int> SlotNumbers { get; set; }

        public ShoppingCartItem()
        {
           // PromotionPrice, Promotion, Product and ScannedBarcode start as null.
           SlotNumbers = new Dictionary<int, int>();
        }

        // Method to notify property change
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // From the Quantity setter, CallerMemberName supplies "Quantity" as the name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
