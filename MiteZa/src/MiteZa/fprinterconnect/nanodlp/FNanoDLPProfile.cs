/*
 * Describes a profile by ID, title, description, cure time and depth. It exposes the profile
 * through PlatformBase, using the numeric ID as the string ID and the title as the name.
 */
using System.Text;

namespace MiteZa.fprinterconnect.nanodlp
{
    internal class FNanoDLPProfile : PlatformBase
    {
        // The upload panel's profile list shows each profile by its title.
        public string GetId() => ProfileID.ToString();
        public string GetName() => Title;
        /// <summary>
        /// Returns null for every icon size, so callers always get no icon.
        /// </summary>
        public SkiaSharp.SKBitmap GetIcon(int iconSize) => null;

        public int ProfileID { get; set; }
        public string Title { get; set; }
        public string Desc { get; set; }
        public float CureTime { get; set; }
        public float Depth { get; set; }
        public override string ToString()
        {
            // Depth and cure time are formatted with the same pooled format string.
            return ProfileID.ToString() + StringPool.GetString(313760837) + Title + StringPool.GetString(313760837)
                + Depth.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313629306)
                + CureTime.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313629293);
        }
    }
}
