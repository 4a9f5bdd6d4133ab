using System;

namespace DatabaseService
{
    /// <summary>
    /// Screen promotion whose media is in a required DataFile.
    /// </summary>
    public class Promotion
    {
        public int Id { get; set; }

        /// <summary>
        /// Stored as its enum number.
        /// </summary>
        public PromotionTypes PromotionType { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Either date may be null.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool ScreenSaver { get; set; }

        public bool HomeScreen { get; set; }

        public bool FullScreen { get; set; }

        public bool ShowTitle { get; set; }

        public DateTime LastUpdatedUtc { get; set; }

        public int NumberOfViews { get; set; }

        public string DataFileGuid { get; set; }

        public DataFile DataFile { get; set; }

        /// <summary>
        /// Optional link to a product.
        /// </summary>
        public int? ProductId { get; set; }
    }

    /// <summary>
    /// The numbers are persisted through Promotion.PromotionType.
    /// </summary>
    public enum PromotionTypes
    {
        MenuBarImage = 1,

        CarouselImage = 2,

        MarqueeImage = 3,

        CarouselVideo = 4,

        Screensaver = 5,

        MarqueeImageSmall = 6,

        SplitScreenVideoSmall = 7,

        SplitScreenVideoLarge = 8
    }
}
