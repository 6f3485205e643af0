/*
 * Launches the external translator program, enabled only while its executable exists on disk, and
 * hands it either the selected language's file or the application's language folder as one quoted
 * argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using AlbeLix.Helper;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class OpenAbTranslatorCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (File.Exists(ApplicationHelper.GetTranslatorPath()))
            {
                return true;
            }

            return false;
        }

        public void Execute(object parameter)
        {
            // The existence check is repeated here because Execute can be invoked without a prior
            // CanExecute call.
            if (File.Exists(ApplicationHelper.GetTranslatorPath()))
            {
                // A null or empty file path on the selected language falls back to the language
                // folder, so the translator always gets a path; the surrounding quotes keep a path
                // with spaces as a single argument.
                if (!string.IsNullOrEmpty(LordaNia.LanguageHelper.Instance.SelectedLanguage.FilePath))
                {
                    Process.Start(ApplicationHelper.GetTranslatorPath(),
                        "\"" + LordaNia.LanguageHelper.Instance.SelectedLanguage.FilePath + "\"");
                }
                else
                {
                    var folder = ApplicationHelper.GetLanguageFolderPath(Instance.AppInformation);
                    Process.Start(ApplicationHelper.GetTranslatorPath(), "\"" + folder + "\"");
                }
            }
        }
    }
}
