/*
 * Shows the maintenance message in a modal box. "Maintenance" is the title when the answer has
 * none.
 */
using System.Windows;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Shows the maintenance notice.</summary>
    public class DefaultMaintenanceModeDetectedHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            MessageBox.Show(response.Message, response.Title ?? "Maintenance");
        }
    }
}
