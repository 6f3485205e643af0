// Stand-in for GarmeTo.Models.GarmeToCall (the vendor's product-info and update service client,
// not available). The service can't be had and commands its clients, so the call reaches no one:
// it logs the request and hands the NoConnectivity event to the handler table.
using System.Linq;
using CytaLin.Interfaces;
using GarmeTo.Helper;

namespace GarmeTo.Models
{
    public class GarmeToCall
    {
        private readonly ICytaLin _logger;
        private readonly bool _disableUpdateCheck;

        public GarmeToCall(ICytaLin logger, bool disableUpdateCheck)
        {
            _logger = logger;
            _disableUpdateCheck = disableUpdateCheck;
        }

        public GarmeToRequestSettings Settings { get; set; }

        public GarmeToResponseExecution ResponseExecution { get; set; }

        public void Call()
        {
            string parameters = Settings?.Parameters == null ? string.Empty
                : string.Join("&", Settings.Parameters.AllKeys.Select(key => key + "=" + Settings.Parameters[key]));
            _logger?.Info($"Product-info request ({parameters}; update check {(_disableUpdateCheck ? "off" : "on")}) not sent: no service");
            ResponseExecution?.Execute(new GarmeToResponse { Event = ApiEventHandler.NoConnectivity, Message = "The product-info service is not reachable." });
        }
    }
}
