/*
 * Lists video resolutions from x1080 as 0 down to x144 as 5.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public enum Resolution
    {
        x1080 = 0,
        x720 = 1,
        x480 = 2,
        x360 = 3,
        x240 = 4,
        x144 = 5
    }
}
