// Stand-in for AbFileSystem.Util.PathUtil (the maker's file library, not available).
using System.IO;

namespace AbFileSystem.Util
{
    public static class PathUtil
    {
        /// <summary>Copies the file, creating the target folder; throws when it can't.</summary>
        public static void CopyFileTo(string source, string destination, bool overwrite)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
            File.Copy(source, destination, overwrite);
        }
    }
}
