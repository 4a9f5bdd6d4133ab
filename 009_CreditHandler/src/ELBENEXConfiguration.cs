/*
 * Holds ELBENEX settings for card registration and stored value, plus a list of terminal
 * credentials. LoadFromFile returns one of two objects. When no JSON file exists, it fills this
 * instance via LoadDefaults and returns it. Otherwise it returns a fresh instance deserialized
 * from the file. The constructor only creates an empty credential list, so the other properties
 * stay null until LoadDefaults runs or the file supplies them.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace CreditHandler
{
    public class ELBENEXConfiguration
    {
        public string StoredValueName { get; set; }
        public bool CardRegistrationsEnabled { get; set; }
        public string CardRegistrationUri { get; set; }
        public string CardRegistrationWebsite { get; set; }
        public bool CardRegistrationAutoFill { get; set; }
        public List<ELBENEXCredential> ELBENEXCredentials { get; set; }

        public ELBENEXConfiguration()
        {
            ELBENEXCredentials = new List<ELBENEXCredential>();
        }

        /// <summary>
        /// Reads ELBENEXConfiguration.json (JSON of this class) from the working directory; without
        /// that file, the defaults. Null when the file can't be read.
        /// </summary>
        public ELBENEXConfiguration LoadFromFile()
        {
            try
            {
                if (!File.Exists("ELBENEXConfiguration.json"))
                {
                    LoadDefaults();
                    // Returning this here but a new object below means callers must use the return
                    // value; when the file exists, the instance LoadFromFile was called on is left
                    // unchanged.
                    return this;
                }
                // Properties missing from the JSON keep their constructor values, so a file
                // without ELBENEXCredentials still yields an empty list rather than null.
                return JsonConvert.DeserializeObject<ELBENEXConfiguration>(File.ReadAllText("ELBENEXConfiguration.json"));
            }
            catch (IOException)
            {
                // Only IOException and JsonException are turned into null; any other exception
                // type reaches the caller.
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void LoadDefaults()
        {
            this.StoredValueName = "More";
            this.CardRegistrationsEnabled = false;
            this.CardRegistrationUri = "https://getmore.usatech.com/soap/ps";
            this.CardRegistrationWebsite = "https://getmore.usatech.com";
            this.CardRegistrationAutoFill = true;

            // Replaces any existing list with two entries, one per terminal type; only the
            // CARDSWIPE_PROXIMITY entry gets a non-empty password.
            this.ELBENEXCredentials = new List<ELBENEXCredential>()
            {
                new ELBENEXCredential()
                {
                    TerminalType = ELBENEXTerminalType.CARDSWIPE_PROXIMITY,
                    Uri = "https://ec.usatech.com:9443/soap/ec2",
                    Username = "elbenex",
                    Password = "YOUR_PASSWORD",
                    Token = string.Empty,
                    SerialNumber = string.Empty
                },
                new ELBENEXCredential()
                {
                    TerminalType = ELBENEXTerminalType.ECOMMERCE,
                    Uri = "https://ec.usatech.com:9443/soap/ec2",
                    Username = "elbenex",
                    Password = string.Empty,
                    Token = string.Empty,
                    SerialNumber = string.Empty
                }
            };
        }
    }
}
