using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using YouTubeSongDownloader.ViewModel.Commands;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>The search box; every search it starts is announced through searchStarted.</summary>
    public partial class SearchControl : UserControl
    {
        private readonly SearchCommand _searchCommand = new SearchCommand();

        public static event PropertyChangedEventHandler searchStarted;

        public SearchControl()
        {
            InitializeComponent();
        }

        private void Search_OnClick(object sender, RoutedEventArgs e)
        {
            searchStarted?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchText)));
            _searchCommand.Execute(SearchText.Text);
        }
    }
}
