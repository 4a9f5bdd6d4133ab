/*
 * Reads and stores product images through EfDbContext and turns their bytes into WPF image
 * sources. GetProductImage finds an image by product code and type, falling back to an unsaved
 * placeholder built from the NoImage.png resource. GetProductImageSource decodes a ProductImage
 * into a BitmapImage and stamps its data file's LastAccessed. ImportProductImage and
 * ImportProductImages insert new images with their data files. Each call uses its own context, and
 * failures are logged and answered with null or false.
 */
using MiddlewareService;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using DatabaseService;
using NLog;

namespace Discover.Ui.Extensions
{
    public static class ProductImageExtension
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Extension on the product code. It returns the first match with its DataFile loaded, a
        /// placeholder when nothing matches, or null when an error was logged.
        /// </summary>
        public static ProductImage GetProductImage(this string productCode, string imageType)
        {
            ProductImage productImage = null;
            try
            {
                using (var dbContext = new EfDbContext())
                {
                    productImage = dbContext.ProductImages
                        .Include("DataFile")
                        .Where(x => x.ImageType == imageType && x.ProductCode == productCode)
                        .FirstOrDefault();

                    if (productImage == null)
                    {
                        // The placeholder's bytes come from the embedded resource, and a fresh
                        // GUID serves as both DataFileId and DataFile.Id. The object is never
                        // added to the context, so nothing is stored.
                        byte[] data = ResourceExtension.ExtractResource("/Images/NoImage.png");
                        var defaultImageGuid = Guid.NewGuid().ToString();
                        productImage =
                            new ProductImage
                            {
                                ImageType = imageType,
                                MimeType = "image/png",
                                DataFileId = defaultImageGuid,
                                DataFile = new DataFile
                                {
                                    Id = defaultImageGuid,
                                    Data = data
                                },
                                ProductCode = productCode
                            };
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"An exception was thrown while attempting to load product image for product Code {productCode}");
            }

            return productImage;
        }

        /// <summary>
        /// The DataFile is reloaded by DataFileId rather than taken from the passed object. When
        /// no row matches, as for an unsaved placeholder from GetProductImage, the DataFile
        /// carried by the passed object is used.
        /// </summary>
        public static System.Windows.Media.ImageSource GetProductImageSource(this ProductImage productImage)
        {
            System.Windows.Media.ImageSource imgSrc = null;
            DataFile datafile = null;
            // A null image returns null without touching the database.
            if (productImage != null)
            {
                try
                {
                    using (var dbContext = new EfDbContext())
                    {
                        datafile = dbContext.DataFiles
                             .Where(x => x.Id == productImage.DataFileId)
                             .FirstOrDefault() ?? productImage.DataFile;

                        if (datafile != null)
                        {
                            using (MemoryStream memStream = new MemoryStream(datafile.Data))
                            {
                                BitmapImage srcImage = new BitmapImage();
                                srcImage.BeginInit();
                                srcImage.StreamSource = memStream;
                                // OnLoad decodes the whole image during EndInit, so the bitmap
                                // stays usable after the memory stream is disposed at the end of
                                // this block.
                                srcImage.CacheOption = BitmapCacheOption.OnLoad;
                                srcImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                                srcImage.EndInit();
                                imgSrc = srcImage;
                                // Only a DataFile loaded by this context is tracked, so the
                                // timestamp is saved for stored files. A placeholder's DataFile is
                                // not attached, and the change to it is not persisted.
                                datafile.LastAccessed = DateTime.Now;
                                dbContext.SaveChangesAsync();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An exception was thrown while attempting to load Product Image from product code { productImage.ProductCode }");
                }
            }
            return imgSrc;
        }

        /// <summary>
        /// Always adds a new ProductImage and DataFile under the given id and never updates an
        /// existing one; returns true only after SaveChanges succeeds.
        /// </summary>
        public static bool ImportProductImage(string dataFileId, byte[] fileData, string mimeType, string productCode, string imageType)
        {
            bool IsSuccess = false;
            try
            {
                using (var dbContext = new EfDbContext())
                {
                    dbContext.ProductImages.Add(
                        new ProductImage
                        {
                            ImageType = imageType,
                            MimeType = mimeType,
                            DataFileId = dataFileId,
                            DataFile = new DataFile
                            {
                                Id = dataFileId,
                                Data = fileData
                            },
                            LastUpdated = DateTime.UtcNow,
                            ProductCode = productCode
                        });
                    dbContext.SaveChanges();
                };
                IsSuccess = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"An exception was thrown while attempting to import product image for product code {productCode}");
            }
            return IsSuccess;
        }

        /// <summary>
        /// Imports each image whose data file (named by its DataFileGuid) is among files.
        /// </summary>
        public static void ImportProductImages(this System.Collections.Generic.List<ProductImageDTO> productImages, string[] files)
        {
            foreach (var image in productImages)
            {
                // Matches by substring, so the first path containing the GUID text is taken;
                // images with no matching path are skipped.
                var file = files.FirstOrDefault(x => x.Contains(image.DataFileGuid));
                if (file != null)
                {
                    // Errors reading the file propagate to the caller. Import failures are logged
                    // inside ImportProductImage, and its false result is ignored here.
                    ImportProductImage(image.DataFileGuid, File.ReadAllBytes(file), image.MimeType, image.ProductCode, image.ImageType);
                }
            }
        }
    }
}
