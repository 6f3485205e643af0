/*
 * Builds fresh default post-process options from the main view model's settings for each target,
 * sets the target, and hands the song and options to the download model. The video call follows
 * the music call with no check in between, and CanExecuteChanged follows CommandManager's requery.
 */
using System;
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Starts two separate downloads of one song, music first and then video.
    /// </summary>
    public class StartDownloadMusicAndVideoCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            // CanExecute returns true for any parameter, so this guard never stops execution; a
            // null parameter passes the cast below as null.
            if (!CanExecute(parameter))
            {
                return;
            }

            // The parameter must be a song value object or the cast throws.
            var song = (SongValueObject) parameter;

            // A separate options object per call keeps the music target from being overwritten
            // when the video target is set.
            var postProcessOptionsMusic = Instance.Settings.GenerateDefaultPostProcessOptions();
            postProcessOptionsMusic.TargetMedia = PostProcessValueObject.Target.Music;
            Instance.DownloadModel.StartDownloadProcess(song, postProcessOptionsMusic);

            var postProcessOptionsVideo = Instance.Settings.GenerateDefaultPostProcessOptions();
            postProcessOptionsVideo.TargetMedia = PostProcessValueObject.Target.Video;
            Instance.DownloadModel.StartDownloadProcess(song, postProcessOptionsVideo);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
