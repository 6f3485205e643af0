/*
 * The code-behind of the tag editor. Save writes the TagViewModel's edits and then raises Closed,
 * while Close only raises Closed. If Save throws, Closed is not raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalteDex2.ViewModel.ViewModels;

namespace GalteDex2.View.Views
{
    public partial class TaggingView : UserControl
    {
        public event EventHandler Closed;

        public TaggingView()
        {
            InitializeComponent();
        }

        private void Save_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as TagViewModel)?.Save();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
