/*
 * Plugs the song downloader into a shared application base class. The static constructor sets the
 * splash image. The instance constructor links the shared main view model, its state machine and
 * the app information into the base class. The overrides supply event handlers, the main window
 * and feature flags. The base class calls the lifecycle overrides: OnInitialising and OnFinalising
 * hand off to the main view model, while OnRunning starts background work for folder access and
 * the download tool update, then may show a tagging tutorial.
 */
using GarmeTo.Helper;
using GarmeTo.Interfaces;
using AlbeLix.Helper;
using AbCommons.Helper;
using AlbeLix.Models;
using MinoDor.Model.GarmeTo;
using CytaLin.Logging;
using PrideTia.Model;
using KKCore;
using KKCore.ViewModel;
using KKCore.ViewModel.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using YouTubeSongDownloader.Model.AbApiHandler;
using YouTubeSongDownloader.View.Windows;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : AbstractApplication
    {
        /// <summary>
        /// Runs once, before the first App instance is constructed.
        /// </summary>
        static App()
        {
            SplashScreenPath = "/Resources/Images/SplashScreen.png";
        }

        public App()
        {
            // Hands the base class's app information to the shared view model and takes the view
            // model's state machine as the application's own.
            MainViewModel.Instance.AppInformation = Information;
            FiniteStateMaschiene = MainViewModel.Instance.FiniteStateMaschiene;
            BaseMainViewModel = MainViewModel.Instance;

            // Starts as a command that does nothing; UninstallRoutine replaces it with a
            // HardExitCommand.
            HardExitCommand = new RelayCommand(_ => { });
        }

        #region Methods

        #region KKCore.AbstractApplication

        public override Dictionary<ApiEventHandler, IGarmeToEventHandler> GetDefaultAbApiEventHandlers()
        {
            // Builds a new dictionary with new handler objects on every call, one handler per
            // event kind.
            return new Dictionary<ApiEventHandler, IGarmeToEventHandler>
            {
                {ApiEventHandler.DownloadUpdate, new DefaultDownloadUpdateHandler()},
                {ApiEventHandler.CustomDownloadUpdateManually, new CustomDownloadUpdateManuallyHandler()},
            };
        }

        public override Task<bool> UninstallRoutine()
        {
            // Replaces the empty command set in the constructor, so later uses of HardExitCommand
            // run a HardExitCommand.
            HardExitCommand = new HardExitCommand();
            return null;
        }

        protected override Task<bool> OnInitialising()
        {
            MainViewModel.Instance.Initialise();
            return null;
        }

        /// <summary>
        /// Checks whether the entry executable and GalteDex2.exe in the same folder may access
        /// controlled folders. If not, it asks FolderAccess to allow them and passes a callback
        /// that asks the user and returns true only on Yes. Exceptions are logged and not rethrown,
        /// because this runs as a background task.
        /// </summary>
        protected void AllowToControlledAccessFolder()
        {
            try
            {
                // Uses a fixed install path when the entry assembly's location is null.
                var programPath = Assembly.GetEntryAssembly().Location ??
                                  @"C:\ProgramData\Obrotia\YouTubeSongDownloader\Program\YouTubeSongDownloader.exe";
                var programFolder = new FileInfo(programPath).DirectoryName;

                // Adds a separator before the file name, so "C:\App" becomes
                // "C:\App\GalteDex2.exe".
                if (!programFolder.EndsWith(@"\"))
                {
                    programFolder += @"\";
                }
                programFolder += "GalteDex2.exe";
                var paths = new List<string> { programPath, programFolder };

                if (!FolderAccess.IsAllowedToAccessControlledFolder(paths))
                {
                    FolderAccess.AllowToAccessControlledFolder(paths, () =>
                    {
                        // Looks up the text and title by key in the application resources when the
                        // callback runs.
                        var messageBoxText = Current.FindResource("YouTubeSongDownloader.AccessControlledFolder.Text") as string;
                        var title = Current.FindResource("YouTubeSongDownloader.AccessControlledFolder.Title") as string;
                        // DefaultDesktopOnly shows the box on the active desktop, even though this
                        // code runs off the UI thread.
                        return MessageBox.Show(messageBoxText, title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk,
                            MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Yes;
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error("Error during AllowToControlledAccessFolder", e);
            }
        }

        protected override Task<bool> OnRunning()
        {
            // The task is not awaited, so the access prompt may still be open when the tutorial
            // appears.
            Task.Factory.StartNew(() => { AllowToControlledAccessFolder(); });
            // This try covers only creating the wrapper and starting the task; it does not catch
            // exceptions thrown inside the update task.
            try
            {
                var youtubedl = new YouTubeDlWrapper();
                Task.Factory.StartNew(() => { youtubedl.UpdateIfNewerVersionExists(); });
            }
            catch (Exception e)
            {
                // Exceptions from logging are swallowed so that startup goes on.
                try
                {
                    Log.Error("Youtube-dl could not be updated", e);
                }
                catch (Exception)
                {
                }
            }
            var taggingTutorial = new TaggingTutorial();
            if (MainViewModel.Instance.Settings.ShowTaggingTutorial)
            {
                // Sets the owner only when a main window exists, so the dialog stays above it.
                if (MainWindow != null)
                {
                    taggingTutorial.Owner = MainWindow;
                }

                // ShowDialog blocks until the window closes. Only a true result turns the setting
                // off; false or null leaves it on.
                var dlgResult = taggingTutorial.ShowDialog();
                if (dlgResult.HasValue && dlgResult.Value)
                {
                    MainViewModel.Instance.Settings.ShowTaggingTutorial = false;
                }
            }
            return null;
        }

        protected override Task<bool> OnFinalising()
        {
            MainViewModel.Instance.Finalise();
            return null;
        }

        protected override void OnShutdownLicense()
        {
        }


        protected override Window CreateMainWindow()
        {
            // Centres the new window and binds it to the shared view model.
            return new MainWindow
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                DataContext = MainViewModel.Instance
            };
        }

        protected override AppInformation CreateAppInformation()
        {
            // Builds the app information from the project's settings properties, then overrides
            // its flags.
            var appInformation = ApplicationHelper.CreateAppInformation(YouTubeSongDownloader.Properties.Settings.Default.Properties);
            return EvaluateCompilerFeatureFlags(appInformation);
        }

        private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
        {
            // Sets debug mode and every listed feature flag to false, whatever the settings
            // produced.
            appInformation.DebugMode = false;
            appInformation.Features.LiteRegistration = false;
            appInformation.Features.Advertisements = false;
            appInformation.Features.TipScreen = false;
            appInformation.Features.Expires = false;

            return appInformation;
        }

        #endregion

        #endregion
    }
}
