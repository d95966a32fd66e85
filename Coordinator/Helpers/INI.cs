/*
 * Pulls the raw lines of one named section out of INI text.
 */
using System;
using System.Collections.Generic;

namespace Coordinator.Helpers
{
    internal class INI
    {
        /// <summary>
        /// Lines are split on Environment.NewLine and trimmed, and the header must equal [section]
        /// exactly, case included. For "[A]\r\nx.dll\r\n[B]" and section A the result is ["x.dll"],
        /// and a missing section gives an empty array.
        /// </summary>
        public static string[] ReadSection(string iniText, string section)
        {
            var lines = iniText.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            bool isNowSection = false;
            var result = new List<string>();
            foreach (string line in lines)
            {
                var currentLine = line.Trim();
                if (currentLine.StartsWith("[") && currentLine.EndsWith("]"))
                {
                    if (currentLine == "[" + section + "]")
                    {
                        isNowSection = true;
                    }
                    else
                    {
                        if (isNowSection)
                            break;
                    }
                }
                else
                {
                    if (isNowSection)
                    {
                        result.Add(currentLine);
                    }
                }
            }
            return result.ToArray();
        }

    }
}
