// Small stand-in for the logging of the DHCP server library (DhcpServer.Core.Logging), written here from its caller
// (the static constructor of NetAdapter), not the maker's code. Since no DHCP server runs, nothing is logged:
// FileLogger.Open opens no file, and Logger only remembers that it was initialized
// (a second Initialize throws InvalidOperationException, which NetAdapter expects).
using System;

namespace DhcpServer.Core.Logging
{
    public enum LoggerLevel
    {
        Info
    }

    public class FileLogger
    {
        public void Open(string folder, string name, string extension)
        {
        }
    }

    public static class Logger
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(FileLogger logger, LoggerLevel level)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("The logger is already initialized.");
            }
            IsInitialized = true;
        }
    }
}
