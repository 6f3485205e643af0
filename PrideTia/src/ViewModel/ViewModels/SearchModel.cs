/*
 * Runs a song search across the host searchers listed in StreamParserModel and publishes the
 * grouped results for binding. StartSongSearch first asks each host whether SearchString is a
 * direct URL it handles; if none does, it queries every host for up to 20 results. Each host's
 * results are wrapped in a ResultsValueObject, and titles marking private or deleted videos are
 * removed. Hosts left with no results are dropped before the list replaces Results, while
 * IsSearching is true for the duration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PrideTia.Model.Api;
using PrideTia.ViewModel.ValueObjects;

namespace PrideTia.ViewModel.ViewModels
{
    public class SearchModel : INotifyPropertyChanged
    {
        private string _searchString;
        /// <summary>
        /// This field is static and shared by every SearchModel, and StartSongSearch writes it on
        /// each search.
        /// </summary>
        public static int ShowResultCount = 3;
        private bool _isSearching;
        private List<ResultsValueObject> _results;

        public SearchModel()
        {
            
        }
        
        /// <summary>
        /// Returns true at once, before the search has finished, so callers see completion only
        /// through IsSearching and Results.
        /// </summary>
        public bool SearchSong()
        {
            Task.Factory.StartNew(StartSongSearch);
            return true;
        }

        /// <summary>
        /// Always yields a wrapper tagged with the host, even when the search throws: the exception
        /// is discarded and only the items added before it remain.
        /// </summary>
        private async Task<ResultsValueObject> GetResultsFromStreamingHostSearcher(IStreamingHostSearcher streamingHostSearcher)
        {
            var hostResults = new ResultsValueObject()
            {
                Hoster = streamingHostSearcher
            };

            try
            {
                foreach (var result in await streamingHostSearcher.Search(SearchString, 20))
                {
                    hostResults.Results.Add(result);
                }

            }
            catch (Exception)
            {
            }

            return hostResults;
        }

        public async Task StartSongSearch()
        {
            IsSearching = true;
            var tmpResults = new List<ResultsValueObject>();


            foreach (var streamingHostSearcher in StreamParserModel.Instance.SupportedHosts)
            {
                // Hosts are tried in SupportedHosts order and the loop stops at the first one that
                // claims the string, so at most one host is searched on this path.
                if (streamingHostSearcher.IsDirectUrl(SearchString))
                {
                    tmpResults.Add(await GetResultsFromStreamingHostSearcher(streamingHostSearcher));

                    if (streamingHostSearcher is YouTubePlayListSearcher)
                    {
                        // At this point tmpResults holds only the single entry just added, so this
                        // flags exactly that host's items.
                        foreach (var resultValueObject in tmpResults)
                        {
                            foreach (var result in resultValueObject.Results)
                            {
                                result.isPlayListItem = true;
                            }
                        }
                    }

                    break;
                }
            }


            if (tmpResults.Count == 0)
            {
                foreach (var streamingHostSearcher in StreamParserModel.Instance.SupportedHosts)
                {
                    // Each host is awaited before the next starts, so the total time is the sum of
                    // all host searches.
                    tmpResults.Add(await GetResultsFromStreamingHostSearcher(streamingHostSearcher));
                }
            }


            bool bClean = false;
            bool hasChanges = false;
            // Each pass removes at most one matching title per host and then leaves that host's
            // list, because RemoveAt shifts later items down and j would no longer line up. Passes
            // repeat until one removes nothing; for example, a host with two deleted videos needs
            // two removing passes and then a third, clean one.
            while (!bClean)
            {
                bClean = true;
                for (int i = 0; i < tmpResults.Count; i++)
                {
                    for (int j = 0; j < tmpResults[i].Results.Count; j++)
                    {
                        string sTitle = tmpResults[i].Results[j].Title.ToLower();
                        if (sTitle.Equals("[privates video]") || 
                            sTitle.Equals("[gelöschtes video]")|| 
                            sTitle.Equals("[private video]")|| 
                            sTitle.Equals("[deleted video]"))
                        {
                            tmpResults[i].Results.RemoveAt(j);
                            hasChanges = true;
                            bClean = false;
                            break;
                        }
                    }
                }

                if (!hasChanges)
                {
                    break;
                }
            }


            IsSearching = false;
            var results = tmpResults.Where(p => p != null && p.Results != null && p.Results.Count != 0).ToList();
            if (results.Count == 1)
            {
                ShowResultCount = 6;
            }
            else
            {
                ShowResultCount = 6;
            }

            Results = results;
        }

        public List<ResultsValueObject> Results
        {
            get { return _results; }
            set
            {
                if (Equals(value, _results))
                {
                    return;
                }
                _results = value;
                OnPropertyChanged("Results");
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                if (value.Equals(_isSearching))
                {
                    return;
                }
                _isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                if (value == _searchString)
                {
                    return;
                }
                _searchString = value;
                OnPropertyChanged("SearchString");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
