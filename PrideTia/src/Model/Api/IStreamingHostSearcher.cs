using System.Collections.Generic;
using System.Threading.Tasks;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model.Api
{
    /// <summary>
    /// One video host that StreamParserModel lists: it finds results for a text and tells whether a
    /// link is one of its own.
    /// </summary>
    public interface IStreamingHostSearcher
    {
        Task<List<Result>> Search(string searchString, int maxResults);

        bool IsDirectUrl(string url);

        string GetExtractorName();

        string GetLabel();
    }
}
