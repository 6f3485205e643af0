/*
 * Creates a catalogue of one-second ffmpeg clips in a temp folder, serves it with VideoSiteServer
 * and points the app's hosts and youtube-dl at that server. The file names give titles, and
 * ".video" and ".audio" parts split one title into separate tracks. The catalogue is built once
 * per test collection through VideoSiteCollection.
 */
using System;
using System.IO;
using AlbeLix.Helper;
using PrideTia.Model;
using VideoSites;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// Makes a catalogue with ffmpeg, starts the video-site stand-in over it and points the public
    /// hosts and youtube-dl at it; stops it at the end.
    /// </summary>
    public class VideoSiteFixture : IDisposable
    {
        /// <summary>
        /// Most catalogue titles contain this word, so one search returns several entries.
        /// </summary>
        public const string Query = "video";
        public const string Playlist = "Road Trip";

        public VideoSiteFixture()
        {
            Folder = Media.NewTempFolder();
            Media.Clip(Path.Combine(Folder, "Alpha Band - Sunny Video.mp4"));
            Media.Clip(Path.Combine(Folder, "Alpha Band - Rainy Video.mp4"));
            Media.Clip(Path.Combine(Folder, "Beta Crew - Video Day.mp4"));
            // The silent 320x240 video and the soundless m4a form one title with separate tracks
            // and no combined format.
            Media.Clip(Path.Combine(Folder, "Beta Crew - Night Video.video.mp4"), 320, 240, audio: false);
            Media.Clip(Path.Combine(Folder, "Beta Crew - Night Video.audio.m4a"), video: false);
            // Two sizes plus separate audio give one title with 240 and 480 formats to choose
            // from.
            Media.Clip(Path.Combine(Folder, "Delta - Sizes Video.240p.mp4"), 320, 240);
            Media.Clip(Path.Combine(Folder, "Delta - Sizes Video.480p.mp4"), 640, 480);
            Media.Clip(Path.Combine(Folder, "Delta - Sizes Video.audio.m4a"), video: false);
            Media.Clip(Path.Combine(Folder, "Echo - Radio.mp3"), video: false);
            // A .webm name makes Clip use libvpx instead of libx264.
            Media.Clip(Path.Combine(Folder, "Foxtrot - Web Clip.video.webm"), audio: false);
            Media.Clip(Path.Combine(Folder, "Foxtrot - Web Clip.audio.m4a"), video: false);
            // This title matches the query, and searches are expected to drop it.
            Media.Clip(Path.Combine(Folder, "[Deleted video].mp4"));
            // The playlist is a subfolder named after Playlist holding its items.
            Directory.CreateDirectory(Path.Combine(Folder, Playlist));
            Media.Clip(Path.Combine(Folder, Playlist, "Gamma - Road One.mp4"));
            Media.Clip(Path.Combine(Folder, Playlist, "Gamma - Road Two.mp4"));

            Server = new VideoSiteServer(Folder);
            // The environment variable named by InternetHelper.StandInVariable carries the
            // server's base URL; Dispose clears it.
            Environment.SetEnvironmentVariable(InternetHelper.StandInVariable, Server.BaseUrl);
            // Tests that change ProgramPath put this value back afterwards.
            YouTubeDlWrapper.ProgramPath = "yt-dlp";
        }

        public string Folder { get; }

        public VideoSiteServer Server { get; }

        /// <summary>
        /// The watch URL uses the id the catalogue gives the title, so it points at that entry on
        /// the local server.
        /// </summary>
        public static string WatchUrl(string name) => "https://www.youtube.com/watch?v=" + Catalogue.IdOf(name);

        public void Dispose()
        {
            // Only the server and the variable are reset; the media folder stays on disk.
            Server.Dispose();
            Environment.SetEnvironmentVariable(InternetHelper.StandInVariable, null);
        }
    }

    /// <summary>
    /// Test classes marked with this collection name share the single VideoSiteFixture.
    /// </summary>
    [CollectionDefinition(Name)]
    public class VideoSiteCollection : ICollectionFixture<VideoSiteFixture>
    {
        public const string Name = "Video sites";
    }
}
