/*
 * Prepares the downloader's main view model for download tests: its own application data, fresh
 * temp music and video folders, and all audio and video conversion turned off so files stay as
 * downloaded. The download model is then started. Song finds a title through a song search the way
 * the app does. Finished blocks until an item reaches its last step or about two minutes pass.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrideTia.ViewModel.ViewModels;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace Tests.Support
{
    /// <summary>
    /// The downloader's main view model with an application of its own, temp music and video
    /// folders and a running download manager; songs come from a song search, as in the app.
    /// </summary>
    public class Downloads : IDisposable
    {
        /// <summary>
        /// As a field initializer this runs before the constructor body, so MainViewModel.Instance
        /// has its own AppInformation before the settings are changed and the model is fetched.
        /// </summary>
        private readonly AppState _app = new AppState();

        public Downloads()
        {
            MusicFolder = Media.NewTempFolder();
            VideoFolder = Media.NewTempFolder();
            // The settings belong to the MainViewModel singleton, so these values stay in force
            // for later tests in the same process.
            Settings settings = MainViewModel.Instance.Settings;
            settings.MusicDownloadFolder = MusicFolder;
            settings.VideoDownloadFolder = VideoFolder;
            settings.ShouldConvertAudio = false;
            settings.ShouldChangeAudioBitrate = false;
            settings.NormalizeMp3 = false;
            settings.ShouldConvertVideo = false;
            settings.ShouldScaleVideo = false;
            // FetchModel comes last so that it sees the folders and switches set above.
            Model.FetchModel();
        }

        public string MusicFolder { get; }

        public string VideoFolder { get; }

        public DownloadModel Model => MainViewModel.Instance.DownloadModel;

        /// <summary>
        /// The cache lies inside the application data folder and is deleted with it in Dispose.
        /// </summary>
        public string CacheFolder => Path.Combine(_app.DataFolder, "Download Cache");

        public static async Task<SongValueObject> Song(string title)
        {
            var search = new SearchModel { SearchString = title };
            await search.StartSongSearch();
            // The first hoster group is searched for the exact title; First throws if the search
            // did not return it.
            return SongValueObject.FromResult(search.Results[0].Results.First(r => r.Title == title));
        }

        public static DownloadItemValueObject Finished(DownloadItemValueObject item)
        {
            // Polls up to 1200 times 100 ms, about two minutes.
            for (int i = 0; i < 1200 && item.ProcessStep != DownloadItemValueObject.Step.Finished; i++)
            {
                Thread.Sleep(100);
            }
            // The message names the song and the step it stopped at.
            if (item.ProcessStep != DownloadItemValueObject.Step.Finished)
                throw new TimeoutException(item.SongValueObject.Title + " stayed " + item.ProcessStep);
            return item;
        }

        public void Dispose()
        {
            // Only the application data folder is removed; the temp music and video folders
            // remain.
            _app.Dispose();
        }
    }
}
