// Stand-in for AlbeLix.Helper.ApplicationHelper (the maker's library, not available): where an
// application keeps its files, and the single-instance check.
using System;
using System.IO;
using System.Threading;
using System.Windows.Input;
using AlbeLix.Models;

namespace AlbeLix.Helper
{
    public static class ApplicationHelper
    {
        private static Mutex _instanceMutex;

        /// <summary>The application's folder under the user's application data.</summary>
        public static string GetApplicationDataPath(AppInformation appInformation)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appInformation.AppName);
        }

        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            return Path.Combine(GetApplicationDataPath(appInformation), "settings.json");
        }

        /// <summary>
        /// True for the first instance, which from then on runs showCommand whenever another start
        /// signals it. A later start signals the first one (when asked to) and gets false.
        /// </summary>
        public static bool RegisterSingleInstance(string processName, ICommand showCommand, bool signalFirstInstance)
        {
            bool createdNew;
            _instanceMutex = new Mutex(true, processName + ".SingleInstance", out createdNew);
            var showSignal = new EventWaitHandle(false, EventResetMode.AutoReset, processName + ".Show");
            if (!createdNew)
            {
                if (signalFirstInstance)
                {
                    showSignal.Set();
                }
                return false;
            }

            var listener = new Thread(() =>
            {
                while (showSignal.WaitOne())
                {
                    showCommand.Execute(null);
                }
            }) { IsBackground = true };
            listener.Start();
            return true;
        }
    }
}
