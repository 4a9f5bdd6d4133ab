// Stand-in for the Vengo ad SDK's client (VengoLibrary). Instead of the ad network it serves the
// media files (.mp4, .jpg) of the folder that the ad URI names (a path or file: URI), one after the other, as VAST
// responses, and writes plays and tracking events to tracking.log in that folder.
using System;
using System.IO;
using System.Linq;
using Discover.Ui.Util;

namespace Vengo
{
    public class VengoLibrary
    {
        public const string EVENT_START = "start";
        public const string EVENT_FIRST_QUARTILE = "firstQuartile";
        public const string EVENT_MIDPOINT = "midpoint";
        public const string EVENT_THIRD_QUARTILE = "thirdQuartile";
        public const string EVENT_COMPLETE = "complete";

        private readonly string folder;
        private readonly string orgId;
        private readonly string adUnitId;
        private int next;

        public VengoLibrary(string uri, string orgId, string adUnitId)
        {
            folder = Uri.TryCreate(uri, UriKind.Absolute, out var address) && address.IsFile ? address.LocalPath : Path.GetFullPath(uri ?? ".");
            this.orgId = orgId;
            this.adUnitId = adUnitId;
        }

        /// <summary>
        /// The next ad of the folder as a VAST response with one inline linear creative; a VAST
        /// without ads when the folder holds no media.
        /// </summary>
        public VAST AdRequest()
        {
            var files = Directory.Exists(folder)
                ? Directory.GetFiles(folder).Where(f => MimeType(f) != null).OrderBy(f => f).ToArray()
                : new string[0];
            if (files.Length == 0)
                return new VAST();
            var file = files[next++ % files.Length];
            var name = Path.GetFileNameWithoutExtension(file);
            var media = new VASTADInLineCreativeLinearMediaFile { id = $"{orgId}-{adUnitId}-{name}", type = MimeType(file), Value = new Uri(file).AbsoluteUri };
            var creative = new VASTADInLineCreative { id = name, Item = new VASTADInLineCreativeLinear { MediaFiles = new[] { media } } };
            return new VAST { Ad = new[] { new VASTAD { id = $"{adUnitId}-{name}", Item = new VASTADInLine { Creatives = new[] { creative } } } } };
        }

        /// <summary>
        /// The bytes of a media file named by a VAST response; null when it can't be read.
        /// </summary>
        public byte[] AdMedia(string uri)
        {
            try
            {
                return File.ReadAllBytes(new Uri(uri.Trim()).LocalPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void AdPlay(string adId)
        {
            Track($"play {adId}");
        }

        public void AdTracking(string adId, string creativeId, string trackingEvent)
        {
            Track($"{trackingEvent} {adId} {creativeId}");
        }

        private void Track(string line)
        {
            if (Directory.Exists(folder))
                File.AppendAllText(Path.Combine(folder, "tracking.log"), $"{DateTime.Now:o} {line}{Environment.NewLine}");
        }

        private static string MimeType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".mp4": return "video/mp4";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                default: return null;
            }
        }
    }
}
