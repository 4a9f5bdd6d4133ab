/*
 * Collects the application's service objects into static properties, registers a factory for each
 * view model with the shared MvvmLight SimpleIoc container, and exposes one getter per view model
 * for data bindings to read. Construction runs SubscribeServices first, which copies each service
 * from the running App object, and then registers lambdas that only describe how to build each
 * view model. Nothing is built at registration time. The first read of a getter makes SimpleIoc
 * run that factory, and later reads return the cached instance. The getters read from
 * SimpleIoc.Default, a process-wide static, and not from the locator instance itself.
 */
using AlertService;
using ConfigurationService;
using CreditHandler;
using DeviceService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using LanguageService;
using MiddlewareService;
using SessionService;
using ShoppingCartService;
using TemperatureMonitorService;
using UCBMonitorService;
using UdpMessageService;
using Discover.Ui.Services;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Shared service references that the factories below read. They are static and publicly
        /// settable, so they are process-wide, and SubscribeServices fills them from the App
        /// object. A factory reads these properties when SimpleIoc invokes it, not when it is
        /// registered. A view model therefore gets whatever value is stored at its first request,
        /// and replacing a property later does not reach view models that are already built.
        /// </summary>
        public static iAlertService AlertService { get; set; }
        public static iSessionService SessionService { get; set; }
        public static iDeviceService DeviceService { get; set; }
        public static iCreditHandlerService CreditHandlerService { get; set; }
        public static iMiddlewareService MiddlewareService { get; set; }
        public static iImportContentService ImportContentService { get; set; }
        public static iConfigurationService ConfigurationService { get; set; }
        /// <summary>
        /// Passed to three factories: MainViewModel, OperatorMenuViewModel and UcbConsoleViewModel.
        /// </summary>
        public static iUCBMonitorService UCBMonitorService { get; set; }
        /// <summary>
        /// Named TempMonitorService instead of after its interface. Only the OperatorMenuViewModel
        /// factory receives it.
        /// </summary>
        public static iTemperatureMonitorService TempMonitorService { get; set; }
        /// <summary>
        /// Passed to eight factories: AdBanner, AllProducts, Checkout, Main,
        /// RemoveProductConfirmation, ShoppingCart, TieredPricingOpt and Vend view models.
        /// </summary>
        public static iShoppingCartService ShoppingCartService { get; set; }
        public static iLanguageService LanguageService { get; set; }
        /// <summary>
        /// Only the ShoppingCartViewModel factory receives this service.
        /// </summary>
        public static iUdpMessageService UdpMessageService { get; set; }

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Fills the statics before any factory is registered. Each lambda reads the statics
            // only when SimpleIoc invokes it, so moving this call after the registrations gives
            // the same result as long as no getter is read in between. A view model first
            // requested before the statics are filled is built with whatever they hold at that
            // moment, possibly null.
            SubscribeServices();

            // Register stores the lambda without running it. The first GetInstance for this type
            // invokes it, and SimpleIoc keeps the result, so each view model here is a single
            // shared instance for the life of the container. Every registration follows this
            // shape, but the argument order has to match each view model's own constructor, and
            // that order differs from type to type.
            SimpleIoc.Default.Register<AdBannerViewModel>(
                 () => new AdBannerViewModel(MiddlewareService, LanguageService, ShoppingCartService));

            SimpleIoc.Default.Register<AddCashFailureViewModel>(
                 () => new AddCashFailureViewModel(SessionService, LanguageService));

            SimpleIoc.Default.Register<AddCashProcessingViewModel>(
                 () => new AddCashProcessingViewModel(SessionService, LanguageService));

            SimpleIoc.Default.Register<AddCreditFailureViewModel>(
                 () => new AddCreditFailureViewModel(SessionService, LanguageService));

            // The processing and present-card steps for adding credit also get
            // CreditHandlerService. The success and failure view models around them get only
            // session and language.
            SimpleIoc.Default.Register<AddCreditProcessingViewModel>(
                 () => new AddCreditProcessingViewModel(SessionService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<AddCreditSuccessViewModel>(
                 () => new AddCreditSuccessViewModel(SessionService, LanguageService));

            SimpleIoc.Default.Register<AddCreditPresentCardViewModel>(
                 () => new AddCreditPresentCardViewModel(SessionService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<AdminChangesNotSavedViewModel>(
                 () => new AdminChangesNotSavedViewModel(LanguageService));

            SimpleIoc.Default.Register<AdminConfigurationViewModel>(
                 () => new AdminConfigurationViewModel(SessionService, DeviceService, MiddlewareService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<AdminMainMenuViewModel>(
                 () => new AdminMainMenuViewModel(DeviceService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<AdminDeviceTestsViewModel>(
                 () => new AdminDeviceTestsViewModel(DeviceService, SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<AdminSendTestsReportViewModel>(
                 () => new AdminSendTestsReportViewModel(MiddlewareService, DeviceService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<AgeRestrictionsViewModel>(
                 () => new AgeRestrictionsViewModel(SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<AgeRestrictionsPinFailedViewModel>(
                 () => new AgeRestrictionsPinFailedViewModel(LanguageService));

            SimpleIoc.Default.Register<AllProductsViewModel>(
                 () => new AllProductsViewModel(ShoppingCartService, LanguageService, ConfigurationService));

            // CameraViewModel is one of four factories that receive no LanguageService. The other
            // three are HotButtonsViewModel, MainMenuViewModel and KeyboardViewModel, and every
            // other factory here passes it.
            SimpleIoc.Default.Register<CameraViewModel>(
                 () => new CameraViewModel(DeviceService, ConfigurationService));

            SimpleIoc.Default.Register<CheckoutFailureInsufficientFundsViewModel>(
                 () => new CheckoutFailureInsufficientFundsViewModel(SessionService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<CheckoutFailureViewModel>(
                 () => new CheckoutFailureViewModel(SessionService, LanguageService));

            // The success view model gets CreditHandlerService and ConfigurationService in
            // addition to session and language. CheckoutFailureViewModel below it gets only
            // session and language.
            SimpleIoc.Default.Register<CheckoutSuccessViewModel>(
                 () => new CheckoutSuccessViewModel(SessionService, CreditHandlerService, LanguageService, ConfigurationService));

            // CheckoutViewModel takes five services, including both CreditHandlerService and
            // ShoppingCartService.
            SimpleIoc.Default.Register<CheckoutViewModel>(
                 () => new CheckoutViewModel(SessionService, CreditHandlerService, ShoppingCartService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<CheckoutProcessingCreditViewModel>(
                 () => new CheckoutProcessingCreditViewModel(SessionService, CreditHandlerService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<CheckoutProcessingStoredValueViewModel>(
                 () => new CheckoutProcessingStoredValueViewModel(SessionService, CreditHandlerService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<CheckoutProcessingVendingViewModel>(
                 () => new CheckoutProcessingVendingViewModel(SessionService, LanguageService, ConfigurationService));

            // This factory passes ConfigurationService before LanguageService, the reverse of most
            // neighbours. Check argument order against each constructor rather than copying it
            // from a nearby line.
            SimpleIoc.Default.Register<DialogMessageViewModel>(
                 ()=> new DialogMessageViewModel(ConfigurationService, LanguageService));

            SimpleIoc.Default.Register<HelpViewModel>(
                 () => new HelpViewModel(LanguageService));

            SimpleIoc.Default.Register<HorizontalButtonMenuViewModel>(
                 () => new HorizontalButtonMenuViewModel(LanguageService, DeviceService, ConfigurationService));

            SimpleIoc.Default.Register<HotButtonsViewModel>(
                 () => new HotButtonsViewModel(SessionService, MiddlewareService, ConfigurationService));

            // MainViewModel is one of three factories that take seven services;
            // OperatorMenuViewModel and ShoppingCartViewModel are the other two. Since the
            // instance is cached, all seven references are fixed at the moment MainViewModel is
            // first requested.
            SimpleIoc.Default.Register<MainViewModel>(
                 () => new MainViewModel(SessionService, DeviceService, CreditHandlerService, ShoppingCartService, UCBMonitorService, LanguageService, ConfigurationService));

            // Receives CreditHandlerService and nothing else.
            SimpleIoc.Default.Register<MainMenuViewModel>(
                 () => new MainMenuViewModel(CreditHandlerService));

            SimpleIoc.Default.Register<KeyboardViewModel>(
                 () => new KeyboardViewModel(ConfigurationService));

            SimpleIoc.Default.Register<LogInViewModel>(
                 () => new LogInViewModel(LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<OperatorMenuViewModel>(
                 () => new OperatorMenuViewModel(DeviceService, MiddlewareService, CreditHandlerService, ConfigurationService, LanguageService, UCBMonitorService, TempMonitorService));

            SimpleIoc.Default.Register<OutOfServiceViewModel>(
                 () => new OutOfServiceViewModel(LanguageService));

            SimpleIoc.Default.Register<ProductInfoViewModel>(
                 () => new ProductInfoViewModel(CreditHandlerService, SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<ProductSearchViewModel>(
                 () => new ProductSearchViewModel(SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<PromotionDetailsViewModel>(
                 () => new PromotionDetailsViewModel(LanguageService));

            SimpleIoc.Default.Register<ReceiptDisplayViewModel>(
                 () => new ReceiptDisplayViewModel(LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<ReceiptEmailSentSuccessfullyViewModel>(
                 () => new ReceiptEmailSentSuccessfullyViewModel(LanguageService));

            SimpleIoc.Default.Register<ReceiptEmailValidationFailedViewModel>(
                 () => new ReceiptEmailValidationFailedViewModel(LanguageService));

            SimpleIoc.Default.Register<ReceiptEmailViewModel>(
                 () => new ReceiptEmailViewModel(MiddlewareService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<ReceiptSMSValidationFailedViewModel>(
                 () => new ReceiptSMSValidationFailedViewModel(LanguageService));

            SimpleIoc.Default.Register<ReceiptSMSViewModel>(
                 () => new ReceiptSMSViewModel(MiddlewareService, SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<RedeemPromoCodeViewModel>(
                 () => new RedeemPromoCodeViewModel(SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<RedeemPromoCodeFailureViewModel>(
                 () => new RedeemPromoCodeFailureViewModel(LanguageService));

            SimpleIoc.Default.Register<RedeemPromoCodeProcessingViewModel>(
                 () => new RedeemPromoCodeProcessingViewModel(SessionService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<RedeemPromoCodeSuccessViewModel>(
                 () => new RedeemPromoCodeSuccessViewModel(SessionService, LanguageService));

            SimpleIoc.Default.Register<RemoveProductConfirmationViewModel>(
                 () => new RemoveProductConfirmationViewModel(ShoppingCartService, LanguageService));

            SimpleIoc.Default.Register<ResolveConflictsViewModel>(
                 () => new ResolveConflictsViewModel(LanguageService));

            SimpleIoc.Default.Register<RestartConfirmationViewModel>(
                 () => new RestartConfirmationViewModel(LanguageService));

            SimpleIoc.Default.Register<ManualBarcodeViewModel>(
                 () => new ManualBarcodeViewModel(SessionService, DeviceService, LanguageService));

            SimpleIoc.Default.Register<ScreenSaverViewModel>(
                 () => new ScreenSaverViewModel(MiddlewareService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<ShoppingCartViewModel>(
                 () => new ShoppingCartViewModel(CreditHandlerService, MiddlewareService, ShoppingCartService, LanguageService, ConfigurationService, UdpMessageService, SessionService));

            SimpleIoc.Default.Register<ShowSnapshotViewModel>(
                 () => new ShowSnapshotViewModel(SessionService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<StoredValueAddCashViewModel>(
                 () => new StoredValueAddCashViewModel(SessionService, CreditHandlerService, LanguageService));

            // Unlike StoredValueAddCashViewModel above, this factory passes no SessionService or
            // CreditHandlerService, only language and configuration.
            SimpleIoc.Default.Register<StoredValueAddCreditViewModel>(
                 () => new StoredValueAddCreditViewModel(LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<StoredValueManageAccountViewModel>(
                 () => new StoredValueManageAccountViewModel(SessionService, DeviceService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<StoredValueManageFailViewModel>(
                 () => new StoredValueManageFailViewModel(LanguageService));

            SimpleIoc.Default.Register<StoredValueManageProcessingViewModel>(
                 () => new StoredValueManageProcessingViewModel(SessionService, CreditHandlerService, LanguageService));

            SimpleIoc.Default.Register<StoredValueManageUserInputViewModel>(
                 () => new StoredValueManageUserInputViewModel(SessionService, CreditHandlerService, LanguageService));

            // LanguageService comes first and ShoppingCartService last here, while VendViewModel
            // below takes session, cart and then language. Each call follows its own constructor's
            // order.
            SimpleIoc.Default.Register<TieredPricingOptViewModel>(
                 () => new TieredPricingOptViewModel(LanguageService, SessionService, ConfigurationService, ShoppingCartService));

            SimpleIoc.Default.Register<TimeAndWeatherViewModel>(
                 () => new TimeAndWeatherViewModel(MiddlewareService, LanguageService, ConfigurationService));

            SimpleIoc.Default.Register<UcbConsoleViewModel>(
                 () => new UcbConsoleViewModel(UCBMonitorService, LanguageService));

            SimpleIoc.Default.Register<VendViewModel>(
                 () => new VendViewModel(SessionService, ShoppingCartService, LanguageService));

            // Last registration. A new view model needs its own Register call in this constructor
            // and a matching getter below. A getter alone leaves SimpleIoc with no factory for the
            // type.
            SimpleIoc.Default.Register<ViewPlanogramViewModel>(
                 () => new ViewPlanogramViewModel(LanguageService));
        }

        /// <summary>
        /// Each getter delegates to SimpleIoc.Default.GetInstance. The first read builds the view
        /// model through the factory registered in the constructor, and later reads return that
        /// same object. The property belongs to the instance, yet the object it returns lives in
        /// the static container, not in the locator.
        /// </summary>
        public AdBannerViewModel AdBannerViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AdBannerViewModel>();
            }
        }

        public AddCashFailureViewModel AddCashFailureViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AddCashFailureViewModel>();
            }
        }

        public AddCashProcessingViewModel AddCashProcessingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AddCashProcessingViewModel>();
            }
        }
        public AddCreditFailureViewModel AddCreditFailureViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AddCreditFailureViewModel>();
            }
        }

        public AddCreditProcessingViewModel AddCreditProcessingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AddCreditProcessingViewModel>();
            }
        }
        public AddCreditSuccessViewModel AddCreditSuccessViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AddCreditSuccessViewModel>();
            }
        }
        /// <summary>
        /// The property name says SwipeCard while the type is AddCreditPresentCardViewModel.
        /// Binding paths use the property name, so renaming the property changes what a path must
        /// say, while renaming only the type does not.
        /// </summary>
        public AddCreditPresentCardViewModel AddCreditSwipeCardViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AddCreditPresentCardViewModel>();
            }
        }

        /// <summary>
        /// Exposed without the ViewModel suffix, like the other admin getters, ManualBarcode and
        /// ReceiptEmailSentSuccessfully. A binding path has to use these shortened names.
        /// </summary>
        public AdminConfigurationViewModel AdminConfiguration
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AdminConfigurationViewModel>();
            }
        }
        public AdminDeviceTestsViewModel AdminDeviceTests
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AdminDeviceTestsViewModel>();
            }
        }
        public AdminChangesNotSavedViewModel AdminChangesNotSaved
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AdminChangesNotSavedViewModel>();
            }
        }
        public AdminMainMenuViewModel AdminMainMenu
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AdminMainMenuViewModel>();
            }
        }

        public AdminSendTestsReportViewModel AdminSendTestsReport
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AdminSendTestsReportViewModel>();
            }
        }

        public AgeRestrictionsViewModel AgeRestrictionsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AgeRestrictionsViewModel>();
            }
        }

        public AgeRestrictionsPinFailedViewModel AgeRestrictionsPinFailedViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AgeRestrictionsPinFailedViewModel>();
            }
        }

        public AllProductsViewModel AllProductsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AllProductsViewModel>();
            }
        }

        public CameraViewModel CameraViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CameraViewModel>();
            }
        }
        public CheckoutFailureInsufficientFundsViewModel CheckoutFailureInsufficientFundsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutFailureInsufficientFundsViewModel>();
            }
        }
        public CheckoutFailureViewModel CheckoutFailureViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutFailureViewModel>();
            }
        }
        public CheckoutSuccessViewModel CheckoutSuccessViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutSuccessViewModel>();
            }
        }

        public CheckoutViewModel CheckoutViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutViewModel>();
            }
        }

        public CheckoutProcessingCreditViewModel CheckoutProcessingCreditViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutProcessingCreditViewModel>();
            }
        }
        public CheckoutProcessingStoredValueViewModel CheckoutProcessingStoredValueViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutProcessingStoredValueViewModel>();
            }
        }
        public CheckoutProcessingVendingViewModel CheckoutProcessingVendingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CheckoutProcessingVendingViewModel>();
            }
        }
        /// <summary>
        /// One cached DialogMessageViewModel serves every read, so whatever state it holds carries
        /// over from one use to the next.
        /// </summary>
        public DialogMessageViewModel DialogMessageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DialogMessageViewModel>();
            }
        }

        public HelpViewModel HelpViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<HelpViewModel>();
            }
        }

        public HorizontalButtonMenuViewModel HorizontalButtonMenuViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<HorizontalButtonMenuViewModel>();
            }
        }

        public HotButtonsViewModel HotButtonsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<HotButtonsViewModel>();
            }
        }
       
        /// <summary>
        /// The first read runs a factory that passes CreditHandlerService alone.
        /// </summary>
        public MainMenuViewModel MainMenuViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MainMenuViewModel>();
            }
        }

        public KeyboardViewModel KeyboardViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<KeyboardViewModel>();
            }
        }

          public LogInViewModel LogInViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<LogInViewModel>();
            }
        }

        /// <summary>
        /// The first read of this property runs the seven-service factory. If SubscribeServices has
        /// not filled those statics by then, MainViewModel is built with nulls and keeps them,
        /// because this code never rebuilds a cached instance.
        /// </summary>
        public MainViewModel MainViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MainViewModel>();
            }
        }


        public OperatorMenuViewModel OperatorMenuViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<OperatorMenuViewModel>();
            }
        }
        public OutOfServiceViewModel OutOfServiceViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<OutOfServiceViewModel>();
            }
        }

        public ProductInfoViewModel ProductInfoViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ProductInfoViewModel>();
            }
        }

        public ProductSearchViewModel ProductSearchViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ProductSearchViewModel>();
            }
        }

        public PromotionDetailsViewModel PromotionDetailsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<PromotionDetailsViewModel>();
            }
        }
        
         public ReceiptDisplayViewModel ReceiptDisplayViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReceiptDisplayViewModel>();
            }
        }

         public ReceiptEmailValidationFailedViewModel ReceiptEmailValidationFailedViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReceiptEmailValidationFailedViewModel>();
            }
        }
         public ReceiptEmailSentSuccessfullyViewModel ReceiptEmailSentSuccessfully
         {
             get
             {
                 return SimpleIoc.Default.GetInstance<ReceiptEmailSentSuccessfullyViewModel>();
             }
         }

        public ReceiptEmailViewModel ReceiptEmailViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReceiptEmailViewModel>();
            }
        }
       

        public ReceiptSMSValidationFailedViewModel ReceiptSMSValidationFailedViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReceiptSMSValidationFailedViewModel>();
            }
        }

        public ReceiptSMSViewModel ReceiptSMSViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReceiptSMSViewModel>();
            }
        }

        public RedeemPromoCodeViewModel RedeemPromoCodeViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RedeemPromoCodeViewModel>();
            }
        }

         public RedeemPromoCodeFailureViewModel RedeemPromoCodeFailureViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RedeemPromoCodeFailureViewModel>();
            }
        }

        public RedeemPromoCodeProcessingViewModel RedeemPromoCodeProcessingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RedeemPromoCodeProcessingViewModel>();
            }
        }

        public RedeemPromoCodeSuccessViewModel RedeemPromoCodeSuccessViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RedeemPromoCodeSuccessViewModel>();
            }
        }

        public ResolveConflictsViewModel ResolveConflictsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ResolveConflictsViewModel>();
            }
        }

        public RemoveProductConfirmationViewModel RemoveProductConfirmationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RemoveProductConfirmationViewModel>();
            }
        }

        public RestartConfirmationViewModel RestartConfirmationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RestartConfirmationViewModel>();
            }
        }

        public ManualBarcodeViewModel ManualBarcode
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ManualBarcodeViewModel>();
            }
        }

        public ScreenSaverViewModel ScreenSaverViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ScreenSaverViewModel>();
            }
        }

        /// <summary>
        /// The view model returned here holds the same ShoppingCartService object as the other view
        /// models given that service, provided the static was not replaced between their first
        /// requests.
        /// </summary>
        public ShoppingCartViewModel ShoppingCartViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
            }
        }

        public ShowSnapshotViewModel ShowSnapshotViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ShowSnapshotViewModel>();
            }
        }

        public StoredValueAddCashViewModel StoredValueAddCashViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StoredValueAddCashViewModel>();
            }
        }

        public StoredValueAddCreditViewModel StoredValueAddCreditViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StoredValueAddCreditViewModel>();
            }
        }

        public StoredValueManageAccountViewModel StoredValueManageAccountViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StoredValueManageAccountViewModel>();
            }
        }

        public StoredValueManageFailViewModel StoredValueManageFailViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StoredValueManageFailViewModel>();
            }
        }

        public StoredValueManageProcessingViewModel StoredValueManageProcessingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StoredValueManageProcessingViewModel>();
            }
        }

        public StoredValueManageUserInputViewModel StoredValueManageUserInputViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StoredValueManageUserInputViewModel>();
            }
        }
        
         public TimeAndWeatherViewModel TimeAndWeatherViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<TimeAndWeatherViewModel>();
            }
        }

         public TieredPricingOptViewModel TieredPricingOptViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<TieredPricingOptViewModel>();
            }
        }

        /// <summary>
        /// Shares its UCBMonitorService object with MainViewModel and OperatorMenuViewModel under
        /// the same condition: the static must not change between their first requests.
        /// </summary>
        public UcbConsoleViewModel UcbConsoleViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<UcbConsoleViewModel>();
            }
        }

        public VendViewModel VendViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<VendViewModel>();
            }
        }

        /// <summary>
        /// Last getter. Each getter's type must match a type registered in the constructor.
        /// </summary>
        public ViewPlanogramViewModel ViewPlanogramViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ViewPlanogramViewModel>();
            }
        }
       

        public static void Cleanup()
        {
            
        }

        /// <summary>
        /// Copies each service reference from the running App, read through Application.Current,
        /// into the matching static property. It is public and static, so it can be called again to
        /// refresh the statics. View models already built keep the references they were given, and
        /// only those first requested afterwards see the new values. The copies do not depend on
        /// each other, so their order is free.
        /// </summary>
        public static void SubscribeServices()
        {
            // Application.Current is cast to App on every line. If the current application is not
            // an App, the cast throws InvalidCastException. If there is no current application,
            // the member access on the null result throws NullReferenceException. Whatever the App
            // property holds at this moment, including null, is what the static receives.
            SessionService = ((App)System.Windows.Application.Current).SessionService;
            DeviceService = ((App)System.Windows.Application.Current).DeviceService;
            TempMonitorService = ((App)System.Windows.Application.Current).TempMonitorService;
            CreditHandlerService = ((App)System.Windows.Application.Current).CreditHandlerService;
            MiddlewareService = ((App)System.Windows.Application.Current).MiddlewareService;
            ConfigurationService = ((App)System.Windows.Application.Current).ConfigurationService;
            LanguageService = ((App)System.Windows.Application.Current).LanguageService;
            ImportContentService = ((App)System.Windows.Application.Current).ImportContentService;
            UCBMonitorService = ((App)System.Windows.Application.Current).UCBMonitorService;
            AlertService = ((App)System.Windows.Application.Current).AlertService;
            ShoppingCartService = ((App)System.Windows.Application.Current).ShoppingCartService;
            UdpMessageService = ((App)System.Windows.Application.Current).UdpMessageService;
        }
    }
}
