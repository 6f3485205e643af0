// Stand-in for the ZetaLongPaths package (not served here): the path and file members this
// product calls, over System.IO.
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        public static string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public static string Combine(string path1, string path2, string path3) => Path.Combine(path1, path2, path3);

        public static string GetDirectoryPathNameFromFilePath(string filePath) => Path.GetDirectoryName(filePath);

        public static string GetFileNameWithoutExtension(string filePath) => Path.GetFileNameWithoutExtension(filePath);

        public static string GetExtension(string filePath) => Path.GetExtension(filePath);

        public static string GetFileNameFromFilePath(string filePath) => Path.GetFileName(filePath);
    }

    public static class ZlpIOHelper
    {
        public static bool FileExists(string filePath) => File.Exists(filePath);

        public static void DeleteFile(string filePath) => File.Delete(filePath);

        public static bool DirectoryExists(string folderPath) => Directory.Exists(folderPath);

        public static void CreateDirectory(string folderPath) => Directory.CreateDirectory(folderPath);

        public static FileInfo[] GetFiles(string folderPath, string pattern) => new DirectoryInfo(folderPath).GetFiles(pattern);

        /// <summary>
        /// An open handle that a FileStream built on it owns (and closes). The one way it is asked
        /// for: an existing file, read, shared for reading.
        /// </summary>
        public static SafeFileHandle CreateFileHandle(string filePath, Native.CreationDisposition creationDisposition, Native.FileAccess fileAccess, Native.FileShare fileShare)
        {
            var stream = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            // The handle outlives this stream object.
            System.GC.SuppressFinalize(stream);
            return stream.SafeFileHandle;
        }
    }
}

namespace ZetaLongPaths.Native
{
    public enum CreationDisposition
    {
        OpenExisting
    }

    public enum FileAccess
    {
        GenericRead
    }

    public enum FileShare
    {
        Read
    }
}
