// Stand-in for GarmeTo.Interfaces.IGarmeToEventHandler (the vendor API client, not available):
// what an application does with one kind of answer.
using GarmeTo.Models;

namespace GarmeTo.Interfaces
{
    public interface IGarmeToEventHandler
    {
        void Execute(GarmeToResponse response);
    }
}
