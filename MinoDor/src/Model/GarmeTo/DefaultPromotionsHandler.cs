/*
 * Shows the promotion message in a modal box. "Promotion" is the title when the answer has none.
 */
using System.Windows;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Shows the promotion.</summary>
    public class DefaultPromotionsHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            MessageBox.Show(response.Message, response.Title ?? "Promotion");
        }
    }
}
