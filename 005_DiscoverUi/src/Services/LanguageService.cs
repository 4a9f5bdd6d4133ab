/*
 * Holds the localized texts for one language code in memory and lets the UI cycle through the
 * codes of Iso639languages. Start loads the rows for the current code, ChangeLanguage advances the
 * code and reloads, and Stop empties the list. Until Start or ChangeLanguage runs, lookups find
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseService;
using Discover.Ui.Services;

namespace LanguageService {
    /// <summary>
    /// The languages the language switch steps through, in order; a name is the Code of its rows.
    /// </summary>
    public enum Iso639languages { en, fr, es }

    public interface iLanguageService : iService {
        string GetValue(string keyName);
        string GetValueToUpper(string keyName);
        void ChangeLanguage();
        Iso639languages SelectedLanguage { get; }
    }

    public class LanguageService : iLanguageService {
        private List<DatabaseService.Language> properties;
        private string selectedLanguage;

        public LanguageService(string iso639lang = "en") {
            selectedLanguage = iso639lang;
            properties = new List<DatabaseService.Language>();
        }

        /// <summary>
        /// Parsed case-insensitively; a code outside the enum, such as "de", reads as en.
        /// </summary>
        public Iso639languages SelectedLanguage => Enum.TryParse(selectedLanguage, true, out Iso639languages language) ? language : Iso639languages.en;

        public void Start() {
            InitList();
        }

        public void Stop() {
            properties.Clear();
        }

        public void InitList() {
            using (var db = new EfDbContext()) {
                // Compares Code exactly with the stored string, so "EN" would load no rows even
                // though SelectedLanguage reports en.
                properties = db.Languages.Where(x => x.Code == selectedLanguage).ToList();
            }
        }

        /// <summary>
        /// Switches to the next language of Iso639languages, after the last back to the first,
        /// and loads its texts.
        /// </summary>
        public void ChangeLanguage() {
            var languages = (Iso639languages[])Enum.GetValues(typeof(Iso639languages));
            // Example: en (0) goes to fr (1), and es (2) gives 3 % 3 = 0, back to en. An unknown
            // code counts as en, so it moves to fr.
            selectedLanguage = languages[((int)SelectedLanguage + 1) % languages.Length].ToString();
            InitList();
        }

        public string GetValue(string keyName) {
            if (!string.IsNullOrEmpty(keyName)) {
                // Returns the first matching row's Value upper-cased. A null or empty key, or no
                // match, gives null.
                var p = properties.Where(x => x.Key == keyName).FirstOrDefault();
                if (p != null) {
                    return p.Value.ToUpper();
                }
            }

            return null;
        }

        public string GetValueToUpper(string keyName) {
            // Gives the same result as GetValue, which already upper-cases.
            return GetValue(keyName);
        }
    }
}
