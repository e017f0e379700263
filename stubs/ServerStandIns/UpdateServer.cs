// Stand-in of the maker's update server (not its code): answers GET <prefix>GalmezoUpdater/Get?command=<name>
// with the file <folder>/<name>.xml (LastPublishedVersion, LastBetaVersion, LastAlphaVersion and their
// ...VersionInfo), in the XML that SettingsPage.ApplicationUpdator parses; 404 when there is no such file.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ServerStandIns
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public UpdateServer(string prefix, string folder)
        {
            this.folder = folder;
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

            var command = context.Request.QueryString["command"] ?? string.Empty;
            var file = Path.Combine(folder, Path.GetFileName(command) + ".xml");
            if (command.Length > 0 && File.Exists(file))
            {
                var body = File.ReadAllBytes(file);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
                var body = Encoding.UTF8.GetBytes("no answer for " + command);
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        public void Dispose() => listener.Close();
    }
}
