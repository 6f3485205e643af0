// Stand-in for GarmeTo.Models.GarmeToResponseExecution (the vendor API client, not available):
// hands each answer to the handler registered for its event.
using System.Collections.Generic;
using GarmeTo.Helper;
using GarmeTo.Interfaces;

namespace GarmeTo.Models
{
    public class GarmeToResponseExecution
    {
        private readonly Dictionary<ApiEventHandler, IGarmeToEventHandler> _handlers;

        public GarmeToResponseExecution(Dictionary<ApiEventHandler, IGarmeToEventHandler> handlers)
        {
            _handlers = handlers;
        }

        public void Execute(GarmeToResponse response)
        {
            IGarmeToEventHandler handler;
            if (_handlers != null && _handlers.TryGetValue(response.Event, out handler))
            {
                handler.Execute(response);
            }
        }
    }
}
