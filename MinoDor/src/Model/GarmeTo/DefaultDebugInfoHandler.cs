/*
 * Logs the answer's event and message at debug level.
 */
using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    public class DefaultDebugInfoHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            Log.Instance.Debug($"{response.Event}: {response.Message}");
        }
    }
}
