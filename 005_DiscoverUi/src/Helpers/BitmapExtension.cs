/*
 * Converts between GDI+ Bitmap and WPF BitmapImage by passing the image through a JPEG stream. It
 * also writes a BitmapImage to a JPEG file named after the current time, and compares two images
 * by their JPEG bytes. The two conversions and the file write catch any exception and log it
 * through the class logger. They do not throw, so a caller can get back an image that never
 * finished loading, or null bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using NLog;
using System.Drawing;
using System.Drawing.Imaging;

using System.Drawing.Drawing2D;

namespace Discover.Ui.Helpers
{
    public static class BitmapExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            BitmapImage returnImage = new BitmapImage();
            
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    bitmap.Save(memory, ImageFormat.Jpeg);
                    // Saving leaves the stream positioned at its end, and rewinding to 0 lets the
                    // decoder read the JPEG from the start.
                    memory.Position = 0;
                    returnImage.BeginInit();
                    returnImage.StreamSource = memory;
                    // OnLoad makes EndInit read the whole stream right away, so the image stays
                    // usable after the using block disposes the MemoryStream.
                    returnImage.CacheOption = BitmapCacheOption.OnLoad;
                    returnImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    returnImage.EndInit();
                }

                // Freezing makes the image read-only, which lets it be used from threads other
                // than the one that created it.
                returnImage.Freeze();
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return returnImage;
        }

        public static void Save(this BitmapImage bitmapImage, string path)
        {
            try
            {
                BitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                // The file name is the local time to the second, so a save at 14:05:09 ends in
                // 140509.jpg. Two saves to the same folder within one second overwrite each other
                // because of FileMode.Create.
                using (var fileStream = new FileStream(path + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg", FileMode.Create))
                {
                    encoder.Save(fileStream);
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
        }

        public static byte[] ToBytes(this BitmapImage bitmapImage)
        {
            byte[] data = null;
            try
            {
                BitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                using (MemoryStream ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    data = ms.ToArray();
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return data;
        }

        public static bool IsEqual(this BitmapImage image1, BitmapImage image2)
        {
            if (image1 == null || image2 == null) return false;
            // Both images are re-encoded with default JPEG settings and compared byte for byte, so
            // equality follows the encoder's output for each image.
            return image1.ToBytes().SequenceEqual(image2.ToBytes());
        }
    }
}
