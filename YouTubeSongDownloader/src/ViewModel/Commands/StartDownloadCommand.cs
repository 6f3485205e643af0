/*
 * Two WPF commands start a download for the song given as command parameter: each takes the
 * settings' default post-process options, sets the target media to video or music, and passes both
 * to the shared download model via the MainViewModel singleton. They differ in target and
 * CanExecute.
 */
using System;
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class StartDownloadVideoCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // Returning here at design time keeps the designer from starting a download.
            if (DebugHelper.IsDesignTime())
                return;

            if (!CanExecute(parameter))
                return;

            // A parameter that is not a SongValueObject makes this cast throw.
            var vo = (SongValueObject)parameter;
            var process = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            // Only the target is changed; every other option keeps its default from the settings.
            process.TargetMedia = PostProcessValueObject.Target.Video;
            MainViewModel.Instance.DownloadModel.StartDownloadProcess(vo, process);
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to RequerySuggested lets WPF re-query CanExecute whenever the command
            // manager suggests it.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    /// <summary>
    /// This command starts the download process and downloads the video as music
    /// </summary>
    public class StartDownloadMusicCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
                return;

            if (!CanExecute(parameter))
                return;

            var vo = (SongValueObject)parameter;
            var process = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            process.TargetMedia = PostProcessValueObject.Target.Music;
            MainViewModel.Instance.DownloadModel.StartDownloadProcess(vo, process);
        }

        public bool CanExecute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
                return true;

            // Outside the designer, the command is enabled only when a parameter is bound.
            return parameter != null;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

    }
}
