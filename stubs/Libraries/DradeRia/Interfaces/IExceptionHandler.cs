// Stand-in for DradeRia.Interfaces.IExceptionHandler (the maker's bug-report library, not
// available): one handler for every crash source.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DradeRia.Interfaces
{
    public interface IExceptionHandler
    {
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e);
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e);
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e);
        void Application_ThreadException(object sender, ThreadExceptionEventArgs e);
        void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e);
    }
}
