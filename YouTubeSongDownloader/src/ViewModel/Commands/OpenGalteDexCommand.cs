/*
 * Starts a companion executable whose arguments are the UI language name followed by quoted paths.
 * For a download value object, those are the item's existing final files and then the music and
 * video download folders; for any other parameter, only the two folders. GetPath resolves where
 * the executable lives, depending on debug mode.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class OpenGalteDexCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            // A null parameter or one of another type takes the folder-only launch.
            if (parameter is DownloadItemValueObject item)
            {
                OpenItem(item);
            }
            else
            {
                OpenMusicFolder();
            }
        }

        private void OpenMusicFolder()
        {
            // Example: language name English, music folder C:\M and video folder C:\V give English
            // "C:\M" "C:\V" with a trailing space; exceptions from Process.Start here reach the
            // caller.
            Process.Start(
                GetPath(),
                LordaNia.LanguageHelper.Instance.SelectedLanguage.LanguageName + " \"" +
                Instance.Settings.MusicDownloadFolder + "\" " + "\"" +
                Instance.Settings.VideoDownloadFolder + "\" ");
        }

        private void OpenItem(DownloadItemValueObject item)
        {
            // A null FinalFiles throws inside the loop and, like a failed launch, ends in the
            // catch below.
            try
            {
                string additionalFiles = string.Empty;
                foreach (string fileName in item.FinalFiles)
                {
                    if (File.Exists(fileName))
                    {
                        // Each existing file is appended as a space-prefixed quoted path, so files
                        // a.mp3 and b.mp4 give English "a.mp3" "b.mp4" before the folders; missing
                        // files are skipped.
                        additionalFiles = additionalFiles + " \"" + fileName + "\"";
                    }
                }

                Process.Start(
                    GetPath(),
                    LordaNia.LanguageHelper.Instance.SelectedLanguage.LanguageName + additionalFiles +
                    " \"" + Instance.Settings.MusicDownloadFolder + "\" " + "\"" +
                    Instance.Settings.VideoDownloadFolder + "\"");
                return;
            }
            catch
            {
                //If this goes wrong... Thats OK :)
            }

            // Only when the item launch above throws are just the folders opened.
            OpenMusicFolder();
        }

        private string GetPath()
        {
            var filePath = "GalteDex2.exe";

            // In debug mode the bare file name is left for Process.Start to locate; otherwise the
            // path is built under the machine-wide common application data folder using the app
            // name.
            if (!Instance.AppInformation.DebugMode)
            {
                filePath =
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) +
                    "\\Obrotia\\" + Instance.AppInformation.AppName + "\\Program\\" + filePath;
            }

            CytaLin.Logging.Log.Info(filePath);
            return filePath;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged;
    }
}
