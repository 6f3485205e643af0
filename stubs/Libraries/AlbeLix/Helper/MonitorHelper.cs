// Stand-in for AlbeLix.Helper.MonitorHelper (the maker's library, not available): the screens and
// where a window fits on them, over Windows Forms' Screen.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace AlbeLix.Helper
{
    public class Monitor
    {
        public bool IsPrimary { get; set; }
        public Rect Bounds { get; set; }
        public Rect WorkingArea { get; set; }
    }

    public static class MonitorHelper
    {
        public static List<Monitor> GetAllMonitors()
        {
            return Screen.AllScreens.Select(screen => new Monitor
            {
                IsPrimary = screen.Primary,
                Bounds = new Rect(screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height),
                WorkingArea = new Rect(screen.WorkingArea.X, screen.WorkingArea.Y, screen.WorkingArea.Width, screen.WorkingArea.Height)
            }).ToList();
        }

        public static Monitor GetMonitorFromPoint(List<Monitor> monitors, double x, double y)
        {
            return monitors.FirstOrDefault(monitor => monitor.Bounds.Contains(x, y));
        }

        /// <summary>The size, shrunk to the working area where larger, centred in it.</summary>
        public static Rect? GetCenteredAppRectInMonitor(Monitor monitor, double width, double height)
        {
            if (monitor == null)
            {
                return null;
            }
            Rect area = monitor.WorkingArea;
            width = System.Math.Min(width, area.Width);
            height = System.Math.Min(height, area.Height);
            return new Rect(area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height);
        }

        public static bool IsRectangleCompletelyInMonitor(Monitor monitor, Rect rectangle)
        {
            return monitor != null && monitor.WorkingArea.Contains(rectangle);
        }
    }
}
