using System.Collections.Generic;
using System.Linq;
using Discover.Database;

namespace Discover.Ui.Services {
    public interface iLanguageService : iService {
        string GetValue(string keyName);
    }

    /// <summary>
    /// Holds only rows whose Code equals the chosen language exactly. Nothing is loaded until
    /// Start, and Stop empties the list.
    /// </summary>
    public class LanguageService : iLanguageService {
        private List<Database.Language> properties;
        private string selectedLanguage;

        public LanguageService(string iso639lang = "en-us") {
            selectedLanguage = iso639lang;
            properties = new List<Database.Language>();
        }

        public void Start() {
            InitList();
        }

        public void Stop() {
            properties.Clear();
        }

        public void InitList() {
            using (var db = new EfDbContext()) {
                properties = db.Languages.Where(x => x.Code == selectedLanguage).ToList();
            }
        }

        /// <summary>
        /// Returns the text upper-cased. Returns null for an empty key, an unknown key, or before
        /// Start. With duplicate keys, the first row wins.
        /// </summary>
        public string GetValue(string keyName) {
            if (!string.IsNullOrEmpty(keyName)) {
                var p = properties.Where(x => x.Key == keyName).FirstOrDefault();
                if (p != null) {
                    return p.Value.ToUpper();
                }
            }

            return null;
        }
    }
}
