using System.Windows;

namespace YouTubeSongDownloader.View.Windows
{
    /// <summary>Shows how to tag downloads; a true result means it need not show again.</summary>
    public partial class TaggingTutorial : Window
    {
        public TaggingTutorial()
        {
            InitializeComponent();
        }

        private void DontShowAgain_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
