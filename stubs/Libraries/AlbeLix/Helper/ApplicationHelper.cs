// Stand-in for AlbeLix.Helper.ApplicationHelper (the maker's library, not available): where an
// application keeps its files, and the single-instance check.
using System;
using System.Configuration;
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

        /// <summary>The application information from the application's settings of the same names.</summary>
        public static AppInformation CreateAppInformation(SettingsPropertyCollection properties)
        {
            Func<string, string> value = name => properties[name]?.DefaultValue as string;
            bool debugMode;
            bool.TryParse(value("DebugMode"), out debugMode);
            return new AppInformation
            {
                AppName = value("AppName"),
                AppId = value("AppId"),
                Version = value("Version"),
                Year = value("Year"),
                BuildNumber = value("BuildNumber"),
                Affiliate = value("Affiliate"),
                DebugMode = debugMode
            };
        }

        /// <summary>The translator program, beside the application.</summary>
        public static string GetTranslatorPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AbTranslator.exe");
        }

        public static string GetLanguageFolderPath(AppInformation appInformation)
        {
            return LordaNia.LanguageHelper.LanguageFolder;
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
