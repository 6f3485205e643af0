using MinoDor.ViewModel.Commands;
using GalteDex2.ViewModel.Commands;

namespace GalteDex2.Helper {
    /// <summary>
    /// Shared command instances, created once per application domain.
    /// </summary>
    public static class CommandHelper {
        /// <summary>
        /// Full names are used because both command namespaces are imported.
        /// </summary>
        public static readonly GalteDex2.ViewModel.Commands.CloseApplicationCommand CloseApplication = new GalteDex2.ViewModel.Commands.CloseApplicationCommand();
        public static readonly MinoDor.ViewModel.Commands.ShowApplicationCommand ShowApplication = new MinoDor.ViewModel.Commands.ShowApplicationCommand();
        public static readonly GalteDex2.ViewModel.Commands.MinimizeApplicationCommand MinimzeApplication = new GalteDex2.ViewModel.Commands.MinimizeApplicationCommand();
        public static readonly GalteDex2.ViewModel.Commands.ToggleApplicationSizeCommand ToggleApplication = new GalteDex2.ViewModel.Commands.ToggleApplicationSizeCommand();
    }
}
