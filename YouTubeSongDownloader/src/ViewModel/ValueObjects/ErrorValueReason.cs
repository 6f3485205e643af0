/*
 * Lists the reasons an error value can carry, each with an explicit number from 0 to 10. Cache and
 * download-folder access problems are kept as separate reasons.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public enum ErrorValueReason
    {
        NoSuitableVideoFormatFound = 0,
        CouldNotExtractAudio = 1,
        NoSuitableAudioFormatFound = 2,
        UpdateYoutubeDl = 3,
        NoVideoFound = 4,
        SongNotFoundInAlbumSearch = 5,
        WebTimeoutCover = 6,
        InernetConnectionIssue = 7,
        FileAuthorizationIssueDownloadCache = 8,
        FileAuthorizationIssueDownloadFolder = 9,
        NotEnoughSpace = 10
    }
}
