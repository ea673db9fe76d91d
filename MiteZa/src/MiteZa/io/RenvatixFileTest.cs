/*
 * Holds only the brand header and format version of a saved file, and checks them on load so a
 * reader can reject a file before its body is parsed. WriteContent and ReadContent must keep the
 * same field order.
 */
using System;
using MiteZa.objects;

namespace MiteZa.io
{
    [Serializable]
    public sealed class RenvatixFileTest
    {
        public int version;
        
        public RenvatixFileTest()
        {
            var wh = UiTheme.GetWhiteLabel();
            // PadRight gives a fixed 48-character field, so WhiteLabel.Renvatix3D becomes its name
            // plus 38 spaces; ReadContent trims the spaces off again.
            header = wh.ToString().PadRight(48);
            version = PrintSession.VersionV2;
        }
        
        public string header = string.Empty;
        
        public void WriteContent(DataWriter writer)
        {
            writer.Write(System.Text.Encoding.UTF8.GetBytes(this.header));
            writer.Write(version);
        }

        public void ReadContent(ISettingsReader reader)
        {
            header = System.Text.Encoding.UTF8.GetString(reader.GetByteArray());
            version = reader.GetInt();
            if (version > PrintSession.VersionV2)
                throw new Exception("fcf version not supported");
            
            var wh = WhiteLabel.Renvatix3D;
            if(!Enum.TryParse(this.header.Trim(), true, out wh))
                throw new Exception("this is not a fcf");
            
            if (!wh.Equals(UiTheme.GetWhiteLabel()))
                throw new Exception("not compatible fcf");
        }
        
        
    }
}
