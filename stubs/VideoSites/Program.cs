// Starts the video-site stand-in by hand: VideoSites.exe <catalogue folder> [port]
using System;

namespace VideoSites
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: VideoSites.exe <catalogue folder> [port]");
                return;
            }
            using (var server = new VideoSiteServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine(server.BaseUrl);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
