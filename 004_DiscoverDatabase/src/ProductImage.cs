/*
 * Product image entity that points at its binary content through DataFileId, plus the ImageTypes
 * enum of image kinds.
 */
using System;

namespace DatabaseService
{
    public class ProductImage
    {
        public int Id { get; set; }

        public string ProductCode { get; set; }

        public string MimeType { get; set; }

        public string DataFileId { get; set; }

        public DataFile DataFile { get; set; }

        /// <summary>
        /// Stored as a string, not as an ImageTypes value.
        /// </summary>
        public string ImageType { get; set; }

        public DateTime LastUpdated { get; set; }
    }

    public enum ImageTypes
    {
        /// <summary>
        /// This member has no explicit value, so it is 0.
        /// </summary>
        ThumbnailJpg,
        Thumbnail = 10,
        NutritionalPortrait = 3,
        NutritionalLandscape = 1,
        ThreeDModelObjects = 13,
        // The screens' image types (product picture and planogram thumbnail).
        PRODUCT = 14,
        ProductThumb = 15,
        Unknown = -1
    }
}
