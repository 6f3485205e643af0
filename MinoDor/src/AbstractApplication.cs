/*
 * Provides a WPF application base whose Startup handler runs a fixed launch sequence:
 * single-instance check, command-line flags, optional splash screen, logger, global exception
 * hooks, saved settings, language, then registration. Only when registration succeeds outside
 * silent mode does it build the main window from the subclass, attach its Loaded, ContentRendered
 * and Closing handlers, and start a background API call; otherwise it exits with code 1. Results
 * are kept in static properties (AppInformation, BaseSettings and the mode flags) that later
 * handlers read, so those handlers assume Startup has already filled them. Window geometry is
 * restored on Loaded and saved on Closing through the same settings object.
 */
using GarmeTo.Helper;
using GarmeTo.Interfaces;
using GarmeTo.Models;
using DradeRia;
using AlbeLix.Helper;
using AlbeLix.Models;
using MinoDor.ViewModel.Commands;
using PritaNix.View.TipScreen;
using PritaNix.View.TrialScreen;
using LordaNia;
using LordaNia.Model;
using CytaLin.Enumerations;
using CytaLin.Logging;
using PrinoTia.Model.Api;
using PrinoTia.ViewModel;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MinoDor.Model;

namespace MinoDor
{
    /// <summary>
    /// Subclasses supply the app data, the main window, the splash and tip screen settings, and a
    /// hook that runs just before the main window is shown.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        #region Constants
        /// <summary>
        /// Each flag is matched exactly and case-sensitively against every command-line argument,
        /// in any position.
        /// </summary>
        public static readonly string SilentParameter = "-silent";
        public static readonly string MinimizedParameter = "-minimized";
        public static readonly string UninstallParameter = "-uninstall";

        /// <summary>
        /// Set only when the splash screen is enabled and shown, so it stays null in silent or
        /// minimized launches.
        /// </summary>
        private SplashScreen _splashScreen;
        #endregion

        #region Properties

        /// <summary>
        /// The three mode flags are written by EvaluateCommandLineParameters and do not exclude
        /// each other, so one launch may set more than one.
        /// </summary>
        public static Boolean UninstallMode { get; protected set; }

        public static Boolean SilentMode { get; protected set; }

        public static Boolean MinimizedMode { get; protected set; }

        #endregion

        #region Abstract Methods
        protected abstract AppInformation CreateAppInformation();
        protected abstract Window CreateMainWindow();
        protected abstract bool IsSplashScreenEnabled { get; }
        protected abstract string GetSplashScreenResourcePath();
        /// <summary>
        /// Called after the main window is created and its handlers are attached, but before the
        /// window is shown.
        /// </summary>
        protected abstract void AppInitialization();

        protected abstract TipScreenParameter GetTipScreenParameter();

        #endregion

        #region Properties

        /// <summary>
        /// Static so that window handlers and the bug reporter can read it; it is null until
        /// Startup runs CreateAppInformation.
        /// </summary>
        public static AppInformation AppInformation { get; protected set; }

        /// <summary>
        /// Loaded from the JSON settings file or created fresh in Startup;
        /// StoreWindowSizeAndPosition writes back to that same file.
        /// </summary>
        public static BaseSettings BaseSettings { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The whole launch sequence runs from the Startup event, so both handlers must be attached
        /// here, before the application starts.
        /// </summary>
        protected AbstractApplication()
        {
            Startup += AbstractApplication_Startup;
            Exit += OnExit;
        }
        #endregion

        #region Event Handlers

        protected virtual async void AbstractApplication_Startup(object sender, StartupEventArgs e)
        {
            #region Init.

            // The single-instance check runs before the flags are read, so a second copy exits
            // without acting on any flag, including uninstall.
            if (!InitializeSingleInstance())
            {
                Shutdown();
                return;
            }

            #region Evaluate command line parameters
            // A false result comes only from uninstall mode, which has already requested shutdown,
            // so the handler just stops.
            if (!EvaluateCommandLineParameters())
                return;
            #endregion

            // Silent and minimized launches skip the splash screen; HideSplashScreen later copes
            // with its absence.
            if (!SilentMode && !MinimizedMode)
                ShowSplashScreen();

            AppInformation = CreateAppInformation();

            try
            {
                // The logger must come first: a failure here ends the process at once through
                // FailFast, and the catch block below relies on Log.Instance.
                InitializeLogger(AppInformation);
            }
            catch (Exception exception)
            {
                Environment.FailFast("Error initializing logger", exception);
            }

            try
            {
                // Reads the static AppInformation set just above; a failure is only logged, so the
                // app runs on without the global exception hooks.
                InitializeBugReporter();
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }

            // Settings are loaded before the language because the stored language name comes from
            // them.
            BaseSettings = InitializeSettings(AppInformation);

            await InitializeLanguage(BaseSettings.Language);

            #endregion

            // Under the default shutdown mode, closing any window shown before the main window
            // exists would end the application; explicit shutdown prevents that until the main
            // window takes over.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            bool registrationOk = await CheckRegistration(AppInformation);
            // In silent mode this branch is skipped even when registration succeeds, so the else
            // branch ends the process with exit code 1.
            if (registrationOk && !SilentMode)
            {
                var mainWindow = CreateMainWindow();
                Current.MainWindow = mainWindow;
                mainWindow.Closing += MainWindow_Closing;
                mainWindow.Loaded += MainWindow_Loaded;
                mainWindow.ContentRendered += MainWindow_Rendered;

                // Setting Minimized before Show makes the window appear minimized from the start.
                if (MinimizedMode)
                    Current.MainWindow.WindowState = WindowState.Minimized;

                // From this point on, closing the main window ends the application.
                Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

                AppInitialization();

                mainWindow.Show();
                // The splash screen closes only after the main window is shown, so there is no
                // moment with nothing on screen.
                HideSplashScreen();

                // Runs on a thread-pool thread so the network call does not block the UI thread.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    PerformApiCall(BaseSettings.IsAutomaticUpdateEnabled);
                });
            }
            else
            {
                Shutdown(1);
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires when the window exists but before it is rendered, so the restored
            // geometry is in place for the first frame.
            RestoreWindowSizeAndPosition(sender as Window);
        }

        /// <summary>
        /// Skips minimized or hidden windows so their geometry never overwrites the last normal
        /// size; it saves to the same JSON path that InitializeSettings reads.
        /// </summary>
        protected virtual void StoreWindowSizeAndPosition(Window window)
        {
            if (window == null || BaseSettings == null || AppInformation == null) return;
            if (window.WindowState == WindowState.Minimized || window.Visibility != Visibility.Visible) return;
            BaseSettings.IsMainWindowMaximized = window.WindowState == WindowState.Maximized;
            BaseSettings.MainWindowLeft = window.Left;
            BaseSettings.MainWindowTop = window.Top;
            BaseSettings.MainWindowHeight = window.Height;
            BaseSettings.MainWindowWidth = window.Width;
            BaseSettings.Save(ApplicationHelper.GetApplicationJsonSettingsPath(AppInformation));
        }

        /// <summary>
        /// Picks the monitor by the centre of the saved window. Example: left 100, top 50, width
        /// 800 and height 600 give the point (500, 350). If no monitor holds that point, the window
        /// is centred on the primary monitor; if the saved rectangle lies wholly within the found
        /// monitor it is used as is; otherwise the window is centred on that monitor. With no
        /// primary monitor or no centred rectangle, the window keeps its default placement.
        /// </summary>
        protected virtual void RestoreWindowSizeAndPosition(Window window)
        {
            if (window == null || BaseSettings == null) return;

            //Get previous position
            if (BaseSettings.MainWindowLeft == null ||
                BaseSettings.MainWindowTop == null ||
                BaseSettings.MainWindowWidth == null ||
                BaseSettings.MainWindowHeight == null) return;

            var windowRectangle = new Rect(
               BaseSettings.MainWindowLeft.Value, 
               BaseSettings.MainWindowTop.Value, 
               BaseSettings.MainWindowWidth.Value, 
               BaseSettings.MainWindowHeight.Value
               );

            var windowPoint = new Point(
               BaseSettings.MainWindowLeft.Value + BaseSettings.MainWindowWidth.Value / 2d,
               BaseSettings.MainWindowTop.Value + BaseSettings.MainWindowHeight.Value / 2d
               );
            var monitors = MonitorHelper.GetAllMonitors();
            var monitor = MonitorHelper.GetMonitorFromPoint(monitors, windowPoint.X, windowPoint.Y);

            if (monitor == null)
            {
                var primaryMonitor = monitors.Find(p => p.IsPrimary);
                if (primaryMonitor != null)
                {
                    var rectCenter = MonitorHelper.GetCenteredAppRectInMonitor(primaryMonitor, BaseSettings.MainWindowWidth.Value, BaseSettings.MainWindowHeight.Value);
                    if (rectCenter != null)
                    {
                        window.Left = rectCenter.Value.Left;
                        window.Top = rectCenter.Value.Top;
                        window.Width = rectCenter.Value.Width;
                        window.Height = rectCenter.Value.Height;
                    }
                }
            }
            else if (MonitorHelper.IsRectangleCompletelyInMonitor(monitor, windowRectangle))
            {
                window.Left = windowRectangle.Left;
                window.Top = windowRectangle.Top;
                window.Width = windowRectangle.Width;
                window.Height = windowRectangle.Height;
            }
            else
            {
                var rectCenter = MonitorHelper.GetCenteredAppRectInMonitor(monitor, BaseSettings.MainWindowWidth.Value, BaseSettings.MainWindowHeight.Value);
                if (rectCenter != null)
                {
                    window.Left = rectCenter.Value.Left;
                    window.Top = rectCenter.Value.Top;
                    window.Width = rectCenter.Value.Width;
                    window.Height = rectCenter.Value.Height;
                }
            }

            //Restore maximized state after size and position has been set.
            if (BaseSettings.IsMainWindowMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Runs once the first frame is drawn; ShowTrialOverScreen acts only when no days are left.
        /// </summary>
        protected virtual void MainWindow_Rendered(object sender, EventArgs e)
        {
            //Show trial over screen on startup if program is expired.
            if (AppInformation.Features.Expires)
                ShowTrialOverScreen();
        }

        protected virtual void OnExit(object sender, ExitEventArgs e)
        {
            // Stops the shared logger on every exit path, including Shutdown calls from startup.
            Log.Instance.Shutdown();
        }

        /// <summary>
        /// Order matters: geometry is saved first, then the tip screen and the trial-running screen
        /// open as modal dialogs one after the other. Each blocks until dismissed, and the window
        /// closes only after both have run.
        /// </summary>
        protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            StoreWindowSizeAndPosition(sender as Window);

            //Show tip screen on shutdown.
            if (AppInformation.Features.TipScreen)
                ShowTipScreen();

            //Show trial running screen.
            if (AppInformation.Features.Expires && RegistrationApi.GetDaysUntilProgramExpires(AppInformation, 30, false) > 0)
                ShowTrialRunningScreen();
        }

        /// <summary>
        /// Uses 30 days as the maximum, the same value passed to GetDaysUntilProgramExpires here
        /// and in MainWindow_Closing.
        /// </summary>
        protected virtual TrialScreenParameter GetTrialScreenParameter()
        {
            var p = new TrialScreenParameter
            {
                MaxDays = 30,
                DaysLeft = RegistrationApi.GetDaysUntilProgramExpires(AppInformation, 30, false),
            };
            return p;
        }

        /// <summary>
        /// Empty hooks for subclasses. They run during flag evaluation, before the logger is
        /// started and before AppInformation and BaseSettings are set, so they cannot rely on
        /// either.
        /// </summary>
        protected virtual void OnUninstallMode()
        {

        }

        protected virtual void OnSilentMode()
        {

        }

        protected virtual void OnMinimizedMode()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Hands the current process name and a ShowApplicationCommand to the helper; a false
        /// result makes Startup shut this instance down.
        /// </summary>
        protected virtual bool InitializeSingleInstance()
        {
            return ApplicationHelper.RegisterSingleInstance(Process.GetCurrentProcess().ProcessName,
                new ShowApplicationCommand(), true);
        }

        /// <summary>
        /// Each flag is true if any argument equals its constant by ordinal string comparison, and
        /// this includes the executable path that GetCommandLineArgs puts first. Uninstall takes
        /// priority: its hook runs, shutdown is requested and false is returned before the silent
        /// and minimized hooks run.
        /// </summary>
        protected virtual bool EvaluateCommandLineParameters()
        {
            UninstallMode = Environment.GetCommandLineArgs().Any(
                delegate (string arg)
                {
                    if (Equals(arg, UninstallParameter))
                        return true;
                    return false;
                }
            );

            SilentMode = Environment.GetCommandLineArgs().Any(
                delegate (string arg)
                {
                    if (Equals(arg, SilentParameter))
                        return true;
                    return false;
                });

            MinimizedMode = Environment.GetCommandLineArgs().Any(
                 delegate (string arg)
                 {
                     if (Equals(arg, MinimizedParameter))
                         return true;
                     return false;
                 });

            if (UninstallMode)
            {
                OnUninstallMode();
                Current.Shutdown();
                return false;
            }

            if (SilentMode)
            {
                OnSilentMode();
            }

            if (MinimizedMode)
            {
                OnMinimizedMode();
            }

            return true;
        }

        /// <summary>
        /// Show(false) keeps the splash screen open until HideSplashScreen closes it. With an empty
        /// path it uses the image bundled in this class's own assembly; otherwise the path is
        /// looked up in the entry assembly.
        /// </summary>
        protected virtual void ShowSplashScreen()
        {
            if (IsSplashScreenEnabled)
            {
                var resourcePath = GetSplashScreenResourcePath();
                if (string.IsNullOrEmpty(resourcePath))
                {
                    _splashScreen = new SplashScreen(Assembly.GetExecutingAssembly(), "/Resources/Images/SplashScreen.png");
                }
                else
                {
                    _splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), resourcePath);
                }
                _splashScreen.Show(false);
            }
        }

        protected virtual void HideSplashScreen()
        {
            // Does nothing when no splash screen was created; otherwise it fades out over 20
            // milliseconds.
            _splashScreen?.Close(TimeSpan.FromMilliseconds(20));
        }

        /// <summary>
        /// The dialog is modal and owned by the main window, so it blocks the closing handler until
        /// it is dismissed.
        /// </summary>
        protected virtual void ShowTipScreen()
        {
            TipScreenParameter parameter = GetTipScreenParameter();

            Window tipScreenWindow = new TipScreenWindow(AppInformation, parameter)
            {
                Owner = MainWindow
            };

            tipScreenWindow.ShowDialog();
        }

        protected virtual void ShowTrialRunningScreen()
        {
            TrialScreenParameter trialScreenParameter = GetTrialScreenParameter();

            Window trialScreenWindow = new TrialRunningScreenWindow(AppInformation, trialScreenParameter)
            {
                Owner = MainWindow
            };

            trialScreenWindow.ShowDialog();
        }

        /// <summary>
        /// If the parameter is null, the lifted comparison is false and nothing is shown.
        /// Otherwise, with 0 or fewer days left, the dialog is shown and, once it is closed, the
        /// application shuts down with exit code 1.
        /// </summary>
        protected virtual void ShowTrialOverScreen()
        {
            TrialScreenParameter trialScreenParameter = GetTrialScreenParameter();

            if (trialScreenParameter?.DaysLeft <= 0)
            {
                Window trialScreenWindow = new TrialOverScreenWindow(AppInformation, trialScreenParameter)
                {
                    Owner = MainWindow
                };

                trialScreenWindow.ShowDialog();

                Current.Shutdown(1);
            }
        }

        protected virtual void InitializeLogger(AppInformation appInformation)
        {
            Log.Instance.Startup(appInformation, CytaLinLevel.INFO);
        }

        protected virtual void InitializeBugReporter()
        {
            // In debug mode no global exception hooks are installed, so unhandled exceptions
            // surface normally.
            if (AppInformation.DebugMode)
                return;

            DradeRiaDefault.SetupExceptionHandling(Current, DradeRiaDefault.GetDefaultExceptionHandler(HandleException));
        }

        /// <summary>
        /// A missing file yields default settings; an existing file is loaded as it stands.
        /// </summary>
        protected virtual BaseSettings InitializeSettings(AppInformation appInformation)
        {
            var jsonFilePath = ApplicationHelper.GetApplicationJsonSettingsPath(appInformation);
            BaseSettings settings = null;

            if (System.IO.File.Exists(jsonFilePath))
            {
                settings = BaseSettings.Load(jsonFilePath);
            }
            else
            {
                settings = new BaseSettings();
            }

            return settings;
        }

        /// <summary>
        /// A null language leaves the choice of a default to the language helper.
        /// </summary>
        protected virtual async Task<LanguageMeta> InitializeLanguage(string language = null)
        {
            return await LanguageHelper.Instance.Init(language);
        }

        protected virtual async Task<bool> CheckRegistration(AppInformation appInformation)
        {
            // Passes the culture of the selected language, or null when no language has been
            // selected.
            return await RegistrationHelper.RegisterProgram(appInformation, LanguageHelper.Instance.SelectedLanguage?.CultureInfo, null, true);
        }

        /// <summary>
        /// Builds its request with no install date, so the install span it reports is "0".
        /// Languages are sent as a name-to-version map, and ToDictionary throws if two languages
        /// share a name. The inverted automatic-update flag fills the constructor slot that
        /// GetDefaultGarmeToCall fills from its disableUpdateCheck value.
        /// </summary>
        protected virtual void PerformApiCall(bool isAutomaticUpdateEnabled)
        {
            var autoUpdateCall = new GarmeToCall(Log.Instance, !isAutomaticUpdateEnabled);
            var config = GarmeToDefault.DefaultRequestSettings(AppInformation, LanguageHelper.Instance.SelectedLanguage.LanguageName, LanguageHelper.Instance.Languages.ToDictionary(languageMeta => languageMeta.LanguageName, languageMeta => languageMeta.Version));
            autoUpdateCall.Settings = new GarmeToRequestSettings(config, RegistrationApi.GetUser().IxnoTec, RegistrationApi.GetUser().Email);
            autoUpdateCall.ResponseExecution = new GarmeToResponseExecution(GetGarmeToEventHandlers());
            autoUpdateCall.Call();
        }

        /// <summary>
        /// Subclasses can override this to replace or extend the default map from events to
        /// handlers.
        /// </summary>
        protected virtual System.Collections.Generic.Dictionary<ApiEventHandler, IGarmeToEventHandler> GetGarmeToEventHandlers()
        {
            return GarmeToDefault.GetDefaultGarmeToEventHandlers();
        }

        /// <summary>
        /// Given to the bug reporter as its callback. It logs the exception, builds a report from
        /// app, user and language data while tolerating any of them being null, and shows the
        /// popup.
        /// </summary>
        protected virtual void HandleException(Exception ex)
        {
            Log.Instance?.Error(ex);
            var report = BugReporter.CreateBugReport(AppInformation, ex, Log.Instance?.FetchBufferedLogItems(), RegistrationApi.GetUser()?.Email, "installationId", RegistrationApi.GetUser()?.IxnoTec, LanguageHelper.Instance?.SelectedLanguage?.LanguageName);
            BugReporter.ShowBugReporterPopup(report, Log.Instance, true, true);
        }
        #endregion
    }
}
