using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
#pragma warning disable 1591
namespace SyleLia
{
    /// <summary>
    /// Layout of a Chitubox CTB file, version 3 (little-endian): a 112-byte header, the 60-byte
    /// print parameters, the 76-byte slicer info and machine name, the large and small previews
    /// (32-byte header each, then 16-bit colour runs), the layer table (36 bytes per layer), then
    /// per layer an 84-byte extended definition followed by its run-length image.
    /// </summary>
    internal static class FCtbFormat
    {
        /// <summary>
        /// PostProcess writes it as the first four bytes of the file.
        /// </summary>
        public const uint Magic = 0x12FD0086;
        public const uint Version = 3;
        /// <summary>
        /// 28 four-byte fields, 28 × 4 = 112, ending where the print parameters start.
        /// </summary>
        public const int HeaderSize = 112;
        /// <summary>
        /// Eleven four-byte values plus 16 zero bytes: 44 + 16 = 60.
        /// </summary>
        public const int PrintParametersSize = 60;
        /// <summary>
        /// 19 four-byte values make 76, and the machine name starts right after, at 112 + 60 + 76 =
        /// 248.
        /// </summary>
        public const int SlicerInfoSize = 76;
        /// <summary>
        /// Width, height, data offset and data length (16 bytes), then 16 zero bytes.
        /// </summary>
        public const int PreviewHeaderSize = 32;
        /// <summary>
        /// Nine four-byte values; the reader uses the first five and skips the other 16 bytes.
        /// </summary>
        public const int LayerDefSize = 36;
        /// <summary>
        /// The 36-byte table entry, a 4-byte block size and eleven 4-byte values: 36 + 4 + 44 = 84.
        /// </summary>
        public const int LayerDefExSize = 84;
        /// <summary>
        /// Per-layer settings are honoured by the printer (the value CTB version 3 files carry).
        /// </summary>
        public const uint PerLayerSettings = 0x2000000F;

        /// <summary>
        /// XOR stream of encrypted layer data; a key of 0 means the data is stored plain.
        /// </summary>
        public static void Crypt(byte[] data, uint key, uint layerIndex)
        {
            // PostProcess always writes key 0, so files from FCtbWriter never pass this point.
            if (key == 0)
            {
                return;
            }
            // unchecked makes the products wrap modulo 2^32 even in a checked context, and the
            // stream depends on that wrap.
            uint init = unchecked(key * 0x2D83CDACu + 0xD8A83423u);
            // The key differs per layer, so a layer must be decrypted with its own table index.
            uint xorKey = unchecked((layerIndex * 0x1E1530CDu + 0xEC3D47CDu) * init);
            for (int i = 0; i < data.Length; i++)
            {
                // Byte i takes byte i % 4 of the key, lowest first; because it is XOR, the same
                // call encrypts and decrypts.
                data[i] ^= (byte)(xorKey >> (8 * (i % 4)));
                if (i % 4 == 3)
                {
                    // After each group of four bytes the key advances by init.
                    xorKey = unchecked(xorKey + init);
                }
            }
        }

        /// <summary>
        /// One byte per run (7-bit grey, bit 7 set when a length follows); the length takes 1 to 4
        /// bytes, its leading bits telling how many (0, 10, 110, 1110).
        /// </summary>
        public static byte[] EncodeRuns(List<byte> colors, List<uint> lengths)
        {
            List<byte> output = new List<byte>();
            // Precondition: lengths has an entry at every index whose colour has bit 7 set; the
            // other entries are ignored.
            for (int i = 0; i < colors.Count; i++)
            {
                byte color = colors[i];
                // Bit 7 clear means a single pixel with no length bytes.
                if ((color & 0x80) == 0)
                {
                    output.Add(color);
                    continue;
                }
                uint remaining = lengths[i];
                // A flagged run of length 0 emits nothing, not even its colour byte.
                while (remaining > 0)
                {
                    // 0x0FFFFFFF is the largest length the four-byte form holds; longer runs
                    // repeat the colour, so 0x10000000 becomes 0x0FFFFFFF and then 1.
                    uint length = Math.Min(remaining, 0x0FFFFFFFu);
                    remaining -= length;
                    output.Add(color);
                    // Even a flagged run of 1 gets a length byte.
                    if (length < 0x80)
                    {
                        output.Add((byte)length);
                    }
                    else if (length < 0x4000)
                    {
                        // 300 (0x12C) is written as 0x81, 0x2C.
                        output.Add((byte)((length >> 8) | 0x80));
                        output.Add((byte)length);
                    }
                    else if (length < 0x200000)
                    {
                        output.Add((byte)((length >> 16) | 0xC0));
                        output.Add((byte)(length >> 8));
                        output.Add((byte)length);
                    }
                    else
                    {
                        output.Add((byte)((length >> 24) | 0xE0));
                        output.Add((byte)(length >> 16));
                        output.Add((byte)(length >> 8));
                        output.Add((byte)length);
                    }
                }
            }
            return output.ToArray();
        }

        public static void DecodeRuns(byte[] data, List<byte> colors, List<uint> lengths)
        {
            int position = 0;
            while (position < data.Length)
            {
                byte color = data[position++];
                // A byte without bit 7, or a flagged byte at the very end of the data, counts as
                // one pixel.
                uint length = 1;
                if ((color & 0x80) != 0 && position < data.Length)
                {
                    byte code = data[position++];
                    int extra;
                    // Prefix 0 gives 7 bits, 10 gives 6 + 8, 110 gives 5 + 16, and anything else 4
                    // + 24.
                    if ((code & 0x80) == 0x00)
                    {
                        length = code;
                        extra = 0;
                    }
                    else if ((code & 0xC0) == 0x80)
                    {
                        length = (uint)(code & 0x3F);
                        extra = 1;
                    }
                    else if ((code & 0xE0) == 0xC0)
                    {
                        length = (uint)(code & 0x1F);
                        extra = 2;
                    }
                    else
                    {
                        length = (uint)(code & 0x0F);
                        extra = 3;
                    }
                    // A truncated length uses only the bytes that are present.
                    for (int k = 0; k < extra && position < data.Length; k++)
                    {
                        length = (length << 8) | data[position++];
                    }
                }
                // The colour keeps its bit 7, so the output can go straight back into EncodeRuns;
                // both lists are appended to, not cleared.
                colors.Add(color);
                lengths.Add(length);
            }
        }
    }

    /// <summary>
    /// Writes a CTB file: Open, PreTreatment (header values), Preview, one SliceLayer per layer in
    /// any order, then PostProcess, which writes the layer table and header and closes the file.
    /// Every call returns false when it cannot do its part.
    /// </summary>
    public class FCtbWriter : IDisposable
    {
        private FileStream stream;
        private BinaryWriter writer;
        private FCtbFileHead head;
        private uint previewLargeOffset;
        private uint previewSmallOffset;
        private uint layerTableOffset;
        private float[] layerZ = new float[0];
        private float[] layerExposure = new float[0];
        private float[] layerLightOff = new float[0];
        private uint[] layerAddress = new uint[0];
        private uint[] layerSize = new uint[0];
        private readonly object sync = new object();

        public bool Open(string path)
        {
            try
            {
                // FileMode.Create truncates an existing file; only I/O and access errors turn into
                // false, and other exceptions propagate.
                stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                writer = new BinaryWriter(stream);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the header values and reserves the header, print parameters and slicer info,
        /// which PostProcess fills in.
        /// </summary>
        public bool PreTreatment(FCtbFileHead fileHead)
        {
            if (writer == null || fileHead == null)
            {
                return false;
            }
            head = fileHead;
            // The arrays take their size here, so the layer table and the index bound in
            // SliceLayer follow totalLayerNum; this must run before Preview and SliceLayer.
            int layers = (int)head.totalLayerNum;
            layerZ = new float[layers];
            layerExposure = new float[layers];
            layerLightOff = new float[layers];
            layerAddress = new uint[layers];
            layerSize = new uint[layers];
            byte[] machineName = Encoding.UTF8.GetBytes(head.MachineType ?? string.Empty);
            // Reserves 248 zero bytes, which PostProcess overwrites in place.
            writer.Write(new byte[FCtbFormat.HeaderSize + FCtbFormat.PrintParametersSize + FCtbFormat.SlicerInfoSize]);
            // PostProcess encodes the name again for its length, so MachineType must not change
            // between the two calls.
            writer.Write(machineName);
            return true;
        }

        /// <summary>
        /// The first preview is the large one, the second the small one.
        /// </summary>
        public bool Preview(List<FLorririaPrevImageData> previews)
        {
            // Only the first two previews are written; any others are ignored.
            if (writer == null || previews == null || previews.Count < 2)
            {
                return false;
            }
            previewLargeOffset = WritePreview(previews[0]);
            previewSmallOffset = WritePreview(previews[1]);
            // The layer table follows the previews; layers are written after it.
            layerTableOffset = (uint)stream.Position;
            // One 36-byte entry per layer; before PreTreatment this reserves nothing.
            writer.Write(new byte[FCtbFormat.LayerDefSize * layerAddress.Length]);
            return true;
        }

        private uint WritePreview(FLorririaPrevImageData preview)
        {
            uint offset = (uint)stream.Position;
            // Built in memory first because its length goes into the preview header ahead of it.
            MemoryStream data = new MemoryStream();
            BinaryWriter dataWriter = new BinaryWriter(data);
            for (int i = 0; i < preview.ImageDataColor.Count; i++)
            {
                ushort color = (ushort)preview.ImageDataColor[i];
                dataWriter.Write(color);
                // Bit 0x20 of a colour word marks a run; the count word that follows holds 12
                // bits, 0 to 4095.
                if ((color & 0x20) != 0)
                {
                    // Count word: 0x3 in the top nibble, the extra pixels in the low 12 bits.
                    dataWriter.Write((ushort)(0x3000 | (preview.ImageDataLength[i] & 0x0FFF)));
                }
            }
            writer.Write(preview.ImageWidth);
            writer.Write(preview.ImageHeight);
            // The data begins right after this 32-byte header.
            writer.Write(offset + FCtbFormat.PreviewHeaderSize);
            writer.Write((uint)data.Length);
            writer.Write(new byte[16]);
            writer.Write(data.ToArray());
            return offset;
        }

        /// <summary>
        /// Appends the layer's extended definition and image; the table entry is written at the end.
        /// </summary>
        public bool SliceLayer(FCtbLayerData layer)
        {
            if (writer == null || layer == null || layer.layerIndex >= layerAddress.Length)
            {
                return false;
            }
            // Encoding runs outside the lock so several layers can encode at once and only the
            // append is serialised; only SliceLayer takes the lock, so other calls must not
            // overlap it.
            byte[] data = FCtbFormat.EncodeRuns(layer.ImageDataColor, layer.ImageDataLength);
            lock (sync)
            {
                // Each block goes at the current end wherever the position was left, which lets
                // layers arrive in any order.
                stream.Seek(0, SeekOrigin.End);
                // The address skips the 84-byte extended definition; with the end at 10000, the
                // image starts at 10084.
                uint address = (uint)stream.Position + FCtbFormat.LayerDefExSize;
                int index = (int)layer.layerIndex;
                layerZ[index] = layer.currZ;
                layerExposure[index] = layer.exposureTime;
                layerLightOff[index] = layer.lightOffTime;
                // Writing the same index twice appends a second block, and the table points at the
                // last one.
                layerAddress[index] = address;
                layerSize[index] = (uint)data.Length;
                WriteLayerDef(index);
                // Size of the whole block, definition plus image.
                writer.Write((uint)(FCtbFormat.LayerDefExSize + data.Length));
                writer.Write(layer.liftHeight);
                writer.Write(layer.liftSpeed);
                writer.Write(layer.liftHeight2);
                writer.Write(layer.liftSpeed2);
                writer.Write(layer.dropSpeed);
                writer.Write(layer.dropHeight2);
                writer.Write(layer.dropSpeed2);
                writer.Write(layer.restTimeBeforeLift);
                writer.Write(layer.restTimeAfterLift);
                writer.Write(layer.restTimeAfterRetract);
                writer.Write(layer.pwm);
                writer.Write(data);
            }
            return true;
        }

        private void WriteLayerDef(int index)
        {
            writer.Write(layerZ[index]);
            writer.Write(layerExposure[index]);
            writer.Write(layerLightOff[index]);
            writer.Write(layerAddress[index]);
            writer.Write(layerSize[index]);
            writer.Write(0u);
            writer.Write((uint)FCtbFormat.LayerDefExSize);
            writer.Write(0u);
            writer.Write(0u);
        }

        /// <summary>
        /// Writes the layer table, header, print parameters and slicer info, then closes the file.
        /// </summary>
        public bool PostProcess()
        {
            if (writer == null || head == null)
            {
                return false;
            }
            // Entries for layers never passed to SliceLayer stay zero.
            stream.Position = layerTableOffset;
            for (int i = 0; i < layerAddress.Length; i++)
            {
                WriteLayerDef(i);
            }
            byte[] machineName = Encoding.UTF8.GetBytes(head.MachineType ?? string.Empty);
            // These are 112 and 172; with the 76-byte slicer info, the name lands at 248, where
            // PreTreatment put it.
            uint printParametersOffset = FCtbFormat.HeaderSize;
            uint slicerOffset = printParametersOffset + FCtbFormat.PrintParametersSize;
            // The writes from here run on without seeking, so each section must keep exactly its
            // declared size.
            stream.Position = 0;
            writer.Write(FCtbFormat.Magic);
            writer.Write(FCtbFormat.Version);
            writer.Write(head.machineSizeX);
            writer.Write(head.machineSizeY);
            writer.Write(head.machineSizeZ);
            writer.Write(0u);
            writer.Write(0u);
            // Total height, for example 0.05 × 200 layers = 10.
            writer.Write(head.layerHeight * head.totalLayerNum);
            writer.Write(head.layerHeight);
            writer.Write(head.normalLayerExposureTime);
            writer.Write(head.bottomLayerExposureTime);
            writer.Write(head.normalLayerLightOffTime);
            writer.Write(head.bottomLayerNum);
            writer.Write(head.resolutionX);
            writer.Write(head.resolutionY);
            writer.Write(previewLargeOffset);
            writer.Write(layerTableOffset);
            writer.Write(head.totalLayerNum);
            writer.Write(previewSmallOffset);
            writer.Write(head.printTime);
            // Projector type (0: no mirror), print parameters address and size, anti-alias level.
            writer.Write(0u);
            writer.Write(printParametersOffset);
            writer.Write((uint)FCtbFormat.PrintParametersSize);
            writer.Write(1u);
            // Each PWM value is cut to 16 bits, and the two share one 4-byte slot.
            writer.Write((ushort)head.normalLayerPWM);
            writer.Write((ushort)head.bottomLayerPWM);
            // Encryption key 0: layers are stored plain.
            writer.Write(0u);
            writer.Write(slicerOffset);
            writer.Write((uint)FCtbFormat.SlicerInfoSize);
            // Print parameters.
            writer.Write(head.bottomLayerLiftHeight);
            writer.Write(head.bottomLayerLiftSpeed);
            writer.Write(head.normalLayerLiftHeight);
            writer.Write(head.normalLayerLiftSpeed);
            writer.Write(head.normalLayerDropSpeed);
            writer.Write(head.volume);
            writer.Write(head.weight);
            writer.Write(head.price);
            writer.Write(head.bottomLayerLightOffTime);
            writer.Write(head.normalLayerLightOffTime);
            writer.Write(head.bottomLayerNum);
            writer.Write(new byte[16]);
            // Slicer info; the machine name follows it.
            writer.Write(head.bottomLayerLiftHeight2);
            writer.Write(head.bottomLayerLiftSpeed2);
            writer.Write(head.normalLayerLiftHeight2);
            writer.Write(head.normalLayerLiftSpeed2);
            writer.Write(head.normalLayerDropHeight2);
            writer.Write(head.normalLayerDropSpeed2);
            writer.Write(head.restTimeAfterLift);
            writer.Write(slicerOffset + FCtbFormat.SlicerInfoSize);
            writer.Write((uint)machineName.Length);
            // Anti-alias flag, padding, per-layer settings, modification time in minutes since
            // 1970, anti-alias level, software version.
            writer.Write(0x7u);
            writer.Write(0u);
            writer.Write(FCtbFormat.PerLayerSettings);
            // The cast drops the fraction of a minute.
            writer.Write((uint)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMinutes);
            writer.Write(1u);
            writer.Write(0x01060300u);
            writer.Write(head.restTimeAfterRetract);
            writer.Write(head.restTimeBeforeLift);
            // A negative count is written as 0 rather than wrapping to a value near 2^32.
            writer.Write((uint)Math.Max((short)0, head.transitionLayerNum));
            writer.Write(0u);
            writer.Flush();
            // With writer null afterwards, further calls fail, and a second PostProcess returns
            // false.
            Close();
            return true;
        }

        private void Close()
        {
            writer?.Dispose();
            stream?.Dispose();
            writer = null;
            stream = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// Reads a CTB file (version 2 to 3, plain or with encrypted layers): Open, PreTreatment (header),
    /// Preview, SliceLayer per layer, PostProcess to close.
    /// </summary>
    public class FCtbReader : IDisposable
    {
        private FileStream stream;
        private BinaryReader reader;
        private uint version;
        private uint previewLargeOffset;
        private uint previewSmallOffset;
        private uint encryptionKey;
        private float[] layerZ = new float[0];
        private float[] layerExposure = new float[0];
        private float[] layerLightOff = new float[0];
        private uint[] layerAddress = new uint[0];
        private uint[] layerSize = new uint[0];
        private FCtbFileHead head;

        public bool Open(string path)
        {
            try
            {
                // A missing file raises FileNotFoundException, an IOException, so Open returns
                // false.
                stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                reader = new BinaryReader(stream);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads header, print parameters, slicer info, machine name and the layer table.
        /// </summary>
        public bool PreTreatment(FCtbFileHead fileHead)
        {
            // Only the 112-byte header length is checked here.
            if (reader == null || fileHead == null || stream.Length < FCtbFormat.HeaderSize)
            {
                return false;
            }
            head = fileHead;
            stream.Position = 0;
            reader.ReadUInt32();
            version = reader.ReadUInt32();
            head.machineSizeX = reader.ReadSingle();
            head.machineSizeY = reader.ReadSingle();
            head.machineSizeZ = reader.ReadSingle();
            reader.ReadUInt32();
            reader.ReadUInt32();
            // Total height is skipped; layerHeight and the layer table carry it.
            reader.ReadSingle();
            head.layerHeight = reader.ReadSingle();
            head.normalLayerExposureTime = reader.ReadSingle();
            head.bottomLayerExposureTime = reader.ReadSingle();
            head.normalLayerLightOffTime = reader.ReadSingle();
            head.bottomLayerNum = reader.ReadUInt32();
            head.resolutionX = reader.ReadUInt32();
            head.resolutionY = reader.ReadUInt32();
            previewLargeOffset = reader.ReadUInt32();
            uint layerTableOffset = reader.ReadUInt32();
            head.totalLayerNum = reader.ReadUInt32();
            previewSmallOffset = reader.ReadUInt32();
            head.printTime = reader.ReadUInt32();
            reader.ReadUInt32();
            uint printParametersOffset = reader.ReadUInt32();
            reader.ReadUInt32();
            reader.ReadUInt32();
            head.normalLayerPWM = (short)reader.ReadUInt16();
            head.bottomLayerPWM = (short)reader.ReadUInt16();
            encryptionKey = reader.ReadUInt32();
            uint slicerOffset = reader.ReadUInt32();
            reader.ReadUInt32();
            // An offset of 0 means the section is absent, and the fields keep the caller's values.
            if (printParametersOffset > 0)
            {
                stream.Position = printParametersOffset;
                head.bottomLayerLiftHeight = reader.ReadSingle();
                head.bottomLayerLiftSpeed = reader.ReadSingle();
                head.normalLayerLiftHeight = reader.ReadSingle();
                head.normalLayerLiftSpeed = reader.ReadSingle();
                head.normalLayerDropSpeed = reader.ReadSingle();
                // The file holds one drop speed, which is used for bottom layers as well.
                head.bottomLayerDropSpeed = head.normalLayerDropSpeed;
                head.volume = reader.ReadSingle();
                head.weight = reader.ReadSingle();
                head.price = reader.ReadSingle();
                head.bottomLayerLightOffTime = reader.ReadSingle();
                head.normalLayerLightOffTime = reader.ReadSingle();
                reader.ReadUInt32();
            }
            if (slicerOffset > 0)
            {
                stream.Position = slicerOffset;
                head.bottomLayerLiftHeight2 = reader.ReadSingle();
                head.bottomLayerLiftSpeed2 = reader.ReadSingle();
                head.normalLayerLiftHeight2 = reader.ReadSingle();
                head.normalLayerLiftSpeed2 = reader.ReadSingle();
                head.normalLayerDropHeight2 = reader.ReadSingle();
                head.normalLayerDropSpeed2 = reader.ReadSingle();
                head.restTimeAfterLift = reader.ReadSingle();
                uint nameAddress = reader.ReadUInt32();
                uint nameSize = reader.ReadUInt32();
                reader.ReadBytes(24);
                head.restTimeAfterRetract = reader.ReadSingle();
                head.restTimeBeforeLift = reader.ReadSingle();
                head.transitionLayerNum = (short)reader.ReadUInt32();
                // The name is read only if it lies wholly inside the file; the long cast keeps the
                // sum from wrapping.
                if (nameAddress > 0 && nameAddress + (long)nameSize <= stream.Length)
                {
                    stream.Position = nameAddress;
                    head.MachineType = Encoding.UTF8.GetString(reader.ReadBytes((int)nameSize));
                }
            }
            // Caps the count at the entries that fit: 720 bytes from the table to the end give 20
            // entries even if the header says 100.
            int layers = (int)Math.Min(head.totalLayerNum, (stream.Length - layerTableOffset) / FCtbFormat.LayerDefSize);
            layerZ = new float[layers];
            layerExposure = new float[layers];
            layerLightOff = new float[layers];
            layerAddress = new uint[layers];
            layerSize = new uint[layers];
            stream.Position = layerTableOffset;
            for (int i = 0; i < layers; i++)
            {
                layerZ[i] = reader.ReadSingle();
                layerExposure[i] = reader.ReadSingle();
                layerLightOff[i] = reader.ReadSingle();
                layerAddress[i] = reader.ReadUInt32();
                layerSize[i] = reader.ReadUInt32();
                // Of the 36-byte entry, 20 bytes are used and 16 skipped.
                reader.ReadBytes(16);
            }
            return true;
        }

        /// <summary>
        /// Adds the large preview, then the small one.
        /// </summary>
        public bool Preview(List<FLorririaPrevImageData> previews)
        {
            if (reader == null || previews == null)
            {
                return false;
            }
            // Absent or out-of-range previews are skipped, so the list, which is appended to, may
            // gain 0, 1 or 2 entries.
            foreach (uint offset in new[] { previewLargeOffset, previewSmallOffset })
            {
                if (offset == 0 || offset + (long)FCtbFormat.PreviewHeaderSize > stream.Length)
                {
                    continue;
                }
                stream.Position = offset;
                FLorririaPrevImageData preview = new FLorririaPrevImageData();
                preview.ImageWidth = reader.ReadUInt32();
                preview.ImageHeight = reader.ReadUInt32();
                uint dataOffset = reader.ReadUInt32();
                uint dataLength = reader.ReadUInt32();
                preview.ImageDataColor = new List<uint>();
                preview.ImageDataLength = new List<uint>();
                stream.Position = dataOffset;
                // The data is clamped to the bytes left in the file.
                byte[] data = reader.ReadBytes((int)Math.Min(dataLength, stream.Length - dataOffset));
                for (int i = 0; i + 1 < data.Length; i += 2)
                {
                    uint color = (uint)(data[i] | (data[i + 1] << 8));
                    uint extra = 1;
                    // A flagged word at the end of the data keeps a length of 1.
                    if ((color & 0x20) != 0 && i + 3 < data.Length)
                    {
                        // Dropping the top nibble of the count word leaves the 12 bits that
                        // WritePreview stores.
                        extra = (uint)((data[i + 2] | (data[i + 3] << 8)) & 0x0FFF);
                        i += 2;
                    }
                    preview.ImageDataColor.Add(color);
                    preview.ImageDataLength.Add(extra);
                }
                previews.Add(preview);
            }
            return true;
        }

        /// <summary>
        /// Fills the layer with the values of its table entry (version 3: of its extended
        /// definition) and its image runs.
        /// </summary>
        public bool SliceLayer(FCtbLayerData layer)
        {
            if (reader == null || layer == null || layer.layerIndex >= layerAddress.Length)
            {
                return false;
            }
            int index = (int)layer.layerIndex;
            layer.currZ = layerZ[index];
            layer.exposureTime = layerExposure[index];
            layer.lightOffTime = layerLightOff[index];
            // Header values come first, and layers below bottomLayerNum take the bottom settings.
            layer.liftHeight = index < head.bottomLayerNum ? head.bottomLayerLiftHeight : head.normalLayerLiftHeight;
            layer.liftSpeed = index < head.bottomLayerNum ? head.bottomLayerLiftSpeed : head.normalLayerLiftSpeed;
            layer.dropSpeed = head.normalLayerDropSpeed;
            layer.pwm = index < head.bottomLayerNum ? head.bottomLayerPWM : head.normalLayerPWM;
            // The guard keeps the uint subtraction from wrapping; version 3 values replace the
            // header defaults.
            if (version >= 3 && layerAddress[index] >= FCtbFormat.LayerDefExSize)
            {
                // Skips the 36-byte definition and the 4-byte block size, so address 5000 reads
                // from 4956.
                stream.Position = layerAddress[index] - FCtbFormat.LayerDefExSize + FCtbFormat.LayerDefSize + 4;
                layer.liftHeight = reader.ReadSingle();
                layer.liftSpeed = reader.ReadSingle();
                layer.liftHeight2 = reader.ReadSingle();
                layer.liftSpeed2 = reader.ReadSingle();
                layer.dropSpeed = reader.ReadSingle();
                layer.dropHeight2 = reader.ReadSingle();
                layer.dropSpeed2 = reader.ReadSingle();
                layer.restTimeBeforeLift = reader.ReadSingle();
                layer.restTimeAfterLift = reader.ReadSingle();
                layer.restTimeAfterRetract = reader.ReadSingle();
                layer.pwm = reader.ReadSingle();
            }
            stream.Position = layerAddress[index];
            byte[] data = reader.ReadBytes((int)Math.Min(layerSize[index], stream.Length - layerAddress[index]));
            // Decrypting must come before DecodeRuns, and the key mixes in layerIndex, so it must
            // be the table index.
            FCtbFormat.Crypt(data, encryptionKey, layer.layerIndex);
            // New lists replace any earlier content.
            layer.ImageDataColor = new List<byte>();
            layer.ImageDataLength = new List<uint>();
            FCtbFormat.DecodeRuns(data, layer.ImageDataColor, layer.ImageDataLength);
            return true;
        }

        public bool PostProcess()
        {
            // Returns false when nothing was open; later calls fail.
            bool open = reader != null;
            Dispose();
            return open;
        }

        public void Dispose()
        {
            reader?.Dispose();
            stream?.Dispose();
            reader = null;
            stream = null;
        }
    }

}
#pragma warning restore 1591
