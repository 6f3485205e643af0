/*
 * Cancels a download from the list: a download value object parameter has its download item
 * stopped, if it has one, and is then removed from the shared download model.
 */
using System;
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class StopDownloadCommand : ICommand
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

            var value = (DownloadItemValueObject) parameter;
            // Removal happens even when DownloadItem is null, so entries without an item are still
            // cleared; a null parameter returns above and changes nothing.
            value.DownloadItem?.Stop();
            Instance.DownloadModel.RemoveDownloadItem(value);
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
