using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace BaseExtentionLibrary
{
    /// <summary>
    /// Application log: one file a day in %ProgramData%\RENVILIX\LOGS
    /// </summary>
    public static class xLog
    {
        private static readonly object sync = new object();

        public static string LogFilePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RENVILIX", "LOGS") + Path.DirectorySeparatorChar;

        public static string LogFileName => $"{DateTime.Now:yyyy-MM-dd}.log";

        /// <summary>
        /// Called in a catch block before rethrow: records that the method of the sender failed
        /// </summary>
        public static void LogMethod(this object sender, [CallerMemberName] string method = null)
        {
            var type = sender as Type ?? sender?.GetType();
            write($"{type?.FullName}.{method}: failed");
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, string message)
        {
            var site = exception?.TargetSite;
            write($"{site?.DeclaringType?.FullName}.{site?.Name}: {message}{Environment.NewLine}{exception}");
        }

        private static void write(string text)
        {
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(LogFilePath);
                    File.AppendAllText(LogFilePath + LogFileName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Thread.CurrentThread.ManagedThreadId}] {text}{Environment.NewLine}");
                }
            }
            catch
            {
                //a log that cannot be written must not replace the exception being handled
            }
        }
    }

    public static class xLogEx
    {
        /// <summary>
        /// The same as <see cref="BaseExtentionLibrary.xLog.LogMethod"/>
        /// </summary>
        public static void xLog(this object sender, [CallerMemberName] string method = null)
        {
            BaseExtentionLibrary.xLog.LogMethod(sender, method);
        }
    }
}
