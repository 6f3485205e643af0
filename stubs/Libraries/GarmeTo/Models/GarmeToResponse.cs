// Stand-in for the vendor API client's answer (the maker's library, not available): the event and
// what comes with it.
using GarmeTo.Helper;

namespace GarmeTo.Models
{
    public class GarmeToResponse
    {
        public ApiEventHandler Event { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Url { get; set; }
        public string Version { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }
    }
}
