/*
 * Stored binary content keyed by a string Id that callers assign, since EfDbContext gives DataFile
 * no generated key.
 */
using System;

namespace DatabaseService
{
    public class DataFile
    {
        /// <summary>
        /// Referenced by ProductImage.DataFileId and Advertisement.DataFileGuid.
        /// </summary>
        public string Id { get; set; }

        public byte[] Data { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastAccessed { get; set; }
    }
}
