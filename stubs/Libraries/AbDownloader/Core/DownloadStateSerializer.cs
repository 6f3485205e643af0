// Stand-in for AbDownloader's state serializer (the maker's download library, not available):
// writes each download of a manager (groups nested) with its address, file and state as XML.
using System.Linq;
using System.Xml.Linq;

namespace AbDownloader.Core
{
    public static class DownloadStateSerializer
    {
        public static void Serialize(DownloadManager manager, string path)
        {
            new XDocument(Element(manager)).Save(path);
        }

        private static XElement Element(IDownloadItem item)
        {
            var element = new XElement("Download",
                new XAttribute("Id", item.DownloadData.ID),
                new XAttribute("State", item.State.State),
                new XAttribute("Url", item.DownloadData.DownloadLocation?.ToString() ?? string.Empty),
                new XAttribute("File", item.DownloadData.FileDestination ?? string.Empty));
            var manager = item as DownloadManager;
            if (manager != null)
            {
                element.Add(manager.DownloadItems.ToList().Select(Element));
            }
            return element;
        }
    }
}
