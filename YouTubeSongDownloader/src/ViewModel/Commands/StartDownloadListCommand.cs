/*
 * Starts downloads for every song in the main view model's download list, taking the target from
 * the command parameter. Music or Video starts one download per song, and MusicAndVideo starts
 * two, music first. Songs are taken from the front, in list order, and CanExecute always returns
 * true, so the guard below never stops the loop.
 */
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Drains the whole download list, starting a music, video or both download per entry.
    /// </summary>
    public class StartDownloadListCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            if (!CanExecute(parameter))
            {
                return;
            }

            // The parameter must be a Target value; null or any other type makes this unboxing
            // cast throw before any entry is removed.
            var target = (PostProcessValueObject.Target) parameter;

            // One options object per target is shared across every entry in the list.
            var postProcessOptionsMusic = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            postProcessOptionsMusic.TargetMedia = PostProcessValueObject.Target.Music;

            var postProcessOptionsVideo = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            postProcessOptionsVideo.TargetMedia = PostProcessValueObject.Target.Video;

            // Each entry is removed before its downloads start, so the list is empty when the loop
            // ends.
            while (MainViewModel.Instance.DownloadModel.DownloadList.Count != 0)
            {
                // Reading index 0 and then removing it takes songs in list order; with songs A, B
                // and C, A is started first and the loop runs three times.
                var songValueObject = MainViewModel.Instance.DownloadModel.DownloadList[0];
                MainViewModel.Instance.DownloadModel.DownloadList.RemoveAt(0);

                // A target outside these three starts nothing for this entry, which has already
                // been removed from the list.
                if (target == PostProcessValueObject.Target.Music ||
                    target == PostProcessValueObject.Target.MusicAndVideo)
                {
                    MainViewModel.Instance.DownloadModel.StartDownloadProcess(songValueObject,
                        postProcessOptionsMusic);
                }

                if (target == PostProcessValueObject.Target.Video ||
                    target == PostProcessValueObject.Target.MusicAndVideo)
                {
                    // For MusicAndVideo the same song object goes to both calls, each with its own
                    // options object.
                    MainViewModel.Instance.DownloadModel.StartDownloadProcess(songValueObject,
                        postProcessOptionsVideo);
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
