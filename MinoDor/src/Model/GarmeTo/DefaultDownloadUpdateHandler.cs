/*
 * Downloads the update named by the answer's URL into the temp folder and starts it. The download
 * blocks the calling thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Downloads the offered update to the temp folder and starts it.</summary>
    public class DefaultDownloadUpdateHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            // Only the last path segment names the file, so a path ending in "/files/setup.exe"
            // gives "setup.exe" in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(response.Url).LocalPath));
            Log.Info($"Downloading update {response.Version} to {file}");
            using (var client = new WebClient())
            {
                client.DownloadFile(response.Url, file);
            }
            Process.Start(file);
        }
    }
}
