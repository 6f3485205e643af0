/*
 * Round-trip persistence tests, each inside an AppState scope. State is written through Finalise
 * or StoreModel, read back through Initialise or FetchModel, and the values that survive are
 * checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrideTia.Model.DataTransferObjects;
using Tests.Support;
using Xunit;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace Tests.YouTubeSongDownloader
{
    public class PersistenceTests
    {
        [Fact]
        public void SettingsStoredByFinaliseAreReadBackByInitialise()
        {
            using (new AppState())
            {
                var main = MainViewModel.Instance;
                main.Settings.MusicDownloadFolder = "/music/stored";
                main.Settings.NormalizeMp3 = true;
                main.Finalise();
                // The folder is changed after Finalise, so Initialise has to overwrite it with the
                // stored value.
                main.Settings.MusicDownloadFolder = "/music/changed";

                main.Initialise();

                Assert.Equal("/music/stored", main.Settings.MusicDownloadFolder);
                Assert.True(main.Settings.NormalizeMp3);
                // Language is never set here, yet it comes back non-null after Initialise.
                Assert.NotNull(main.Settings.Language);
            }
        }

        [Fact]
        public void TheStoredDownloadListIsFetchedBackWithoutItemsInPostProcessing()
        {
            using (var app = new AppState())
            {
                var stored = new DownloadModel();
                // Loads any stored state first, and the two test items are added on top of it.
                stored.FetchModel();
                stored.Downloads.Add(Item("Done Song", DownloadItemValueObject.Step.Finished));
                stored.Downloads.Add(Item("Busy Song", DownloadItemValueObject.Step.PostProcessing));

                stored.StoreModel();
                var fetched = new DownloadModel();
                fetched.FetchModel();

                // Single shows that the item in the PostProcessing step was not restored and only
                // the finished one came back.
                DownloadItemValueObject item = fetched.Downloads.Single();
                Assert.Equal("Done Song", item.SongValueObject.Title);
                Assert.Equal(new List<string> { "/music/Done Song.mp3" }, item.FinalFiles);
                Assert.Equal("https://www.youtube.com/watch?v=abc", item.SongValueObject.Result.WebpageUrl);
                Assert.Equal(PostProcessValueObject.Target.MusicAndVideo, item.PostProcessValueObject.TargetMedia);
                // The list is stored as DownloadState.xml in the AppState data folder.
                Assert.True(File.Exists(Path.Combine(app.DataFolder, "DownloadState.xml")));
            }
        }

        /// <summary>
        /// Builds an item with a MusicAndVideo target and one final file,
        /// "/music/&lt;title&gt;.mp3", so that every field the round trip is checked on has a known
        /// value.
        /// </summary>
        private static DownloadItemValueObject Item(string title, DownloadItemValueObject.Step step)
        {
            var options = new Settings().GenerateDefaultPostProcessOptions();
            options.TargetMedia = PostProcessValueObject.Target.MusicAndVideo;
            return new DownloadItemValueObject
            {
                SongValueObject = new SongValueObject { Title = title, Result = new Result { Title = title, WebpageUrl = "https://www.youtube.com/watch?v=abc" } },
                PostProcessValueObject = options,
                ProcessStep = step,
                FinalFiles = new List<string> { "/music/" + title + ".mp3" }
            };
        }
    }
}
