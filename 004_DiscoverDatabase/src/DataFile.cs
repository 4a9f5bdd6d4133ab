namespace DatabaseService
{
    /// <summary>
    /// Binary payload keyed by a caller-supplied string id.
    /// </summary>
    public class DataFile
    {
        /// <summary>
        /// Referenced by ProductImage.DataFileId and Promotion.DataFileGuid.
        /// </summary>
        public string Id { get; set; }

        public byte[] Data { get; set; }
    }
}
