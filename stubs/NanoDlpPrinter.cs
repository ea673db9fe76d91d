// Stands in for a printer running NanoDLP, as its upload panel (NanoDlpUploadPanel) asks it for its resin
// profiles: it listens on 127.0.0.1 only, notes each request's method and path, and answers every request
// with the given JSON profile list.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace MiteZa.Stubs
{
    public sealed class NanoDlpPrinter : LoopbackHttpServer
    {
        public string Profiles { get; set; } = "[]";

        public List<string> Requests { get; } = new List<string>();

        public NanoDlpPrinter() : base(string.Empty)
        {
        }

        protected override void Answer(HttpListenerContext context)
        {
            lock (Requests)
                Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
            byte[] body = Encoding.UTF8.GetBytes(Profiles);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
