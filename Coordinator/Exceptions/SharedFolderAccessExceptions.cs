/*
 * Exception that carries only a message and is raised when Upgrade setup fails.
 */
using System;

namespace Coordinator.Exceptions
{
    public class SharedFolderAccessExceptions : Exception
    {

        public SharedFolderAccessExceptions(string str)
            : base(str)
        {

        }

    }
}
