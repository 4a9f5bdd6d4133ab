// Stand-in for the DPUruNet fingerprint SDK (DP4500 reader). Its templates (Fmd) are simple feature
// vectors: one byte per feature. Two templates are compared by their dissimilarity score, the sum of
// the feature differences times 1000, so 0 is the same finger and a larger score a poorer match.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DPUruNet
{
    public class Fmd
    {
        public byte[] Bytes { get; }
        public Constants.Formats.Fmd Format { get; }

        public Fmd(byte[] bytes, Constants.Formats.Fmd format = Constants.Formats.Fmd.ISO)
        {
            Bytes = bytes;
            Format = format;
        }

        public static string SerializeXml(Fmd fmd)
        {
            return new XElement("Fmd", new XAttribute("Format", fmd.Format), Convert.ToBase64String(fmd.Bytes)).ToString();
        }

        public static Fmd DeserializeXml(string xml)
        {
            var element = XElement.Parse(xml);
            return new Fmd(Convert.FromBase64String(element.Value), Enum.Parse<Constants.Formats.Fmd>(element.Attribute("Format").Value));
        }
    }

    public static class Constants
    {
        public enum ResultCode { DP_SUCCESS, DP_INVALID_PARAMETER, DP_ENROLLMENT_INVALID_SET }

        public static class Formats
        {
            public enum Fmd { ANSI, ISO }
        }
    }

    public class DataResult<T>
    {
        public Constants.ResultCode ResultCode { get; set; }
        public T Data { get; set; }
    }

    public class IdentifyResult
    {
        public Constants.ResultCode ResultCode { get; set; }
        /// <summary>Per candidate: its index among the templates searched, and the view.</summary>
        public int[][] Indexes { get; set; }
    }

    public static class Comparison
    {
        public static int Compare(Fmd probe, Fmd candidate)
        {
            if (probe.Bytes.Length != candidate.Bytes.Length)
                return int.MaxValue;
            return (int)Math.Min(int.MaxValue, probe.Bytes.Zip(candidate.Bytes, (a, b) => (long)Math.Abs(a - b)).Sum() * 1000);
        }

        /// <summary>
        /// The best candidates (at most candidateCount) whose score is within threshold, best first.
        /// </summary>
        public static IdentifyResult Identify(Fmd probe, int viewIndex, IEnumerable<Fmd> candidates, int threshold, int candidateCount)
        {
            if (probe == null || candidates == null)
                return new IdentifyResult { ResultCode = Constants.ResultCode.DP_INVALID_PARAMETER, Indexes = new int[0][] };
            var found = candidates.Select((fmd, index) => (score: Compare(probe, fmd), index))
                .Where(c => c.score <= threshold).OrderBy(c => c.score).Take(candidateCount)
                .Select(c => new[] { c.index, viewIndex }).ToArray();
            return new IdentifyResult { ResultCode = Constants.ResultCode.DP_SUCCESS, Indexes = found };
        }
    }

    public static class Enrollment
    {
        /// <summary>
        /// Merges the scans of one finger into one template: the mean of each feature.
        /// </summary>
        public static DataResult<Fmd> CreateEnrollmentFmd(Constants.Formats.Fmd format, IEnumerable<Fmd> scans)
        {
            var list = scans.ToList();
            if (list.Count == 0 || list.Any(s => s == null || s.Bytes.Length != list[0].Bytes.Length))
                return new DataResult<Fmd> { ResultCode = Constants.ResultCode.DP_ENROLLMENT_INVALID_SET };
            var merged = Enumerable.Range(0, list[0].Bytes.Length).Select(i => (byte)Math.Round(list.Average(s => s.Bytes[i]))).ToArray();
            return new DataResult<Fmd> { ResultCode = Constants.ResultCode.DP_SUCCESS, Data = new Fmd(merged, format) };
        }
    }
}
