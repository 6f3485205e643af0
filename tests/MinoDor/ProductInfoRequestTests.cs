/*
 * Tests how GarmeToDefault builds the productInfo request as name/value pairs from an
 * AppInformation, a selected language, a language-to-version table and an optional install date.
 * They also check that GetDefaultGarmeToCall measures the install span from the latest of several
 * install dates. Further tests cover the default event handlers writing a language file sent by
 * the service, and which missing inputs are refused by parameter name. App builds one fixed
 * application whose year, build and affiliate each test can vary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Threading;
using AlbeLix.Collections;
using AlbeLix.Models;
using GarmeTo.Helper;
using GarmeTo.Models;
using LordaNia;
using MinoDor;
using Xunit;

namespace Tests.MinoDor
{
    public class ProductInfoRequestTests
    {
        /// <summary>
        /// Build defaults to an empty string and affiliate to null; the first test shows that both
        /// leave their keys out of the request.
        /// </summary>
        private static AppInformation App(string affiliate = null, string year = "2019", string build = "")
        {
            return new AppInformation
            {
                AppName = "Downloader", AppId = "42", Version = "1.2.3", Year = year, BuildNumber = build, Affiliate = affiliate,
                Features = new AppFeatures { Advertisements = true, TipScreen = false, LiteRegistration = true, Expires = false }
            };
        }

        /// <summary>
        /// The langs assertions expect the entries in the order they were added, each as name and
        /// version.
        /// </summary>
        private static readonly Dictionary<string, float> Languages = new Dictionary<string, float> { { "English", 2 }, { "Deutsch", 1 } };

        [Fact]
        public void TheRequestCarriesTheAppsKeysAndOnlyTheOptionalOnesThatAreSet()
        {
            // The install date is 3 days and 20 hours back, yet installtimespan is "3", so the
            // span counts whole days and drops the fraction (3.83 becomes 3).
            NameValueCollection request = GarmeToDefault.DefaultRequestSettings(App(), "English", Languages, DateTime.Now.AddDays(-3).AddHours(-20));

            Assert.Equal("productInfo", request["method"]);
            Assert.Equal("Downloader", request["appName"]);
            Assert.Equal("42", request["appId"]);
            Assert.Equal("1.2.3", request["appVersion"]);
            // Feature flags are sent as the bool's text, "True" or "False", not as 1 or 0.
            Assert.Equal("True", request["feat_adv"]);
            Assert.Equal("False", request["feat_tip"]);
            Assert.Equal("True", request["feat_reg"]);
            Assert.Equal("False", request["feat_exp"]);
            Assert.Equal("2019", request["year"]);
            // An empty build and a null affiliate both leave their key unset rather than sending
            // an empty value.
            Assert.Null(request["build"]);
            Assert.Null(request["affiliate"]);
            Assert.Equal("English", request["lang"]);
            // Pairs are written as name,version and joined with ';'.
            Assert.Equal("English,2;Deutsch,1", request["langs"]);
            Assert.Equal("3", request["installtimespan"]);
            Assert.NotNull(request["os"]);
            // Only the shape of os and bit is checked, since they depend on the machine running
            // the test.
            Assert.Contains(request["bit"], new[] { "32", "64" });
        }

        [Fact]
        public void LanguageVersionsAreSentWithAPointWhateverTheCulture()
        {
            // The thread's culture is saved and restored in finally so later tests on this thread
            // do not run under de-DE.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes 1.5 as "1,5", so an expected "1.5" shows the versions are formatted
                // culture-independently; this call also leaves out the install date.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                NameValueCollection request = GarmeToDefault.DefaultRequestSettings(App(), "English", new Dictionary<string, float> { { "English", 1.5f }, { "Deutsch", 1 } });

                Assert.Equal("English,1.5;Deutsch,1", request["langs"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheCdAffiliateAlwaysSendsAFixedSpan()
        {
            // With affiliate "CD" the real install date three days back is ignored and the span is
            // always "100".
            NameValueCollection request = GarmeToDefault.DefaultRequestSettings(App("CD"), "English", Languages, DateTime.Now.AddDays(-3));

            Assert.Equal("CD", request["affiliate"]);
            Assert.Equal("100", request["installtimespan"]);
        }

        [Fact]
        public void TheCallMeasuresTheSpanFromTheLatestInstallDate()
        {
            // Version "1.2" was installed 2 days and 1 hour ago, later than "1.0" at 9 days, so
            // the span is taken from it: 2.04 days gives "2".
            var installationDates = new SerializableDictionary<string, DateTime> { { "1.0", DateTime.Now.AddDays(-9) }, { "1.2", DateTime.Now.AddDays(-2).AddHours(-1) } };

            var call = GarmeToDefault.GetDefaultGarmeToCall(App(), installationDates, "user-1", "user@example.org", "English", Languages);

            Assert.Equal("2", call.Settings.Parameters["installtimespan"]);
            // Null install dates give DateTime.MinValue, and a call without dates sends "0" rather
            // than a span counted from that minimum.
            Assert.Equal(DateTime.MinValue, GarmeToDefault.RetrieveUpdateInstallDate(null));
            Assert.Equal("0", GarmeToDefault.GetDefaultGarmeToCall(App(), null, "user-1", "user@example.org", "English", Languages).Settings.Parameters["installtimespan"]);
        }

        [Fact]
        public void ALanguageUpdateFromTheServiceWritesItsLanguageFile()
        {
            // A unique file name keeps repeated runs apart, and finally deletes the file from the
            // shared language folder.
            string name = "Tests-" + Guid.NewGuid().ToString("N") + ".json";
            var execution = new GarmeToResponseExecution(GarmeToDefault.GetDefaultGarmeToEventHandlers());
            try
            {
                // FileName carries a "languages/" prefix, but the file is read back by its bare
                // name from LanguageHelper.LanguageFolder, so the handler puts that path into the
                // language folder.
                execution.Execute(new GarmeToResponse { Event = ApiEventHandler.LangUpdate, FileName = "languages/" + name, Content = "{ \"LanguageName\": \"Test\" }" });

                Assert.Equal("{ \"LanguageName\": \"Test\" }", File.ReadAllText(Path.Combine(LanguageHelper.LanguageFolder, name)));
            }
            finally
            {
                File.Delete(Path.Combine(LanguageHelper.LanguageFolder, name));
            }
        }

        [Fact]
        public void MissingAppValuesLanguageOrLanguagesAreRefused()
        {
            var noVersion = App();
            // A version of only whitespace counts as missing, and the exception names the whole
            // appInformation argument, not the field.
            noVersion.Version = " ";
            Assert.Equal("appInformation", Assert.Throws<ArgumentNullException>(() => GarmeToDefault.DefaultRequestSettings(noVersion, "English", Languages)).ParamName);
            Assert.Equal("appInformation", Assert.Throws<ArgumentNullException>(() => GarmeToDefault.DefaultRequestSettings(null, "English", Languages)).ParamName);
            Assert.Equal("selectedLanguage", Assert.Throws<ArgumentNullException>(() => GarmeToDefault.DefaultRequestSettings(App(), "", Languages)).ParamName);
            // An empty language table is refused just like a missing one.
            Assert.Equal("supportedLanguages", Assert.Throws<ArgumentNullException>(() => GarmeToDefault.DefaultRequestSettings(App(), "English", new Dictionary<string, float>())).ParamName);
        }
    }
}
