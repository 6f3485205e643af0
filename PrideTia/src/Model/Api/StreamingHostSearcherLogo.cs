using System;
using System.Windows.Media.Imaging;

namespace PrideTia.Model.Api
{
    public static class StreamingHostSearcherLogo
    {
        /// <summary>The host's logo, shipped as a resource named after its label.</summary>
        public static BitmapImage GetLogo(this IStreamingHostSearcher searcher)
        {
            return new BitmapImage(new Uri($"pack://application:,,,/PrideTia;component/src/Resources/Logos/{searcher.GetLabel()}.png"));
        }
    }
}
