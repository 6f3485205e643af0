/*
 * Shows the answer's text in a modal box. "Message" is the title when the answer has none.
 */
using System.Windows;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Shows the message.</summary>
    public class DefaultTextMessageHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            MessageBox.Show(response.Message, response.Title ?? "Message");
        }
    }
}
