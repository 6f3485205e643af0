/*
 * Loads the main window's markup.
 */
using System.Windows;

namespace GalteDex2.View.Windows
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
