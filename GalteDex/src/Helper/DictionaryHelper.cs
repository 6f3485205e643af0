/*
 * Turns a command-line argument array into a key/value dictionary in one pass. Args without '='
 * become keys with a null value, and key=value args are split at the first '='. A value that opens
 * with a quote but does not close it starts a spanning value: later args are joined to it with
 * spaces until one ends with a quote, and then the joined value is stored without its outer
 * quotes. A later occurrence of a key replaces the earlier one.
 */
using System.Collections.Generic;

namespace GalteDex.Helper
{
    public class DictionaryHelper
    {
        /// <summary>
        /// Keys whose lowercase form appears in possibleCommandLineArgKeys are stored lowercased,
        /// and all other keys keep their case. Flag keys are never lowercased. Example: the args
        /// Path="C:\My, Dir" and -v give path = C:\My Dir (when "path" is listed) and -v with a
        /// null value.
        /// </summary>
        public static Dictionary<string, string> CommandLineArgsToDictionary(string[] args, List<string> possibleCommandLineArgKeys)
        {
            Dictionary<string, string> commandLineArgsAsDictionary = new Dictionary<string, string>();
            // Non-empty only while a quoted value is open, and its emptiness decides which branch
            // each arg takes.
            string spanningCliParameterValue = string.Empty;
            string spanningCliParameterKey = string.Empty;
            foreach (string s in args)
            {
                // Null and empty args are skipped.
                if (!string.IsNullOrEmpty(s))
                {
                    // Args without '=' are flags, unless a quoted value is open: then they are
                    // added to it.
                    if (!s.Contains("=") && string.IsNullOrEmpty(spanningCliParameterValue))
                    {
                        // Removing and then adding lets a repeated arg overwrite the earlier entry
                        // instead of throwing on a duplicate key.
                        if (commandLineArgsAsDictionary.ContainsKey(s))
                            commandLineArgsAsDictionary.Remove(s);

                        commandLineArgsAsDictionary.Add(s, null);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(spanningCliParameterValue))
                        {
                            // Only the first '=' splits, so "a=b=c" gives key "a" and value
                            // "b=c".
                            string[] splittedCliArg = s.Split(new[] { '=' }, 2);
                            string cliParameterKey = splittedCliArg[0];
                            string cliParameterValue = splittedCliArg[1];
                            // A value like "a opens a span, while a value like "a" or an unquoted
                            // value is complete. A lone " both starts and ends with a quote, so it
                            // counts as complete and trims to an empty value.
                            if (cliParameterValue.StartsWith("\"") && !cliParameterValue.EndsWith("\""))
                            {
                                spanningCliParameterValue = cliParameterValue;
                                if (possibleCommandLineArgKeys.Contains(cliParameterKey.ToLower()))
                                    cliParameterKey = cliParameterKey.ToLower();
                                spanningCliParameterKey = cliParameterKey;
                                continue;
                            }
                            else
                            {
                                // Quotes around the key are trimmed before the case check here, so
                                // "Key"=x can still match a listed key.
                                cliParameterKey = cliParameterKey.Trim('"');
                                if (possibleCommandLineArgKeys.Contains(cliParameterKey.ToLower()))
                                    cliParameterKey = cliParameterKey.ToLower();
                                cliParameterValue = cliParameterValue.Trim('"');
                                if (commandLineArgsAsDictionary.ContainsKey(cliParameterKey))
                                    commandLineArgsAsDictionary.Remove(cliParameterKey);
                                commandLineArgsAsDictionary.Add(cliParameterKey, cliParameterValue);
                                continue;
                            }
                        }
                        else
                        {
                            // The closing arg is joined to the open value, the key's quotes are
                            // trimmed and the outer quotes are stripped from the joined value.
                            // Both span fields are then cleared so the next arg is parsed fresh.
                            if (s.EndsWith("\""))
                            {
                                string cliParameterValueMergedSpanning = $"{spanningCliParameterValue} {s}";
                                string cliParameterKeyFinal = spanningCliParameterKey.Trim('"');
                                if (commandLineArgsAsDictionary.ContainsKey(cliParameterKeyFinal))
                                    commandLineArgsAsDictionary.Remove(cliParameterKeyFinal);
                                commandLineArgsAsDictionary.Add(cliParameterKeyFinal, cliParameterValueMergedSpanning.Trim('"'));
                                spanningCliParameterKey = string.Empty;
                                spanningCliParameterValue = string.Empty;
                            }
                            else
                                spanningCliParameterValue = $"{spanningCliParameterValue} {s}";
                        }
                    }
                }
            }
            // A span that is still open when the args run out is not added.
            return commandLineArgsAsDictionary;
        }
    }
}
