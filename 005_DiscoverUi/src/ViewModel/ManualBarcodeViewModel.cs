/*
 * A view model for a manual barcode entry dialog. The user either types a barcode or picks an
 * earlier one. The chosen value is passed to the barcode scanner device as if it had been scanned,
 * then moved to the front of an in-memory history, and a "Cancel" message closes the dialog. On
 * load, the button texts are localized and the history is drawn as buttons bound back to
 * SelectBarcodeCommand; on unload the panel is emptied. The history lives only in this instance
 * and has no size limit.
 */
using Discover.Ui.Activities;
using DeviceService;
using DeviceService.Devices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SessionService;
using System.Windows.Data;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Discover.Ui.Model;
using LanguageService;

#pragma warning disable CS1591

namespace Discover.Ui.ViewModel
{
    public class ManualBarcodeViewModel : ViewModelBase
    {
        public ICommand SelectBarcodeCommand { get; }
        public ICommand ScanCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public string BarcodeString
        {
            get
            {
                return barcodeString;
            }
            set
            {
                barcodeString = value;
                RaisePropertyChanged("BarcodeString");
            }
        }

        /// <summary>
        /// The constructor creates this panel, and PreviousBarcodesToButtons adds to that same
        /// instance and returns it, so the object is reused across loads.
        /// </summary>
        public StackPanel PreviousBarcodes
        {
            get
            {
                return previousBarcodes;
            }
            set
            {
                previousBarcodes = value;
                RaisePropertyChanged("PreviousBarcodes");
            }
        }

        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
                RaisePropertyChanged("CancelText");
            }
        }

        public string ScanText
        {
            get { return _scanText; }
            set
            {
                _scanText = value;
                RaisePropertyChanged("ScanText");
            }
        }

        private string barcodeString;
        private StackPanel previousBarcodes;
        private string _cancelText;
        private string _scanText;

        private iSessionService sessionService;
        private iShoppingActivity shoppingActivity;
        private iDeviceService deviceService;
        private iLanguageService languageService;
        /// <summary>
        /// Barcode history, most recent first, without duplicates.
        /// </summary>
        private List<string> barcodes;

        public ManualBarcodeViewModel(iSessionService sessionService, iDeviceService deviceService, iLanguageService lngSvc)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.languageService = lngSvc;
            barcodes = new List<string>();
            PreviousBarcodes = new StackPanel();
            SelectBarcodeCommand = new RelayCommand<string>(SelectBarcode);
            ScanCommand = new RelayCommand(Scan);
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            // Clears the typed value on every load.
            BarcodeString = string.Empty;
            CancelText = languageService.GetValue("CANCEL");
            ScanText = languageService.GetValue("SCAN");
            // Depends on ViewUnloaded having cleared the panel's children; without that, the
            // buttons from earlier loads would still be there.
            PreviousBarcodes = PreviousBarcodesToButtons();
        }
        private void ViewUnloaded()
        {
            // Removes the history buttons; the barcodes list itself is kept.
            PreviousBarcodes.Children.Clear();
        }
        /// <summary>
        /// A null or empty barcode does nothing: no scan, no history change and no close.
        /// </summary>
        private void SelectBarcode(string barcode)
        {
            if (!string.IsNullOrEmpty(barcode))
            {
                deviceService.GetDevice<iBarcodeScanner>().ScanBarcode(barcode);
                // Example: with history [A, B, C], selecting B removes it and inserts it at the
                // front, giving [B, A, C]; a new value D gives [D, B, A, C].
                if (barcodes.Contains(barcode))
                {
                    barcodes.Remove(barcode);
                }
                barcodes.Insert(0, barcode);
                // Sends the same message as Cancel, so the dialog closes the same way after a
                // scan.
                MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>
                (
                new NotificationMessage<DialogWindowMessage>
                (
                    new DialogWindowMessage()
                    , "Cancel"
                ));
            }
        }

        /// <summary>
        /// Uses the typed text; an empty box is ignored by SelectBarcode.
        /// </summary>
        private void Scan()
        {
            SelectBarcode(BarcodeString);
        }

        /// <summary>
        /// Builds one button per history entry in list order, so the most recent appears at the
        /// top.
        /// </summary>
        private StackPanel PreviousBarcodesToButtons()
        {
            foreach (string barcode in barcodes)
            {
                var button = new Button()
                {
                    Margin = new Thickness(0, 2, 0, 2),
                    Style = Application.Current.FindResource("DefaultButton") as Style
                };

                // The path resolves against the button's DataContext, so it works only when that
                // context is this view model.
                button.SetBinding(ButtonBase.CommandProperty, new Binding("SelectBarcodeCommand"));
                // Uses the barcode string itself as the binding source, so the command receives
                // that barcode as its parameter.
                button.SetBinding(ButtonBase.CommandParameterProperty, new Binding()
                {
                    Source = barcode
                });
                button.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                button.VerticalContentAlignment = VerticalAlignment.Stretch;

                // Build grid
                var grid = new Grid() { Margin = new Thickness(0, 5, 0, 5) };
                // A single star-sized column that holds the centred barcode text.
                var leftSide = new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) };

                grid.ColumnDefinitions.Add(leftSide);

                var barcodeText = new TextBlock()
                {
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = barcode,
                    Style = Application.Current.FindResource("ProductSearchTextBlock") as Style
                };

                Grid.SetColumn(barcodeText, 0);
                grid.Children.Add(barcodeText);

                button.Content = grid;
                PreviousBarcodes.Children.Add(button);
            }
            return PreviousBarcodes;
        }

        /// <summary>
        /// Closes the dialog without scanning or changing the history.
        /// </summary>
        private void Cancel()
        {
            MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>
            (
            new NotificationMessage<DialogWindowMessage>
            (
            new DialogWindowMessage()
            , "Cancel"
            ));
        }
    }
}
