// Stand-in of the maker's crash-report server (not its code): takes the POST that ErrorWindow sends
// (a JSON report with the headers CRC and UniqueClientId), stores it as <folder>/<number>.json and answers
// {"Status":"ok","Result":<number>}, the request number the crash window shows.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ServerStandIns
{
    public sealed class CrashReportServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private int lastNumber;

        public CrashReportServer(string prefix, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            lastNumber = Directory.GetFiles(folder, "*.json").Length;
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(ar); }
            catch (Exception) { return; }
            listener.BeginGetContext(OnRequest, null);

            string answer;
            if (context.Request.HttpMethod == "POST")
            {
                var number = Interlocked.Increment(ref lastNumber);
                using (var file = File.Create(Path.Combine(folder, number + ".json")))
                    context.Request.InputStream.CopyTo(file);
                File.WriteAllText(Path.Combine(folder, number + ".headers.txt"),
                    "CRC: " + context.Request.Headers["CRC"] + Environment.NewLine +
                    "UniqueClientId: " + context.Request.Headers["UniqueClientId"] + Environment.NewLine);
                answer = "{\"Status\":\"ok\",\"Result\":" + number + "}";
            }
            else
            {
                context.Response.StatusCode = 405;
                answer = "{\"Status\":\"error\"}";
            }
            var body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();
    }
}
