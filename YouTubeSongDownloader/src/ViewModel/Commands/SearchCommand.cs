/*
 * Runs a search for the text passed as the command parameter and picks the kind of search from the
 * state machine's current state. Song searches replace the single entry in SongSearchModels and
 * run on a background task, album searches dispose and replace the previous album view model,
 * start it and then fire SearchAlbum, and URL searches append to UrlSearchModels. Song search
 * failures become medium-priority internet-connection entries on the shared ErrorModel. In any
 * state not tested here the command does nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AbCommons.Helper;
using PrideTia.ViewModel.ViewModels;
using KKCore.ViewModel.Commands;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using static YouTubeSongDownloader.ViewModel.ViewModels.MainViewModel;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    public class SearchCommand : ICommand
    {
        public void Execute(object parameter)
        {
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            // Null, empty or whitespace-only text ends the command before any model is created;
            // the parameter must be a string for the cast.
            if (string.IsNullOrWhiteSpace((string) parameter))
            {
                return;
            }

            var model = new SearchModel()
            {
                SearchString = (string) parameter
            };

            // From the downloads and the player a search runs as one typed on the overview.
            if (Instance.FiniteStateMaschiene.IsInState(State.Overview)
                || Instance.FiniteStateMaschiene.IsInState(State.Downloads)
                || Instance.FiniteStateMaschiene.IsInState(State.VideoPlayer))
            {
                AnalyseSearchString(model);
            }
            else if (Instance.FiniteStateMaschiene.IsInState(State.Song))
            {
                DoSongSearch(model);
            }
            else if (Instance.FiniteStateMaschiene.IsInState(State.Album))
            {
                var albumModel = new AlbumSearchViewModel()
                {
                    SearchString = (string) parameter
                };

                DoAlbumSearch(albumModel);
            }
            else if (Instance.FiniteStateMaschiene.IsInState(State.Url))
            {
                DoUrlSearch(model);
            }
        }

        private void AnalyseSearchString(SearchModel model)
        {
            // The event is fixed to SearchSong, so the state machine is asked to move to the song
            // search and the switch below runs DoSongSearch.
            Event currentEvent = Event.SearchSong;

            FsmFireEventCommand fireEvent = new FsmFireEventCommand
            {
                Fsm = Instance.FiniteStateMaschiene
            };

            // If the current state does not allow SearchSong, no transition happens but the song
            // search below still runs.
            if (fireEvent.CanExecute(currentEvent))
            {
                fireEvent.Execute(currentEvent);
            }

            switch (currentEvent)
            {
                case Event.SearchAlbum:
                    var albumModel = new AlbumSearchViewModel()
                    {
                        SearchString = model.SearchString
                    };

                    DoAlbumSearch(albumModel);
                    break;
                case Event.SearchSong:
                    DoSongSearch(model);
                    break;
                case Event.SearchUrl:
                    DoUrlSearch(model);
                    break;
            }
        }

        private void DoSongSearch(SearchModel model)
        {
            // Clearing first keeps only the model for the newest text in the list.
            if (Instance.SongSearchModels.Count > 0)
            {
                Instance.SongSearchModels.Clear();
            }

            Instance.SongSearchModels.Add(model);

            // SearchSong only schedules work, so this catch sees failures in starting the task;
            // errors raised by the search itself are caught inside the task.
            try
            {
                SearchSong(model);
            }
            catch (Exception)
            {
                Instance.ErrorModel.AddError(new ErrorValueObject(
                    ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
            }
        }

        private void SearchSong(SearchModel model)
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // Awaiting inside the task lets the catch below receive exceptions thrown by
                    // the asynchronous search.
                    await model.StartSongSearch();
                }
                catch (Exception)
                {
                    Instance.ErrorModel.AddError(new ErrorValueObject
                        (ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
                }
            });
        }

        private void DoAlbumSearch(AlbumSearchViewModel model)
        {
            // The previous album view model is disposed before the list is cleared, so only the
            // new model remains afterwards.
            if (Instance.AlbumSearchModels.Count > 0)
            {
                Instance.AlbumSearchModels[0].Dispose();
                Instance.AlbumSearchModels.Clear();
            }

            Instance.AlbumSearchModels.Add(model);
            // The search is started before SearchAlbum is fired, so the album state opens with its
            // search already started.
            model.StartSearchCommand.Execute(null);

            FsmFireEventCommand fireEvent = new FsmFireEventCommand
            {
                Fsm = Instance.FiniteStateMaschiene
            };

            if (fireEvent.CanExecute(Event.SearchAlbum))
            {
                fireEvent.Execute(Event.SearchAlbum);
            }
        }

        private void DoUrlSearch(SearchModel model)
        {
            // URL searches are appended without clearing, so earlier URL search models stay in the
            // list, and SearchSong is called with no error handling here.
            Instance.UrlSearchModels.Add(model);
            model.SearchSong();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
