/*
 * Holds one shared instance of each window command (close, show, minimize, toggle size), created
 * once as static readonly fields so every reference to a field gets the same object.
 */
using GalteDex2.ViewModel.Commands;
using MinoDor.ViewModel.Commands;

namespace GalteDex.Helper
{
    public static class CommandHelper
    {
        public static readonly CloseApplicationCommand CloseApplication = new CloseApplicationCommand();
        public static readonly ShowApplicationCommand ShowApplication = new ShowApplicationCommand();
        public static readonly MinimizeApplicationCommand MinimizeApplication = new MinimizeApplicationCommand();
        public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();
    }
}
