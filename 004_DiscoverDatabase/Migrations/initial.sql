-- The kiosk's local database: one table for each entity that EfDbContext maps, with the columns of
-- its properties. DbInitializer runs this file on a new database, then the numbered scripts.
CREATE TABLE IF NOT EXISTS Badges (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    BadgeNum nvarchar,
    VendLimit INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Balances (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Amount decimal NOT NULL DEFAULT 0,
    Hash nvarchar,
    AccountId nvarchar,
    Attributes nvarchar,
    LastUpdated datetime NOT NULL,
    Created datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS Bills (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AcceptedDate datetime NOT NULL,
    TransactionId nvarchar,
    Denomination decimal NOT NULL DEFAULT 0,
    CollectionDate datetime,
    ProcessedDate datetime
);

CREATE TABLE IF NOT EXISTS DataFiles (
    Id nvarchar PRIMARY KEY NOT NULL,
    Data blob,
    Created datetime NOT NULL,
    LastAccessed datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS Displayograms (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Days nvarchar,
    "Default" bit NOT NULL DEFAULT 0,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS DisplayogramSelections (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    DisplayogramId INTEGER NOT NULL REFERENCES Displayograms (Id) ON DELETE CASCADE,
    "Row" INTEGER NOT NULL DEFAULT 0,
    Position INTEGER NOT NULL DEFAULT 0,
    ProductCode nvarchar,
    AlternateName nvarchar
);

CREATE TABLE IF NOT EXISTS Fingerprints (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TokenData nvarchar,
    Identity nvarchar,
    FmdData nvarchar,
    AccountId nvarchar,
    Created datetime NOT NULL,
    LastAccessed datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS Languages (
    "Key" nvarchar NOT NULL,
    Value nvarchar,
    Description nvarchar,
    Code nvarchar NOT NULL,
    PRIMARY KEY ("Key", Code)
);

CREATE TABLE IF NOT EXISTS Messages (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    MessageTime datetime NOT NULL,
    MessageType INTEGER NOT NULL DEFAULT 0,
    Recipient nvarchar,
    Subject nvarchar,
    Body nvarchar,
    Sale nvarchar,
    Attachments nvarchar,
    ProcessedDate datetime
);

CREATE TABLE IF NOT EXISTS PlanogramSlots (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SlotNum INTEGER NOT NULL DEFAULT 0,
    ProductCode nvarchar,
    Active bit NOT NULL DEFAULT 0,
    Par INTEGER NOT NULL DEFAULT 0,
    FillDate datetime NOT NULL,
    Created datetime NOT NULL,
    LastUpdated datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS Products (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Code nvarchar,
    Name nvarchar,
    Selection nvarchar,
    Price decimal NOT NULL DEFAULT 0,
    TaxID1 nvarchar, TaxName1 nvarchar, Tax1 decimal NOT NULL DEFAULT 0, TaxRate1 decimal NOT NULL DEFAULT 0,
    TaxID2 nvarchar, TaxName2 nvarchar, Tax2 decimal NOT NULL DEFAULT 0, TaxRate2 decimal NOT NULL DEFAULT 0,
    TaxID3 nvarchar, TaxName3 nvarchar, Tax3 decimal NOT NULL DEFAULT 0, TaxRate3 decimal NOT NULL DEFAULT 0,
    TaxID4 nvarchar, TaxName4 nvarchar, Tax4 decimal NOT NULL DEFAULT 0, TaxRate4 decimal NOT NULL DEFAULT 0,
    Deposit decimal NOT NULL DEFAULT 0,
    Fee decimal NOT NULL DEFAULT 0,
    Discount decimal NOT NULL DEFAULT 0,
    Area nvarchar,
    CategoryCode nvarchar,
    Category nvarchar,
    Barcodes nvarchar,
    HotButton nvarchar,
    TempLock bit NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS ProductImages (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ProductCode nvarchar,
    MimeType nvarchar,
    DataFileId nvarchar REFERENCES DataFiles (Id),
    ImageType nvarchar,
    LastUpdated datetime NOT NULL
);

CREATE TABLE IF NOT EXISTS Advertisements (
    Id INTEGER PRIMARY KEY NOT NULL,
    AdvertisementType INTEGER NOT NULL DEFAULT 0,
    Title nvarchar,
    Description nvarchar,
    StartDate datetime,
    EndDate datetime,
    ScreenSaver bit NOT NULL DEFAULT 0,
    HomeScreen bit NOT NULL DEFAULT 0,
    FullScreen bit NOT NULL DEFAULT 0,
    ShowTitle bit NOT NULL DEFAULT 0,
    LastUpdatedUtc datetime NOT NULL,
    NumberOfViews INTEGER NOT NULL DEFAULT 0,
    DataFileGuid nvarchar REFERENCES DataFiles (Id),
    ProductId INTEGER
);

CREATE TABLE IF NOT EXISTS Promotions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PromotionCode nvarchar,
    PromotionTypeId INTEGER NOT NULL DEFAULT 0,
    Adjustment decimal,
    StartDate datetime,
    EndDate datetime,
    StartTime nvarchar,
    EndTime nvarchar,
    Days nvarchar
);

CREATE TABLE IF NOT EXISTS PromotionProducts (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PromotionId INTEGER NOT NULL REFERENCES Promotions (Id) ON DELETE CASCADE,
    ProductCode nvarchar,
    Adjust bit NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Reloads (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TransactionId nvarchar,
    TransactionDate datetime NOT NULL,
    ReloadAmount decimal NOT NULL DEFAULT 0,
    PaymentTypeId INTEGER NOT NULL DEFAULT 0,
    PaymentTransactionId nvarchar,
    ProcessedDate datetime
);

CREATE TABLE IF NOT EXISTS Sales (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TransactionId nvarchar,
    TransactionDate datetime NOT NULL,
    TaxTotal decimal NOT NULL DEFAULT 0,
    DiscountTotal decimal NOT NULL DEFAULT 0,
    FeeTotal decimal NOT NULL DEFAULT 0,
    DepositTotal decimal NOT NULL DEFAULT 0,
    ProductTotal decimal NOT NULL DEFAULT 0,
    GrandTotal decimal NOT NULL DEFAULT 0,
    BadgeNum nvarchar,
    TieredPricing bit NOT NULL DEFAULT 0,
    PaymentTypeId INTEGER NOT NULL DEFAULT 0,
    ProcessedDate datetime
);

CREATE TABLE IF NOT EXISTS SaleItems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SaleId INTEGER NOT NULL REFERENCES Sales (Id) ON DELETE CASCADE,
    ProductCode nvarchar,
    ProductName nvarchar,
    Quantity INTEGER NOT NULL DEFAULT 0,
    Price decimal NOT NULL DEFAULT 0,
    Tax1 decimal NOT NULL DEFAULT 0, TaxRate1 decimal NOT NULL DEFAULT 0, TaxId1 nvarchar,
    Tax2 decimal NOT NULL DEFAULT 0, TaxRate2 decimal NOT NULL DEFAULT 0, TaxId2 nvarchar,
    Tax3 decimal NOT NULL DEFAULT 0, TaxRate3 decimal NOT NULL DEFAULT 0, TaxId3 nvarchar,
    Tax4 decimal NOT NULL DEFAULT 0, TaxRate4 decimal NOT NULL DEFAULT 0, TaxId4 nvarchar,
    Fee decimal NOT NULL DEFAULT 0,
    Deposit decimal NOT NULL DEFAULT 0,
    Discount decimal NOT NULL DEFAULT 0,
    ScannedBarcode nvarchar,
    PromotionId nvarchar
);
CREATE INDEX IF NOT EXISTS IX_SaleItems_SaleId ON SaleItems (SaleId);

CREATE TABLE IF NOT EXISTS Settings (
    Name nvarchar PRIMARY KEY NOT NULL,
    Value nvarchar,
    Label nvarchar,
    Description nvarchar,
    Choices nvarchar,
    LocalOnly bit NOT NULL DEFAULT 0,
    LastModified datetime NOT NULL,
    LastModifiedBy nvarchar
);

CREATE TABLE IF NOT EXISTS Transactions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TransactionId nvarchar,
    TransactionId2 nvarchar,
    TransactionDate datetime NOT NULL,
    TransactionType nvarchar,
    TransactionMethod nvarchar,
    CardSwipeData nvarchar,
    TransactionData nvarchar,
    TransactionResult nvarchar,
    SaleData nvarchar,
    StoredValueInfo nvarchar,
    ReloadAmount decimal NOT NULL DEFAULT 0,
    Barcode nvarchar,
    BadgeNum nvarchar,
    Token nvarchar,
    ReloadTransactionId INTEGER NOT NULL DEFAULT 0,
    NumberOfAttempts INTEGER NOT NULL DEFAULT 0,
    Offline bit NOT NULL DEFAULT 0,
    InsufficientFunds bit NOT NULL DEFAULT 0,
    LastAttempt datetime NOT NULL,
    Status nvarchar
);

PRAGMA user_version = 1;
