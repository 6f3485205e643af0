/*
 * Builds the request data and handler map for API calls. DefaultRequestSettings validates the app,
 * language and language list, then fills a name-value collection with app details, feature flags,
 * optional fields, an install span in whole days and OS details. The date-map overload first
 * reduces the installation dates to the latest one, then wraps the collection with the user id and
 * email. GetDefaultGarmeToCall combines those settings with the default handler map into a ready
 * call object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using GarmeTo.Helper;
using GarmeTo.Interfaces;
using GarmeTo.Models;
using AlbeLix.Collections;
using AlbeLix.Helper;
using AlbeLix.Models;
using MinoDor.Model.GarmeTo;
using CytaLin.Interfaces;

namespace MinoDor
{
    public class GarmeToDefault
    {
        /// <summary>
        /// The logger is optional, and disableUpdateCheck is passed straight to the call's
        /// constructor.
        /// </summary>
        public static GarmeToCall GetDefaultGarmeToCall(AppInformation appInformation, SerializableDictionary<string, DateTime> installationDates, string userId, string userEmail, string selectedLanguage, Dictionary<string, float> supportedLanguages, ICytaLin logger = null, bool disableUpdateCheck = false)
        {
            var config = DefaultRequestSettings(appInformation, installationDates, userId, userEmail, selectedLanguage, supportedLanguages);
            return new GarmeToCall(logger, disableUpdateCheck)
            {
                Settings = config,
                ResponseExecution = new GarmeToResponseExecution(GetDefaultGarmeToEventHandlers())
            };
        }

        /// <summary>
        /// A new map is built on each call, so a caller can change its own copy without affecting
        /// other calls.
        /// </summary>
        public static Dictionary<ApiEventHandler, IGarmeToEventHandler> GetDefaultGarmeToEventHandlers()
        {
            return new Dictionary<ApiEventHandler, IGarmeToEventHandler>()
            {
                { ApiEventHandler.AutoUpdate, new DefaultDownloadUpdateHandler() },
                { ApiEventHandler.ManualUpdate, new DefaultDownloadUpdateManuallyHandler() },
                { ApiEventHandler.CallSuccess, new DefaultUnknownEventHandler() },
                { ApiEventHandler.NoConnectivity, new DefaultNoConnectivityDiscoveredHandler() },
                { ApiEventHandler.SendAnalytics, new DefaultAnalyticsSavedHandler() },
                { ApiEventHandler.ReceiveInfoFile, new DefaultInfoFileUpdateHandler() },
                { ApiEventHandler.LangUpdate, new DefaultLangDownloadHandler() },
                { ApiEventHandler.MaintenanceMode, new DefaultMaintenanceModeDetectedHandler() },
                { ApiEventHandler.Promotions, new DefaultPromotionsHandler() },
                { ApiEventHandler.TextMessage, new DefaultTextMessageHandler() },
                { ApiEventHandler.SkippedUpdateDetected, new DefaultDebugInfoHandler() }
            };
        }

        public static GarmeToRequestSettings DefaultRequestSettings(AppInformation appInformation, SerializableDictionary<string, DateTime> installationDates, string userId, string userEmail, string selectedLanguage, Dictionary<string, float> supportedLanguages, bool sendAnalyticsWithoutTimeRestrictions = false)
        {
            // A null or empty date map gives DateTime.MinValue, which is passed on as no date, so
            // the span is then zero.
            var installDate = RetrieveUpdateInstallDate(installationDates);
            var defaultRequestSettings = DefaultRequestSettings(appInformation, selectedLanguage, supportedLanguages, installDate == DateTime.MinValue ? (DateTime?)null : installDate);
            return new GarmeToRequestSettings(defaultRequestSettings, userId, userEmail);
        }

        public static NameValueCollection DefaultRequestSettings(AppInformation appInformation, string selectedLanguage, Dictionary<string, float> supportedLanguages, DateTime? installDate = null)
        {
            // Validation runs first, so a bad argument throws before any key is added.
            ValidateDefaultRequestSettings(appInformation, selectedLanguage, supportedLanguages);

            var defaultRequestSettings = new NameValueCollection
            {
                { "method", "productInfo" },
                { "appName", appInformation.AppName },
                { "appId", appInformation.AppId },
                { "appVersion", appInformation.Version },
                { "feat_adv", appInformation.Features.Advertisements.ToString() },
                { "feat_reg", appInformation.Features.LiteRegistration.ToString() },
                { "feat_tip", appInformation.Features.TipScreen.ToString() },
                { "feat_exp", appInformation.Features.Expires.ToString() }
            };

            // The year, build, affiliate and lang keys are added only when non-empty, so whatever
            // reads them must treat them as optional.
            if (!string.IsNullOrEmpty(appInformation.Year))
            {
                defaultRequestSettings.Add("year", appInformation.Year);
            }

            if (!string.IsNullOrEmpty(appInformation.BuildNumber))
            {
                defaultRequestSettings.Add("build", appInformation.BuildNumber);
            }

            if (!string.IsNullOrEmpty(appInformation.Affiliate))
            {
                defaultRequestSettings.Add("affiliate", appInformation.Affiliate);
            }

            if (!string.IsNullOrEmpty(selectedLanguage))
            {
                defaultRequestSettings.Add("lang", selectedLanguage);
            }

            string langs = GenerateSupportedLanguageString(supportedLanguages);
            if (!String.IsNullOrWhiteSpace(langs))
            {
                defaultRequestSettings.Add("langs", langs);
            }

            // The affiliate check ignores case and sends a fixed span; any other affiliate, or
            // none, uses the install date instead.
            if (appInformation.Affiliate != null && appInformation.Affiliate.ToLowerInvariant() == "cd")
            {
                defaultRequestSettings.Add("installtimespan", "100");
            }
            else
            {
                // Example: an install date 3 days and 5 hours ago gives a span formatted as "3",
                // and no date gives a zero span formatted as "0". The % prefix makes the single d
                // a custom day format rather than a standard format.
                if (!installDate.HasValue) installDate = DateTime.Now;
                var timeSpan = DateTime.Now - installDate.Value;
                defaultRequestSettings.Add("installtimespan", timeSpan.ToString(@"%d"));
            }

            // The OS version string and the bitness, "64" or "32", are added last on every path.
            defaultRequestSettings.Add("os", WindowsVersionHelper.VersionString);
            defaultRequestSettings.Add("bit", WindowsVersionHelper.is64bit() ? "64" : "32");

            return defaultRequestSettings;
        }

        /// <summary>
        /// A null appInformation makes the first check true through the null-conditional access, so
        /// it throws before Version or AppId are read. Each failure is reported as an
        /// ArgumentNullException, even for blank strings or an empty map.
        /// </summary>
        private static void ValidateDefaultRequestSettings(AppInformation appInformation, string selectedLanguage, Dictionary<string, float> supportedLanguages)
        {
            if (string.IsNullOrWhiteSpace(appInformation?.AppName) || string.IsNullOrWhiteSpace(appInformation.Version) || string.IsNullOrWhiteSpace(appInformation.AppId))
            {
                throw new ArgumentNullException(nameof(appInformation), @"No appname, appId or version provided");
            }

            if (string.IsNullOrWhiteSpace(selectedLanguage))
            {
                throw new ArgumentNullException(nameof(selectedLanguage), @"No current language provided");
            }

            if (supportedLanguages == null || supportedLanguages.Count == 0)
            {
                throw new ArgumentNullException(nameof(supportedLanguages), @"No list of supported languages provided");
            }
        }

        /// <summary>
        /// Builds "key,value" pairs joined by ";"; for example, {en:1.2, de:1} gives "en,1.2;de,1".
        /// The floats are formatted with the invariant culture. Keys that contain the given text
        /// (ignoring case) are written twice in a row.
        /// </summary>
        private static string GenerateSupportedLanguageString(Dictionary<string, float> languages)
        {
            var result = string.Empty;
            // The flag puts ";" before every entry except the first, so the result has no leading
            // separator; an empty map gives an empty string.
            bool first = true;
            foreach (var language in languages)
            {
                if (!first)
                    result += ";";
                else
                    first = false;
                result += $"{language.Key},{language.Value.ToString(CultureInfo.InvariantCulture)}";
                if (language.Key.ToLower().Contains("TorteTro".ToLower()))
                {
                    result += $";{language.Key},{language.Value.ToString(CultureInfo.InvariantCulture)}";
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the latest value across all entries, and a null or empty map yields
        /// DateTime.MinValue. Example: entries 10 days ago and 2 days ago give the 2-day one, so
        /// the reported span is 2.
        /// </summary>
        public static DateTime RetrieveUpdateInstallDate(SerializableDictionary<string, DateTime> dates)
        {
            var latestDate = DateTime.MinValue;
            if (dates == null) return latestDate;
            foreach (var date in dates)
            {
                if (date.Value > latestDate)
                    latestDate = date.Value;
            }
            return latestDate;
        }
    }
}
