// Stand-in for PritaNix's trial screens (the maker's library, not available): plain windows
// telling the days left of the trial.
using System.Windows;
using System.Windows.Controls;
using AlbeLix.Models;

namespace PritaNix.View.TrialScreen
{
    public class TrialScreenParameter
    {
        public int MaxDays { get; set; }
        public int DaysLeft { get; set; }
    }

    public class TrialRunningScreenWindow : Window
    {
        public TrialRunningScreenWindow(AppInformation appInformation, TrialScreenParameter parameter)
        {
            Title = appInformation.AppName;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = $"Trial: {parameter.DaysLeft} of {parameter.MaxDays} days left.", Margin = new Thickness(20) };
        }
    }

    public class TrialOverScreenWindow : Window
    {
        public TrialOverScreenWindow(AppInformation appInformation, TrialScreenParameter parameter)
        {
            Title = appInformation.AppName;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = $"The {parameter.MaxDays}-day trial is over.", Margin = new Thickness(20) };
        }
    }
}
