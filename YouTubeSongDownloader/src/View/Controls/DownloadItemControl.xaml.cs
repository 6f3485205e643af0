/*
 * Code-behind that only loads the control's XAML layout and holds no logic of its own.
 */
using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for DownloadItemControl.xaml
    /// </summary>
    public partial class DownloadItemControl : UserControl
    {
        public DownloadItemControl()
        {
            InitializeComponent();
        }
    }
}
