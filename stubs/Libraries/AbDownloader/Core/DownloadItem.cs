// Part of the AbDownloader stand-in (the maker's download library, not available): one file over
// HTTP, resumed with a byte range after a stop and retried on network errors.
using System;
using System.IO;
using System.Net;
using System.Threading;
using AbDownloader.Data;
using AbDownloader.ProtocolHandler;

namespace AbDownloader.Core
{
    public class DownloadItem : DownloadItemBase
    {
        public DownloadItem(DownloadItemData data)
        {
            DownloadData = data;
        }

        protected override void Download(CancellationToken token)
        {
            string destination = DownloadData.FileDestination;
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            for (int errors = 0; ; errors++)
            {
                long existing = File.Exists(destination) ? new FileInfo(destination).Length : 0;
                var request = (HttpWebRequest)WebRequest.Create(DownloadData.DownloadLocation);
                if (existing > 0)
                {
                    request.AddRange(existing);
                }
                try
                {
                    using (token.Register(request.Abort))
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (Stream body = response.GetResponseStream())
                    // A server that ignores the range sends the whole file again.
                    using (var file = new FileStream(destination, existing > 0 && response.StatusCode == HttpStatusCode.PartialContent ? FileMode.Append : FileMode.Create))
                    {
                        var buffer = new byte[64 * 1024];
                        int read;
                        while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            file.Write(buffer, 0, read);
                        }
                    }
                    return;
                }
                catch (Exception e) when ((e is WebException || e is IOException) && !token.IsCancellationRequested && errors + 1 < HttpHandlerSettings.Instance.MaxErrors)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
