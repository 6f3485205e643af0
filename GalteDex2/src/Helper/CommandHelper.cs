/*
 * Static readonly fields give each command one instance for the whole program, so views and
 * startup code read these fields instead of creating their own.
 */
using MinoDor.ViewModel.Commands;
using GalteDex2.ViewModel.Commands;

namespace GalteDex2.Helper {
    /// <summary>
    /// Shared command instances, created once per application domain.
    /// </summary>
    public static class CommandHelper {
        public static readonly CloseApplicationCommand CloseApplication = new CloseApplicationCommand();
        /// <summary>
        /// App startup passes this instance to RegisterSingleInstance.
        /// </summary>
        public static readonly ShowApplicationCommand ShowApplication = new ShowApplicationCommand();
        public static readonly MinimizeApplicationCommand MinimizeApplication = new MinimizeApplicationCommand();
        public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();
    }
}
