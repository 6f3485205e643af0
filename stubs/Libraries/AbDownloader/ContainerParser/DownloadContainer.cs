// Stand-in for AbDownloader's container download (the maker's download library, not available):
// an HLS playlist's segments joined into one file; a resumed download goes on with the next
// segment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using AbDownloader.Core;
using AbDownloader.Data;

namespace AbDownloader.ContainerParser
{
    public class DownloadContainer : DownloadItemBase
    {
        private readonly M3U8Parser _parser;
        private List<Uri> _segments;
        private int _segmentsDone;

        public DownloadContainer(M3U8Parser parser, Uri url, string fileName, string folder)
        {
            _parser = parser;
            DownloadData = new DownloadItemData(url, folder, fileName, true);
        }

        protected override void Download(CancellationToken token)
        {
            if (_segments == null)
            {
                _segments = _parser.GetSegments(DownloadData.DownloadLocation);
                Directory.CreateDirectory(Path.GetDirectoryName(DownloadData.FileDestination));
                File.Create(DownloadData.FileDestination).Dispose();
            }
            using (var client = new WebClient())
            using (token.Register(client.CancelAsync))
            {
                for (; _segmentsDone < _segments.Count; _segmentsDone++)
                {
                    token.ThrowIfCancellationRequested();
                    byte[] segment = client.DownloadDataTaskAsync(_segments[_segmentsDone]).Result;
                    using (var file = new FileStream(DownloadData.FileDestination, FileMode.Append))
                    {
                        file.Write(segment, 0, segment.Length);
                    }
                }
            }
        }
    }
}
