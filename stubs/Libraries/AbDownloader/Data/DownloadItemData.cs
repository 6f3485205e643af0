// Stand-in for AbDownloader.Data.DownloadItemData (the maker's download library, not available):
// what to download, where to, and the download's identity.
using System;
using System.IO;

namespace AbDownloader.Data
{
    public class DownloadItemData
    {
        public DownloadItemData()
        {
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// With uniqueFileName the file gets a name no other file has, "name(1).ext" and so on,
        /// and is created empty at once, so downloads of one title at the same time don't meet.
        /// </summary>
        public DownloadItemData(Uri url, string folder, string fileName, bool uniqueFileName) : this()
        {
            DownloadLocation = url;
            FileDestination = Path.Combine(folder, fileName);
            if (uniqueFileName)
            {
                Directory.CreateDirectory(folder);
                for (int counter = 1; !TryCreate(FileDestination); counter++)
                {
                    FileDestination = Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + "(" + counter + ")" + Path.GetExtension(fileName));
                }
            }
        }

        public Guid ID { get; set; }
        public Uri DownloadLocation { get; set; }
        public string FileDestination { get; set; }

        private static bool TryCreate(string file)
        {
            try
            {
                File.Open(file, FileMode.CreateNew).Dispose();
                return true;
            }
            catch (IOException) when (File.Exists(file))
            {
                return false;
            }
        }
    }
}
