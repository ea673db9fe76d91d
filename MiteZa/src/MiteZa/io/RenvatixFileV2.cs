/*
 * Stores a whole saved project: a padded brand header, a format version, the list of STL models
 * and the list of linked copies. WriteFull emits them in that order, and Read consumes them in the
 * same order after checking a caller-computed checksum, the version and the brand. IsValidFile
 * only looks at the header to decide whether a path looks like such a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiteZa.fobject;
using MiteZa.objects;

namespace MiteZa.io
{
    [Serializable]
    public sealed class RenvatixFileV2
    {
        public int version;
        private List<StlModel> _stls;
        private List<FLinkedCopy> _linkedCopy;
        public string header = string.Empty;

        public RenvatixFileV2()
        {
            var wh = UiTheme.GetWhiteLabel();
            header = wh.ToString().PadRight(48);
            version = PrintSession.VersionV2;

            // With a debugger attached the version is 1332 instead of the current one, so files
            // saved that way are refused by the version check in RenvatixFileTest.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                version = 1332;
            }

            // Both lists start empty rather than null, so WriteFull on a fresh instance writes two
            // empty lists.
            SetStlObjects(new List<StlModel>());
            SetLinkedCopies(new List<FLinkedCopy>());
        }
        public List<StlModel> GetStlObjects()
        {
            return _stls;
        }
        
        public void SetStlObjects(List<StlModel> stls)
        {
            this._stls = stls;
        }
        
        public List<FLinkedCopy> GetLinkedCopies()
        {
            return this._linkedCopy;
        }
        
        public void SetLinkedCopies(List<FLinkedCopy> linkedCopy)
        {
            _linkedCopy = linkedCopy;
        }

        public static bool IsValidFile(string fcfFile)
        {
            // The file is opened outside the try, so a missing or locked file raises an exception
            // to the caller instead of returning false.
            using (FileStream fileStream = new FileStream(fcfFile, FileMode.Open))
            using (StreamDataReader reader = new StreamDataReader(fileStream))
            {
                try
                {
                    string header = System.Text.Encoding.UTF8.GetString(reader.GetByteArray());
                    
                    WhiteLabel wh = UiTheme.GetWhiteLabel();

                    // Only the header is checked here. Any name that parses as a WhiteLabel,
                    // ignoring case and padding, counts as valid, even if it differs from the
                    // current brand; the version is never read.
                    if(!Enum.TryParse(header.Trim(), true, out wh))
                        return false;
                    
                    return true;
                }
                catch(Exception)
                {
                    return false;
                }
            }
        }
        
        public void WriteFull(DataWriter writer)
        {
            writer.Write(System.Text.Encoding.UTF8.GetBytes(this.header));
            writer.Write(version);
            writer.Write(GetStlObjects());
            writer.Write(GetLinkedCopies());
        }

        /// <summary>
        /// Reads what WriteFull wrote, in the same order. A checksum mismatch, a newer format
        /// version or another brand's header stops the load before any model is read.
        /// </summary>
        public void Read(ISettingsReader reader, uint computedCrc, uint storedCrc)
        {
            if (computedCrc != storedCrc)
                throw new FirmwareException(ResourceStrings.ResourceString225());

            header = System.Text.Encoding.UTF8.GetString(reader.GetByteArray());
            version = reader.GetInt();
            // Older versions pass; only numbers above VersionV2 are refused.
            if (version > PrintSession.VersionV2)
                throw new FirmwareException("fcf version not supported");

            var wh = WhiteLabel.Renvatix3D;
            if (!Enum.TryParse(this.header.Trim(), true, out wh))
                throw new FirmwareException("this is not a fcf");
            if (!wh.Equals(UiTheme.GetWhiteLabel()))
                throw new FirmwareException("not compatible fcf");

            // Models are read before linked copies, which matches the write order in WriteFull.
            SetStlObjects(reader.GetObjectList<StlModel>());
            SetLinkedCopies(reader.GetObjectList<FLinkedCopy>());
        }
        
    }
    
}
