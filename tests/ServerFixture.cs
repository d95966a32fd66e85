using System;
using System.IO;
using System.Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stand-in update server on 127.0.0.1:54357, serving a folder with the versions 1002 and
    /// 1003 of the component QDS. Version 1003 lists a file outside the program's folder.
    /// </summary>
    public class ServerFixture
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "update-share-" + Guid.NewGuid());

        public ServerFixture()
        {
            Write("Update/1002/FILES_INFO.ini", "[OTHER]\r\nother_1002.txt\r\n[QDS]\r\nqds_1002.txt\r\n");
            Write("Update/1002/qds_1002.txt", "version 1002");
            Write("Update/1002/other_1002.txt", "other");
            Write("Update/1003/FILES_INFO.ini", "[QDS]\r\nqds_1003.txt\r\n../outside_1003.txt\r\n");
            Write("Update/1003/qds_1003.txt", "version 1003");
            Write("Update/outside_1003.txt", "outside");
            UpdateServer.Program.Start(Root, IPAddress.Loopback);
        }

        private void Write(string path, string text)
        {
            var fullPath = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllText(fullPath, text);
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
