/*
 * Turns command-line arguments into a key/value dictionary. A bare word becomes a key with a null
 * value, and key=value splits at the first '='. A value that opens with a quote but does not close
 * it collects the following arguments, joined by single spaces, until one ends with a quote. Keys
 * whose lowercase form is in possibleCommandLineArgKeys are stored lowercase and other keys keep
 * their case. A repeated key keeps its last value.
 */
using System.Collections.Generic;

namespace GalteDex2.Helper {
    public class DictionaryHelper {
        public static Dictionary<string, string> CommandLineArgsToDictionary(string[] args, List<string> possibleCommandLineArgKeys) {
            Dictionary<string, string> argumentDictionary = new Dictionary<string, string>();

            string valueMultiWordValue = string.Empty;
            string keyMultiWordValue = string.Empty;
            foreach (string arg in args) {
                if (!string.IsNullOrEmpty(arg)) {
                    if (!arg.Contains("=") && string.IsNullOrEmpty(valueMultiWordValue)) {
                        if (argumentDictionary.ContainsKey(arg)) {
                            argumentDictionary.Remove(arg);
                        }
                        argumentDictionary.Add(arg, null);
                    }
                    else {
                        if (string.IsNullOrEmpty(valueMultiWordValue)) {
                            string[] parts = arg.Split(new[] { '=' }, 2);
                            string key = parts[0];
                            string value = parts[1];

                            // For the args path="My and Song", the pending value becomes "My. The
                            // closing argument then gives "My Song", which is trimmed to My Song
                            // under key path.
                            if (value.StartsWith("\"") && !value.EndsWith("\"")) {
                                valueMultiWordValue = value;
                                if (possibleCommandLineArgKeys.Contains(key.ToLower()))
                                    key = key.ToLower();
                                keyMultiWordValue = key;
                                continue;
                            }

                            key = key.Trim('\"');

                            if (possibleCommandLineArgKeys.Contains(key.ToLower()))
                                key = key.ToLower();
                            value = value.Trim('\"');

                            if (argumentDictionary.ContainsKey(key)) {
                                argumentDictionary.Remove(key);
                            }
                            argumentDictionary.Add(key, value);
                        }
                        else if (arg.EndsWith("\"")) {
                            string value = string.Format("{0} {1}", valueMultiWordValue, arg);
                            string key = keyMultiWordValue.Trim('\"');

                            if (argumentDictionary.ContainsKey(key)) {
                                argumentDictionary.Remove(key);
                            }
                            argumentDictionary.Add(key, value.Trim('\"'));

                            keyMultiWordValue = string.Empty;
                            valueMultiWordValue = string.Empty;
                        }
                        else {
                            // While a value is pending, any argument not ending in a quote is
                            // appended, even one containing '='. If the args run out first, the
                            // pending pair is never added.
                            valueMultiWordValue = string.Format("{0} {1}", valueMultiWordValue, arg);
                        }
                    }
                }
            }
            return argumentDictionary;
        }
    }
}
