using System;

namespace DatabaseService
{
    /// <summary>
    /// Queued outgoing message. MessageType holds a MessageTypes value stored as an int.
    /// </summary>
    public class Message
    {
        public int Id { get; set; }

        public DateTime MessageTime { get; set; }

        public int MessageType { get; set; }

        public string Receipient { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Null until the message has been handled.
        /// </summary>
        public DateTime? ProcessedDate { get; set; }
    }

    /// <summary>
    /// The numbers are stored in Message.MessageType, so existing values must not be renumbered.
    /// </summary>
    public enum MessageTypes
    {
        ALERT = 1,

        EMAIL = 2,

        SMS = 3,

        ORGALERT = 4,

        SYSTEM = 5,

        RECEIPTEMAIL = 6,

        RECEIPTSMS = 7
    }
}
