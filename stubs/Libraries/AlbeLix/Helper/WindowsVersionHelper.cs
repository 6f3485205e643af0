// Stand-in for AlbeLix.Helper.WindowsVersionHelper (the maker's library, not available): the
// operating system's version and width.
using System;

namespace AlbeLix.Helper
{
    public static class WindowsVersionHelper
    {
        public static string VersionString => Environment.OSVersion.VersionString;

        public static bool is64bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
