// Stand-in for AbDownloader.ProtocolHandler.HttpHandlerSettings (the maker's download library, not
// available): how often a transfer is tried before it fails.
namespace AbDownloader.ProtocolHandler
{
    public class HttpHandlerSettings
    {
        public static HttpHandlerSettings Instance { get; } = new HttpHandlerSettings();

        public int MaxErrors { get; set; } = 3;
    }
}
