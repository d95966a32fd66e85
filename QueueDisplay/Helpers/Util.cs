/*
 * Static helpers that format dates as text for SQL literals and launch an executable with its
 * arguments joined into one string.
 */
using System;
using System.Diagnostics;

namespace QueueDisplay.Helpers
{
    class Util
    {
        public static string ToSQLDatetime(string dateTime, bool dateOnly = false)
        {
            var date = System.DateTime.Parse(dateTime);
            // With dateOnly the time is cut to midnight, so the result always ends in
            // 00:00:00.000.
            return ToSQLDatetime(dateOnly ? date.Date : date);
        }
        public static string ToSQLDatetime(System.DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        public static void StartProcess(string fileExe, string[] argument)
        {
            Process p = new Process();
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = fileExe;
            info.Arguments += String.Join(" ", argument);

            // On OS major version 6 or later the runas verb asks Windows to start the process
            // elevated.
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                info.Verb = "runas";
            }
            p.StartInfo = info;
            p.Start();
        }
    }
}
