// Stand-ins, for this machine, of three servers of the program's maker that cannot be had here:
// the update server (UpdateServer.cs), the crash-report server (CrashReportServer.cs) and the feedback
// mail server (SmtpReceiver.cs). They are not the maker's servers: each does only what the program's
// calls need. Point the program's settings (App.config: UpdateServerUrl, CrashReportServerUrl,
// FeedbackSmtpHost, FeedbackSmtpPort) at them.
//
//   ServerStandIns update  <prefix, e.g. http://127.0.0.1:8081/>  <folder of answers>
//   ServerStandIns crash   <prefix, e.g. http://127.0.0.1:8082/>  <folder for reports>
//   ServerStandIns smtp    <port, e.g. 2525>                      <folder for messages> [certificate.pfx]
using System;
using System.Threading;

namespace ServerStandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ServerStandIns update|crash|smtp <prefix or port> <folder>");
                return 1;
            }
            IDisposable server;
            switch (args[0])
            {
                case "update": server = new UpdateServer(args[1], args[2]); break;
                case "crash": server = new CrashReportServer(args[1], args[2]); break;
                case "smtp": server = new SmtpReceiver(int.Parse(args[1]), args[2], args.Length > 3 ? args[3] : null); break;
                default: Console.Error.WriteLine("unknown server: " + args[0]); return 1;
            }
            Console.WriteLine(args[0] + " stand-in listening on " + args[1] + ", folder " + args[2]);
            using (server)
                Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
