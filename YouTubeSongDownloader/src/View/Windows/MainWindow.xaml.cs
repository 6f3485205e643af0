using System.Windows;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Windows
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>A song's thumbnail is fetched once its row shows.</summary>
        private void LoadThumbnail(object sender, RoutedEventArgs e)
        {
            DownloadModel.LoadImage(((SongValueObject)((FrameworkElement)sender).DataContext).Thumbnail);
        }
    }
}
