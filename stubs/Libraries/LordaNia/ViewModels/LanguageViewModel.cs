// Stand-in for the language library's LanguageViewModel (LordaNia, also named AbLanguage; not
// available): the language a user chose, as settings store it.
namespace LordaNia.ViewModels
{
    public class LanguageViewModel
    {
        public string LanguageName { get; set; }
    }
}
