/*
 * Rotates active marquee advertisements from the database through one bound button, and shows a
 * logo after each full pass or whenever no advertisement is available. Loaded subscribes to
 * middleware advertisement updates, loads the ads and shows the first banner. Each banner is a new
 * Button whose storyboard fades it in, holds it and fades it out. The storyboard's Completed event
 * calls GetNextBannerAd again, so the cycle drives itself. The ad list, the rotation index and the
 * current storyboard are shared by these methods, and banners are built on the UI dispatcher. A
 * banner linked to an existing product becomes clickable and opens the product info dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using NLog;

using DatabaseService;
using MiddlewareService;
using LanguageService;
using UdpMessageService;
using ShoppingCartService;

using Discover.Ui.Model;
using Discover.Ui.View;


namespace Discover.Ui.ViewModel
{
   public class AdBannerViewModel : GalaSoft.MvvmLight.ViewModelBase
   {
      public ICommand ViewLoadedCommand { get; private set; }
      public ICommand ViewUnloadedCommand { get; private set; }
      public ICommand ViewProductCommand { get; private set; }

      /// <summary>
      /// A whole new banner control is built for every ad and exposed here, so the view shows
      /// whichever Button was set last.
      /// </summary>
      private Button _adBannerContent;
      public Button AdBannerContent
      {
         get { return _adBannerContent; }
         set
         {
            _adBannerContent = value;
            RaisePropertyChanged("AdBannerContent");
         }
      }
      
      private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

      /// <summary>
      /// Together with ANIMATION_DURATION this gives each banner 32 seconds: a 2 s fade-in, full
      /// visibility until the fade-out starts at 30 s, then a 2 s fade-out.
      /// </summary>
      private const int MAX_DISPLAY_TIME = 30; // defined in seconds
      private const int ANIMATION_DURATION = 2000; // defined in ms

      private List<Advertisement> advertisements;
      /// <summary>
      /// Position of the next item to show, from 0 up to the ad count; an index equal to the count
      /// stands for the logo.
      /// </summary>
      private int currentAdIndex;
      private iMiddlewareService middlewareService;
      private iShoppingCartService shoppingCartService;
      /// <summary>
      /// One-shot 5 second timer whose Elapsed handler advances to the next banner; AutoReset is
      /// false, so each Start gives a single tick.
      /// </summary>
      private Timer delayTimer;

      /// <summary>
      /// Holds the storyboard of the banner now on screen, so its Completed handler can be detached
      /// before the rotation restarts or the view goes away.
      /// </summary>
      private Storyboard story;

      public AdBannerViewModel(
         iMiddlewareService middlewareService,
         iLanguageService languageService,
         iShoppingCartService shoppingCartService)
      {
         this.middlewareService = middlewareService;
         this.shoppingCartService = shoppingCartService;

         ViewProductCommand = new RelayCommand<Product>(ViewProduct);
         ViewLoadedCommand = new RelayCommand(Loaded);
         ViewUnloadedCommand = new RelayCommand(Unloaded);

         advertisements = new List<Advertisement>();
         delayTimer = new Timer();
         delayTimer.Interval = 5000;
         delayTimer.AutoReset = false;
      }

      private void Loaded()
      {
         // The subscription is removed in Unloaded, so Loaded and Unloaded must come in pairs or
         // each update is handled twice.
         middlewareService.AdvertisementUpdate += MiddlewareService_PromotionUpdate;

         LoadBannerAds();

         delayTimer.Elapsed += DelayTimer_Elapsed;
         // Shows a banner at once instead of waiting for a storyboard or timer tick.
         GetNextBannerAd();
      }

      private void Unloaded()
      {
         middlewareService.AdvertisementUpdate -= MiddlewareService_PromotionUpdate;
         // Clears the ads; the next Loaded queries them again.
         advertisements = new List<Advertisement>();

         delayTimer.Elapsed -= DelayTimer_Elapsed;
         delayTimer.Stop();

         // Detaching stops the running storyboard from starting another banner after the view has
         // been unloaded.
         if (story != null)
            story.Completed -= Story_Completed;
      }

      /// <summary>
      /// Reloads the ads and continues the rotation at the current index, which is reset to 0 if it
      /// is now past the end. It runs on the UI dispatcher because CreateBannerAd builds WPF
      /// controls.
      /// </summary>
      private void MiddlewareService_PromotionUpdate(object sender, System.EventArgs e)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            // Without detaching, the storyboard being replaced would still fire Completed later
            // and advance the rotation a second time.
            if (story != null)
               story.Completed -= Story_Completed;
            LoadBannerAds();
            GetNextBannerAd();
         });
      }

      /// <summary>
      /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the next banner is created
      /// through the dispatcher.
      /// </summary>
      private void DelayTimer_Elapsed(object sender, ElapsedEventArgs e)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            GetNextBannerAd();
         });
      }
      
      /// <summary>
      /// Replaces the list with marquee ads that are active now. A null start or end date counts as
      /// open-ended, dates are compared with UTC now, and ads without a data file are left out.
      /// Include loads each ad's DataFile with it, so the image bytes can still be read after the
      /// context is disposed.
      /// </summary>
      private void LoadBannerAds()
      {
         try
         {
            using (var context = new EfDbContext())
            {
               advertisements = context.Advertisements
                                        .Include("DataFile")
                                        .Where(p => p.AdvertisementType == DatabaseService.AdvertisementTypes.Marquee
                                           && (p.StartDate == null || p.StartDate < DateTime.UtcNow)
                                           && (p.EndDate == null || p.EndDate > DateTime.UtcNow)
                                           && p.DataFile != null
                                        )
                                        .ToList();
            }
         }
         catch(Exception ex)
         {
            // On failure the list is emptied, so the next GetNextBannerAd shows the logo and stops
            // the timer.
            logger.Error(ex, "An exception was thrown while attempting to load promotional marquee banners");

            advertisements = new List<Advertisement>();
            delayTimer.Stop();
         }
      }

      private void GetNextBannerAd()
      {
         if (advertisements.Any())
         {
            // Go through all of the banner ads, then display the logo.
            // The cycle repeats.

            if (currentAdIndex > advertisements.Count) // 1 more than the number of ads, to include the logo
            {
               currentAdIndex = 0; // will restart at first ad.
            }

            // ElementAtOrDefault returns null for an index equal to the count, and CreateBannerAd
            // draws that null as the logo. With 3 ads the indices run 0, 1, 2 (ads), then 3
            // (logo). The post-increment then leaves 4, which is above 3, so the next call resets
            // the index to 0.
            var currentAdvertisement = advertisements.ElementAtOrDefault(currentAdIndex++);

            CreateBannerAd(currentAdvertisement);
         }
         else
         {
            // With no ads the logo is drawn at full opacity with no fade, and the timer is
            // stopped.
            CreateBannerAd();
            delayTimer.Stop();
         }
      }
      
      /// <summary>
      /// CreateBannerAd creates a banner and its fade animation for the given advertisement,
      /// or the logo when none is given.
      /// </summary>
      private void CreateBannerAd(Advertisement currentAdvertisement = null)
      {
         try
         {
            // The new Button is assigned first, so the view switches to it at once; the settings
            // below go to the same instance through the property getter.
            AdBannerContent = new Button();
            AdBannerContent.Style = Application.Current.FindResource("DefaultNonFocusButton") as Style;
            AdBannerContent.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            AdBannerContent.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            AdBannerContent.Background = new SolidColorBrush() { Color = Colors.Transparent };
            AdBannerContent.BorderBrush = new SolidColorBrush() { Color = Colors.Transparent };

            if (currentAdvertisement != null)
            {
               try
               {
                  // The bytes are copied into a separate MemoryStream that stays as StreamSource.
                  // It is rewound to its start so EndInit decodes the whole image. The using only
                  // disposes the stream wrapped around the byte array.
                  var imageSource = new BitmapImage();
                  imageSource.BeginInit();
                  imageSource.StreamSource = new MemoryStream();
                  using (MemoryStream ms = new MemoryStream(currentAdvertisement.DataFile.Data))
                  {
                     ms.CopyTo(imageSource.StreamSource);
                     imageSource.StreamSource.Seek(0, SeekOrigin.Begin);
                  }
                  imageSource.EndInit();
                  // Freezing makes the bitmap read-only and usable from any thread.
                  imageSource.Freeze();

                  AdBannerContent.Content = new System.Windows.Controls.Image
                  {
                     Source = imageSource,
                     Stretch = System.Windows.Media.Stretch.Uniform
                  };

                  // Only an ad whose product row exists gets a command; otherwise the button has
                  // no command and clicks do nothing.
                  if (currentAdvertisement.ProductId != null)
                  {
                     using (var context = new EfDbContext())
                     {
                        var p = context.Products.Where(x => x.Id == currentAdvertisement.ProductId).FirstOrDefault();
                        if (p != null)
                        {
                           // The command path resolves against the button's inherited DataContext,
                           // and the product is passed as the command parameter to ViewProduct.
                           AdBannerContent.SetBinding(Button.CommandProperty, new Binding("ViewProductCommand"));
                           AdBannerContent.SetBinding(Button.CommandParameterProperty, new Binding
                           {
                              Source = p
                           });
                        }
                     }
                  }
               }
               catch (Exception ex)
               {
                  // A failed image decode or product lookup still leaves a banner: it shows the
                  // DefaultBannerAd resource, and the animation below still runs.
                  logger.Error(ex, "An exception was thrown while attempting to load promotional adBanner");

                  AdBannerContent.Content = new System.Windows.Controls.Image
                  {
                     Source = (Application.Current.FindResource("DefaultBannerAd") as ImageSource)
                  };
               }
            }
            else
            {
               // A null advertisement means either the logo slot of the cycle or an empty ad list.
               AdBannerContent.Content = new Image
               {
                  Source = (Application.Current.FindResource("BadgeLogo") as ImageSource)
               };
            }
            
            story = new Storyboard();
            TimeSpan duration = TimeSpan.FromMilliseconds(ANIMATION_DURATION);

            // With ads present the banner fades from 0 to 1 and back. With none, both animations
            // run from 1 to 1, so the logo stays fully visible while the timing still raises
            // Completed and rebuilds it every cycle.
            var initialOpacity = advertisements.Count > 0 ? 0.0 : 1.0;

            DoubleAnimation displayAnimation = new DoubleAnimation
            {
               From = initialOpacity,
               To = 1.0,
               Duration = new Duration(duration)
            };

            DoubleAnimation fadeoutAnimation = new DoubleAnimation
            {
               From = 1.0,
               To = initialOpacity,
               Duration = new Duration(duration)
            };

            // delay fade out animation
            fadeoutAnimation.BeginTime = TimeSpan.FromSeconds(MAX_DISPLAY_TIME);

            Storyboard.SetTarget(displayAnimation, AdBannerContent);
            Storyboard.SetTargetProperty(displayAnimation, new PropertyPath(UIElement.OpacityProperty));
            story.Children.Add(displayAnimation);
            // The storyboard is started once with only the fade-in, then started again after the
            // fade-out is added. The second Begin restarts both children from time zero, and
            // Completed fires when the fade-out ends at 32 s.
            story.Begin(AdBannerContent);

            Storyboard.SetTarget(fadeoutAnimation, AdBannerContent);
            Storyboard.SetTargetProperty(fadeoutAnimation, new PropertyPath(UIElement.OpacityProperty));
            story.Children.Add(fadeoutAnimation);
            // Completed starts the next banner; this is how the rotation advances.
            story.Completed += Story_Completed;
            story.Begin(AdBannerContent);
         }
         catch (Exception ex)
         {
            logger.Error(ex, "An exception was thrown while attempting to load banner ad");
            // Any failure while building a banner moves straight on to the next item.
            EndOfBannerDisplay();
         }
      }

      private void Story_Completed(object sender, System.EventArgs e)
      {
         EndOfBannerDisplay();
      }
      
      private void EndOfBannerDisplay()
      {
         // Dispatcher.Invoke called from the UI thread runs the action directly, so this works
         // both from Completed and from CreateBannerAd's catch.
         Application.Current.Dispatcher.Invoke(() =>
         {
            GetNextBannerAd();
         });
      }

      /// <summary>
      /// Opens the product info dialog for a clicked banner's product. It reuses the matching
      /// shopping cart line, with its quantity and slots, or builds a one-item line that is not
      /// added to the cart here. A null product is ignored.
      /// </summary>
      private void ViewProduct(Product selectedProduct)
      {
         if (selectedProduct != null)
         {
            // Get the item from the shopping cart. If none exists, create one.
            var shoppingCartItem = shoppingCartService.ShoppingCart.Where(x => x.Product.Id == selectedProduct.Id).FirstOrDefault();
            if(shoppingCartItem == null)
            {
               shoppingCartItem = new ShoppingCartItem
               {
                  Product = selectedProduct,
                  Quantity = 1,
                  ScannedBarcode = selectedProduct.Barcodes,
                  SlotNumbers = new Dictionary<int, int>()
               };
            }

            // ProductInfoViewModel comes from the shared container and is filled before the
            // message is sent, so the dialog shows this product when it opens.
            var vm = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ProductInfoViewModel>();
            vm.SetProductInfo(new CartItemViewModel(shoppingCartItem, shoppingCartItem.SlotNumbers), 0);

            // The dialog is sent under the name ProductInfo with a 30000 ms timeout.
            MessengerInstance.Send(
               new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(
                  new DialogWindowMessage
                  {
                     UserControlType = typeof(Discover.Ui.View.ProductInfoControl)
                     ,DialogTimeout = new DialogTimeoutMessage 
                     { 
                        Name = "ProductInfo",
                        Timeout = 30000
                     }
                  }, "ShowProductInfo"));
         }
      }
   }
}
