/*
 * Process utilities that end processes by name and launch an executable with quoted arguments,
 * requesting elevation on newer Windows.
 */
using System.Diagnostics;
using System.Linq;

namespace Coordinator.Helpers
{
    public class ProcessHelper
    {
        public static void Kill(params string[] processes)
        {
            var processeList = Process.GetProcesses();
            foreach (var p in processeList)
            {
                try
                {
                    // Names are compared exactly and without the .exe extension; a process that
                    // cannot be read or killed is skipped.
                    if (processes.Contains(p.ProcessName))
                    {
                        p.Kill();
                    }
                }
                catch
                {
                }
            }
        }

         public static void StartProcess(string fileExe, string[] argument)
        {
            var w_Pass = string.Empty;
            foreach (var w_String in argument)
            {
                // Each argument is quoted, inner quotes are backslash-escaped and null counts as
                // empty, so [a b, null] becomes "a b" "" with a trailing space.
                w_Pass += "\"" + (w_String ?? string.Empty).Replace("\"", "\\\"") + "\" ";
            }

            //***Start Process Upgrade***//
            var w_Process = new Process();
            var w_ProcessStart = new ProcessStartInfo
            {
                FileName = fileExe,
                Arguments = w_Pass
            };
           
            // OS major version 6 and above asks for elevation through the runas verb.
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                w_ProcessStart.Verb = "runas";
            }

            w_Process.StartInfo = w_ProcessStart;
            w_Process.Start();

        }
    }
}
