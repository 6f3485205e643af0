/*
 * Drives the downloader's commands and its StateMaschiene through the shared MainViewModel against
 * the video-site fixture. Before each test the constructor installs a fresh state machine and runs
 * the registration-success command, so tests start past registration. Searches, navigation events,
 * the player, errors and two commands that start outside programs are covered. Those programs are
 * replaced by FakeProgram scripts, and Starts reads back the arguments of each launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AlbeLix.Helper;
using KKCore.Model;
using KKCore.ViewModel.Commands;
using LordaNia;
using Tests.Support;
using Xunit;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.ViewModel.Commands;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace Tests.YouTubeSongDownloader
{
    [Collection(VideoSiteCollection.Name)]
    public class CommandTests : IDisposable
    {
        /// <summary>
        /// As a field initializer this runs before the constructor, so the singleton has its own
        /// AppInformation before any command runs.
        /// </summary>
        private readonly AppState _app = new AppState();
        /// <summary>
        /// MainViewModel is a singleton, so whatever a test leaves in it is seen by later tests.
        /// </summary>
        private readonly MainViewModel _main = MainViewModel.Instance;

        /// <summary>
        /// The fixture is only taken so that the shared server and environment exist before
        /// commands search.
        /// </summary>
        public CommandTests(VideoSiteFixture sites)
        {
            _main.FiniteStateMaschiene = new StateMaschiene();
            new RegistrationSuccessfullCommand().Execute(null);
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        /// <summary>
        /// Polls up to 600 times 100 ms, about a minute, then asserts again so that a timeout fails
        /// the test.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// CanExecute is asserted first so that an event not allowed in the current state fails the
        /// test here.
        /// </summary>
        private void Fire(StateMaschiene.Event fireEvent)
        {
            var command = new FsmFireEventCommand { Fsm = _main.FiniteStateMaschiene };
            Assert.True(command.CanExecute(fireEvent));
            command.Execute(fireEvent);
        }

        [Fact]
        public void ASearchInTheOverviewOpensTheSongsAndReplacesTheLastSearch()
        {
            var search = new SearchCommand();
            int searches = _main.SongSearchModels.Count;

            // A search of only whitespace changes neither the state nor the number of song
            // searches.
            search.Execute("  ");
            Assert.True(_main.FiniteStateMaschiene.IsInState(StateMaschiene.State.Overview));
            Assert.Equal(searches, _main.SongSearchModels.Count);

            // A text search in the overview moves to the Song state and keeps a single song
            // search.
            search.Execute(VideoSiteFixture.Query);
            Assert.True(_main.FiniteStateMaschiene.IsInState(StateMaschiene.State.Song));
            var first = _main.SongSearchModels.Single();
            WaitUntil(() => first.Results != null);
            // Two results means one group for each hoster.
            Assert.Equal(2, first.Results.Count);

            // A second search replaces the first, and LastSongSearch points at the new one.
            search.Execute("Gamma");
            Assert.NotSame(first, _main.SongSearchModels.Single());
            Assert.Same(_main.LastSongSearch, _main.SongSearchModels.Single());
        }

        [Fact]
        public void LinkSearchesAddUpAndAnAlbumSearchReplacesTheLastOne()
        {
            var search = new SearchCommand();
            // In the link-search state the same command adds a link search instead of a song
            // search.
            Fire(StateMaschiene.Event.SearchUrl);
            int links = _main.UrlSearchModels.Count;
            string link = VideoSiteFixture.WatchUrl("Beta Crew - Video Day");
            search.Execute(link);
            Assert.Equal(links + 1, _main.UrlSearchModels.Count);
            var linkSearch = _main.UrlSearchModels.Last();
            Assert.Equal(link, linkSearch.SearchString);
            WaitUntil(() => linkSearch.Results != null);
            Assert.Equal("Beta Crew - Video Day (1)", linkSearch.Results.Single().Results.Single().Title);

            Fire(StateMaschiene.Event.SearchAlbum);
            // Album searches do not add up: of two searches only the later one is kept.
            search.Execute("first nothing");
            search.Execute("second nothing");
            Assert.Equal("second nothing", _main.AlbumSearchModels.Single().SearchString);
            WaitUntil(() => !_main.AlbumSearchModels.Single().IsSearching);
            Assert.True(_main.FiniteStateMaschiene.IsInState(StateMaschiene.State.Album));
        }

        [Fact]
        public async System.Threading.Tasks.Task PlayingAVideoOpensThePlayerWithItsFullResult()
        {
            // The song comes from a search, so its result is shallow until the player parses it.
            var song = await Downloads.Song("Alpha Band - Sunny Video");

            new PlayVideoCommand().Execute(song);

            Assert.True(_main.FiniteStateMaschiene.IsInState(StateMaschiene.State.VideoPlayer));
            var player = _main.VideoPlayerViewModel;
            // Format is set once the full result is there, and the player's source is that
            // format's URL.
            WaitUntil(() => player.Format != null);
            Assert.False(player.Result.IsShallow);
            Assert.False(player.AbVideoPlayerViewModel.IsStoped);
            Assert.Equal(player.Format.Url, player.AbVideoPlayerViewModel.Source);
        }

        [Fact]
        public void TheMachineAcceptsEachStatesEventsInBothFamilies()
        {
            // A new machine starts in registration, where neither a song search nor closing is
            // allowed.
            var machine = new StateMaschiene();
            Assert.True(machine.IsInState(BaseState.Registration));
            Assert.False(machine.CanFireEvent(StateMaschiene.Event.SearchSong));
            Assert.False(machine.CanFireEvent(BaseEvent.Close));

            // ExecuteApplication leads into Overview, which lies inside Search, so both states
            // hold at once and every StateMaschiene event may fire.
            machine.FireEvent(BaseEvent.ExecuteApplication, null);
            Assert.True(machine.IsInState(StateMaschiene.State.Overview) && machine.IsInState(BaseState.Search));
            Assert.False(machine.CanFireEvent(BaseEvent.ExecuteApplication));
            foreach (StateMaschiene.Event fireEvent in Enum.GetValues(typeof(StateMaschiene.Event)))
            {
                Assert.True(machine.CanFireEvent(fireEvent));
            }

            // Opening the player leaves Overview but stays inside Search, and firing
            // ExecuteApplication afterwards keeps the player open.
            machine.FireEvent(StateMaschiene.Event.OpenVideoPlayer, null);
            Assert.True(machine.IsInState(StateMaschiene.State.VideoPlayer) && machine.IsInState(BaseState.Search));
            Assert.False(machine.IsInState(StateMaschiene.State.Overview));
            machine.FireEvent(BaseEvent.ExecuteApplication, null);
            Assert.True(machine.IsInState(StateMaschiene.State.VideoPlayer));

            // CloseCommand acts on the machine held by MainViewModel, so this machine is put there
            // first; Closed lies outside Search.
            _main.FiniteStateMaschiene = machine;
            new CloseCommand().Execute(null);
            Assert.True(machine.IsInState(BaseState.Closed));
            Assert.False(machine.IsInState(BaseState.Search));
        }

        [Fact]
        public void FromTheDownloadsAndThePlayerTheNavigationAndATypedSearchOpenTheSongs()
        {
            // From the downloads view a typed search still opens the songs and becomes the last
            // song search.
            Fire(StateMaschiene.Event.OpenDownloads);
            new SearchCommand().Execute(VideoSiteFixture.Query);
            Assert.True(_main.FiniteStateMaschiene.IsInState(StateMaschiene.State.Song));
            Assert.Equal(VideoSiteFixture.Query, _main.LastSongSearch.SearchString);

            Fire(StateMaschiene.Event.OpenVideoPlayer);
            Fire(StateMaschiene.Event.SearchSong);
            Assert.True(_main.FiniteStateMaschiene.IsInState(StateMaschiene.State.Song));
        }

        [Fact]
        public void AnAddedErrorIsKeptAndShown()
        {
            // The added error becomes the last in the list and turns IsError on.
            var error = new ErrorValueObject(ErrorValuePriority.High, ErrorValueReason.NotEnoughSpace);

            _main.ErrorModel.AddError(error);

            Assert.True(_main.ErrorModel.IsError);
            Assert.Same(error, _main.ErrorModel.Errors.Last());
        }

        /// <summary>An executable that writes the arguments of each start, one a line, into a file of its own.</summary>
        private static string FakeProgram(string path)
        {
            // The script writes its arguments one per line to a file named after itself and its
            // process id, then renames it to ".args", so each start leaves one complete file.
            File.WriteAllText(path, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"$0.$$.tmp\"\nmv \"$0.$$.tmp\" \"$0.$$.args\"\n");
            // Running chmod needs a Unix-like system.
            Media.Run("chmod", $"+x \"{path}\"");
            return path;
        }

        /// <summary>The arguments of each start of the fake program so far.</summary>
        private static string[] Starts(string program)
        {
            // Each start's arguments are joined with "|" and the starts are sorted, so the order
            // in which launches finish does not matter.
            return Directory.GetFiles(Path.GetDirectoryName(program), Path.GetFileName(program) + ".*.args")
                .Select(file => string.Join("|", File.ReadAllLines(file))).OrderBy(start => start).ToArray();
        }

        private static void Remove(string program)
        {
            File.Delete(program);
            // All ".args" files of the program are deleted with it, so counts start again from
            // zero.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(program), Path.GetFileName(program) + ".*.args"))
                File.Delete(file);
        }

        [Fact]
        public async System.Threading.Tasks.Task TheTranslatorOpensTheSelectedLanguageFileElseTheFolder()
        {
            var command = new OpenAbTranslatorCommand();
            string translator = ApplicationHelper.GetTranslatorPath();
            // With the translator program missing, the command cannot execute.
            Remove(translator);
            Assert.False(command.CanExecute(null));
            FakeProgram(translator);
            await LanguageHelper.Instance.Init("English");
            string file = LanguageHelper.Instance.SelectedLanguage.FilePath;
            try
            {
                Assert.True(command.CanExecute(null));
                command.Execute(null);
                WaitUntil(() => Starts(translator).Length == 1);
                // With no file path on the selected language, the second start gets the language
                // folder instead.
                LanguageHelper.Instance.SelectedLanguage.FilePath = string.Empty;
                command.Execute(null);

                WaitUntil(() => Starts(translator).Length == 2);
                Assert.Equal(new[] { file, LanguageHelper.LanguageFolder }.OrderBy(start => start), Starts(translator));
            }
            finally
            {
                // LanguageHelper.Instance is shared, so the file path is put back for other tests.
                LanguageHelper.Instance.SelectedLanguage.FilePath = file;
                Remove(translator);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task ThePlayerGetsTheLanguageTheItemsFilesAndBothFolders()
        {
            await LanguageHelper.Instance.Init("English");
            _main.AppInformation.DebugMode = true;
            // The command is expected to start a program by this name in the working directory.
            string player = FakeProgram(Path.Combine(Environment.CurrentDirectory, "GalteDex2.exe"));
            string song = Media.Clip(Path.Combine(Media.NewTempFolder(), "a song.m4a"), video: false);
            // One file exists and one does not; the expected arguments contain only the existing
            // one.
            var item = new DownloadItemValueObject { FinalFiles = { song, "/missing/file.mp4" } };
            try
            {
                new OpenGalteDexCommand().Execute(item);

                string music = _main.Settings.MusicDownloadFolder, videos = _main.Settings.VideoDownloadFolder;
                WaitUntil(() => Starts(player).Length == 1);
                // A second start, with the folders alone, would have been seen by now.
                Thread.Sleep(1000);
                // One start: the language name, each existing file, then the music and video
                // folders.
                Assert.Equal(new[] { $"English|{song}|{music}|{videos}" }, Starts(player));
            }
            finally
            {
                Remove(player);
            }
        }
    }
}
