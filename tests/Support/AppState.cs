using System;
using System.IO;
using AlbeLix.Helper;
using AlbeLix.Models;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace Tests.Support
{
    /// <summary>
    /// Gives the downloader's main view model an application of its own, whose data folder is
    /// removed afterwards.
    /// </summary>
    public class AppState : IDisposable
    {
        public AppState()
        {
            Information = new AppInformation { AppName = "Tests-" + Guid.NewGuid().ToString("N"), AppId = "1", Version = "1.0" };
            MainViewModel.Instance.AppInformation = Information;
        }

        public AppInformation Information { get; }

        public string DataFolder => ApplicationHelper.GetApplicationDataPath(Information);

        public void Dispose()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }
    }
}
