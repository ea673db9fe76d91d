using SkiaSharp;
using System;

namespace MiteZa.fprinterconnect
{
    /// <summary>
    /// Holds a printer's name and network address as plain strings. The port is kept as text.
    /// </summary>
    class FDevice : PlatformBase
    {
        string name;
        string ipAddress;
        string port;

        public string Name { get => name; set => name = value; }
        public string IpAddress { get => ipAddress; set => ipAddress = value; }
        public string Port { get => port; set => port = value; }

        public SKBitmap GetIcon(int w)
        {
            return null;
        }
        string id;
        public string GetId()
        {
            // A Guid is created on the first call and kept, so the same device always
            // returns the same id.
            return id ?? (id = Guid.NewGuid().ToString());
        }
        public string GetName()
        {
            return Name;
        }
    }
}
