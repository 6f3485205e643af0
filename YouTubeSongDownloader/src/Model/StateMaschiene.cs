using KKCore.Model;

namespace YouTubeSongDownloader.Model
{
    /// <summary>
    /// The downloader's state machine. It starts in Registration; a successful registration opens
    /// the Overview. All views lie within the framework's Search state, each can be reached from
    /// every other, and Close ends the application (the Closed state).
    /// </summary>
    public class StateMaschiene : FiniteStateMaschiene
    {
        public enum State
        {
            Overview,
            Song,
            Album,
            Url,
            VideoPlayer,
            Downloads
        }

        public enum Event
        {
            SearchSong,
            SearchAlbum,
            SearchUrl,
            OpenVideoPlayer,
            OpenDownloads
        }

        public StateMaschiene() : base(BaseState.Registration)
        {
            AddTransition(BaseState.Registration, BaseEvent.ExecuteApplication, State.Overview);
            foreach (State view in new[] { State.Overview, State.Song, State.Album, State.Url, State.VideoPlayer, State.Downloads })
            {
                AddState(view, BaseState.Search);
            }
            AddTransition(BaseState.Search, Event.SearchSong, State.Song);
            AddTransition(BaseState.Search, Event.SearchAlbum, State.Album);
            AddTransition(BaseState.Search, Event.SearchUrl, State.Url);
            AddTransition(BaseState.Search, Event.OpenVideoPlayer, State.VideoPlayer);
            AddTransition(BaseState.Search, Event.OpenDownloads, State.Downloads);
            AddTransition(BaseState.Search, BaseEvent.Close, BaseState.Closed);
        }
    }
}
