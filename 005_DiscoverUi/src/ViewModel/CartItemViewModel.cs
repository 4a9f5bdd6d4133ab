using System.Collections.Generic;
using System.Windows.Input;

using DatabaseService;

using ShoppingCartService;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;
using Discover.Ui.Model;
using Discover.Ui.View;

namespace Discover.Ui.ViewModel
{
	/// <summary>
	/// Wraps a ShoppingCartItem for display. Product, quantity and barcode are copied once in the
	/// constructor, so later changes to the item are not reflected here.
	/// </summary>
	public class CartItemViewModel : ViewModelBase
	{
		public ICommand SelectProductCommand { get; private set; }

		#region Private Fields
		private Product _product;
		private int _quantity;
		private string _scannedBarcode;
		private Dictionary<int, int> _slotNumbers;
		#endregion

		/// <summary>
		/// Gets or sets the product.
		/// </summary>
		/// <value>
		/// The product.
		/// </value>
		public Product Product
		{
			get { return _product; }
			set { _product = value; RaisePropertyChanged(nameof(Product)); }
		}

		/// <summary>
		/// Gets or sets the quantity.
		/// </summary>
		/// <value>
		/// The quantity.
		/// </value>
		public int Quantity
		{
			get { return _quantity; }
			set { _quantity = value; RaisePropertyChanged(nameof(Quantity)); }
		}


		/// <summary>
		/// Gets or sets the scanned barcode.
		/// </summary>
		/// <value>
		/// The scanned barcode.
		/// </value>
		public string ScannedBarcode
		{
			get { return _scannedBarcode; }
			set { _scannedBarcode = value; RaisePropertyChanged(nameof(ScannedBarcode)); }
		}

		/// <summary>
		/// Gets or sets the slot number.
		/// </summary>
		/// <value>
		/// The slot number.
		/// </value>
		public Dictionary<int, int> SlotNumbers
		{
			get { return _slotNumbers; }
			set { _slotNumbers = value; RaisePropertyChanged(nameof(SlotNumbers)); }
		}

		public CartItemViewModel(ShoppingCartItem item, Dictionary<int, int> slotNums)
		{
			this.Product = item.Product;
			this.Quantity = item.Quantity;
			this.ScannedBarcode = item.ScannedBarcode;
			// A null slot map becomes an empty dictionary, so SlotNumbers is never null right
			// after construction.
			this.SlotNumbers = slotNums == null ? new Dictionary<int, int>() : slotNums;

			this.SelectProductCommand = new RelayCommand(SelectProduct);
		}

		private void SelectProduct()
		{
			// The product dialog closes by itself after 30000 ms (30 seconds).
			DialogTimeoutMessage dialogTimeout = new DialogTimeoutMessage() { Name = "ProductInfo", Timeout = 30000 };
			var prodInfoVm = SimpleIoc.Default.GetInstance<ProductInfoViewModel>();
			// The shared ProductInfoViewModel is filled before the dialog is requested, so the
			// control shows this item when it opens.
			prodInfoVm.SetProductInfo(this, 0);

			var dialogWindowMessage = new DialogWindowMessage { UserControlType = typeof(ProductInfoControl),
				DialogTimeout = dialogTimeout };
			this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(new NotificationMessage<DialogWindowMessage>(dialogWindowMessage, "ShowProductInfo"));
		}
	}
}
