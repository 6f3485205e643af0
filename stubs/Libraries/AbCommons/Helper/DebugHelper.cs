// Stand-in for AbCommons.Helper.DebugHelper (the maker's library, not available).
using System.ComponentModel;
using System.Diagnostics;

namespace AbCommons.Helper
{
    public static class DebugHelper
    {
        /// <summary>True inside a designer (Visual Studio's XAML designer runs in XDesProc).</summary>
        public static bool IsDesignTime()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime || Process.GetCurrentProcess().ProcessName == "XDesProc";
        }
    }
}
