// Stand-in for LordaNia.Model.LanguageMeta (the maker's language library, not available): one
// language file's name, culture and version.
using System.Globalization;

namespace LordaNia.Model
{
    public class LanguageMeta
    {
        public string LanguageName { get; set; }
        public CultureInfo CultureInfo { get; set; }
        public float Version { get; set; }
        public string FilePath { get; set; }
    }
}
