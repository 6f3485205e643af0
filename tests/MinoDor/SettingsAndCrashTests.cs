/*
 * Tests that BaseSettings survives a save and load through a JSON file, and that the handler from
 * DradeRiaDefault.GetDefaultExceptionHandler passes unhandled and unobserved task exceptions to
 * its callback but not first-chance ones.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MinoDor;
using MinoDor.Model;
using Tests.Support;
using Xunit;

namespace Tests.MinoDor
{
    public class SettingsAndCrashTests
    {
        [Fact]
        public void SavedSettingsAreLoadedBack()
        {
            // The "app" subfolder is not created here, so Save has to create it before writing.
            string file = Path.Combine(Media.NewTempFolder(), "app", "settings.json");
            new BaseSettings
            {
                Language = "Deutsch", IsAutomaticUpdateEnabled = false, IsMainWindowMaximized = true,
                MainWindowLeft = 10, MainWindowTop = 20, MainWindowWidth = 800, MainWindowHeight = 600
            }.Save(file);

            BaseSettings loaded = BaseSettings.Load(file);

            Assert.Equal("Deutsch", loaded.Language);
            Assert.False(loaded.IsAutomaticUpdateEnabled);
            Assert.True(loaded.IsMainWindowMaximized);
            // The four nullable window values are compared in one array so that a mismatch shows
            // all of them.
            Assert.Equal(new double?[] { 10, 20, 800, 600 }, new[] { loaded.MainWindowLeft, loaded.MainWindowTop, loaded.MainWindowWidth, loaded.MainWindowHeight });
        }

        [Fact]
        public void TheDefaultHandlerHandsUnhandledExceptionsToTheBugReporter()
        {
            Exception reported = null;
            var handler = DradeRiaDefault.GetDefaultExceptionHandler(exception => reported = exception);
            var crash = new InvalidOperationException("crash");

            // The handler methods are called directly with a null sender instead of raising the
            // real runtime events.
            handler.CurrentDomain_UnhandledException(null, new UnhandledExceptionEventArgs(crash, false));
            Assert.Same(crash, reported);

            var unobserved = new AggregateException(crash);
            // The whole AggregateException is reported, not the crash inside it.
            handler.TaskScheduler_UnobservedTaskException(null, new UnobservedTaskExceptionEventArgs(unobserved));
            Assert.Same(unobserved, reported);

            // A first-chance exception does not reach the callback, so the last report is still
            // the unobserved one.
            handler.CurrentDomainOnFirstChanceException(null, new FirstChanceExceptionEventArgs(new Exception("caught later")));
            Assert.Same(unobserved, reported);
        }
    }
}
