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
        public string GetId()
        {
            // Each call produces a new Guid, so the result cannot be used to identify the same
            // device twice.
            return Guid.NewGuid().ToString();
        }
        public string GetName()
        {
            return Name;
        }
    }
}
