// Stand-in for PritaNix's tip screen (the maker's library, not available): a plain window.
using System.Windows;
using System.Windows.Controls;
using AlbeLix.Models;

namespace PritaNix.View.TipScreen
{
    public class TipScreenParameter
    {
        public string Text { get; set; }
    }

    public class TipScreenWindow : Window
    {
        public TipScreenWindow(AppInformation appInformation, TipScreenParameter parameter)
        {
            Title = appInformation.AppName;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = parameter?.Text ?? string.Empty, Margin = new Thickness(20) };
        }
    }
}
