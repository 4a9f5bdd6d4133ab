/*
 * Serializes a Heartland Portico response, request or version-1.0 request transaction into an XML
 * string with no XML declaration. Each overload builds an XmlSerializer for its own type and
 * writes through an XmlWriter into a StringWriter. Serialization errors are logged and not
 * rethrown, so a caller gets an empty or partly written string instead of an exception.
 */
using ConfigurationService;
using CreditHandler.HeartlandPorticoService;
using NLog;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CreditHandler
{
    public static class HeartlandExtensions
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static string ToXml(this PosResponse response)
        {
            // The StringWriter is created outside the try block so that whatever was written
            // before a failure is still returned by ToString.
            var stringwriter = new System.IO.StringWriter();
            try
            {
                var serializer = new XmlSerializer(typeof(PosResponse));
                // Disposing the XmlWriter at the end of the using block flushes its buffered
                // output into stringwriter. Reading stringwriter inside the block could miss that
                // output.
                using (XmlWriter writer = XmlWriter.Create(stringwriter, new XmlWriterSettings() { OmitXmlDeclaration = true }))
                {
                    serializer.Serialize(writer, response);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Heartland Portico Response to xml");
            }
            return stringwriter.ToString();
        }

        public static string ToXml(this PosRequestVer10Transaction request)
        {
            var stringwriter = new System.IO.StringWriter();
            try
            {
                var serializer = new XmlSerializer(typeof(PosRequestVer10Transaction));
                // The request is written the same way as the response overload, but the serializer
                // is built for PosRequestVer10Transaction.
                using (XmlWriter writer = XmlWriter.Create(stringwriter, new XmlWriterSettings() { OmitXmlDeclaration = true }))
                {
                    serializer.Serialize(writer, request);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Heartland Portico Response to xml");
            }
            return stringwriter.ToString();
        }

        public static string ToXml(this PosRequest request)
        {
            var stringwriter = new System.IO.StringWriter();
            try
            {
                var serializer = new XmlSerializer(typeof(PosRequest));
                using (XmlWriter writer = XmlWriter.Create(stringwriter, new XmlWriterSettings() { OmitXmlDeclaration = true }))
                {
                    serializer.Serialize(writer, request);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to save Heartland Portico Response to xml");
            }
            return stringwriter.ToString();
        }
    }
}
