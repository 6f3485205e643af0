/*
 * End-to-end download tests that run the app's commands against songs served by a shared local
 * video-site fixture, then check the files that come out using ffmpeg. Start notes how long
 * Model.Downloads is before running a command, so the item that command appends can be found by
 * index, and each test passes that item to Finished before reading FinalFiles.
 * MainViewModel.Instance.Settings and the fixture's server throttle are shared by every test here,
 * and some tests reset values they change. Private DownloadModel methods are reached through
 * reflection in Call.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbDownloader.Core;
using PrideTia.Model;
using Tests.Support;
using VideoSites;
using Xunit;
using YouTubeSongDownloader.Model.Ffmpeg;
using YouTubeSongDownloader.ViewModel.Commands;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace Tests.YouTubeSongDownloader
{
    /// <summary>
    /// Tests in one xUnit collection share a single VideoSiteFixture instance and do not run in
    /// parallel with each other, so changes to shared settings and to the server throttle do not
    /// overlap.
    /// </summary>
    [Collection(VideoSiteCollection.Name)]
    public class DownloadTests : Downloads
    {
        private readonly VideoSiteFixture _sites;

        public DownloadTests(VideoSiteFixture sites)
        {
            _sites = sites;
        }

        /// <summary>
        /// Each call builds a new wrapper and probes the file again, so asserting on two properties
        /// runs the probe twice.
        /// </summary>
        private static FfmpegWrapper.MediaFileMetaInformation Probe(string file) => new FfmpegWrapper(0).GetVideoMetadata(file);

        private DownloadItemValueObject Start(System.Windows.Input.ICommand command, object parameter)
        {
            // The command is expected to append its item to Model.Downloads synchronously; the
            // count taken before Execute is then that item's index, and the indexer throws if
            // nothing was appended.
            int count = Model.Downloads.Count;
            command.Execute(parameter);
            return Model.Downloads[count];
        }

        [Fact]
        public async Task MusicIsExtractedConvertedAndNormalisedIntoTheMusicFolder()
        {
            MainViewModel.Instance.Settings.ShouldConvertAudio = true;
            MainViewModel.Instance.Settings.NormalizeMp3 = true;
            var song = await Song("Alpha Band - Sunny Video");

            var item = Finished(Start(new StartDownloadMusicCommand(), song));

            string file = item.FinalFiles.Single();
            Assert.Equal(Path.Combine(MusicFolder, "Alpha Band - Sunny Video.mp3"), file);
            Assert.Equal("mp3", Probe(file).AudioCodec);
            Assert.InRange(Probe(file).AudioBitrate.Value, 185, 200);
            // Normalisation is checked by comparing the output's mean volume with the fixture's
            // source mp4; the two must differ by more than 1.
            Assert.True(System.Math.Abs(Media.MeanVolume(file) - Media.MeanVolume(Path.Combine(_sites.Folder, "Alpha Band - Sunny Video.mp4"))) > 1);
            // An empty cache folder means no intermediate download files were left behind.
            Assert.Empty(Directory.GetFiles(CacheFolder));
        }

        [Fact]
        public async Task ASeparateVideoIsCombinedWithTheBestAudioAndScaled()
        {
            MainViewModel.Instance.Settings.ShouldScaleVideo = true;
            MainViewModel.Instance.Settings.Resolution.Resolution = Resolution.x144;
            var song = await Song("Beta Crew - Night Video");

            var item = Finished(Start(new StartDownloadVideoCommand(), song));

            string file = item.FinalFiles.Single();
            Assert.Equal(VideoFolder, Path.GetDirectoryName(file));
            var video = Probe(file);
            Assert.True(video.HasVideoTrack && video.HasAudioTrack);
            Assert.Equal(144, video.VideoHeight);
            // Puts the shared resolution back to x720 for the other tests; this runs only if every
            // assertion above passed.
            MainViewModel.Instance.Settings.Resolution.Resolution = Resolution.x720;
        }

        [Fact]
        public async Task AWebmVideoIsCombinedIntoAPlayableWebm()
        {
            var item = Finished(Start(new StartDownloadVideoCommand(), await Song("Foxtrot - Web Clip")));

            string file = item.FinalFiles.Single();
            Assert.EndsWith(".webm", file);
            Assert.True(Probe(file).HasVideoTrack && Probe(file).HasAudioTrack);
            // Decodes the whole file into ffmpeg's null output, with -v error limiting output to
            // errors, which goes further than the header probe above.
            Media.Ffmpeg($"-v error -i \"{file}\" -f null -");
        }

        [Fact]
        public async Task MusicAndVideoGivesBothFiles()
        {
            var song = await Song("Alpha Band - Rainy Video");

            var item = Finished(Start(new StartDownloadMusicAndVideoCommand(), song));
            // The music-and-video command yields two items: the one Start returns, and a second
            // taken as the last entry in Model.Downloads.
            var second = Finished(Model.Downloads.Last());

            var files = item.FinalFiles.Concat(second.FinalFiles).ToList();
            Assert.Equal(2, files.Count);
            Assert.Single(files, file => Path.GetDirectoryName(file) == VideoFolder && file.EndsWith(".mp4"));
            Assert.Single(files, file => Path.GetDirectoryName(file) == MusicFolder && file.EndsWith(".m4a"));
        }

        [Fact]
        public async Task TheListIsEmptiedIntoTwoDownloadsPerSong()
        {
            Model.DownloadList.Add(await Song("Beta Crew - Video Day"));
            Model.DownloadList.Add(await Song("Alpha Band - Sunny Video"));
            int count = Model.Downloads.Count;

            // The list command takes a target instead of a song and works through everything in
            // Model.DownloadList.
            new StartDownloadListCommand().Execute(PostProcessValueObject.Target.MusicAndVideo);

            Assert.Empty(Model.DownloadList);
            var items = Model.Downloads.Skip(count).Select(Finished).ToList();
            // Each song's two items sit next to each other, and the songs keep the order they had
            // in the list.
            Assert.Equal(new[] { "Beta Crew - Video Day", "Beta Crew - Video Day", "Alpha Band - Sunny Video", "Alpha Band - Sunny Video" }, items.Select(i => i.SongValueObject.Title));
            // Four distinct paths show that no download overwrote another.
            Assert.Equal(4, items.SelectMany(i => i.FinalFiles).Distinct().Count());
        }

        [Fact]
        public void TheVideoPlayersFormatIsDownloaded()
        {
            var result = new YouTubeDlWrapper().GetResultsForUrl(VideoSiteFixture.WatchUrl("Delta - Sizes Video"));
            // The player plays the smaller picture, not the best one.
            result.BestVideoFormatWithAudio = result.Formats.FindIndex(f => f.VideoHeight == "240" && f.HasAudioTrack);
            // The command reads its result from the shared video player view model, so the format
            // index chosen above decides which height gets downloaded.
            MainViewModel.Instance.VideoPlayerViewModel = new VideoPlayerViewModel(result);

            var item = Finished(Start(new StartDownloadFromVideoPlayer(), PostProcessValueObject.Target.Video));

            Assert.Equal(240, Probe(item.FinalFiles.Single()).VideoHeight);
        }

        [Fact]
        public async Task StopRemovesARunningDownloadAndPauseResumeFinishesIt()
        {
            // A limit of 8000 bytes per second keeps downloads running long enough to stop or
            // pause them; setting it back to 0 later lets the resumed download finish.
            _sites.Server.BytesPerSecond = 8000;
            try
            {
                var stopped = Start(new StartDownloadVideoCommand(), await Song("Alpha Band - Rainy Video"));
                // The underlying download is kept before stopping, because the value object is
                // taken out of Model.Downloads and can no longer be reached through it.
                IDownloadItem download = Running(stopped);
                new StopDownloadCommand().Execute(stopped);
                Assert.DoesNotContain(stopped, Model.Downloads);
                // Polls for at most 100 × 100 ms = 10 s for the state to leave Downloading.
                for (int i = 0; i < 100 && download.State.State == DownloadState.Downloading; i++)
                    Thread.Sleep(100);
                Assert.Equal(DownloadState.Stopped, download.State.State);

                var paused = Start(new StartDownloadVideoCommand(), await Song("Beta Crew - Video Day"));
                var toggle = new TogglePauseResumeDownloadCommand();
                // Toggling a running download pauses it, and a paused download reports Stopped.
                toggle.Execute(Running(paused));
                Assert.Equal(DownloadState.Stopped, paused.DownloadItem.State.State);
                _sites.Server.BytesPerSecond = 0;
                // The second toggle is given the IDownloadItem itself rather than the value
                // object.
                toggle.Execute(paused.DownloadItem);
                Assert.True(File.Exists(Finished(paused).FinalFiles.Single()));
            }
            finally
            {
                // Removes the throttle even when an assertion fails, so later tests in the
                // collection run at full speed.
                _sites.Server.BytesPerSecond = 0;
            }
        }

        /// <summary>
        /// Polls for at most 300 × 100 ms = 30 s; the null-conditional handles the time before
        /// DownloadItem is assigned. It then waits another 300 ms and asserts that the item is
        /// still Downloading.
        /// </summary>
        private static IDownloadItem Running(DownloadItemValueObject item)
        {
            for (int i = 0; i < 300 && item.DownloadItem?.State.State != DownloadState.Downloading; i++)
                Thread.Sleep(100);
            Thread.Sleep(300);
            Assert.Equal(DownloadState.Downloading, item.DownloadItem.State.State);
            return item.DownloadItem;
        }

        [Fact]
        public async Task OnlyCompletedDownloadsCanBeOpened()
        {
            var open = new OpenDownloadCommand();
            var item = Start(new StartDownloadVideoCommand(), await Song("Beta Crew - Video Day"));
            Assert.False(open.CanExecute(item));

            Finished(item);

            Assert.True(open.CanExecute(item));
            // A blank value object with no download behind it cannot be opened.
            Assert.False(open.CanExecute(new DownloadItemValueObject()));
        }

        /// <summary>
        /// Errors build up across the shared view model, so tests compare counts before and after
        /// instead of absolute numbers.
        /// </summary>
        private int ErrorsOf(ErrorValueReason reason) => MainViewModel.Instance.ErrorModel.Errors.Count(error => error.Reason == reason);

        [Fact]
        public async Task ASongWithoutAVideoFormatReportsIt()
        {
            int before = ErrorsOf(ErrorValueReason.NoSuitableVideoFormatFound);

            var item = Start(new StartDownloadVideoCommand(), await Song("Echo - Radio"));

            // Waits at most 30 s for the item to reach the Downloading step; a song with no video
            // format should log an error and never get a DownloadItem.
            for (int i = 0; i < 300 && item.ProcessStep != DownloadItemValueObject.Step.Downloading; i++)
                Thread.Sleep(100);
            Assert.Equal(before + 1, ErrorsOf(ErrorValueReason.NoSuitableVideoFormatFound));
            Assert.Null(item.DownloadItem);

            // Asked for music and video, it still gives its music.
            var options = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            options.TargetMedia = PostProcessValueObject.Target.MusicAndVideo;
            int count = Model.Downloads.Count;
            // Calls the model directly with custom options, skipping the command, so that
            // MusicAndVideo can be asked for.
            Model.StartDownloadProcess(await Song("Echo - Radio"), options);
            Assert.Equal(Path.Combine(MusicFolder, "Echo - Radio.mp3"), Finished(Model.Downloads[count]).FinalFiles.Single());
            // The missing video part logs a second error of the same reason, even though the music
            // part succeeds.
            Assert.Equal(before + 2, ErrorsOf(ErrorValueReason.NoSuitableVideoFormatFound));
        }

        [Fact]
        public void AnUnreachableFormatEndsInTheItemsErrorAndTheUpdateError()
        {
            int before = ErrorsOf(ErrorValueReason.UpdateYoutubeDl);
            // A hand-built, non-shallow result whose single format at index 0 serves as both the
            // best video format and the best format with audio.
            var result = new global::PrideTia.Model.DataTransferObjects.Result { Title = "Unreachable", IsShallow = false, BestVideoFormat = 0, BestVideoFormatWithAudio = 0 };
            // Port 1 on loopback, where the download is expected to fail.
            result.Formats.Add(new global::PrideTia.Model.DataTransferObjects.Format { Url = "http://127.0.0.1:1/missing.mp4", Extension = "mp4", HasVideoTrack = true, HasAudioTrack = true });

            var item = Start(new StartDownloadVideoCommand(), new SongValueObject { Title = "Unreachable", Result = result });

            // Waits at most 30 s for the download to reach the Error state.
            for (int i = 0; i < 300 && item.DownloadItem?.State.State != DownloadState.Error; i++)
                Thread.Sleep(100);
            Assert.Equal(DownloadState.Error, item.DownloadItem.State.State);
            Assert.Equal(before + 1, ErrorsOf(ErrorValueReason.UpdateYoutubeDl));
        }

        private object Call(string method, params object[] arguments)
        {
            // Finds a non-public instance method by name. GetMethod returns null for an unknown
            // name, which makes Invoke throw NullReferenceException, and any exception from the
            // invoked method arrives wrapped in TargetInvocationException.
            return typeof(DownloadModel).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Model, arguments);
        }

        [Fact]
        public void NewFileNamesAreNumberedUntilFree()
        {
            string folder = Media.NewTempFolder();
            // An empty file is written at each returned path, so the next call finds that name
            // taken and moves on to the next number.
            foreach (string expected in new[] { "Song.mp4", "Song(1).mp4", "Song(2).mp4" })
            {
                string name = (string)Call("GenerateFileName", folder, "Song", ".mp4");
                Assert.Equal(Path.Combine(folder, expected), name);
                File.WriteAllText(name, string.Empty);
            }
        }

        [Fact]
        public void FilesGoToTheVideoOrMusicFolderByExtension()
        {
            string cache = Media.NewTempFolder();
            var item = new DownloadItemValueObject { PostProcessValueObject = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions() };
            int before = ErrorsOf(ErrorValueReason.FileAuthorizationIssueDownloadCache);

            Assert.True((bool)Call("TransferFile", item, Media.Clip(Path.Combine(cache, "clip.mp4"))));
            Assert.True((bool)Call("TransferFile", item, Media.Clip(Path.Combine(cache, "song.mp3"), video: false)));
            // A missing source file makes TransferFile return false and log one
            // FileAuthorizationIssueDownloadCache error.
            Assert.False((bool)Call("TransferFile", item, Path.Combine(cache, "missing.webm")));

            // Only the two successful transfers reach FinalFiles, in call order: mp4 into the
            // video folder and mp3 into the music folder.
            Assert.Equal(new[] { Path.Combine(VideoFolder, "clip.mp4"), Path.Combine(MusicFolder, "song.mp3") }, item.FinalFiles);
            Assert.Equal(before + 1, ErrorsOf(ErrorValueReason.FileAuthorizationIssueDownloadCache));
        }
    }
}
