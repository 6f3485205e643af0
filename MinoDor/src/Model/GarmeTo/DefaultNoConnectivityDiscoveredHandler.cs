using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Without a connection the application goes on as it is; the fact is logged.</summary>
    public class DefaultNoConnectivityDiscoveredHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            Log.Info("No connectivity: " + response.Message);
        }
    }
}
