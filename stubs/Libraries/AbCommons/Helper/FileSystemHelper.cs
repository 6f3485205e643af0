// Stand-in for AbCommons.Helper.FileSystemHelper (the maker's library, not available).
using System.IO;
using System.Linq;

namespace AbCommons.Helper
{
    public static class FileSystemHelper
    {
        private static readonly char[] InvalidChars = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").Distinct().ToArray();

        /// <summary>A file name without the characters Windows refuses in one (each becomes '_').</summary>
        public static string ReplaceInvalidPathChars(string fileName)
        {
            return new string(fileName.Select(c => InvalidChars.Contains(c) || c < ' ' ? '_' : c).ToArray());
        }
    }
}
