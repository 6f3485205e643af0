/*
 * Presents one NavigationValueObject taken from the data context: its LabelReference names a
 * resource that supplies the label text, and its Flash flag triggers a brief highlight. The
 * highlight eases FlashGrid's opacity to 1 over 0.7 with QuadEaseOut, then back to 0 over 0.3 with
 * QuadEaseIn, with the second step chained from the first one's Complete event. Reference wraps
 * the control in a MagicStyleReference and announces changes through PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using Artefact.Animation;
using AbGui.Util;
using JetBrains.Annotations;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for NavigationButton.xaml
    /// </summary>
    public partial class NavigationButton : INotifyPropertyChanged
    {
        private MagicStyleReference _reference;

        #region Constructors
        public NavigationButton()
        {
            InitializeComponent();
            Reference = new MagicStyleReference(UserControl);
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region Properties
        public MagicStyleReference Reference
        {
            get => _reference;

            set
            {
                if (Equals(value, _reference)) return;
                _reference = value;
                OnPropertyChanged();
            }
        }

        public NavigationValueObject NavigationValueObject { get; set; }
        #endregion

        #region Members
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A null data context leaves the current item and its handler in place.
            if (dependencyPropertyChangedEventArgs.NewValue == null)
                return;

            // The handler moves from the previous item to the new one.
            if (NavigationValueObject != null)
                NavigationValueObject.PropertyChanged -= NavigationValueObjectOnPropertyChanged;
            NavigationValueObject = (NavigationValueObject)dependencyPropertyChangedEventArgs.NewValue;
            NavigationValueObject.PropertyChanged += NavigationValueObjectOnPropertyChanged;
      
            // Without a LabelReference the label text is left as it is.
            if (NavigationValueObject.LabelReference == null)
                return;

            // FindResource throws when no resource has that key, so a bad key fails here; its
            // result is not used.
            FindResource(NavigationValueObject.LabelReference);
            // A resource reference, unlike a copied value, keeps the text following the resource
            // if the entry under that key is replaced.
            RunLabel.SetResourceReference(System.Windows.Documents.Run.TextProperty, NavigationValueObject.LabelReference);
        }

        private void NavigationValueObjectOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != nameof(NavigationValueObject.Flash))
                return;

            // Only a change to true flashes; each such notification starts a new ease.
            if (!NavigationValueObject.Flash)
                return;

            ArtefactAnimator.AddEase(FlashGrid, OpacityProperty, 1, 0.7, AnimationTransitions.QuadEaseOut).Complete += OnComplete;
        }

        private void OnComplete(EaseObject easeObject, double percent)
        {
            // Unhooked first so this handler fires once per flash; the fade-out itself has no
            // Complete handler.
            easeObject.Complete -= OnComplete;
            ArtefactAnimator.AddEase(FlashGrid, OpacityProperty, 0, 0.3, AnimationTransitions.QuadEaseIn);
        }

        #endregion

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
