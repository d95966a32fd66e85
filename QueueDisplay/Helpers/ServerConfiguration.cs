/*
 * Reads, writes and deletes a two-line settings file, relative to the working directory, whose
 * first line is a POS id and second an IP address, in the order WriteServerConfig stores them.
 */
using System;
using System.IO;

namespace QueueDisplay.Helpers
{
    static class ServerConfiguration
    {
        const string FILE = "serverIP.ini";
        public static Tuple<string, string> ReadServerConfig()
        {
            try
            {
                if (File.Exists(FILE))
                {
                    var lines = File.ReadAllLines(FILE);
                    // A missing file, any line count other than exactly two, or any read error all
                    // give null, so callers must treat null as not configured.
                    if (lines.Length == 2)
                    {
                        return Tuple.Create(lines[0], lines[1]);
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        public static void WriteServerConfig(string posID, string ip)
        {
            File.WriteAllLines(FILE, new string[] { posID, ip });
        }
        public static void DeleteServerConfig()
        {
            if (File.Exists(FILE))
                File.Delete(FILE);
        }
    }
}
