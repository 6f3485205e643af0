/*
 * Toggles a download between running and stopped. The parameter is the download item itself, not
 * its value object, and the item's current state decides whether it is stopped or started again.
 */
using System;
using System.Windows.Input;
using AbCommons.Helper;
using AbDownloader.Core;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class TogglePauseResumeDownloadCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            if (parameter == null)
            {
                return;
            }

            var downloadItem = (IDownloadItem) parameter;

            if (downloadItem.State.State == DownloadState.Downloading)
            {
                // Only the Downloading state leads here; StopAndWait is called with 5000 on the
                // calling thread, so Execute returns only after that call does.
                downloadItem.StopAndWait(5000);
            }
            else
            {
                // Every other state starts the download again with DownloadAsync, and Execute does
                // not wait on its result.
                downloadItem.DownloadAsync();
            }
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
