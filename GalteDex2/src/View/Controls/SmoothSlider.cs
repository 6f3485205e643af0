/*
 * Extends the WPF slider so that dragging the thumb or holding a mouse button on it blocks
 * value-change notifications, and each block or release is reported through the helper. While the
 * thumb is dragged, the slider's own auto tooltip is rewritten from a fraction of TotalMediaLength
 * into a minutes:seconds time. The tooltip is reached by reflection on the base class's private
 * field and is cached until the drag ends.
 */
using GalteDex2.Helper;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GalteDex2.View.Controls
{
    class SmoothSlider : Slider
    {
        public SmoothSliderHelper sliderHelper;

        public static readonly DependencyProperty TotalMediaLengthProperty = DependencyProperty.Register("TotalMediaLength", typeof(TimeSpan), typeof(SmoothSlider), new PropertyMetadata(TimeSpan.Zero));

        public TimeSpan TotalMediaLength {
            get { return (TimeSpan)GetValue(TotalMediaLengthProperty); }
            set { SetValue(TotalMediaLengthProperty, value); }
        }

        private ToolTip _autoToolTip;
        private string _autoToolTipFormat;

        public string AutoToolTipFormat
        {
            get { return _autoToolTipFormat; }
            set { _autoToolTipFormat = value; }
        }

        private bool _isUpdatePositionBlocked = false;
        public bool IsUpdatePositionBlocked
        {
            get
            {
                return _isUpdatePositionBlocked;
            }
            // Stores the flag first, so the helper receives the new value.
            protected set
            {
                _isUpdatePositionBlocked = value;
                sliderHelper.OnRaiseUpdateEvent(IsUpdatePositionBlocked);
            }
        }

        public SmoothSlider() : base()
        {
            sliderHelper = new SmoothSliderHelper();
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Unblocks before the base handler runs. Clearing the cache makes the next drag look
            // up the tooltip again.
            IsUpdatePositionBlocked = false;
            base.OnThumbDragCompleted(e);
            _autoToolTip = null;
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            IsUpdatePositionBlocked = true;
            base.OnThumbDragStarted(e);
            // Formatting must follow the base call, because the base fills the tooltip with the
            // numeric value that gets parsed here.
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (!IsUpdatePositionBlocked)
            {
                // While blocked, the base handler is skipped, so ValueChanged is not raised even
                // though Value itself still changes.
                base.OnValueChanged(oldValue, newValue);
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            IsUpdatePositionBlocked = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            IsUpdatePositionBlocked = false;
            base.OnMouseUp(e);
        }

        public ToolTip AutoToolTip
        {
			get
			{
			    if (_autoToolTip != null)
				{
					return _autoToolTip;
				}
				else
				{
					// Reads the base Slider's private tooltip field by name. The result is cached
					// in the local field until a drag completes.
					FieldInfo field = typeof(Slider).GetField("_autoToolTip", BindingFlags.Instance | BindingFlags.NonPublic);
					_autoToolTip = field.GetValue(this) as ToolTip;
					return _autoToolTip;
				}
			}
            set
            {
                _autoToolTip = value;
            }
        }

        private void FormatAutoToolTipContent()
        {
            if (!string.IsNullOrEmpty(AutoToolTipFormat))
            {
                // Skipped unless TotalMediaLength has a local value, so the default zero length
                // never turns every position into 00:00.
                if (ReadLocalValue(TotalMediaLengthProperty) != DependencyProperty.UnsetValue)
                {
                    // Treats the shown value as a fraction of the media length. For example,
                    // "0.25" with a length of 240 seconds gives 60 seconds, which is shown as
                    // "01:00".
                    var currentValue = double.Parse(AutoToolTip.Content.ToString()) * TotalMediaLength.TotalSeconds;
                    AutoToolTip.Content = TimeSpan.FromSeconds(currentValue).ToString(@"mm\:ss");
                }
            }
        }
    }
}
