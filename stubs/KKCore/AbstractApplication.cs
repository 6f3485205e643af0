// Stand-in for KKCore.AbstractApplication (the maker's library, not available). It is
// MinoDor.AbstractApplication under another name: it carries what the downloader's App overrides or
// sets and maps it onto MinoDor's start sequence, which stays the only one.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AbCommons.Helper;
using AlbeLix.Models;
using GarmeTo.Helper;
using GarmeTo.Interfaces;
using KKCore.Model;
using KKCore.ViewModel;
using PritaNix.View.TipScreen;

namespace KKCore
{
    public abstract class AbstractApplication : MinoDor.AbstractApplication
    {
        private bool _initialised;

        protected AbstractApplication()
        {
            ViewHelper.GuiDispatcher = Dispatcher;
        }

        public static AppInformation Information => AppInformation;

        public static string SplashScreenPath { get; set; }

        public FiniteStateMaschiene FiniteStateMaschiene { get; set; }

        public BaseMainViewModel BaseMainViewModel { get; set; }

        public ICommand HardExitCommand { get; set; }

        /// <summary>Handlers that replace or add to the framework's default ones.</summary>
        public virtual Dictionary<ApiEventHandler, IGarmeToEventHandler> GetDefaultAbApiEventHandlers()
        {
            return new Dictionary<ApiEventHandler, IGarmeToEventHandler>();
        }

        public virtual Task<bool> UninstallRoutine()
        {
            return Task.FromResult(true);
        }

        protected virtual Task<bool> OnInitialising()
        {
            return Task.FromResult(true);
        }

        protected virtual Task<bool> OnRunning()
        {
            return Task.FromResult(true);
        }

        protected virtual Task<bool> OnFinalising()
        {
            return Task.FromResult(true);
        }

        protected virtual void OnShutdownLicense()
        {
        }

        protected override bool IsSplashScreenEnabled => !string.IsNullOrEmpty(SplashScreenPath);

        protected override string GetSplashScreenResourcePath()
        {
            return SplashScreenPath;
        }

        protected override TipScreenParameter GetTipScreenParameter()
        {
            return new TipScreenParameter { Text = AppInformation.AppName };
        }

        /// <summary>
        /// Runs after a successful registration, before the main window shows. The main view model
        /// gets the application information that MinoDor's start has made.
        /// </summary>
        protected override void AppInitialization()
        {
            if (BaseMainViewModel != null)
            {
                BaseMainViewModel.AppInformation = AppInformation;
            }
            // The subclass may hand back null instead of a task.
            OnInitialising()?.Wait();
            _initialised = true;
            FiniteStateMaschiene?.FireEvent(BaseEvent.ExecuteApplication, null);
            if (FiniteStateMaschiene != null)
            {
                FiniteStateMaschiene.StateChanged += OnStateChanged;
            }
        }

        /// <summary>The Closed state ends the application the way closing its main window does.</summary>
        private void OnStateChanged(object sender, EventArgs e)
        {
            if (FiniteStateMaschiene.IsInState(BaseState.Closed))
            {
                MainWindow?.Close();
            }
        }

        protected override void MainWindow_Rendered(object sender, EventArgs e)
        {
            base.MainWindow_Rendered(sender, e);
            OnRunning();
        }

        protected override void OnExit(object sender, ExitEventArgs e)
        {
            // Only what was loaded is stored again.
            if (_initialised)
            {
                OnFinalising()?.Wait();
            }
            base.OnExit(sender, e);
        }

        protected override async Task<bool> CheckRegistration(AppInformation appInformation)
        {
            bool registered = await base.CheckRegistration(appInformation);
            if (!registered)
            {
                OnShutdownLicense();
            }
            return registered;
        }

        protected override void OnUninstallMode()
        {
            UninstallRoutine()?.Wait();
            HardExitCommand?.Execute(null);
        }

        protected override Dictionary<ApiEventHandler, IGarmeToEventHandler> GetGarmeToEventHandlers()
        {
            var handlers = base.GetGarmeToEventHandlers();
            foreach (var handler in GetDefaultAbApiEventHandlers())
            {
                handlers[handler.Key] = handler.Value;
            }
            return handlers;
        }
    }
}
