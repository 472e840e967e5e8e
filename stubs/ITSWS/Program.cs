// Stand-in for the claims web service, which can't be had here: a small SOAP 1.1 server on a loopback
// port with one account, answering the five calls that ITSSubmitter's client makes.
//   mono ITSWS.exe PORT USERID PASSWORD DATAFOLDER
// PutFile stores what its zip holds in DATAFOLDER/sent/MESSAGETYPE; GetFile hands out (and removes) the
// oldest file waiting in DATAFOLDER/MESSAGETYPE.
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ITSWS
{
    class Program
    {
        private const string Namespace = "http://tempuri.org/";
        private static string userId, password, dataFolder;

        static void Main(string[] args)
        {
            userId = args[1];
            password = args[2];
            dataFolder = args[3];
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine($"ITSWS stand-in listening on http://127.0.0.1:{args[0]}/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                var request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNode call = request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
                string operation = call.LocalName;
                Func<string, string> value = name => call[name, Namespace]?.InnerText ?? string.Empty;
                int errorCode;
                string response = Answer(operation, value, out errorCode);
                if (operation == "SendRequest")
                {
                    response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response));
                }
                byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + $"<{operation}Response xmlns=\"{Namespace}\"><{operation}Result><ErrorCode>{errorCode}</ErrorCode><Response>{SecurityElement.Escape(response)}</Response>"
                    + $"</{operation}Result></{operation}Response></soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string Answer(string operation, Func<string, string> value, out int errorCode)
        {
            errorCode = 1;
            if (value("userId") != userId || value("password") != password)
            {
                return "Invalid user id or password";
            }
            string messageType = value("messageType");
            errorCode = 0;
            switch (operation)
            {
                case "Authenticate":
                    return "Authenticated";
                case "ChangePassword":
                    password = value("newPassword");
                    return "Password changed";
                case "SendRequest":
                    if (value("data").Length == 0)
                    {
                        errorCode = 2;
                        return $"Empty {messageType} request";
                    }
                    return $"Received {value("data").Length} characters of {messageType} request";
                case "PutFile":
                    return "Stored " + string.Join(", ", Store(Convert.FromBase64String(value("data")), Path.Combine(dataFolder, "sent", messageType)));
                case "GetFile":
                    var waiting = new DirectoryInfo(Path.Combine(dataFolder, messageType));
                    FileInfo oldest = waiting.Exists ? waiting.GetFiles().OrderBy(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
                    if (oldest == null)
                    {
                        errorCode = 3;
                        return $"No {messageType} file waiting";
                    }
                    byte[] zip = Zip(oldest);
                    oldest.Delete();
                    return Convert.ToBase64String(zip);
            }
            errorCode = 4;
            return "Unknown operation " + operation;
        }

        private static List<string> Store(byte[] zip, string folder)
        {
            Directory.CreateDirectory(folder);
            var stored = new List<string>();
            using (var input = new ZipInputStream(new MemoryStream(zip)))
            {
                for (ZipEntry entry = input.GetNextEntry(); entry != null; entry = input.GetNextEntry())
                {
                    string path = Path.Combine(folder, Path.GetFileName(entry.Name));
                    using (FileStream file = File.Create(path))
                    {
                        input.CopyTo(file);
                    }
                    stored.Add(path);
                }
            }
            return stored;
        }

        // The entry's size is set before it is written, so the local header carries it.
        private static byte[] Zip(FileInfo file)
        {
            byte[] content = File.ReadAllBytes(file.FullName);
            var buffer = new MemoryStream();
            using (var output = new ZipOutputStream(buffer))
            {
                output.PutNextEntry(new ZipEntry(file.Name) { Size = content.Length });
                output.Write(content, 0, content.Length);
            }
            return buffer.ToArray();
        }
    }
}
