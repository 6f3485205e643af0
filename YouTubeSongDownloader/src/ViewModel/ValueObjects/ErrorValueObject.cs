/*
 * Names an error by its reason; Text looks up the language resource for that reason, e.g.
 * YouTubeSongDownloader.Error.SongNotFoundInAlbumSearch.
 */
using AbCommons.Helper;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class ErrorValueObject
    {
        public ErrorValueObject(ErrorValuePriority priority, ErrorValueReason reason)
        {
            Reason = reason;
        }

        public ErrorValueReason Reason { get; }

        public string Text => ViewHelper.GetLanguageResourceString("YouTubeSongDownloader.Error." + Reason);
    }
}
