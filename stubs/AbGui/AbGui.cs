// Stand-in for the maker's AbGui library (not available): a panel that shows and hides its
// content, plainly, without sliding; and a reference to a control for its style, which nothing
// here reads.
using System.Windows;
using System.Windows.Controls;

namespace AbGui.Controls.Panels
{
    public class SlideInTabView : ContentControl
    {
        public void ShowContent(FrameworkElement content, double seconds)
        {
            content.Visibility = Visibility.Visible;
        }

        public void HideContent(FrameworkElement content)
        {
            content.Visibility = Visibility.Collapsed;
        }

        public void HideContent(FrameworkElement content, double seconds)
        {
            HideContent(content);
        }
    }
}

namespace AbGui.Util
{
    public class MagicStyleReference
    {
        public MagicStyleReference(UserControl control)
        {
        }
    }
}
