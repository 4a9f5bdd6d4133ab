using System;
using DPUruNet;
using NLog;

namespace DeviceService.Devices
{
    public static class DP4500Extension
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// To convert Fmd object to Xml string format
        /// </summary>
        public static string ToXml(this Fmd fmd)
        {
            string fmdData = string.Empty;

            // The object cast forces a reference null check, bypassing any == overload on Fmd. A
            // null template throws instead of returning empty text.
            if ((object)fmd != null)
                fmdData = Fmd.SerializeXml(fmd);
            else
                throw new Exception("DP4500 No fingerprint entered, please enter a fingerprint");

            return fmdData;
        }

        /// <summary>
        /// To convert Xml string format to Fmd object
        /// </summary>
        public static  Fmd ToFmd(this string fmdData)
        {
            // Null or malformed XML handling is left to the SDK's deserializer.
            return Fmd.DeserializeXml(fmdData);
        }
    }
}
