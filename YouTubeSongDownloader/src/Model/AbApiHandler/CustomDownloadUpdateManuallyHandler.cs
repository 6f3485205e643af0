using System.Diagnostics;
using System.Windows;
using AbCommons.Helper;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace YouTubeSongDownloader.Model.AbApiHandler
{
    /// <summary>The downloader's own notice of a manual update, in its language; opens the download page on Yes.</summary>
    public class CustomDownloadUpdateManuallyHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            string text = ViewHelper.GetLanguageResourceString("YouTubeSongDownloader.Update.Text") + " " + response.Version;
            string title = ViewHelper.GetLanguageResourceString("YouTubeSongDownloader.Update.Title");
            if (MessageBox.Show(text, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Process.Start(response.Url);
            }
        }
    }
}
