/*
 * Code-behind for the language settings control; its constructor only loads the markup-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for LanguageSettingsControl.xaml
    /// </summary>
    public partial class LanguageSettingsControl : UserControl
    {
        public LanguageSettingsControl()
        {
            InitializeComponent();
        }
    }
}
