namespace ConfigurationService
{
    // The numbers follow the Choices of DiscoverConfiguration; other spellings that callers use are
    // aliases of the same value.

    public enum themeTypes
    {
        Default = 0, CastlesCoke = 1, MVR = 2, PPEVending = 3, TalveNo = 4,
        SolroVio, CybeNor, GarroVik, Renmevik, Garberex, Brisavan, FenraRex, CYRABEX,
        MISATRO, LANREBEX, GALTEZO, CALROLIO, SYMMETRY,
        Kiosk, HandHeld, iPad3, Tablet, Light, DarkRose, Blue, Black, Discover, Vibrant
    }

    public enum creditHandlerClientTypes
    {
        Demo = 0, ELBENEX = 1, Heartland = 2, Rfid = 3, Adaria, Swipe, Castles, OneCard, Nayax, VeCashCard,
        DEMO = Demo, USATECH = ELBENEX, HEARTLAND = Heartland
    }

    public enum magneticStripeReaderTypes
    {
        None = 0, SecureMoir = 1, INGENICOUC285 = 2, HEARTLANDE3 = 3, DYNASCAN = 4, MOCK
    }

    public enum tieredPricingTypes
    {
        None = 0, Discount = 1, Fee = 2, PROMOTION,
        NONE = None, Disabled = None,
        // A discount for paying without a card; a fee charged on the cart for paying by card.
        CASH = Discount, Credit = Discount,
        CREDITCARD = Fee, Standard = Fee
    }

    public enum tieredPricingFeeTypes
    {
        FIXED = 0, PERCENTAGE = 1,
        Flat = FIXED, Percentage = PERCENTAGE
    }
}
