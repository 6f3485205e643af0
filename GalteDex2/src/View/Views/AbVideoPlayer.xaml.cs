/*
 * Wraps a VLC-backed player element in a user control. The constructor builds a VlcPlayerViewModel
 * around VlcPlayer and binds it as DataContext. It forwards every position event from the view
 * model's provider through its own public MediaPositionProvider, so outside listeners subscribe to
 * ReportMediaTime rather than to the view model. LoadMedia passes a path straight to the view
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using GalteDex2.ViewModel.ViewModels;
using GalteDex2.Helper;

namespace GalteDex2.View.Views
{
    /// <summary>
    /// Interaction logic for AbVideoPlayer.xaml
    /// </summary>
    public partial class AbVideoPlayer : UserControl
    {
        public static readonly DependencyProperty SourcePathProperty = DependencyProperty.Register("SourcePath", typeof(string), typeof(AbVideoPlayer), new PropertyMetadata(""));

        public string SourcePath
        {
            get { return (string)GetValue(SourcePathProperty); }
            set { SetValue(SourcePathProperty, value); }
        }

        private VlcPlayerViewModel playerViewModel;
        /// <summary>
        /// Created in the constructor; subscribers to its event get the positions relayed by
        /// ReportTimeChange.
        /// </summary>
        public MediaPositionProvider ReportMediaTime;

        public AbVideoPlayer()
        {
            InitializeComponent();
            playerViewModel = new VlcPlayerViewModel(VlcPlayer);
            playerViewModel.positionProvider.positionEvent += ReportTimeChange;


            this.DataContext = playerViewModel;
            ReportMediaTime = new MediaPositionProvider();


        }

        /// <summary>
        /// Runs on each position event of the view model's provider and re-raises the same TimeSpan
        /// unchanged.
        /// </summary>
        private void ReportTimeChange(object sender, System.TimeSpan currentPosition)
        {
            ReportMediaTime.OnRaiseUpdateEvent(currentPosition);
        }

        public void LoadMedia(string path)
        {
            playerViewModel.LoadMedia(path);
        }
    }
}
