/*
 * Shows a finished download in Windows Explorer: the command is enabled only for value objects
 * whose download item reports Completed, and executing it selects the first of the item's final
 * files that still exists on disk.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using AbCommons.Helper;
using AbDownloader.Core;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class OpenDownloadCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            // The 'as' cast turns any other parameter type into null, so it ends at the check
            // below instead of throwing.
            var item = parameter as DownloadItemValueObject;

            if (item?.FinalFiles == null)
            {
                return;
            }

            foreach (var file in item.FinalFiles)
            {
                if (File.Exists(file))
                {
                    // Returning after the first existing file opens a single Explorer window;
                    // later files are ignored, and if no file exists nothing opens.
                    Process.Start("explorer.exe", "/select, " + file);
                    return;
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return true;
            }

            var itemValueObject = (DownloadItemValueObject) parameter;

            if (itemValueObject == null)
            {
                return false;
            }

            // A missing DownloadItem makes the left side null, and null compared with Completed is
            // false, so the command stays disabled.
            return itemValueObject.DownloadItem?.State.State == DownloadState.Completed;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
