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

        public string Recipient { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// The sale as SaleDTO JSON, or null.
        /// </summary>
        public string Sale { get; set; }

        /// <summary>
        /// Comma-separated DataFile ids, or null.
        /// </summary>
        public string Attachments { get; set; }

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

        RECEIPTSMS = 7,

        None = 0,

        Alert = ALERT,

        Email = EMAIL,

        // The middleware posts Email, Customer and Vend as messages: the operator's alerts and
        // the customers' texts.
        Vend = ALERT,

        Customer = SMS,

        // Posted as events, with their sale and attachments.
        Event = 8,

        SITESESSION_INFO = Event
    }
}
