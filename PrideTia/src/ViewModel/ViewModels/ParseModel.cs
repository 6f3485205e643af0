/*
 * Keeps the stream result currently being worked on and, when a shallow result is assigned, fills
 * it in on a background task through YouTubeDlWrapper. The Result setter starts ParseFullResult.
 * That method checks that the result has a page URL and an extractor matching one of
 * StreamParserModel's supported hosts, then swaps in the result fetched for that URL while
 * IsParsing is true. The fetched result is written back through the Result setter, so its change
 * notification is raised on the background thread.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PrideTia.Model;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.ViewModel.ViewModels
{
    public class ParseModel : INotifyPropertyChanged
    {
        private bool _isParsing;
        private Result _result;
        private readonly YouTubeDlWrapper _youTubeDlWrapper = new YouTubeDlWrapper();

        public ParseModel()
        {
        }

        private void ParseFullResult()
        {
            if (Result == null || string.IsNullOrWhiteSpace(Result.WebpageUrl))
            {
                return;
            }

            // Only results whose extractor is named by one of the supported host searchers are
            // fetched again; any other result stays shallow.
            if (!StreamParserModel.Instance.SupportedHosts.Any(streamingHostSearcher => Equals(Result.Extractor, streamingHostSearcher.GetExtractorName())))
            {
                return;
            }

            try
            {
                IsParsing = true;
                _youTubeDlWrapper.Stop();
                Result = _youTubeDlWrapper.GetResultsForUrl(Result.WebpageUrl, null);
            }
            catch (Exception)
            {
            }
            finally
            {
                // This runs in finally, so a failed fetch, whose exception is discarded, still
                // clears the busy flag.
                IsParsing = false;
            }
        }

        public bool IsParsing
        {
            get { return _isParsing; }
            set
            {
                if (value.Equals(_isParsing))
                {
                    return;
                }

                _isParsing = value;
                OnPropertyChanged("IsParsing");
            }
        }

        public Result Result
        {
            get { return _result; }
            set
            {
                if (Equals(value, _result))
                {
                    return;
                }
                _result = value;
                OnPropertyChanged("Result");

                if (value != null && value.IsShallow)
                {
                    Task.Factory.StartNew(ParseFullResult);
                }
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
