using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using AlbeLix.Helper;
using GalteDex2.Helper;
using GalteDex2.View.Windows;
using GalteDex2.ViewModel.ViewModels;
using LordaNia;

namespace GalteDex2
{
    /// <summary>
    /// The player's start. Arguments, as the downloader passes them: the language name, then files
    /// and folders for the library (a file stands for its folder); "language=Name" also works.
    /// </summary>
    public partial class App : Application
    {
        private const string LanguageKey = "language";

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // One player: a second start shows the first one's window and ends.
            if (!ApplicationHelper.RegisterSingleInstance(Process.GetCurrentProcess().ProcessName, CommandHelper.ShowApplication, true))
            {
                Shutdown();
                return;
            }
            var arguments = DictionaryHelper.CommandLineArgsToDictionary(e.Args, new List<string> { LanguageKey });
            string language;
            arguments.TryGetValue(LanguageKey, out language);
            language = language ?? arguments.Keys.FirstOrDefault(key => !File.Exists(key) && !Directory.Exists(key));
            await LanguageHelper.Instance.Init(language);

            var window = new MainWindow();
            MainWindow = window;
            window.Show();
            ((MediaViewModel)window.MediaView.DataContext).LibraryPaths = arguments.Keys.Where(key => File.Exists(key) || Directory.Exists(key)).ToList();
        }
    }
}
