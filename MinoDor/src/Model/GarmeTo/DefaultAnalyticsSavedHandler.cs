/*
 * Logs the analytics-saved answer's message at info level.
 */
using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultAnalyticsSavedHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            Log.Info("Analytics saved: " + response.Message);
        }
    }
}
