/*
 * Converts between video files and byte arrays. Whole files are read into memory in fixed-size
 * chunks, and byte arrays are written back to disk; failures are logged and returned as null.
 */
using System;
using System.IO;
using NLog;

namespace Discover.Ui.Extensions
{
    public static class VideoExtension
    {
        private const int CHUNK_SIZE = 4096;

        public static byte[] VideoToByteArray(string path)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        return reader.ReadAllBytes();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unable to convert video to byte array");
                return null;
            }
        }

        /// <summary>
        /// The path is built by plain concatenation, so filePath must end with a separator;
        /// FileMode.Create overwrites an existing file.
        /// </summary>
        public static Uri ByteArrayToVideo(string filePath, byte[] videoBytes, string fileName)
        {
            try
            {
                using (var fs = new FileStream(filePath + fileName, FileMode.Create))
                {
                    fs.Write(videoBytes, 0, videoBytes.Length);
                    return new Uri(filePath + fileName, UriKind.Relative);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unable to convert byte array to video");
                return null;
            }
        }

        /// <summary>
        /// Copies up to CHUNK_SIZE bytes per read until Read returns 0. Example: a 10,000-byte
        /// stream is read as 4096, 4096 and 1808 bytes.
        /// </summary>
        public static byte[] ReadAllBytes(this BinaryReader reader)
        {
            using (var ms = new MemoryStream())
            {
                byte[] buffer = new byte[CHUNK_SIZE];
                int count;
                while ((count = reader.Read(buffer, 0, buffer.Length)) != 0)
                    ms.Write(buffer, 0, count);
                return ms.ToArray();
            }
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
