// Stand-in for GarmeTo.Helper.ApiEventHandler (the vendor API client, the maker's library, not
// available; AbApi is the same library): the events the product-info service answers with.
namespace GarmeTo.Helper
{
    public enum ApiEventHandler
    {
        AutoUpdate,
        ManualUpdate,
        CallSuccess,
        NoConnectivity,
        SendAnalytics,
        ReceiveInfoFile,
        LangUpdate,
        MaintenanceMode,
        Promotions,
        TextMessage,
        SkippedUpdateDetected,
        DownloadUpdate,
        CustomDownloadUpdateManually
    }
}
