/*
 * Runs a WPF screen saver that rotates advertisements, building each slide as a Grid in
 * DisplayContent for the view to host. A one-shot 250 ms timer calls GetNextDisplay on the UI
 * dispatcher. That method picks either an ad requested from the Vengo service or the next locally
 * stored ad, and CreateAdDisplay turns it into an image banner or a video. Once content is
 * showing, AdvertisementDisplayed adds a sliding message bar; when its fade-out storyboard
 * completes, EndOfDisplay clears handlers, advances CurrentAdIndex and restarts the timer, which
 * closes the loop. ViewLoaded must run before any display because it builds the color sets, loads
 * the ads and starts the first tick, and ViewUnloaded stops the cycle.
 */
using ConfigurationService;
using DatabaseService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanguageService;
using MiddlewareService;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Discover.Ui.Model;
using System.Data.Entity;
using System.Timers;
using System.Net.Http;
using Discover.Ui.Util;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// This class contains simple notification and data binding capabilities.
    /// Use it to notify the view that some data, or the state of the ViewModel, has changed.
    /// </summary>
    public class ScreenSaverViewModel : ViewModelBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private Grid _displayContent;
        private double actualHeight;
        private double actualWidth;

        /// <summary>
        /// Takes a direction string: text containing "LEFT" in any case steps back, any other
        /// non-empty text steps forward, and null or empty jumps to the first ad.
        /// </summary>
        public ICommand IndexPromoCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a worker thread, which is why its handler
        /// marshals to the dispatcher before touching WPF elements.
        /// </summary>
        private Timer delayTimer;

        /// <summary>
        /// Cached eligible ads, replaced by LoadAds on a middleware update, when the rotation
        /// passes its end, and when the list is empty.
        /// </summary>
        private List<Advertisement> ads;
        private const int MAX_DISPLAY_TIME = 15;
        /// <summary>
        /// Seconds used for the bar's slide-in delay, the slide-in length and the fade-out length.
        /// </summary>
        private const int PROMO_ANIMATION_DURATION = 2;
        private const int MAX_LOGO_WIDTH = 500;
        /// <summary>
        /// Fade-out storyboard of the current slide; its Completed event is what moves the rotation
        /// on.
        /// </summary>
        Storyboard BannerStory;

        public Grid DisplayContent
        {
            get { return _displayContent; }
            set
            {
                _displayContent = value;
                RaisePropertyChanged("DisplayContent");
            }
        }

        /// <summary>
        /// Set from outside and read by CreateAdDisplay to size every slide, so both must hold the
        /// view's size before a slide is built.
        /// </summary>
        public double ActualHeight
        {
            get { return actualHeight; }
            set
            {
                actualHeight = value;
                RaisePropertyChanged("ActualHeight");
            }
        }
        public double ActualWidth
        {
            get { return actualWidth; }
            set
            {
                actualWidth = value;
                RaisePropertyChanged("ActualWidth");
            }
        }

        /// <summary>
        /// Fallback used by AdvertisementDisplayed when colorSets has no entry for the current
        /// index.
        /// </summary>
        private ColorSet defaultColorSet;
        /// <summary>
        /// Keys 0 to 2, filled in ViewLoaded and stepped through one per slide.
        /// </summary>
        private Dictionary<int, ColorSet> colorSets;
        /// <summary>
        /// Used only for the random placement of half-size banners.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// MediaElement of the current video slide; ClearEvents detaches its handlers and drops it.
        /// </summary>
        private MediaElement videoContent;
        /// <summary>
        /// Polls playback once per second for Vengo tracking; it exists only while a Vengo video is
        /// showing.
        /// </summary>
        private DispatcherTimer videoTimer;
        private double videoVolume;
        /// <summary>
        /// Counts every GetNextDisplay call, whatever the outcome; its value modulo 10 decides
        /// between Vengo and the local list.
        /// </summary>
        private int displayCount = 0;
        /// <summary>
        /// Position in ads; it may equal ads.Count, which is the slot where the logo is shown and
        /// the list is reloaded.
        /// </summary>
        private int CurrentAdIndex = 0;
        /// <summary>
        /// Value of CurrentAdIndex when the current slide was chosen; StoryCompleted compares the
        /// two before advancing.
        /// </summary>
        private int LastPromoIndex = 0;
        private int CurrentColorSetIndex = 0;
        /// <summary>
        /// Set by IndexAd so that the next display skips Vengo; GetNextDisplay clears it after each
        /// call.
        /// </summary>
        private bool manualIndex = false;

        string BannerMessage;

        /// <summary>
        /// The Vengo fields below are only meaningful while a Vengo ad is showing: vast, adId and
        /// creativeId identify it, and the four flags make each tracking event fire once.
        /// ClearEvents resets all of them.
        /// </summary>
        private bool vengoEnabled = false;
        private int vengoRatio;
        private Vengo.VengoLibrary vengo;
        /// <summary>
        /// Download attempt counts keyed by Vengo media id; an id with no entry counts as zero.
        /// </summary>
        private Dictionary<string, int> vengoFailed;
        private VAST vast;
        private string adId;
        private string creativeId;
        private bool videoStart;
        private bool videoFirstQuartile;
        private bool videoMidpoint;
        private bool videoThirdQuartile;

        private iMiddlewareService middlewareService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;

        /// <summary>
        /// Initializes a new instance of the ScreenSaverViewModel class.
        /// </summary>
        public ScreenSaverViewModel(iMiddlewareService middlewareService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.middlewareService = middlewareService;
            this.languageService = languageService;
            this.configurationService = configurationService;

            delayTimer = new Timer();
            delayTimer.Interval = 250;
            // Fires once per Start, so each slide must schedule the next one explicitly, through
            // EndOfDisplay or IndexAd.
            delayTimer.AutoReset = false;

            IndexPromoCommand = new RelayCommand<string>(IndexAd);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);

            vengoFailed = new Dictionary<string, int>();
        }

        private void ViewLoaded()
        {
            // Entry 0 takes its brushes from application resources, and the as casts leave them
            // null if those resources are not SolidColorBrush.
            colorSets = new Dictionary<int, ColorSet>()
            {
                { 0, new ColorSet(){ Primary = Application.Current.FindResource("ScreenSaverBannerColor") as System.Windows.Media.SolidColorBrush, Secondary = Application.Current.FindResource("ScreenSaverBannerFont") as System.Windows.Media.SolidColorBrush} },
                { 1, new ColorSet(){ Primary = System.Windows.Media.Brushes.White, Secondary = System.Windows.Media.Brushes.Black} },
                { 2, new ColorSet(){ Primary = System.Windows.Media.Brushes.Black, Secondary = System.Windows.Media.Brushes.White} }
            };

            BannerMessage = languageService.GetValueToUpper("SCREEN_SAVER_MESSAGE");

            // Ads are loaded before the timer starts, so the first tick 250 ms later has a list to
            // pick from.
            LoadAds();
            // Each load adds one Elapsed handler and ViewUnloaded removes one, so a view that
            // loads and unloads repeatedly does not stack handlers.
            delayTimer.Elapsed += DelayTimeCompleted;
            delayTimer.Start();

            middlewareService.AdvertisementUpdate += MiddlewareService_AdvertisementUpdate;

            // The volume setting is a decimal defaulting to 0, which mutes video; it is cast to
            // double for MediaElement.Volume, which WPF expects in the 0 to 1 range.
            videoVolume = (double)configurationService.GetValue(SettingNames.SCREENSAVER_VOLUME, 0m);
            vengoEnabled = configurationService.GetValue(SettingNames.VENGO_ENABLED, false);
            // The client is created only when Vengo is enabled; otherwise vengo stays null, and
            // AdvertisementDisplayed and StoryCompleted check for that.
            if (vengoEnabled)
            {
                // Defaults to 8, meaning 8 of every 10 displays try Vengo first.
                vengoRatio = configurationService.GetValue(SettingNames.VENGO_RATIO, 8);
                var uri = configurationService.GetValue(SettingNames.VENGO_URI);
                var orgId = configurationService.GetValue(SettingNames.VENGO_ORGID);
                var aduintId = configurationService.GetValue(SettingNames.VENGO_ADUNITID);
                vengo = new Vengo.VengoLibrary(uri, orgId, aduintId);
            }
        }

        private void ViewUnloaded()
        {
            // Stops the timer and tears down the current slide before the handlers are detached.
            ResetAds();
            delayTimer.Elapsed -= DelayTimeCompleted;
            middlewareService.AdvertisementUpdate -= MiddlewareService_AdvertisementUpdate;
        }

        private void MiddlewareService_AdvertisementUpdate(object sender, EventArgs e)
        {
            // The update may arrive off the UI thread; running LoadAds through the dispatcher
            // means the list is never replaced while GetNextDisplay, which also runs there, is
            // reading it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadAds();
            });
        }

        private void DelayTimeCompleted(object sender, ElapsedEventArgs e)
        {
            // Marshals the tick to the UI thread, because GetNextDisplay creates WPF elements.
            Application.Current.Dispatcher.Invoke(() =>
            {
                GetNextDisplay();
            });
        }

        private void LoadAds()
        {
            using (var db = new EfDbContext())
            {
                // Keeps retailer ads, promotions flagged for the screen saver and video products
                // whose start date has passed and end date has not, with a missing date leaving
                // that side open. Include loads the file bytes with each ad so they stay usable
                // after the context is disposed.
                ads = db.Advertisements
                    .Include(p => p.DataFile)
                    .Where(p => (p.AdvertisementType == AdvertisementTypes.RETAILER ||
                                  (p.AdvertisementType == AdvertisementTypes.PROMOTION && p.ScreenSaver) ||
                                  p.AdvertisementType == AdvertisementTypes.VIDEO_PRODUCT) &&
                                (!p.StartDate.HasValue || p.StartDate < DateTime.Now) &&
                                (!p.EndDate.HasValue || p.EndDate > DateTime.Now))
                    .ToList();

                // Stamps each loaded ad's data file as accessed now.
                ads.ForEach(x => x.DataFile.LastAccessed = DateTime.Now);
                db.SaveChangesAsync();
            }
        }

        private Advertisement GetVengoMedia(VAST vast)
        {
            Advertisement ad = null;

            try
            {
                if (vast.Ad != null)
                {
                    // Only the first ad, its first creative and its first media file are read. Any
                    // missing element or failed cast throws into the catch below, which yields a
                    // null result.
                    var linear = (VASTADInLineCreativeLinear)((VASTADInLine)vast.Ad[0].Item).Creatives[0].Item;
                    var uri = linear.MediaFiles[0].Value;
                    var videoGuid = linear.MediaFiles[0].id;
                    
                    using (var db = new EfDbContext())
                    {
                        // The media id doubles as the DataFile key, so media downloaded earlier is
                        // reused from the database instead of being fetched again.
                        var vengoFile = db.DataFiles.Where(x => x.Id == videoGuid).FirstOrDefault();
                        if (vengoFile == null)
                        {
                            int retry = 0;
                            vengoFailed.TryGetValue(videoGuid, out retry);

                            // A download is tried only while the recorded count for this id is
                            // below 4. If AdMedia returns null, nothing is stored and vengoFile
                            // stays null, so no ad is built.
                            if (retry < 4)
                            {
                                logger.Info($"Vengo media ({videoGuid}) not in Database - Downloading");
                                var videoBytes = vengo.AdMedia(uri);
                                if (videoBytes != null)
                                {
                                    vengoFile = new DataFile()
                                    {
                                        Id = videoGuid,
                                        Data = videoBytes,
                                        LastAccessed = DateTime.Now,
                                        Created = DateTime.Now
                                    };

                                    db.DataFiles.Add(vengoFile);
                                    db.SaveChanges();
                                    logger.Info($"Vengo media ({videoGuid}) added to Database");
                                }
                            }
                            else
                            {
                                if (retry == 0)
                                {
                                    vengoFailed.Add(videoGuid, ++retry);
                                }
                                else
                                {
                                    vengoFailed[videoGuid] = ++retry;
                                }

                                logger.Error($"Vengo media failed to download {videoGuid} @ {uri} Attempt: {retry}");
                            }
                        }
                        else
                        {
                            logger.Info($"Vengo media cache loaded {videoGuid} @ {uri}");
                            vengoFile.LastAccessed = DateTime.Now;
                            db.SaveChangesAsync();
                        }

                        if (vengoFile != null)
                        {
                            var mimeType = linear.MediaFiles[0].type;
                            AdvertisementTypes? advertisementType = null;
                            // An MP4 becomes a video slide and a JPEG becomes a promotion image.
                            // Any other type leaves advertisementType null and the result null.
                            switch (mimeType)
                            {
                                case "video/mp4":
                                    advertisementType = AdvertisementTypes.VIDEO_PRODUCT;
                                    break;
                                case "image/jpeg":
                                    advertisementType = AdvertisementTypes.PROMOTION;
                                    break;
                                default:
                                    logger.Error($"Unknown mimeType: {mimeType}");
                                    break;
                            }

                            if (advertisementType.HasValue)
                            {
                                // Built in memory only and never saved. FullScreen makes
                                // CreateAdDisplay show the image edge to edge without text, and
                                // ScreenSaver lets a promotion pass its image branch.
                                ad = new Advertisement()
                                {
                                    Title = $"Vengo {mimeType}",
                                    DataFile = vengoFile,
                                    DataFileGuid = vengoFile.Id,
                                    ScreenSaver = true,
                                    FullScreen = true,
                                    AdvertisementType = advertisementType.Value
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return ad;
        }

        private void GetNextDisplay()
        {
            try
            {
                // With vengoRatio 8, displayCount values 0 to 7 go to Vengo, 8 and 9 go to the
                // local list, and 10 starts over. A ratio of 10 or more sends every automatic
                // display to Vengo, 0 sends none, and a manually chosen ad always comes from the
                // local list.
                if (vengoEnabled && !manualIndex && ((displayCount % 10) < vengoRatio))
                {
                    logger.Info($"GetNextDisplay - Get Vengo {displayCount} % {vengoRatio}");
                    vast = vengo.AdRequest();

                    // Check file exist or download from Vengo
                    var ad = GetVengoMedia(vast);

                    logger.Info($"Vengo Vast - video downloaded");
                    // On success vast stays set so CreateAdDisplay attaches tracking. On failure
                    // it is cleared so the logo slide sends no Vengo events.
                    if (vast != null && ad != null)
                    {
                        adId = vast.Ad[0].id;
                        var creative = (VASTADInLine)vast.Ad[0].Item;
                        creativeId = creative.Creatives[0].id;

                        CreateAdDisplay(ad);
                    }
                    else
                    {
                        vast = null;
                        CreateAdDisplay(displayLogo: true);
                        logger.Error($"Unable to load Vengo - showing default slide");
                    }

                    // Makes the two indexes equal so StoryCompleted advances once this slide's bar
                    // has faded.
                    LastPromoIndex = CurrentAdIndex;
                }
                else if (ads.Any())
                {
                    // An index equal to Count marks the end of a pass: the list is refreshed and
                    // the logo is shown once, then GetNextPromoIndex wraps to 0. With 3 ads the
                    // order is 0, 1, 2, logo, 0.
                    if (CurrentAdIndex < ads.Count())
                    {
                        var advertisement = ads.ElementAtOrDefault(CurrentAdIndex);
                        CreateAdDisplay(advertisement);
                    }
                    else
                    {
                        LoadAds();
                        CreateAdDisplay(displayLogo: true);
                    }

                    LastPromoIndex = CurrentAdIndex;
                }
                else
                {
                    // With no ads, loading is retried and the logo keeps the cycle going.
                    LoadAds();
                    CreateAdDisplay(displayLogo: true);
                }
            }
            catch (Exception ex)
            {
                // Any failure falls back to the logo, so a storyboard still exists to continue the
                // cycle.
                logger.Error(ex, "An unhandled exception has occurred - showing default slide");
                CreateAdDisplay(displayLogo: true);
            }

            // Clearing manualIndex here means only the single display that follows IndexAd skips
            // Vengo.
            displayCount++;
            manualIndex = false;
        }

        private void IndexAd(string direction)
        {
            // Stops the timer and tears down the current slide before the index changes, so the
            // old storyboard no longer triggers an advance.
            ResetAds();
            if (ads?.Count > 0)
            {
                if (!string.IsNullOrEmpty(direction))
                {
                    var index = 0;
                    if (direction.ToUpper().Contains("LEFT"))
                    {
                        // With 3 ads, LEFT from index 0 wraps to 2, and LEFT from 2 goes to 1.
                        if(CurrentAdIndex == 0)
                        {
                            index = ads.Count -1;
                        }
                        else
                        {
                            index = CurrentAdIndex > 0 ? CurrentAdIndex - 1 : 0;
                        }
                    }
                    else
                    {
                        // With 3 ads, a step right from 2 reaches 3, the logo slot, and a step
                        // right from 3 wraps to 0.
                        index = CurrentAdIndex >= ads.Count() ? 0 : CurrentAdIndex + 1;
                    }

                    GetNextPromoIndex(index);
                }
                else
                {
                    GetNextPromoIndex(0);
                }

                // The chosen ad is shown on the next tick, 250 ms later, from the local list.
                manualIndex = true;
                delayTimer.Start();
            }
            else
            {
                // No ads to step through: the list is reloaded and the logo is shown at once
                // instead of waiting for a tick.
                LoadAds();
                CreateAdDisplay(displayLogo: true);
            }
        }

        private void GetNextPromoIndex(int? overrideValue = null)
        {
            // An override sets the index directly, even to a value outside the list.
            if (overrideValue != null)
            {
                CurrentAdIndex = overrideValue.Value;
                return;
            }

            // Increments up to and including ads.Count and then wraps to 0, so each pass ends at
            // the logo slot that GetNextDisplay handles.
            if (CurrentAdIndex < ads.Count())
            {
                CurrentAdIndex++;
            }
            else
            {
                CurrentAdIndex = 0;
            }
        }

        private void ResetAds()
        {
            delayTimer.Stop();
            // Jumps the fade to its end state before ClearEvents detaches StoryCompleted.
            BannerStory?.SkipToFill();
            ClearEvents();
            DisplayContent?.Children.Clear();
            BannerStory = null;
            DisplayContent = null;
            // Manual navigation restarts the bar colors at set 0.
            CurrentColorSetIndex = 0;
        }

        private void CreateAdDisplay(Advertisement advertisement = null, bool displayLogo = false)
        {
            try
            {
                logger.Info($"Title:{advertisement?.Title} Type:{(advertisement != null && advertisement.AdvertisementType == AdvertisementTypes.VIDEO_PRODUCT ? "Video" : "Image")}");
                Image image = null;

                // For a height of 1080 the ratio is 108, giving rows of 972* and 108*, a 90/10
                // split. Star rows use only the proportion, but the banner heights below use ratio
                // * 9 as pixels.
                var ratio = ActualHeight / 10;

                DisplayContent = new Grid();
                DisplayContent.RowDefinitions.Add(new RowDefinition() { Height = new System.Windows.GridLength(ratio * 9,System.Windows.GridUnitType.Star) });
                DisplayContent.RowDefinitions.Add(new RowDefinition() { Height = new System.Windows.GridLength(ratio, System.Windows.GridUnitType.Star) });

                if (advertisement != null && advertisement.AdvertisementType == AdvertisementTypes.VIDEO_PRODUCT)
                {
                    // Every video overwrites the same temporary file. If writing fails,
                    // EndOfDisplay skips to the next ad.
                    var uri = ByteArrayToFile($"{System.IO.Path.GetTempPath()}advertisement.mp4", advertisement.DataFile.Data);
                    if (uri == null)
                    {
                        EndOfDisplay();
                        return;
                    }

                    videoContent = new MediaElement();
                    videoContent.Source = uri;
                    videoContent.Volume = videoVolume;
                    videoContent.UnloadedBehavior = MediaState.Close;
                    // For videos, AdvertisementDisplayed waits for MediaOpened because the bar's
                    // timing needs the video's length.
                    videoContent.MediaOpened += VideoContent_MediaOpened;
                    videoContent.MediaFailed += VideoContent_MediaFailed;
                    // A non-null vast marks a Vengo ad, the only kind that gets the playback
                    // tracking timer.
                    if (vast != null)
                    {
                        videoContent.Loaded += VideoContent_Loaded;
                    }

                    DisplayContent.Children.Add(videoContent);
                }
                else if (displayLogo || 
                        (advertisement != null && advertisement.AdvertisementType == AdvertisementTypes.PROMOTION && advertisement.ScreenSaver == true) ||
                        (advertisement != null && advertisement.AdvertisementType == AdvertisementTypes.RETAILER))
                {
                    // The four star rows in a 5:1:2:0.5 ratio hold the image, title, description
                    // and date line.
                    Grid banner = new Grid()
                    {
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top
                    };
                    banner.RowDefinitions.Add(new RowDefinition() { Height = new System.Windows.GridLength(5, System.Windows.GridUnitType.Star) });
                    banner.RowDefinitions.Add(new RowDefinition() { Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                    banner.RowDefinitions.Add(new RowDefinition() { Height = new System.Windows.GridLength(2, System.Windows.GridUnitType.Star) });
                    banner.RowDefinitions.Add(new RowDefinition() { Height = new System.Windows.GridLength(0.5, System.Windows.GridUnitType.Star) });

                    TextBlock label;
                    Style style = Application.Current.FindResource("ScreenSaverTextBlock") as Style;

                    if (displayLogo)
                    {
                        image = new Image()
                        {
                            Source = (System.Windows.Media.ImageSource)Application.Current.FindResource("BadgeLogo"),
                            Stretch = System.Windows.Media.Stretch.Uniform
                        };
                    }
                    else
                    {
                        // The bytes are copied into a separate stream, which is rewound before
                        // EndInit. OnLoad decodes during EndInit so the stream is not read later,
                        // and Freeze makes the bitmap immutable.
                        var bmpImage = new BitmapImage();
                        bmpImage.BeginInit();
                        bmpImage.StreamSource = new MemoryStream();

                        bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                        bmpImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;

                        using (MemoryStream ms = new MemoryStream(advertisement.DataFile.Data))
                        {
                            ms.CopyTo(bmpImage.StreamSource);
                            bmpImage.StreamSource.Seek(0, SeekOrigin.Begin);
                        }

                        bmpImage.EndInit();
                        bmpImage.Freeze();

                        image = new Image()
                        {
                            Source = bmpImage,
                            Stretch = System.Windows.Media.Stretch.Uniform
                        };
                    }

                    // Zero margins for full screen or displaying the logo as the advertisement
                    if (displayLogo || advertisement.FullScreen)
                    {
                        // Fills the full width and the pixel height of row 0; the image spans the
                        // first three banner rows and no text is added.
                        banner.Width = ActualWidth;
                        banner.Height = ratio * 9;
                        banner.Margin = new Thickness(0, 0, 0, 0);

                        Grid.SetRowSpan(image, 3);
                        banner.Children.Add(image);
                    }
                    else
                    {
                        // Half size at a random offset below half the width and height, so the
                        // banner stays inside row 0. At 1920x1080 the banner is 960x486, with a
                        // left margin of 0 to 959 and a top margin of 0 to 485.
                        banner.Width = ActualWidth / 2;
                        banner.Height = ratio * 9 / 2;
                        banner.Margin = new Thickness(random.Next((int)(ActualWidth / 2)), random.Next((int)(ratio * 9 / 2)), 0, 0);
                        banner.Children.Add(image);

                        label = new TextBlock()
                        {
                            Style = style,
                            VerticalAlignment = System.Windows.VerticalAlignment.Top
                        };
                        label.Text = advertisement.Title;
                        Grid.SetRow(label, 1);
                        banner.Children.Add(label);

                        label = new TextBlock()
                        {
                            Style = style,
                            VerticalAlignment = System.Windows.VerticalAlignment.Top,
                            TextTrimming = TextTrimming.CharacterEllipsis,
                        };
                        // Descriptions longer than 250 characters are cut to 246 plus "...", which
                        // makes 249 characters.
                        label.Text = advertisement.Description?.Length > 250 ? $"{advertisement.Description?.Substring(0, 246)}..." : advertisement?.Description;
                        Grid.SetRow(label, 2);
                        banner.Children.Add(label);

                        // With a start date the line reads "Offer good start thru end" inside a
                        // shrink-only Viewbox; with only an end date it reads "Offer good thru
                        // end" without one.
                        if (advertisement.StartDate != null)
                        {
                            label = new TextBlock()
                            {
                                Style = style
                            };
                            label.Text = $"Offer good {advertisement.StartDate.Value.ToShortDateString()}";
                            if (advertisement.EndDate != null)
                            {
                                label.Text += $" thru {advertisement.EndDate.Value.ToShortDateString()}";
                            }

                            var contents = new Viewbox()
                            {
                                Stretch = System.Windows.Media.Stretch.Uniform,
                                StretchDirection = StretchDirection.DownOnly,
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            };
                            contents.Child = label;
                            Grid.SetRow(contents, 3);
                            banner.Children.Add(contents);
                        }
                        else if (advertisement.EndDate != null)
                        {
                            label = new TextBlock()
                            {
                                Style = style,
                                VerticalAlignment = System.Windows.VerticalAlignment.Center
                            };
                            label.Text = $"Offer good thru {advertisement.EndDate.Value.ToShortDateString()}";
                            Grid.SetRow(label, 3);
                            banner.Children.Add(label);
                        }
                    }

                    DisplayContent.Children.Add(banner);
                    // The banner was just added, so this holds for every image or logo slide, and
                    // each one gets its message bar.
                    if(DisplayContent.Children.Count > 0)
                    {
                        AdvertisementDisplayed();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was thrown while attempting to load Advertisement content");
                // Any failure while building the slide moves on to the next one.
                EndOfDisplay();
            }
        }

        private void VideoContent_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Polls once per second; ClearEvents stops and drops this timer.
                videoTimer = new DispatcherTimer();
                videoTimer.Interval = TimeSpan.FromSeconds(1);
                videoTimer.Tick += VideoTimer_Tick;
                videoTimer.Start();
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
        }

        private void VideoContent_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Seconds are truncated, so a 29.8 s video gives 29, and the bar fades from 31 s to 33
            // s.
            AdvertisementDisplayed((int)videoContent.NaturalDuration.TimeSpan.TotalSeconds);
        }

        private void VideoContent_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Only a failure with no decoded video stream falls back to the logo.
            if (!videoContent.HasVideo)
            {
                logger.Error("Advertisement video corrupted or type not supported");
                ClearEvents();
                CreateAdDisplay(displayLogo: true);
            }
        }

        /// <summary>
        /// The flags allow each event once per ad. For a 20 s video, the first quartile is sent on
        /// the first tick after 5 s, the midpoint after 10 s and the third quartile after 15 s.
        /// Completion is sent from StoryCompleted.
        /// </summary>
        private void VideoTimer_Tick(object sender, EventArgs e)
        {
            var current = videoContent.Position.Ticks;

            if(current > 0 && !videoStart)
            {
                vengo.AdTracking(adId, creativeId, Vengo.VengoLibrary.EVENT_START);
                videoStart = true;
            }

            long total = 0;
            // The quartile checks wait until the duration is known.
            if (videoContent.NaturalDuration.HasTimeSpan)
            {
                total = videoContent.NaturalDuration.TimeSpan.Ticks;
                if (current > total * 0.25 && !videoFirstQuartile)
                {
                    vengo.AdTracking(adId, creativeId, Vengo.VengoLibrary.EVENT_FIRST_QUARTILE);
                    videoFirstQuartile = true;
                }

                if (current > total * 0.5 && !videoMidpoint)
                {
                    vengo.AdTracking(adId, creativeId, Vengo.VengoLibrary.EVENT_MIDPOINT);
                    videoMidpoint = true;
                }

                if (current > total * 0.75 && !videoThirdQuartile)
                {
                    vengo.AdTracking(adId, creativeId, Vengo.VengoLibrary.EVENT_THIRD_QUARTILE);
                    videoThirdQuartile = true;
                }
            }
        }

        /// <summary>
        /// Adds the message bar in row 1 and starts its fade-out. For an image, duration is 17: the
        /// bar slides up from 200 px below between 2 s and 4 s and fades from 17 s to 19 s, when
        /// Completed fires. A 30 s video gives a fade from 32 s to 34 s.
        /// </summary>
        private void AdvertisementDisplayed(int animationTimeOverride = 0)
        {
            // Reports a Vengo ad as played once its slide is showing.
            if (vengo != null && !string.IsNullOrEmpty(adId))
            {
                vengo.AdPlay(adId);
            }

            var style = Application.Current.FindResource("ScreenSaverTextBlock") as Style;
            ColorSet colorSet;

            var duration = 17;
            // With 3 color sets the sequence runs 0, 1, 2, 0 and so on.
            if(CurrentColorSetIndex >= colorSets.Count())
            {
                CurrentColorSetIndex = 0;
            }
            // A missing key yields a default pair with a null Value, which sends the lookup to
            // defaultColorSet.
            colorSet = colorSets.Where(x => x.Key == CurrentColorSetIndex).FirstOrDefault().Value;

            if(colorSet == null)
            {
                colorSet = defaultColorSet;
            }

            var banner = new Grid() { Background = colorSet.Primary };
            if (animationTimeOverride > 0)
            {
                duration = animationTimeOverride + PROMO_ANIMATION_DURATION;
            }

            var timeSpan = TimeSpan.FromSeconds(PROMO_ANIMATION_DURATION);


            var moveTransform = new System.Windows.Media.TranslateTransform(0, 200);
            
            var fadeOut = new System.Windows.Media.Animation.DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = new Duration(timeSpan),
                BeginTime = TimeSpan.FromSeconds(duration)
            };

            var moveBanner = new System.Windows.Media.Animation.DoubleAnimation()
            {
                From = 200,
                To = 0,
                Duration = new Duration(timeSpan),
                BeginTime = TimeSpan.FromSeconds(PROMO_ANIMATION_DURATION),
                EasingFunction = new SineEase()
                {
                    EasingMode = EasingMode.EaseOut
                }
            };

            var label = new TextBlock()
            {
                Style = style,
                Foreground = colorSet.Secondary
            };
            label.Text = BannerMessage;

            var contents = new Viewbox()
            {
                Stretch = System.Windows.Media.Stretch.Uniform,
                StretchDirection = StretchDirection.DownOnly
            };
            contents.Child = label;
            banner.Children.Add(contents);

            banner.RenderTransform = moveTransform;
            // The slide-in runs directly on the transform, outside the storyboard, so only the
            // fade decides when Completed fires.
            banner.RenderTransform.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, moveBanner);

            Grid.SetRow(banner, 1);
            DisplayContent.Children.Add(banner);
            // Index 1 is the bar only because DisplayContent held exactly one child, the video or
            // the banner, before it was added.
            banner = DisplayContent.Children[1] as Grid;

            BannerStory = new Storyboard();
            Storyboard.SetTarget(fadeOut, banner);
            Storyboard.SetTargetProperty(fadeOut, new PropertyPath(Grid.OpacityProperty));
            BannerStory.Children.Add(fadeOut);

            BannerStory.Completed += StoryCompleted;

            BannerStory.Begin(banner);

            // Moves to the next color set for the next slide.
            CurrentColorSetIndex++;
        }

        private void StoryCompleted(object sender, EventArgs e)
        {
            // Reports completion for a Vengo ad.
            if (vengo != null && !string.IsNullOrEmpty(adId) && !string.IsNullOrEmpty(creativeId))
            {
                vengo.AdTracking(adId, creativeId, Vengo.VengoLibrary.EVENT_COMPLETE);
            }

            // Advances only if CurrentAdIndex has not changed since this slide was chosen, so a
            // storyboard that finishes after navigation has moved the index does not advance it
            // again.
            if (LastPromoIndex == CurrentAdIndex)
            {
                EndOfDisplay();
            }
        }

        private void EndOfDisplay()
        {
            // Stop then Start restarts the one-shot 250 ms countdown from zero. The tick's handler
            // needs the dispatcher, so when this method runs on the UI thread, GetNextDisplay
            // cannot start before the clearing and index step below finish.
            delayTimer.Stop();
            delayTimer.Start();

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Invoke runs synchronously, so the old slide's handlers are gone before the index
                // moves.
                ClearEvents();
            });

            GetNextPromoIndex();
        }

        private void ClearEvents()
        {
            // Vengo identifiers and tracking state are reset only when a Vengo ad was showing.
            if(vast != null)
            {
                vast = null;
                adId = null;
                creativeId = null;

                if(videoContent != null)
                {
                    videoTimer?.Stop();
                    videoTimer = null;
                    videoStart = false;
                    videoFirstQuartile = false;
                    videoMidpoint = false;
                    videoThirdQuartile = false;

                    videoContent.Loaded -= VideoContent_Loaded;
                }
            }

            // Detaching the media handlers stops an old MediaElement from calling into the next
            // slide.
            if (videoContent != null)
            {
                videoContent.MediaOpened -= VideoContent_MediaOpened;
                videoContent.MediaFailed -= VideoContent_MediaFailed;
                videoContent = null;
            }

            if (BannerStory != null)
            {
                // BannerStory is left set here; ResetAds is what nulls it.
                BannerStory.Completed -= StoryCompleted;
            }
            DisplayContent?.Children.Clear();
        }

        private Uri ByteArrayToFile(string filename, byte[] videoBytes)
        {
            try
            {
                // FileMode.Create overwrites any existing file. The absolute Uri is what
                // MediaElement.Source receives, and any failure is logged and returned as null,
                // which CreateAdDisplay treats as a skip.
                using (FileStream file = new FileStream(filename, FileMode.Create))
                {
                    file.Write(videoBytes, 0, videoBytes.Length);
                    return new Uri(filename, UriKind.Absolute);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unable to convert byte array to video");
                return null;
            }
        }
    }
}
