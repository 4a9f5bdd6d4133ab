using System;
using System.Collections.Generic;
using System.Linq;

namespace MiddlewareService
{
    #region DTO POCO objects

    /// <summary>
    /// Used to store badge number and vend limit
    /// </summary>
    public class BadgeDTO
    {
        public string BadgeNum { get; set; }
        /// <summary>
        /// An int limit. Zero and negative values pass through unchanged because this type does no
        /// validation.
        /// </summary>
        public int VendLimit { get; set; }
    }

    /// <summary>
    /// Data transfer object that contains a coin or bill denomination and quantity
    /// </summary>
    public class CollectionDenominationDTO
    {
        /// <summary>
        /// Decimal holds amounts such as 0.05 exactly. A double would pick up binary rounding when
        /// denominations are multiplied by quantities and summed.
        /// </summary>
        public decimal Denomination { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a vault collection
    /// </summary>
    public class CollectionDTO
    {
        /// <summary>
        /// DateTimeOffset keeps the equipment clock's UTC offset with the instant, so the server
        /// can recover both the local time and the absolute moment.
        /// </summary>
        public DateTimeOffset CollectionDateOffset { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// A null list and an empty list serialize differently, so senders and receivers must agree
        /// on which one means "nothing collected".
        /// </summary>
        public List<CollectionDenominationDTO> Denominations { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents arbitrary file data
    /// </summary>
    public class DataFileDTO
    {
        /// <summary>
        /// This is a Guid here but a string in ProductImageDTO. Code that moves a value between the
        /// two must parse or format it.
        /// </summary>
        public Guid DataFileGuid { get; set; }
        public string Filename { get; set; }
        public string MimeType { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a Discover configuration file
    /// </summary>
    public class DiscoverConfigDTO
    {
        public string Name { get; set; }
        /// <summary>
        /// Nullable so a configuration can exist without a Discover id; null is distinct from 0.
        /// </summary>
        public int? DiscoverId { get; set; }
        public string ConfigJSON { get; set; }
        public DateTime LastUpdated { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a displayogram
    /// </summary>
    public class DisplayogramDTO
    {
        public string Days { get; set; }
        public bool Default { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// This is an array, while sale items use a List. Adding entries means allocating a new
        /// array.
        /// </summary>
        public DisplayogramSelectionDTO[] Selections { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a selection on a displayogram
    /// </summary>
    public class DisplayogramSelectionDTO
    {
        public string AlternateName { get; set; }
        public string ProductCode { get; set; }
        public int Row { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// Used to store events
    /// </summary>
    public class EventDTO
    {
        public DateTimeOffset EventTimeOffset { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DataFileDTO[] Attachments { get; set; }
        public SaleDTO Sale { get; set; }
    }

    /// <summary>
    /// Used to pass device metadata to the middleware server
    /// </summary>
    public class MetadataDTO
    {
        public string TeamViewerId { get; set; }
        public string MacAddress { get; set; }
        public string Tag { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// This is a single string rather than numbers, so its format is whatever the sender
        /// writes.
        /// </summary>
        public string Temperatures { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a message
    /// </summary>
    public class MessageDTO
    {
        public DateTimeOffset MessageTimeOffset { get; set; }
        /// <summary>
        /// Sent as a raw int, so both ends must share the same numbering.
        /// </summary>
        public int MessageType { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public SaleDTO Sale { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents an equipment planogram slot
    /// </summary>
    public class PlanogramSlotDTO
    {
        public int ProductId { get; set; }
        public string ProductCode { get; set; }
        public int SlotNum { get; set; }
        public int Par { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a product barcode
    /// </summary>
    public class ProductBarcodeDTO
    {
        public string Barcode { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a product price
    /// </summary>
    public class ProductDTO
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Selection { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Taxes come in exactly four fixed slots. A product with a fifth tax cannot be carried
        /// without adding fields here and in SaleItemDTO.
        /// </summary>
        public string TaxID1 { get; set; }
        public string TaxName1 { get; set; }
        public decimal Tax1 { get; set; }
        public decimal TaxRate1 { get; set; }
        public string TaxID2 { get; set; }
        public string TaxName2 { get; set; }
        public decimal Tax2 { get; set; }
        public decimal TaxRate2 { get; set; }
        public string TaxID3 { get; set; }
        public string TaxName3 { get; set; }
        public decimal Tax3 { get; set; }
        public decimal TaxRate3 { get; set; }
        public string TaxID4 { get; set; }
        public string TaxName4 { get; set; }
        public decimal Tax4 { get; set; }
        public decimal TaxRate4 { get; set; }
        public decimal Deposit { get; set; }
        public decimal Fee { get; set; }
        public decimal Discount { get; set; }
        public int CatalogID { get; set; }
        public string Area { get; set; }
        public string CategoryCode { get; set; }
        public string Category { get; set; }
        public string HotButton { get; set; }
        /// <summary>
        /// Virtual so derived types can override it. Removing the modifier changes the type's shape
        /// for any such subclass.
        /// </summary>
        public virtual string[] Barcodes { get; set; }
    }

    /// <summary>
    /// Data transfer object that represents a product image
    /// </summary>
    public class ProductImageDTO
    {
        public byte[] Data { get; set; }
        /// <summary>
        /// This is a string, unlike the Guid in DataFileDTO and AdvertisementDTO, so no format
        /// check happens during deserialization.
        /// </summary>
        public String DataFileGuid { get; set; }
        public int ProductId { get; set; }
        public string ProductCode { get; set; }
        public string ImageType { get; set; }
        public string MimeType { get; set; }
        public DateTime LastUpdated { get; set; }
        public string MD5Hash { get; set; }
    }

    /// <summary>
    /// Contains details for an advertisement
    /// </summary>
    public class AdvertisementDTO
    {
        public int Id { get; set; }
        /// <summary>
        /// A raw int like MessageType; both ends must agree on its values.
        /// </summary>
        public int PlacementType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so a missing date stays null instead of becoming DateTime.MinValue.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool ScreenSaver { get; set; }
        public bool HomeScreen { get; set; }
        public bool FullScreen { get; set; }
        public bool ShowTitle { get; set; }
        public int? ProductId { get; set; }
        public DateTime LastUpdated { get; set; }
        /// <summary>
        /// A non-nullable Guid, so an absent value arrives as Guid.Empty rather than null.
        /// </summary>
        public Guid DataFileGuid { get; set; }
    }

    /// <summary>
    /// The request object sent to the http middleware server apiProvision endpoint
    /// </summary>
    public class ProvisionRequestDTO
    {
        /// <summary>
        /// With default Newtonsoft.Json settings, these lowercase property names are the JSON keys.
        /// Renaming a property changes what the provisioning endpoint receives.
        /// </summary>
        public int equipmentTypeId { get; set; }
        public string tag { get; set; }
        public string teamViewerId { get; set; }
    }

    /// <summary>
    /// The response object returned by the http middleware server apiProvision endpoint
    /// </summary>
    public class ProvisionResponseDTO
    {
        /// <summary>
        /// These names must match the keys in the provisioning response, or the values deserialize
        /// as null.
        /// </summary>
        public string activationCode { get; set; }
        public string apiKey { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Used to record reloads
    /// </summary>
    public class ReloadDTO
    {
        public string TransactionId { get; set; }
        public DateTimeOffset TransactionDateOffset { get; set; }
        public decimal ReloadAmount { get; set; }
        public int PaymentTypeId { get; set; }
        public string PaymentTransactionId { get; set; }
    }

    /// <summary>
    /// Used to record sales
    /// </summary>
    public class SaleDTO
    {
        public string TransactionId { get; set; }
        public DateTimeOffset TransactionDateOffset { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountTax { get; set; }
        public decimal Fee { get; set; }
        public decimal FeeTax { get; set; }
        public decimal GrandTotal { get; set; }
        public string BadgeNum { get; set; }
        public bool TieredPricing { get; set; }
        public int PaymentTypeId { get; set; }
        /// <summary>
        /// Null means no processed date has been set. This is distinct from any real timestamp.
        /// </summary>
        public DateTime? ProcessedDate { get; set; }
        /// <summary>
        /// Virtual for the same reason as ProductDTO.Barcodes.
        /// </summary>
        public virtual List<SaleItemDTO> SaleItems { get; set; }
    }

    /// <summary>
    /// Used to record items in a sale
    /// </summary>
    public class SaleItemDTO
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// These four tax slots mirror the ones in ProductDTO. Keep both types in step when
        /// changing either.
        /// </summary>
        public decimal Tax1 { get; set; }
        public decimal TaxRate1 { get; set; }
        public string TaxID1 { get; set; }
        public decimal Tax2 { get; set; }
        public decimal TaxRate2 { get; set; }
        public string TaxID2 { get; set; }
        public decimal Tax3 { get; set; }
        public decimal TaxRate3 { get; set; }
        public string TaxID3 { get; set; }
        public decimal Tax4 { get; set; }
        public decimal TaxRate4 { get; set; }
        public string TaxID4 { get; set; }
        public decimal Fee { get; set; }
        public decimal Deposit { get; set; }
        public decimal Discount { get; set; }
        public string ScannedBarcode { get; set; }
    }

    /// <summary>
    /// Used to store data from the middleware server weather service
    /// </summary>
    public class WeatherDTO
    {
        public string Icon { get; set; }
        /// <summary>
        /// This is an int, so any fractional part of a temperature is lost by the time it arrives
        /// here.
        /// </summary>
        public int Temperature { get; set; }
    }

    #endregion
}
