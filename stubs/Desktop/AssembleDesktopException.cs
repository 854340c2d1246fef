// Stand-in for the maker's shared desktop library (Assemble.Desktop.Common), written from ClassEditor's callers.
using System;

namespace Assemble.Desktop.Common
{
    public class AssembleDesktopException : Exception
    {
        public AssembleDesktopException(string message) : base(message)
        {
        }
    }
}
