// Stand-in for AbCommons.Helper.ViewHelper (the maker's library, not available): runs work on the
// GUI thread through the WindowsBase dispatcher the application registers; without one (no GUI),
// work runs where it is called.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using LordaNia;

namespace AbCommons.Helper
{
    public static class ViewHelper
    {
        public static Dispatcher GuiDispatcher { get; set; }

        public static void ExecuteOnGuiThread(Action action)
        {
            Dispatcher dispatcher = GuiDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(DispatcherPriority.Normal, action);
        }

        public static Task AwaitExecuteOnGuiThread(Action action)
        {
            Dispatcher dispatcher = GuiDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return Task.FromResult(true);
            }
            return dispatcher.InvokeAsync(action).Task;
        }

        /// <summary>The text of a key such as "Section.Name.More" in the selected language.</summary>
        public static string GetLanguageResourceString(string key)
        {
            return LanguageHelper.Instance.GetTranslation(key.Split('.')[0], key);
        }

        /// <summary>Makes the GUI ask every command again whether it can run.</summary>
        public static void InvalidateCommands()
        {
            GuiDispatcher?.BeginInvoke(new Action(RequeryCommands));
        }

        private static void RequeryCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
