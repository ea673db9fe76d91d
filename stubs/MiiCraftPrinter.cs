// Stands in for a YoungOptics MiiCraft / DentaMile Desk MC5 printer as PrinterClient talks to it over HTTP:
// a GET answers the printer status as the FMiiCraftStatus DTO shows it ({"print": {state, zipfile_name,
// initial_curing_time, is_processing_state, model_name, device_param: {name, serial_number, FW_version,
// FW_revision}}}); a multipart POST is the uploaded job, stored under its file name; any other POST is a
// command, recorded with its body and answered 200 OK (select the job, start it, stop a paused print). It listens on 127.0.0.1 only, on a free port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace MiteZa.Stubs
{
    public sealed class MiiCraftPrinter : LoopbackHttpServer
    {
        /// <summary>The print state the status reports (the FMiiCraftState number).</summary>
        public int State { get; set; }

        public string JobName { get; set; } = string.Empty;

        public int CuringTime { get; set; }

        public string Serial { get; set; } = "MC-0001";

        /// <summary>Each command POST: its path and body.</summary>
        public List<KeyValuePair<string, string>> Commands { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>Each uploaded file by name: the form field and the bytes.</summary>
        public Dictionary<string, KeyValuePair<string, byte[]>> Files { get; } = new Dictionary<string, KeyValuePair<string, byte[]>>();

        public MiiCraftPrinter() : base(string.Empty)
        {
        }

        protected override void Answer(HttpListenerContext context)
        {
            string answer = "OK";
            if (context.Request.HttpMethod == "GET")
                answer = Status();
            else
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                string type = context.Request.ContentType ?? string.Empty;
                lock (Commands)
                {
                    if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                        StoreFile(type, body.ToArray());
                    else
                        Command(context.Request.Url.AbsolutePath, Encoding.UTF8.GetString(body.ToArray()));
                }
            }
            byte[] data = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = 200;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private bool jobSelected;

        /// <summary>
        /// A command naming the uploaded job selects it; the next command with a body then starts the
        /// print (state Printing); a command without a body while paused ends the print (Standby).
        /// </summary>
        private void Command(string path, string body)
        {
            Commands.Add(new KeyValuePair<string, string>(path, body));
            if (body.Length > 0 && jobSelected && State == 1)
                State = 3;
            else if (body.Length > 0 && JobName.Length > 0 && body.Contains(JobName))
                jobSelected = true;
            else if (body.Length == 0 && State == 4)
                State = 0;
        }

        private string Status()
        {
            return "{\"print\":{\"state\":" + State + ",\"zipfile_name\":\"" + JobName + "\",\"initial_curing_time\":" + CuringTime
                + ",\"is_processing_state\":0,\"model_name\":\"MiiCraft\",\"device_param\":{\"name\":\"stand-in\",\"serial_number\":\""
                + Serial + "\",\"FW_version\":\"5.6.0.8\",\"FW_revision\":\"1\"}}}";
        }

        private void StoreFile(string contentType, byte[] body)
        {
            foreach (HttpUploadPrinter.Part part in HttpUploadPrinter.ReadParts(contentType, body))
                if (part.FileName != null)
                    Files[part.FileName] = new KeyValuePair<string, byte[]>(part.Name, part.Data);
        }
    }
}
