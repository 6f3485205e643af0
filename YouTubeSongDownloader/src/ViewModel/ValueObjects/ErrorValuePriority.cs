/*
 * Ranks error values in three levels. High comes first, so it is the default value.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public enum ErrorValuePriority
    {
        High,
        Medium,
        Low
    }
}
