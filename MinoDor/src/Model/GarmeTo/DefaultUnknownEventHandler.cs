using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>An answer that asks for nothing is only logged.</summary>
    public class DefaultUnknownEventHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            Log.Info($"Product-info answer {response.Event}: {response.Message}");
        }
    }
}
