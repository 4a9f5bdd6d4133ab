// Stand-in for the middleware server: what it holds (the data folder) and the kiosks it provisioned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer.Middleware
{
    public class Kiosk
    {
        public string Name { get; set; }
        public string Tag { get; set; }
        public int EquipmentTypeId { get; set; }
        public string TeamViewerId { get; set; }
        public string ApiKey { get; set; }
        public string ActivationCode { get; set; }
    }

    /// <summary>
    /// The data folder: products.json, planogram.json, displayograms.json, advertisements.json,
    /// weather.json, badges.csv, images/{ProductCode}_{ImageType}.{ext}, files/{DataFileGuid}.{ext},
    /// commands/{name}.txt (one heartbeat command a line); it keeps kiosks.json and received/{name}/*.json.
    /// </summary>
    public class MiddlewareStore
    {
        private readonly object gate = new object();
        public string Folder { get; }

        public MiddlewareStore(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
        }

        public string PathOf(params string[] parts) => Path.Combine(Folder, Path.Combine(parts));

        public string ReadText(string file) => File.Exists(PathOf(file)) ? File.ReadAllText(PathOf(file)) : null;

        public List<Kiosk> Kiosks() => JsonSerializer.Deserialize<List<Kiosk>>(ReadText("kiosks.json") ?? "[]");

        public void SaveKiosks(List<Kiosk> kiosks) => File.WriteAllText(PathOf("kiosks.json"), JsonSerializer.Serialize(kiosks));

        /// <summary>A key is good when a provisioned kiosk holds it.</summary>
        public bool Authorized(string apiKey)
        {
            lock (gate)
                return !string.IsNullOrEmpty(apiKey) && Kiosks().Any(k => k.ApiKey == apiKey);
        }

        public Kiosk Provision(string tag, int equipmentTypeId, string teamViewerId)
        {
            lock (gate)
            {
                var kiosks = Kiosks();
                var kiosk = kiosks.FirstOrDefault(k => k.Tag == tag);
                if (kiosk == null)
                {
                    kiosk = new Kiosk
                    {
                        Name = "Kiosk" + (kiosks.Count + 1).ToString("000"),
                        Tag = tag,
                        EquipmentTypeId = equipmentTypeId,
                        TeamViewerId = teamViewerId,
                        ApiKey = Guid.NewGuid().ToString("N"),
                        ActivationCode = Random.Shared.Next(100000, 1000000).ToString()
                    };
                    kiosks.Add(kiosk);
                    SaveKiosks(kiosks);
                }
                return kiosk;
            }
        }

        /// <summary>Takes the first queued heartbeat command for the kiosk, or null.</summary>
        public string NextCommand(string name)
        {
            lock (gate)
            {
                string file = PathOf("commands", name + ".txt");
                if (!File.Exists(file))
                    return null;
                var lines = File.ReadAllLines(file).Where(l => l.Trim() != "").ToList();
                if (lines.Count == 0)
                    return null;
                File.WriteAllLines(file, lines.Skip(1));
                return lines[0].Trim();
            }
        }

        /// <summary>
        /// Keeps what a kiosk posted in received/{name}/{kind}.json, one array; a record whose
        /// TransactionId is already kept is not added twice. Returns the number added.
        /// </summary>
        public int Keep(string name, string kind, JsonNode posted)
        {
            lock (gate)
            {
                Directory.CreateDirectory(PathOf("received", name));
                string file = PathOf("received", name, kind + ".json");
                var kept = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsArray() : new JsonArray();
                var items = posted is JsonArray array ? array.ToList() : new List<JsonNode> { posted };
                int added = 0;
                foreach (var item in items)
                {
                    string id = item?["TransactionId"]?.ToString();
                    if (id != null && kept.Any(k => k?["TransactionId"]?.ToString() == id))
                        continue;
                    kept.Add(item?.DeepClone());
                    added++;
                }
                File.WriteAllText(file, kept.ToJsonString());
                return added;
            }
        }

        public static string MimeType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".mp4": return "video/mp4";
                default: return "application/octet-stream";
            }
        }
    }
}
