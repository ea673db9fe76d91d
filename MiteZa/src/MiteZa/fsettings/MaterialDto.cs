/*
 * Carries a material's id, name, Base64 image text and producer as settable properties; nullable
 * checks off.
 */
#nullable disable
using System;

namespace MiteZa.fsettings
{
    internal class MaterialDto
    {
        public Guid MaterialId { get; set; }
        public string Name { get; set; }
        public string ImageBase64 { get; set; }
        public string Producer { get; set; }
    }
}
