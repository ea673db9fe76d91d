// Stands in for a printer that takes a slice job by HTTP POST (multipart/form-data), as the machine's
// HTTP upload settings (upload URL, file field, file-name field) describe it to MultipartFileUploader.
// It listens on 127.0.0.1 only, stores each part it receives and answers 200 OK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MiteZa.Stubs
{
    public sealed class HttpUploadPrinter : LoopbackHttpServer
    {
        public sealed class Part
        {
            public string Name;
            public string FileName;
            public byte[] Data;
        }

        public List<Part> Received { get; } = new List<Part>();

        public AutoResetEvent Uploaded { get; } = new AutoResetEvent(false);

        public HttpUploadPrinter() : base("upload/")
        {
        }

        protected override void Answer(HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            lock (Received)
                Received.AddRange(ReadParts(context.Request.ContentType, body.ToArray()));
            context.Response.StatusCode = 200;
            context.Response.Close();
            Uploaded.Set();
        }

        internal static List<Part> ReadParts(string contentType, byte[] body)
        {
            var parts = new List<Part>();
            int at = contentType?.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (at < 0)
                return parts;
            string boundary = "--" + contentType.Substring(at + 9).Trim('"');
            // Latin-1 keeps one char per byte, so text offsets are byte offsets.
            string text = Encoding.GetEncoding(28591).GetString(body);
            foreach (string section in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headerEnd = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                    continue;
                string headers = section.Substring(0, headerEnd);
                string data = section.Substring(headerEnd + 4);
                if (data.EndsWith("\r\n"))
                    data = data.Substring(0, data.Length - 2);
                parts.Add(new Part { Name = HeaderValue(headers, "name"), FileName = HeaderValue(headers, "filename"), Data = Encoding.GetEncoding(28591).GetBytes(data) });
            }
            return parts;
        }

        private static string HeaderValue(string headers, string key)
        {
            foreach (string piece in headers.Split(';', '\r', '\n'))
            {
                string p = piece.Trim();
                if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(key.Length + 1).Trim('"');
            }
            return null;
        }
    }
}
