/*
 * Holds a print profile's id, name and extra description as plain properties; GetId and GetName
 * return the Id and Name properties, and GetIcon returns null.
 */
using SkiaSharp;
using System;

namespace MiteZa.fprinterconnect
{
    class FDevicePrintProfile : PlatformBase
    {
        string id;
        string name;
        string extraDesc;

        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string ExtraDesc { get => extraDesc; set => extraDesc = value; }

        public SKBitmap GetIcon(int w)
        {
            return null;
        }
        public string GetId()
        {
            // Returns the stored Id property.
            return Id;
        }
        public string GetName()
        {
            return Name;
        }
    }

    
}
