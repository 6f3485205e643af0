/*
 * Starts downloads of the result shown in the video player, using the format the player currently
 * has selected. The parameter names the target media. The method finds that format's index in the
 * result and passes it to one or two fresh sets of default post-process options, one per download,
 * each with a single Music or Video target.
 */
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using static YouTubeSongDownloader.ViewModel.ValueObjects.PostProcessValueObject;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class StartDownloadFromVideoPlayer : ICommand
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

            var postProcessOptions = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            // The parameter must be a Target value; this first options object only carries the
            // target and the found format index.
            postProcessOptions.TargetMedia = (Target) parameter;

            for (int i = 0;
                i < MainViewModel.Instance.VideoPlayerViewModel.Result.Formats.Count;
                i++)
            {
                // Formats are matched by URL and the first match wins; if none matches,
                // SpecificFormatIndex keeps whatever GenerateDefaultPostProcessOptions set.
                if (MainViewModel.Instance.VideoPlayerViewModel.Result.Formats[i].Url ==
                    MainViewModel.Instance.VideoPlayerViewModel.Format.Url)
                {
                    postProcessOptions.SpecificFormatIndex = i;
                    break;
                }
            }

            var result = MainViewModel.Instance.VideoPlayerViewModel.Result;

            var song = SongValueObject.FromResult(result);

            // Separate options objects give the music and video downloads their own target while
            // they share the format index.
            var postProcessOptionsMusic = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            postProcessOptionsMusic.SpecificFormatIndex = postProcessOptions.SpecificFormatIndex;
            postProcessOptionsMusic.TargetMedia = Target.Music;

            var postProcessOptionsVideo = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            postProcessOptionsVideo.SpecificFormatIndex = postProcessOptions.SpecificFormatIndex;
            postProcessOptionsVideo.TargetMedia = Target.Video;

            // Example: Target.MusicAndVideo with the player on the format at index 2 passes both
            // tests and starts two downloads of the same song with index 2, one for Music and one
            // for Video; Music or Video alone starts one.
            if (postProcessOptions.TargetMedia == Target.Music ||
                postProcessOptions.TargetMedia == Target.MusicAndVideo)
            {
                MainViewModel.Instance.DownloadModel.StartDownloadProcess(song,
                    postProcessOptionsMusic);
            }

            if (postProcessOptions.TargetMedia == Target.Video ||
                postProcessOptions.TargetMedia == Target.MusicAndVideo)
            {
                MainViewModel.Instance.DownloadModel.StartDownloadProcess(song,
                    postProcessOptionsVideo);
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
