/*
 * Connects one exception handler to the process-wide error sources and builds a default handler
 * that forwards each error to a callback.
 */
using System;
using System.Threading.Tasks;
using DradeRia;
using DradeRia.Interfaces;
using MinoDor.Model;
using CytaLin.Interfaces;
using Application = System.Windows.Application;

namespace MinoDor
{
    public class DradeRiaDefault
    {
        public delegate void ShowBugReporter(Exception exception);

        /// <summary>
        /// Subscribes the handler to five sources: app-domain unhandled and first-chance
        /// exceptions, the WPF dispatcher, unobserved tasks and Windows Forms thread exceptions.
        /// First-chance events fire for every thrown exception, even ones that are caught. The exit
        /// flag is stored in a static on BugReporter.
        /// </summary>
        public static void SetupExceptionHandling(Application application, IExceptionHandler handler, bool exitAfterBugReport = true)
        {
            AppDomain.CurrentDomain.UnhandledException += handler.CurrentDomain_UnhandledException;
            application.Dispatcher.UnhandledException += handler.Dispatcher_UnhandledException;
            TaskScheduler.UnobservedTaskException += handler.TaskScheduler_UnobservedTaskException;
            System.Windows.Forms.Application.ThreadException += handler.Application_ThreadException;
            AppDomain.CurrentDomain.FirstChanceException += handler.CurrentDomainOnFirstChanceException;
            BugReporter.ExitAfterBugReport = exitAfterBugReport;
        }

        public static IExceptionHandler GetDefaultExceptionHandler(ShowBugReporter action, ICytaLin logger = null)
        {
            return new DefaultExceptionHandler(action, logger);
        }
    }
}
