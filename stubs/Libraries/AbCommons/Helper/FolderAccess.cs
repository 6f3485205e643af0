// Stand-in for AbCommons.Helper.FolderAccess (the maker's library, not available): Windows
// Defender's controlled folder access, read and changed through PowerShell. Where there is no
// PowerShell, or the protection is not on (0 off, 2 audit only, 1 on), every program is allowed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace AbCommons.Helper
{
    public static class FolderAccess
    {
        public static bool IsAllowedToAccessControlledFolder(List<string> programs)
        {
            if (PowerShell("(Get-MpPreference).EnableControlledFolderAccess")?.Trim() != "1")
                return true;
            string allowed = PowerShell("(Get-MpPreference).ControlledFolderAccessAllowedApplications");
            return allowed == null || programs.All(program => allowed.IndexOf(program, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>Adds the programs to the allowed ones when askUser agrees; true when they were added.</summary>
        public static bool AllowToAccessControlledFolder(List<string> programs, Func<bool> askUser)
        {
            if (!askUser())
                return false;
            foreach (string program in programs)
            {
                PowerShell($"Add-MpPreference -ControlledFolderAccessAllowedApplications '{program.Replace("'", "''")}'");
            }
            return IsAllowedToAccessControlledFolder(programs);
        }

        private static string PowerShell(string command)
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo("powershell", $"-NoProfile -NonInteractive -Command \"{command}\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                }))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (Win32Exception)
            {
                return null;
            }
        }
    }
}
