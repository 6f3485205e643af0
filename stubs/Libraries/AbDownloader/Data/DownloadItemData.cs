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

        public DownloadItemData(Uri url, string folder, string fileName, bool overwriteExisting) : this()
        {
            DownloadLocation = url;
            FileDestination = Path.Combine(folder, fileName);
            OverwriteExisting = overwriteExisting;
        }

        public Guid ID { get; set; }
        public Uri DownloadLocation { get; set; }
        public string FileDestination { get; set; }
        public bool OverwriteExisting { get; set; }
    }
}
