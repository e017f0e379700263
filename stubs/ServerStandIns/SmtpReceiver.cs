// Stand-in of the feedback mail server (not a mail server): a small SMTP receiver for this machine that
// takes the message the program's SendFeedbackCommand sends and stores it as <folder>/<number>.eml.
// The program sends with EnableSsl, so the receiver offers STARTTLS with a self-signed certificate made at
// start (or taken from a .pfx file given as the third argument, e.g. under Mono, which cannot make one) and
// written to <folder>/standin.cer (trust it on the machine that sends). It accepts any sender,
// recipient and login; it relays nothing.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ServerStandIns
{
    public sealed class SmtpReceiver : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string folder;
        private readonly X509Certificate2 certificate;
        private int lastNumber;

        public SmtpReceiver(int port, string folder, string pfxFile = null)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            lastNumber = Directory.GetFiles(folder, "*.eml").Length;
            if (pfxFile != null)
                certificate = new X509Certificate2(pfxFile, (string)null, X509KeyStorageFlags.Exportable);
            else
                certificate = MakeCertificate();
            File.WriteAllBytes(Path.Combine(folder, "standin.cer"), certificate.Export(X509ContentType.Cert));
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(AcceptLoop);
        }

        private static X509Certificate2 MakeCertificate()
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                    return new X509Certificate2(made.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.Exportable);
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var secured = false;
                writer.WriteLine("220 localhost SMTP stand-in");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    switch (verb)
                    {
                        case "EHLO":
                            writer.WriteLine(secured ? "250-localhost" : "250-localhost\r\n250-STARTTLS");
                            writer.WriteLine("250 AUTH LOGIN PLAIN");
                            break;
                        case "HELO":
                            writer.WriteLine("250 localhost");
                            break;
                        case "STARTTLS":
                            writer.WriteLine("220 ready to start TLS");
                            var ssl = new SslStream(stream);
                            ssl.AuthenticateAsServer(certificate);
                            stream = ssl;
                            reader = new StreamReader(stream, Encoding.ASCII);
                            writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                            secured = true;
                            break;
                        // Any AUTH is answered 235 without checking the name or password, where an
                        // SMTP server verifies them; the replies to the LOGIN prompts are read and
                        // dropped.
                        case "AUTH":
                            if (line.ToUpperInvariant().StartsWith("AUTH LOGIN") && line.Split(' ').Length == 2)
                            {
                                writer.WriteLine("334 VXNlcm5hbWU6");
                                reader.ReadLine();
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                            }
                            else if (line.ToUpperInvariant().StartsWith("AUTH LOGIN"))
                            {
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                            }
                            writer.WriteLine("235 accepted");
                            break;
                        // DATA is taken even when no MAIL or RCPT came before it, where an SMTP
                        // server answers 503 to that order of commands.
                        case "DATA":
                            writer.WriteLine("354 end with <CRLF>.<CRLF>");
                            var message = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                message.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                            var number = Interlocked.Increment(ref lastNumber);
                            File.WriteAllText(Path.Combine(folder, number + ".eml"), message.ToString());
                            writer.WriteLine("250 stored as " + number);
                            break;
                        case "QUIT":
                            writer.WriteLine("221 bye");
                            return;
                        // MAIL, RCPT and any verb not named above get 250 here, so every sender
                        // and recipient pass; an SMTP server answers 500 to a command it does not
                        // know.
                        default:
                            writer.WriteLine("250 ok");
                            break;
                    }
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            certificate.Dispose();
        }
    }
}
