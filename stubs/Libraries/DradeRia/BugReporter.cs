// Stand-in for DradeRia.BugReporter (the maker's bug-report library, not available). The report
// is built from the exception, the buffered log lines, the user and the language, then written to
// the log and a file and shown; nothing is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AlbeLix.Helper;
using AlbeLix.Models;
using CytaLin.Interfaces;

namespace DradeRia
{
    public class BugReport
    {
        public AppInformation AppInformation { get; set; }
        public string Text { get; set; }
    }

    public static class BugReporter
    {
        public static bool ExitAfterBugReport { get; set; }

        public static BugReport CreateBugReport(AppInformation appInformation, Exception exception, List<string> logItems, string email, string installationId, string userId, string languageName)
        {
            var text = new StringBuilder()
                .AppendLine($"Application: {appInformation?.AppName} {appInformation?.Version} (build {appInformation?.BuildNumber})")
                .AppendLine($"Date: {DateTime.Now:O}")
                .AppendLine($"User: {userId} {email}, installation {installationId}, language {languageName}")
                .AppendLine($"OS: {Environment.OSVersion.VersionString}")
                .AppendLine()
                .AppendLine(exception?.ToString())
                .AppendLine()
                .AppendLine("Log:");
            foreach (string line in logItems ?? new List<string>())
            {
                text.AppendLine(line);
            }
            return new BugReport { AppInformation = appInformation, Text = text.ToString() };
        }

        /// <summary>
        /// Logs the report, writes it to a file in the application's BugReports folder and, when
        /// asked, shows it; the application then exits if ExitAfterBugReport is set.
        /// </summary>
        public static void ShowBugReporterPopup(BugReport report, ICytaLin log, bool writeFile, bool showPopup)
        {
            log?.Error("Bug report" + Environment.NewLine + report.Text);
            string file = null;
            if (writeFile && report.AppInformation != null)
            {
                string folder = Path.Combine(ApplicationHelper.GetApplicationDataPath(report.AppInformation), "BugReports");
                Directory.CreateDirectory(folder);
                file = Path.Combine(folder, $"report-{DateTime.Now:yyyyMMdd-HHmmss}.txt");
                File.WriteAllText(file, report.Text);
            }
            if (showPopup)
            {
                System.Windows.MessageBox.Show(report.Text, file ?? "Bug report");
            }
            if (ExitAfterBugReport)
            {
                Environment.Exit(1);
            }
        }
    }
}
