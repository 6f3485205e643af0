// Stand-in for AlbeLix.Models.AppInformation (the maker's library, not available): what an
// application tells about itself.
namespace AlbeLix.Models
{
    public class AppInformation
    {
        public string AppName { get; set; }
        public string AppId { get; set; }
        public string Version { get; set; }
        public string Year { get; set; }
        public string BuildNumber { get; set; }
        public string Affiliate { get; set; }
        public bool DebugMode { get; set; }
        public AppFeatures Features { get; set; } = new AppFeatures();
    }

    public class AppFeatures
    {
        public bool LiteRegistration { get; set; }
        public bool Advertisements { get; set; }
        public bool TipScreen { get; set; }
        public bool Expires { get; set; }
    }
}
