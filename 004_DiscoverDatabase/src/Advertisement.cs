/*
 * Entity for a screen advertisement, plus the enum of its placement types. The advert's media row
 * is reached through DataFileGuid, which EfDbContext maps as an optional foreign key to DataFile.
 */
using System;

namespace DatabaseService
{
    /// <summary>
    /// Screen advertisement whose media is in a DataFile.
    /// </summary>
    public class Advertisement
    {
        /// <summary>
        /// Not database-generated: EfDbContext maps this key with no generated option, so the
        /// caller assigns it before saving.
        /// </summary>
        public int Id { get; set; }

        public AdvertisementTypes AdvertisementType { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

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

        public int? ProductId { get; set; }
    }

    /// <summary>
    /// The numbers are persisted through Advertisement.AdvertisementType.
    /// </summary>
    public enum AdvertisementTypes
    {
        MenuBarImage = 1,

        CarouselImage = 2,

        MarqueeImage = 3,

        CarouselVideo = 4,

        Screensaver = 5,

        MarqueeImageSmall = 6,

        SplitScreenVideoSmall = 7,

        SplitScreenVideoLarge = 8,

        // The screens' names for the placements above.
        Marquee = MarqueeImage,

        /// <summary>
        /// Promotion and PROMOTION share the value 2 with CarouselImage, so Enum.ToString or
        /// GetName of 2 may return any of these three names.
        /// </summary>
        Promotion = CarouselImage,

        PROMOTION = CarouselImage,

        VIDEO_PRODUCT = CarouselVideo,

        RETAILER = Screensaver
    }
}
