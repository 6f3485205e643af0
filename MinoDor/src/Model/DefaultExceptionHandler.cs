/*
 * Sends every kind of unhandled exception to one Report method, which logs it and shows the bug
 * reporter. The dispatcher and task events are marked handled first, while first-chance exceptions
 * are only logged at debug level.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CytaLin.Interfaces;
using DradeRia.Interfaces;

namespace MinoDor.Model
{
    /// <summary>
    /// Logs every unhandled exception and hands it to the bug reporter. First-chance exceptions
    /// are thrown before any handler had its turn, so they are only logged.
    /// </summary>
    public class DefaultExceptionHandler : IExceptionHandler
    {
        private readonly DradeRiaDefault.ShowBugReporter _showBugReporter;
        private readonly ICytaLin _logger;

        public DefaultExceptionHandler(DradeRiaDefault.ShowBugReporter showBugReporter, ICytaLin logger)
        {
            _showBugReporter = showBugReporter;
            _logger = logger;
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so any other object is wrapped with its
            // text.
            Report(e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject?.ToString()));
        }

        public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marked handled so the dispatcher does not rethrow it and the application keeps
            // running.
            e.Handled = true;
            Report(e.Exception);
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marked observed so the runtime's unobserved-exception policy does not apply to it.
            e.SetObserved();
            Report(e.Exception);
        }

        public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // Only the message is logged, because these exceptions may still be caught.
            _logger?.Debug("First-chance exception: " + e.Exception.Message);
        }

        private void Report(Exception exception)
        {
            // A null logger or reporter is skipped.
            _logger?.Error("Unhandled exception", exception);
            _showBugReporter?.Invoke(exception);
        }
    }
}
