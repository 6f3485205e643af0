// Stand-in for LordaNia.LanguageHelper (the maker's language library, not available); the
// product's other language name, AbLanguage's LanguageHelper, is this class. Language files are
// JSON files in the application's Languages folder:
// { "LanguageName": "English", "Culture": "en-US", "Version": 1.0, "Strings": { "Section": { "Key": "Text" } } }
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LordaNia.Model;
using Newtonsoft.Json.Linq;

namespace LordaNia
{
    public class LanguageHelper
    {
        public static LanguageHelper Instance { get; } = new LanguageHelper();

        private Dictionary<string, Dictionary<string, string>> _strings = new Dictionary<string, Dictionary<string, string>>();

        public static string LanguageFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");

        public LanguageMeta SelectedLanguage { get; private set; }

        public IEnumerable<LanguageMeta> Languages { get; private set; } = new List<LanguageMeta>();

        /// <summary>
        /// Reads the language files and selects the named language, else the one of the user's
        /// culture, else English, else the first; its strings become the application's resources.
        /// </summary>
        public async Task<LanguageMeta> Init(string language)
        {
            var files = await Task.Run(() => Directory.Exists(LanguageFolder)
                ? Directory.GetFiles(LanguageFolder, "*.json").Select(file => Tuple.Create(file, JObject.Parse(File.ReadAllText(file)))).ToList()
                : new List<Tuple<string, JObject>>());
            var languages = files.Select(file => new LanguageMeta
            {
                FilePath = file.Item1,
                LanguageName = (string)file.Item2["LanguageName"],
                CultureInfo = new CultureInfo((string)file.Item2["Culture"] ?? string.Empty),
                Version = (float?)file.Item2["Version"] ?? 0
            }).ToList();
            Languages = languages;

            SelectedLanguage = languages.FirstOrDefault(l => string.Equals(l.LanguageName, language, StringComparison.OrdinalIgnoreCase))
                ?? languages.FirstOrDefault(l => l.CultureInfo.TwoLetterISOLanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                ?? languages.FirstOrDefault(l => l.LanguageName == "English")
                ?? languages.FirstOrDefault();
            if (SelectedLanguage == null)
            {
                return null;
            }

            JObject strings = (JObject)files.First(file => file.Item1 == SelectedLanguage.FilePath).Item2["Strings"] ?? new JObject();
            _strings = strings.Properties().ToDictionary(
                section => section.Name,
                section => ((JObject)section.Value).Properties().ToDictionary(entry => entry.Name, entry => (string)entry.Value));
            PublishToApplicationResources();
            return SelectedLanguage;
        }

        /// <summary>The text for the key in the selected language; the key itself where it has none.</summary>
        public string GetTranslation(string section, string key)
        {
            Dictionary<string, string> entries;
            string text;
            return _strings.TryGetValue(section, out entries) && entries.TryGetValue(key, out text) ? text : key;
        }

        // Views look the same keys up as resources, where there are views: WPF is loaded.
        private void PublishToApplicationResources()
        {
            if (AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == "PresentationFramework"))
            {
                PublishToWpfResources();
            }
        }

        private void PublishToWpfResources()
        {
            var application = System.Windows.Application.Current;
            if (application == null)
            {
                return;
            }
            foreach (var entry in _strings.Values.SelectMany(entries => entries))
            {
                application.Resources[entry.Key] = entry.Value;
            }
        }
    }
}
