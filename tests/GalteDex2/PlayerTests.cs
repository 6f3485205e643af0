/*
 * Exercises the GalteDex2 player's media handling: scanning folders and files into media items,
 * rescanning with the background worker, saving tags into a file, the search box's match rule, and
 * turning command lines into dictionaries. Media files are made on the fly with
 * Tests.Support.Media in fresh temporary folders. Asynchronous results are awaited through events
 * with a 30-second limit, so a hung scan fails the test instead of blocking it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GalteDex2.AsyncWorker;
using GalteDex2.Helper;
using GalteDex2.Model;
using GalteDex2.Service;
using GalteDex2.ViewModel.ViewModels;
using Tests.Support;
using Xunit;

namespace Tests.GalteDex2
{
    public class PlayerTests
    {
        [Fact]
        public void TheLibraryScanGivesOneItemPerMediaFileOfTheExistingFolders()
        {
            string music = Media.NewTempFolder(), videos = Media.NewTempFolder();
            Media.Ffmpeg($"-f lavfi -i sine=duration=2 -metadata title=\"Song A\" -metadata artist=\"Band\" \"{Path.Combine(music, "a.mp3")}\"");
            Media.Clip(Path.Combine(music, "clip.mp4"));
            string audio = Media.Clip(Path.Combine(videos, "b.m4a"), video: false);
            File.WriteAllText(Path.Combine(videos, "notes.txt"), "not media");
            ObservableCollection<MediaItem> loaded = null;
            var done = new ManualResetEventSlim();
            var provider = new MediaProviderHelper();
            provider.OnItemsLoaded += items => { loaded = items; done.Set(); };

            // The input names one folder twice, a single file and a missing folder. The three
            // titles expected below show that the repeated folder is scanned once, the lone file
            // is taken as is, the missing folder is skipped and notes.txt is left out.
            provider.GetMediaItemsAsync(new[] { music, music, audio, Path.Combine(music, "missing") });

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            // Titles come from the title tag where the file has one ("Song A"), otherwise from the
            // file name without extension ("b", "clip").
            Assert.Equal(new[] { "Song A", "b", "clip" }, loaded.Select(item => item.Title).OrderBy(title => title, StringComparer.Ordinal));
            MediaItem song = loaded.Single(item => item.Title == "Song A");
            Assert.IsType<AudioItem>(song);
            Assert.Equal("Band", song.Artist);
            Assert.InRange(song.Duration.TotalSeconds, 1.5, 2.5);
            Assert.Equal(MediaFilterType.Audio_Video, loaded.Single(item => item.Title == "clip").FilterType);
        }

        [Fact]
        public void ARescanSkipsAMissingFolderAndForgetsRemovedFiles()
        {
            string music = Media.NewTempFolder();
            string kept = Media.Clip(Path.Combine(music, "kept.m4a"), video: false);
            string removed = Media.Clip(Path.Combine(music, "removed.m4a"), video: false);
            List<MediaItem> loaded = null;
            // An AutoResetEvent clears itself after each successful wait, so the second WaitOne
            // waits for the second scan rather than passing on the first scan's signal.
            var done = new AutoResetEvent(false);
            // The folder may vanish after the player has checked it, before the scan reads it.
            var worker = new CollectMediaItemsBackgroundworker(new List<string> { Path.Combine(music, "missing"), music }, CytaLin.Logging.Log.Instance)
            {
                ScanFinished = items => { loaded = items; done.Set(); }
            };
            // Execute is not public and is reached by reflection. Each call runs one scan of the
            // worker's folder list and hands the items to ScanFinished.
            MethodInfo execute = typeof(CollectMediaItemsBackgroundworker).GetMethod("Execute", BindingFlags.NonPublic | BindingFlags.Instance);

            execute.Invoke(worker, null);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            // The missing folder, listed first, must not stop the scan of the real folder after
            // it.
            Assert.Equal(2, loaded.Count);

            File.Delete(removed);
            execute.Invoke(worker, null);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            // The same worker scans again after the file is deleted and reports only the kept
            // file, so items from the earlier scan are not carried over.
            Assert.Equal(new[] { kept }, loaded.Select(item => item.Path));
        }

        [Fact]
        public void TaggingSavesTitleAndArtistIntoTheFile()
        {
            string file = Media.Clip(Path.Combine(Media.NewTempFolder(), "song.mp3"), video: false);
            // The cast requires GetMediaInfo to give an AudioItem for an mp3 file; any other type
            // throws here.
            var item = (AudioItem)new MediaInfoProviderService().GetMediaInfo(new FileInfo(file));
            var tags = new TagViewModel(item) { Title = "New Title", Artist = "New Artist" };

            tags.Save();

            // Reopening the file with TagLib shows the tags reached the disk. TagLib's
            // FirstPerformer is the first artist in the file's tag.
            using (var saved = TagLib.File.Create(file))
            {
                Assert.Equal("New Title", saved.Tag.Title);
                Assert.Equal("New Artist", saved.Tag.FirstPerformer);
            }
            // Save also writes the new title back into the MediaItem it was built from.
            Assert.Equal("New Title", item.Title);
        }

        [Fact]
        public void TheSearchBoxFindsTitleOrArtistInAnyCase()
        {
            var item = new MediaItem { Title = "Sunny Day", Artist = "Alpha Band" };

            Assert.True(item.Matches("sunny"));
            Assert.True(item.Matches("BAND"));
            Assert.False(item.Matches("Rain"));
            // An item with no artist set does not match a word found in no other field, and the
            // check does not throw on the unset artist.
            Assert.False(new MediaItem { Title = "Untitled" }.Matches("Band"));
        }

        public static IEnumerable<object[]> Helpers()
        {
            // Both programs' helpers run the same cases, so their parsing must agree.
            yield return new object[] { (Func<string[], List<string>, Dictionary<string, string>>)DictionaryHelper.CommandLineArgsToDictionary };
            yield return new object[] { (Func<string[], List<string>, Dictionary<string, string>>)global::GalteDex.Helper.DictionaryHelper.CommandLineArgsToDictionary };
        }

        [Theory]
        [MemberData(nameof(Helpers))]
        public void CommandLinesBecomeDictionaries(Func<string[], List<string>, Dictionary<string, string>> read)
        {
            var known = new List<string> { "language" };

            // As the downloader starts the player: the language, the item's files, both folders.
            var player = read(new[] { "English", "/music/a b.mp3", "/music", "/videos" }, known);
            // Arguments without '=' become keys, in the order given, each with a null value.
            Assert.Equal(new[] { "English", "/music/a b.mp3", "/music", "/videos" }, player.Keys);
            Assert.All(player.Values, Assert.Null);

            // "Language=Deutsch" is stored under the listed name "language". "Mode" and "mode"
            // stay two keys, so names not in the list keep their case. The quoted title spread
            // over three arguments is joined with single spaces into "My Long Song". Only the
            // first '=' splits, so the link keeps "v=a=b". A quote that never closes drops that
            // option entirely.
            var options = read(new[] { "Language=Deutsch", "Mode=x", "mode=y", "title=\"My", "Long", "Song\"", "link=http://host/watch?v=a=b", "open=\"never closed" }, known);
            Assert.Equal("Deutsch", options["language"]);
            Assert.Equal("x", options["Mode"]);
            Assert.Equal("y", options["mode"]);
            Assert.Equal("My Long Song", options["title"]);
            Assert.Equal("http://host/watch?v=a=b", options["link"]);
            Assert.False(options.ContainsKey("open"));
        }
    }
}
