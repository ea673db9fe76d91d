/*
 * Converts between four-byte-per-pixel buffers and several run-length encoded forms, plus
 * single-channel byte buffers. The colour forms use 16-bit words with red in bits 11-15, green in
 * bits 6-10 and blue in bits 0-4; bit 5 flags a run whose extra count follows in two bytes. The
 * single-channel forms mark runs with a high nibble, the high bit or the low bit, some with a
 * variable-length count. Decoders allocate width*height (times 4 for colour) up front and never
 * write past it, leaving unwritten pixels zero. Encoders collect into a List<byte> and return its
 * array. The tuples from SplitRgb555Runs and SplitRuns hold the lists that ExpandRgb555Lists and
 * ExpandIndexedRuns take.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static class PixelRunCodec
{
    // decoding funcs
    public static byte[] DecodeRgb555Runs(byte[] data, int width, int height)
        {
            // Reads little-endian 16-bit words and writes blue, green, red and 255 for each pixel.
            // Each 5-bit channel is shifted left by 3, so 0x1F becomes 248 and the low three bits
            // stay zero. Decoding stops when the input runs out or a word's extra count bytes are
            // missing, so later pixels keep their zero (transparent black) value.
            int i, packedColor, pixelIndex;
            byte[] output;
            int runLength;
            // Only the length of this array, width*height, takes part in the output; it bounds the
            // pixel loop below.
            var packedColors = new int[width * height]; // Array to hold the 32-bit color values
            // Total amount of bytes to generate (RGBA)
            output = new byte[packedColors.Length * 4];
            pixelIndex = 0;
            for (i = 0; i < data.Length; i++)
            {
                // A single trailing byte cannot form a word, so decoding ends there.
                if (i + 1 >= data.Length)
                {
                    break;
                }
                // Example: bytes 0x3F, 0xF8 give color 0xF83F, so red = 248, green = (0xF83F >> 6)
                // & 0x1F = 0 and blue = 248. Bit 5 (0x20) is set because 0x3F contains it, so a
                // count follows.
                int color = (data[i] & 0xFF) | (data[++i] & 0xFF) << 8;
                int red = ((color >> 11) & 0x1F) << 3;
                int green = ((color >> 6) & 0x1F) << 3;
                int blue = ((color & 0x1F) << 3);
                // This value uses its own bit placement and is stored only in packedColors; the
                // bytes written to output come from red, green and blue above.
                packedColor = ((color & 0xF800) << 8) | ((color & 0x07C0) << 5) | ((color & 0x003F) << 3);
                runLength = 1;
                if ((color & 0x20) == 0x20)
                {
                    // Both count bytes must be present; if they are not, the flagged pixel is not
                    // written at all.
                    if (i + 2 >= data.Length)
                    {
                        break;
                    }
                    // The count is the next byte plus the low nibble of the byte after it, shifted
                    // by 8, giving 0 to 4095 extra pixels. Example: 0x2C, 0x31 adds 0x12C = 300,
                    // so the word covers 301 pixels. The 0x30 that EncodeRgb555Runs puts in the
                    // high nibble is masked off here.
                    runLength += (data[++i] & 0xFF) | ((data[++i] & 0x0F) << 8);
                }

                while (runLength-- > 0)
                {
                    // Pixels past width*height are dropped, but the outer loop still walks the
                    // rest of the input.
                    if (pixelIndex >= packedColors.Length)
                    {
                        break;
                    }
                    packedColors[pixelIndex++] = packedColor;
                    output[(pixelIndex - 1) * 4] = (byte)blue;
                    output[((pixelIndex - 1) * 4) + 1] = (byte)green;
                    output[((pixelIndex - 1) * 4) + 2] = (byte)red;
                    output[((pixelIndex - 1) * 4) + 3] = 0xff;
                }
            }

            return output; // return the raw pixels as a byte array
        }
    /// <summary>
    /// Same word layout as DecodeRgb555Runs, but bit 5 is not treated as a run flag, so every word
    /// becomes exactly one pixel. Channels are written red, green, blue, alpha rather than blue
    /// first.
    /// </summary>
    public static byte[] ExpandRgb555Runs(int width, int height, byte[] data)
    {
        int pixelIndex, i;
        var outputArray = new byte[width * height * 4]; // Array to hold the 32-bit color values
        pixelIndex = 0;
        for (i = 0; i < data.Length; i++)
        {
            if (i + 1 >= data.Length)
            {
                break;
            }
            int color = (data[i] & 0xFF) | ((data[++i] & 0xFF) << 8);
            int red = ((color >> 11) & 0x1F) << 3;
            int green = ((color >> 6) & 0x1F) << 3;
            int blue = ((color & 0x1F) << 3);

            // Fixed at 1, so the loop below always writes one pixel per word.
            int runLength = 1;

            while (runLength-- > 0)
            {
                // Once all width*height pixels are written, further words are read but discarded.
                if (pixelIndex * 4 >= outputArray.Length)
                {
                    break;
                }
                pixelIndex += 1;

                outputArray[(pixelIndex - 1) * 4] = (byte)red;
                outputArray[((pixelIndex - 1) * 4) + 1] = (byte)green;
                outputArray[((pixelIndex - 1) * 4) + 2] = (byte)blue;
                outputArray[((pixelIndex - 1) * 4) + 3] = 255;

            }
        }

        return outputArray;
    }
    /// <summary>
    /// Honours the bit-5 run flag like DecodeRgb555Runs and writes blue, green, red, 255. Writes
    /// are bounded by the output size instead of a separate pixel array.
    /// </summary>
    public static byte[] ExpandRgb555RunsSwapped(int width, int height, byte[] data )
    {
        int i, pixelIndex;
        var outputArray = new byte[width * height * 4]; // Array to hold the 32-bit color values
        pixelIndex = 0;
        for (i = 0; i < data.Length; i++)
        {
            if (i + 1 >= data.Length)
            {
                break;
            }
            int color = data[i] & 0xFF | (data[++i] & 0xFF) << 8;
            int red = ((color >> 11) & 0x1F) << 3;
            int green = ((color >> 6) & 0x1F) << 3;
            int blue = ((color & 0x1F) << 3);
            int runLength = 1;
            if ((color & 0x20) == 0x20)
            {
                // A flagged word without both count bytes ends decoding, and that pixel is not
                // written.
                if (i + 2 >= data.Length)
                {
                    break;
                }
                // Adds 1 to 4096 pixels to the run in total, from the low byte and the low nibble
                // of the following byte.
                runLength += (data[++i] & 0xFF) | ((data[++i] & 0x0F) << 8);
            }

            while (runLength-- > 0)
            {
                if (pixelIndex * 4 >= outputArray.Length)
                {
                    break;
                }
                pixelIndex += 1;

                outputArray[(pixelIndex - 1) * 4] = (byte)blue;
                outputArray[((pixelIndex - 1) * 4) + 1] = (byte)green;
                outputArray[((pixelIndex - 1) * 4) + 2] = (byte)red;
                outputArray[((pixelIndex - 1) * 4) + 3] = 255;
            }
        }
        return outputArray; // return the raw pixels as a byte array
    }
    /// <summary>
    /// Reads each word high byte first and never looks at a run flag, so each word is one pixel.
    /// Example: 0xF8, 0x00 give 0xF800, which is red 248 with green and blue zero. PackRgb555
    /// writes words in this byte order and bit layout.
    /// </summary>
    public static byte[] ExpandRgb555RunsBigEndian(int width, int height, byte[] data)
        {
            int pixelIndex, i;
            var outputArray = new byte[width * height * 4]; // Array to hold the 32-bit color values
            pixelIndex = 0;
            for (i = 0; i < data.Length; i++)
            {
                if (i + 1 >= data.Length)
                {
                    break;
                }
                int color = ((data[i] & 0xFF) << 8) | (data[++i] & 0xFF);
                int red = ((color >> 11) & 0x1F) << 3;
                int green = ((color >> 6) & 0x1F) << 3;
                int blue = ((color & 0x1F) << 3);
                int runLength = 1;

                while (runLength-- > 0)
                {
                    if (pixelIndex * 4 >= outputArray.Length)
                    {
                        break;
                    }
                    pixelIndex += 1;

                    outputArray[(pixelIndex - 1) * 4] = (byte)blue;
                    outputArray[((pixelIndex - 1) * 4) + 1] = (byte)green;
                    outputArray[((pixelIndex - 1) * 4) + 2] = (byte)red;
                    outputArray[((pixelIndex - 1) * 4) + 3] = 255;
                }
            }

            return outputArray;
        }
    /// <summary>
    /// Takes four bytes per pixel, using the first three and ignoring the fourth; a trailing group
    /// shorter than four bytes is skipped. The byte at offset 0 is packed into bits 11-15 and the
    /// byte at offset 2 into bits 0-4, unless swapRedBlue exchanges them. With useRuns set, equal
    /// neighbours are merged into one flagged word followed by a two-byte count.
    /// </summary>
    public static byte[] EncodeRgb555Runs(byte[] data, bool useRuns, bool swapRedBlue)
        {
            int i, runLength;

            var output = new List<byte>();
            for (i = 0; i < data.Length / 4; i++)
            {
                byte blue = data[4 * i]; // B
                byte green = data[(4 * i) + 1]; // G
                byte red = data[(4 * i) + 2]; // R
                if (swapRedBlue)
                {
                    blue = data[(4 * i) + 2]; // R
                    red = data[(4 * i)]; // B
                }
                runLength = 0;
                if (useRuns)
                {
                    bool matching = true;
                    // runLength counts extra pixels equal to pixel i, and i moves past each one.
                    // The cap of 4095 keeps the count within the 12 bits the decoders read.
                    while (matching && i < ((data.Length / 4) - 1) && runLength < 4095)
                    {
                        byte nextBlue = data[4 * (i + 1)];
                        byte nextGreen = data[(4 * (i + 1)) + 1];
                        // The comparison uses the full raw bytes, so two pixels that differ only
                        // in the low three bits, which packing drops, still start separate words.
                        if (data[(4 * (i + 1)) + 2] == data[(4 * i) + 2] && nextGreen == green && nextBlue == data[4 * i])
                        {
                            matching = true;
                            runLength += 1;
                            i += 1;
                        }
                        else
                        {
                            matching = false;
                        }
                    }
                }

                // Keeps the top five bits of each channel; for example, 200 (0xC8) becomes 25
                // (0x19).
                blue = (byte)((blue >> 3) & 0x1f);
                green = (byte)((green >> 3) & 0x1f);
                red = (byte)((red >> 3) & 0x1f);
                int packed = (((((blue << 11) & 0xF800) | ((green << 6) & 0x7C0)) | (red & 0x1F)));
                if (useRuns)
                {
                    // A run needs at least two extra pixels before it is flagged; the word then
                    // stands for runLength + 1 pixels when decoded.
                    if (runLength > 1)
                    {
                        packed = (int)((uint)packed | 0x20u);
                    }
                    else if (runLength == 1)
                    {
                        // With exactly one duplicate, i steps back so the duplicate is packed
                        // again as its own plain word. A pair therefore costs two 2-byte words
                        // instead of a word plus a count.
                        i -= 1;
                    }
                }

                // Written low byte first, which is the order DecodeRgb555Runs and its
                // little-endian variants read.
                byte low = (byte)packed;
                byte high = (byte)(packed >> 8);
                output.Add(low);
                output.Add(high);
                if (runLength > 1)
                {
                    byte countLow = (byte)runLength;
                    // Holds bits 8-11 of the count with 0x30 in the high nibble. Example:
                    // runLength 300 (0x12C) gives 0x2C then 0x31.
                    byte countHigh = (byte)((runLength >> 8) & 0x0f | 0x30);
                    output.Add(countLow);
                    output.Add(countHigh);
                }
            }

            return output.ToArray();
        }
    /// <summary>
    /// Packs without runs: the byte at offset 2 goes to bits 11-15, offset 1 to bits 6-10 and
    /// offset 0 to bits 0-4. Each word is written high byte first, the layout
    /// ExpandRgb555RunsBigEndian reads. Bit 5 is never set, because green shifted by 6 only reaches
    /// bits 6-10.
    /// </summary>
    public static byte[] PackRgb555(byte[] data)
        {
            // Another encode method for byte arrays
            var output = new List<byte>();
            for (int i = 0; i < data.Length / 4; i++)
            {
                byte blue = data[(4 * i)]; // B
                byte green = data[(4 * i) + 1]; // G
                byte red = data[(4 * i) + 2]; // R
                blue = (byte)((blue >> 3) & 0x1f);
                green = (byte)((green >> 3) & 0x1f);
                red = (byte)((red >> 3) & 0x1f);
                int packed = (((((red << 11) & 0xF800) | ((green << 6) & 0x7e0)) | (blue & 0x1F)));
                byte low = (byte)packed;
                byte high = (byte)(packed >> 8);
                output.Add(high);
                output.Add(low);
            }

            return output.ToArray();
        }
    /// <summary>
    /// Each byte holds a count in its low 7 bits. If its high bit is set, that many bytes become
    /// 255; otherwise they stay 0. Example: 0x85 then 0x03 give five 255s then three zeros.
    /// EncodeThresholdRuns produces bytes in this form.
    /// </summary>
    public static byte[] ExpandBitRuns(int width, int height, byte[] data, int channels)
        {
            int position, j;
            var output = new byte[width * height * channels];
            position = 0;
            foreach (byte b in data)
            {
                int run_value = b & 0x7F;
                bool run_type = (b & 0x80) == 0x80;

                for (j = position; j < position + run_value && j < output.Length; j++)
                {
                    if (run_type)
                    {
                        output[j] = 255;
                    }

                }

                // Advances even after the output is full, so surplus counts are ignored rather
                // than wrapping.
                position += run_value;
            }

            return output;
        }
    public static byte[] DecodeNibbleRuns(int width, int height, byte[] data)
        {
            // Used for decoding grayscale images (alpha channel)
            int position, i, runLength, j;
            byte run_value;
            var output = new byte[width * height];
            position = 0;
            for (i = 0; i < data.Length; i++)
            {
                // Copies the high nibble into the low nibble, so 0xA3 gives level 0xAA and 0xF0
                // gives 0xFF.
                run_value = (byte)((data[i] & 0xf0) | ((data[i] & 0xf0) >> 4));
                // The low nibble is the run length, 0 to 15, for any mid level.
                runLength = (byte)(data[i] & 0xf);
                // Levels 0x00 and 0xFF take one more byte, extending the count to 12 bits.
                // Example: 0xF1, 0x20 mean 0x120 = 288 pixels of 0xFF. The decoder depends on
                // EncodeNibbleRuns always writing that second byte for these two levels.
                if (run_value == 0 || run_value == 0xff)
                {
                    i++;
                    runLength = (runLength << 8) + data[i];
                }
                // The run length is checked before any write, so overlong data raises
                // FileLoadException instead of being clipped.
                if (position + runLength > output.Length)
                {
                    throw new FileLoadException("image file has invalid packed alpha values!");
                }
                for (j = position; j < position + runLength; j++)
                {
                    // Zero runs are skipped because the new array already holds zeros.
                    if (run_value > 0)
                    {
                        output[j] = run_value;
                    }
                }
                position += runLength;
            }

            return output;
        }
    /// <summary>
    /// Quantises each byte to its high nibble and merges neighbours with the same nibble. Levels
    /// 0x00 and 0xF0 allow runs up to 4095 and emit two bytes: (count &gt;&gt; 8) | level, then the
    /// low count byte. Other levels allow up to 15 and emit one byte, count | level.
    /// DecodeNibbleRuns reads this format, turning level 0x70 back into 0x77 and 0xF0 into 0xFF.
    /// </summary>
    public static byte[] EncodeNibbleRuns(byte[] data)
        {
            // Used for encoding grayscale images (alpha channel)
            int i, runLength;
            byte level;
            var output = new List<byte>();
            for (i = 0; i < data.Length; i++)
            {
                level = (byte)(data[i] & 0xf0);
                int maxRun = 0xFFF;
                if (level != 0 && level != 0xf0)
                {
                    maxRun = 0xf;
                }

                bool matching = true;
                runLength = 1;
                // runLength starts at 1 and stops before maxRun, so a one-byte token never has a
                // zero count and a two-byte count stays within 12 bits.
                while (matching && i < data.Length - 1 && runLength < maxRun)
                {
                    if ((data[i + 1] & 0xf0) == level)
                    {
                        runLength += 1;
                        i += 1;
                    }
                    else
                    {
                        matching = false;
                    }
                }

                if (level == 0 || level == 0xf0)
                {
                    byte first = (byte)((runLength >> 8) | level);
                    byte second = (byte)runLength;
                    output.Add(first);
                    output.Add(second);
                }
                else
                {
                    byte packed = (byte)(runLength | level);
                    output.Add(packed);
                }
            }

            return output.ToArray();
        }
    /// <summary>
    /// Walks a stream in the ExpandBitRuns form, adding up the 7-bit counts. Each time the sum
    /// reaches width*height, the bytes gathered so far become one chunk. It stops after count
    /// chunks, drops trailing bytes that do not complete a chunk, and does not carry any overshoot
    /// into the next chunk.
    /// </summary>
    public static List<byte[]> SplitRunChunks(int width, int height, byte[] data, int count)
        {
            int position;
            var output = new List<byte[]>(count);
            List<byte> chunk;
            int pixelCount = width * height;
            position = 0;
            chunk = new List<byte>();
            foreach (byte b in data)
            {
                int runLength = b & 0x7F;
                position += runLength;
                chunk.Add(b);
                if (position >= pixelCount)
                {
                    position = 0;
                    // ToArray copies the gathered bytes, so clearing and reusing chunk leaves the
                    // stored array unchanged.
                    output.Add(chunk.ToArray());

                    chunk.Clear();

                    if (output.Count == count)
                    {
                        break;
                    }
                }
            }

            return output;
        }
    /// <summary>
    /// Bytes at or above threshold form runs flagged with 0x80. Below threshold, a run grows only
    /// while both the current byte and the next are exactly 0, so a nonzero byte below threshold
    /// becomes a single unflagged token. Runs are capped at 125. Example with threshold 128:
    /// 0,0,0,200,210 give 0x03, 0x82. ExpandBitRuns turns these back into 0 and 255.
    /// </summary>
    public static byte[] EncodeThresholdRuns(byte[] data, byte threshold)
        {
            // RunLength encoding for 1 byte/pixel per channel.
            int i, runLength;
            byte run_type;
            bool matching;
            var output = new List<byte>();
            for (i = 0; i < data.Length; i++)
            {
                run_type = 0;

                if (data[i] >= threshold)
                {
                    run_type = 0x80;
                }

                matching = true;
                runLength = 1;
                while (matching &&
                       i < data.Length - 1 &&
                       runLength < 125)
                {
                    if (run_type == 0)
                    {
                        if (data[i] == 0 &&
                            data[i + 1] == 0)
                        {
                            runLength += 1;
                            i += 1;
                        }
                        else
                        {
                            matching = false;
                        }
                    }
                    else
                    {
                        if (data[i] >= threshold &&
                            data[i + 1] >= threshold)
                        {
                            runLength += 1;
                            i += 1;
                        }
                        else
                        {
                            matching = false;
                        }
                    }
                }

                run_type = (byte)((runLength & 0x7f) | run_type);
                output.Add(run_type);
            }

            return output.ToArray();
        }

    /// <summary>
    /// A byte with the high bit clear is one pixel of value (b &amp; 0x7F) &lt;&lt; 1. A byte with
    /// the high bit set takes a length whose first byte picks the size: below 128 one byte; below
    /// 192 two bytes with 6 high bits; below 224 three bytes; below 240 four bytes. A first length
    /// byte of 240 or more gives a length of 0 and writes nothing. EncodeVarintRuns writes this
    /// layout.
    /// </summary>
    public static byte[] DecodeSpanRuns(int width, int height, byte[] data)
        {
            int i, position;
            byte lengthByte;
            int tlen;
            var output = new byte[width * height];

            position = 0;
            for (i = 0; i < data.Length; i++)
            {
                // A run token is only started while at least two bytes remain.
                if (position >= output.Length || (i + 1 >= data.Length && (data[i] & 0x80) == 0x80))
                {
                    break;
                }
                // The low bit of the original value is lost, so 0x41 decodes as 0x40.
                int value = (data[i] & 0x7F) << 1;

                if ((data[i] & 0x80) != 0x80)
                {
                    // Single Pixel Run
                    output[position] = (byte)value;
                    position++;
                }
                else
                {
                    i++;
                    lengthByte = data[i];

                    tlen = 0;
                    if (lengthByte < 128)
                    {
                        tlen = lengthByte;
                    }
                    else if (lengthByte < 192)
                    {
                        // Missing length bytes end decoding before the run is written.
                        if (i + 1 >= data.Length)
                        {
                            break;
                        }
                        // Example: 0x85, 0x81, 0x2C give (0x01 << 8) | 0x2C = 300 pixels of value
                        // 10.
                        tlen = ((lengthByte & 0x3F) << 8) | data[++i];
                    }
                    else if (lengthByte < 224)
                    {
                        if (i + 2 >= data.Length)
                        {
                            break;
                        }
                        i++;
                        int run_length = ((lengthByte & 0x1F) << 16) | data[i] << 8;
                        tlen = run_length | data[++i];
                    }
                    else if (lengthByte < 240)
                    {
                        if (i + 3 >= data.Length)
                        {
                            break;
                        }
                        i++;
                        int run_length = ((lengthByte & 0x0F) << 24) | data[i] << 16;
                        run_length |= data[++i] << 8;
                        tlen = run_length | data[++i];
                    }

                    // Distribute pixels
                    for (int j = position; j < position + tlen; j++)
                    {
                        if (j < output.Length)
                        {
                            output[j] = (byte)value;
                        }

                    }

                    // position can pass the end here; the check at the top of the loop then stops
                    // decoding.
                    position += tlen;
                }
            }

            return output;
        }

    /// <summary>
    /// Uses the same length layout as DecodeSpanRuns, but the run flag is bit 0 and the value keeps
    /// bits 1-7. EncodeFlaggedRuns writes this form.
    /// </summary>
    public static byte[] DecodeParityRuns(int width, int height, byte[] data)
        {
            // Decode for 1 byte per pixel per channel
            int i, position;
            byte lengthByte;
            int tlen;
            var output = new byte[width * height];

            position = 0;
            for (i = 0; i < data.Length; i++)
            {
                if (position >= output.Length || (i + 1 >= data.Length && (data[i] & 0x01) == 0x01))
                {
                    break;
                }

                // Any nonzero value gets its low bit set back, so 0xFE decodes to 0xFF and 0x40 to
                // 0x41; zero stays zero.
                int value = data[i] & 0xFE;
                if (value != 0)
                {
                    value += 1;
                }

                if ((data[i] & 0x01) != 0x01)
                {
                    output[position] = (byte)value;
                    position++;
                }
                else
                {
                    // The check at the top of the loop ensures this byte exists.
                    lengthByte = data[++i];

                    tlen = 0;
                    if (lengthByte < 128)
                    {
                        tlen = lengthByte;
                    }
                    else if (lengthByte < 192)
                    {
                        // Missing extra length bytes stop decoding without writing the run.
                        if (i + 1 >= data.Length)
                        {
                            break;
                        }
                        tlen = ((lengthByte & 0x3F) << 8) | data[++i];
                    }
                    else if (lengthByte < 224)
                    {
                        if (i + 2 >= data.Length)
                        {
                            break;
                        }
                        i++;
                        int run_length = ((lengthByte & 0x1F) << 16) | data[i] << 8;
                        tlen = run_length | data[++i];
                    }
                    else if (lengthByte < 240)
                    {
                        if (i + 3 >= data.Length)
                        {
                            break;
                        }

                        i++;
                        int run_length = ((lengthByte & 0x0F) << 24) | data[i] << 16;
                        run_length |= data[++i] << 8;
                        tlen = run_length | data[++i];
                    }

                    for (int j = position; j < position + tlen; j++)
                    {
                        if (j < output.Length)
                        {
                            output[j] = (byte)value;
                        }

                    }

                    // Pixels past the end were skipped, and the next loop check ends decoding once
                    // position reaches the end.
                    position += tlen;
                }
            }

            return output;
        }

    /// <summary>
    /// Merges equal neighbours into runs of any length and writes them in the form DecodeSpanRuns
    /// reads. A single byte becomes value &gt;&gt; 1 with the high bit clear. A run becomes value
    /// &gt;&gt; 1 | 0x80 followed by a 1- to 4-byte length. Example: 300 bytes of 0x40 give 0xA0,
    /// 0x81, 0x2C. height only sets the starting list capacity.
    /// </summary>
    public static byte[] EncodeVarintRuns(byte[] data, int width, int height)
        {
            int runLength;

            var output = new List<byte>(height * 10);
            for (int i = 0; i < data.Length; i++)
            {
                byte value = data[i];
                bool matching = true;
                runLength = 1;
                while (matching && i < data.Length - 1)
                {
                    if (data[i + 1] == value)
                    {
                        runLength += 1;
                        i += 1;
                    }
                    else
                    {
                        matching = false;
                    }

                }

                if (runLength == 1)
                {
                    output.Add((byte)(value >> 1));
                }
                else
                {
                    output.Add((byte)(value >> 1 | 0x80));
                    // Each size class ORs a prefix into the top bits of its first byte (none,
                    // 0x80, 0xC0, 0xE0). Those are the ranges DecodeSpanRuns tests with 128, 192,
                    // 224 and 240.
                    if (runLength <= 0x7f)
                    {
                        output.Add((byte)runLength);
                    }
                    else if (runLength <= 0x3fff)
                    {
                        output.Add((byte)(runLength >> 8 | 0x80));
                        output.Add((byte)runLength);
                    }
                    else if (runLength <= 0x1FFFFF)
                    {
                        output.Add((byte)(runLength >> 16 | 0xC0));
                        output.Add((byte)(runLength >> 8));
                        output.Add((byte)runLength);
                    }
                    else if (runLength <= 0xFFFFFFF)
                    {
                        output.Add((byte)(runLength >> 24 | 0xE0));
                        output.Add((byte)(runLength >> 16));
                        output.Add((byte)(runLength >> 8));
                        output.Add((byte)runLength);
                    }
                }
            }

            output.TrimExcess();
            return output.ToArray();
        }

    /// <summary>
    /// Same run search and length classes as EncodeVarintRuns, but the whole value is kept and bit
    /// 0 carries the flag, for DecodeParityRuns. Example: five bytes of 0x40 give 0x41, 0x05, which
    /// decode to five pixels of 0x41. maxRun does not limit runs; it only appears in the log
    /// message.
    /// </summary>
    public static byte[] EncodeFlaggedRuns(byte[] data, int width, int height, int maxRun)
        {
            int runLength;

            var output = new List<byte>(height * 10);
            for (int i = 0; i < data.Length; i++)
            {
                byte value = data[i];
                bool matching = true;
                runLength = 1;
                while (matching && i < data.Length - 1)
                {
                    if (data[i + 1] == value)
                    {
                        runLength += 1;
                        i += 1;
                    }
                    else
                    {
                        matching = false;
                    }

                }

                if (runLength == 1)
                {
                    // Clearing bit 0 marks a single pixel; DecodeParityRuns sets that bit again
                    // for nonzero values.
                    output.Add((byte)(value & 0xfe));
                }
                else
                {
                    output.Add((byte)(value | 0x01));
                    if (runLength <= 0x7f)
                    {
                        output.Add((byte)runLength);
                    }
                    else if (runLength <= 0x3fff)
                    {
                        output.Add((byte)(runLength >> 8 | 0x80));
                        output.Add((byte)runLength);
                    }
                    else if (runLength <= 0x1FFFFF)
                    {
                        output.Add((byte)(runLength >> 16 | 0xC0));
                        output.Add((byte)(runLength >> 8));
                        output.Add((byte)runLength);
                    }
                    else if (runLength <= 0xFFFFFFF)
                    {
                        output.Add((byte)(runLength >> 24 | 0xE0));
                        output.Add((byte)(runLength >> 16));
                        output.Add((byte)(runLength >> 8));
                        output.Add((byte)runLength);
                    }
                }
            }

            DebugDraw.LogDebugOutput("Max run: " + maxRun.ToString() + "; Reallength: " + output.Count.ToString());
            output.TrimExcess();
            return output.ToArray();
        }
    /// <summary>
    /// A byte with the high bit set supplies a new value, shifted left by one within a byte so 0x85
    /// gives 0x0A, and writes one pixel. A byte with the high bit clear repeats the last value that
    /// many more times. value starts at 0, so leading count bytes write zeros. EncodeLineRuns
    /// writes this form.
    /// </summary>
    public static byte[] DecodeByteRuns(int width, int height, byte[] data)
        {
            var output = new byte[width * height];
            int position = 0;
            byte value = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if ((data[i] & 0x80) == 0x80)
                {
                    // Next pixel
                    value = (byte)(data[i] << 1);
                    if (position < output.Length)
                    {
                        output[position] = value;
                        position++;
                    }
                }
                else
                {
                    for (int j = 0; j < data[i]; j++)
                    {
                        if (position < output.Length)
                        {
                            output[position] = value;
                            position++;
                        }

                    }
                }
            }

            return output;
        }

    /// <summary>
    /// Groups a byte stream into runs and returns each run's length together with its start byte,
    /// stored as value &gt;&gt; 1 with 0x80 added when the run is longer than 1. Runs of 0 or 0xFF
    /// need exact repeats. Other runs accept following bytes that differ from the start byte by
    /// less than 5, as long as they are not 0 or 0xFF, and keep only the start byte. Example:
    /// 100,102,104,110 give lengths 3 and 1 with bytes 0xB2 and 0x37.
    /// </summary>
    public static Tuple<List<uint>, List<byte>> SplitRuns(byte[] data)
    {
        uint position;
        byte value, next;
        var output = new List<byte>(30000);
        var runs = new List<uint>(30000);

        position = 0;
        while (position < data.Length)
        {
            byte current;
            uint runLength;

            uint start = position;

            value = data[position];
            position += 1;
            while (position < data.Length)
            {
                if (value == 0 || value == 0xff)
                {
                    if (data[position] != value)
                    {
                        break;
                    }
                    position += 1;
                }
                else
                {
                    // current is always the run's first byte, so the tolerance is measured from
                    // that byte rather than from the previous one.
                    current = value;
                    next = data[position];
                    if (current != next && (next <= 0 || next == 0xff || (Math.Abs(next - current) >= 5)))
                    {
                        break;
                    }

                    position += 1;
                }
            }

            // Every entry in runs is at least 1, and the lengths add up to data.Length.
            runLength = position - start;
            if (runLength > 1)
            {
                value = (byte)((value >> 1) | 0x80);
            }
            else
            {
                value >>= 1;
            }

            runs.Add(runLength);
            output.Add(value);
        }

        return new Tuple<List<uint>, List<byte>>(runs, output);
    }

    /// <summary>
    /// Scans pixels the same way as EncodeRgb555Runs with useRuns on, but returns the lengths and
    /// packed words as parallel lists instead of a byte stream. Words with two or more extra pixels
    /// get the 0x20 flag and store the extra count in runs; every other word stores 1, which
    /// ExpandRgb555Lists ignores because the flag is clear.
    /// </summary>
    public static Tuple<List<uint>, List<uint>> SplitRgb555Runs(byte[] data, bool swapRedBlue)
        {
            int i;
            byte blue, green, red;
            var runs = new List<uint>();
            int packed;
            var outputArray = new List<uint>();
            for (i = 0; i < data.Length / 4; i++)
            {
                blue = data[4 * i]; // B
                green = data[(4 * i) + 1]; // G
                red = data[(4 * i) + 2]; // R
                if (swapRedBlue)
                {
                    blue = data[(4 * i) + 2]; // R
                    red = data[(4 * i)]; // B
                }

                int runLength = 0;
                bool matching = true;
                while (matching &&
                       i < (data.Length / 4) - 1 &&
                       runLength < 4095)
                {
                    byte nextBlue = data[4 * (i + 1)];
                    byte nextGreen = data[(4 * (i + 1)) + 1];

                    if (data[(4 * (i + 1)) + 2] == data[(4 * i) + 2] &&
                        nextGreen == green &&
                        nextBlue == data[4 * i])
                    {
                        runLength += 1;
                        i += 1;
                    }
                    else
                    {
                        matching = false;
                    }
                }

                blue = (byte)((blue >> 3) & 0x1f);
                green = (byte)((green >> 3) & 0x1f);
                red = (byte)((red >> 3) & 0x1f);
                packed = ((((blue << 11) & 0xF800) | ((green << 6) & 0x7C0)) | (red & 0x1F));
                if (runLength > 1)
                {
                    packed |= 0x20;
                }
                else if (runLength == 1)
                {
                    // One duplicate is packed again as its own word, the same as in
                    // EncodeRgb555Runs.
                    i -= 1;
                }

                outputArray.Add((uint)packed);
                if (runLength > 1)
                {
                    runs.Add((uint)runLength);
                }
                else
                {
                    runs.Add(1);
                }
            }

            return new Tuple<List<uint>, List<uint>>(runs, outputArray);
        }

    /// <summary>
    /// Decodes like DecodeRgb555Runs, writing blue, green, red, 255, but tracks a byte offset and
    /// stops a run when fewer than four output bytes remain.
    /// </summary>
    public static byte[] ExpandRgb555RunsUnsigned(int width, int height, byte[] data)
        {
            int i, position;
            var outputArray = new byte[width * height * 4]; // Array to hold the 32-bit color values
            position = 0;
            for (i = 0; i < data.Length; i++)
            {
                if (i + 1 >= data.Length)
                {
                    break;
                }
                int color = (data[i] & 0xFF) | ((data[++i] & 0xFF) << 8);
                int runLength;
                byte red = (byte)(((color >> 11) & 0x1F) << 3);
                byte green = (byte)(((color >> 6) & 0x1F) << 3);
                byte blue = (byte)((color & 0x1F) << 3);
                runLength = 1;
                if ((color & 0x20) == 0x20)
                {
                    if (i + 2 >= data.Length)
                    {
                        break;
                    }
                    // Adds 0 to 4095 extra pixels from the next byte and the low nibble of the
                    // byte after it.
                    runLength += (data[++i] & 0xFF) | ((data[++i] & 0x0F) << 8);
                }

                for (int j = 0; j < runLength; j++)
                {
                    if (position + 4 > outputArray.Length)
                    {
                        break;
                    }
                    outputArray[position++] = blue;
                    outputArray[position++] = green;
                    outputArray[position++] = red;
                    outputArray[position++] = 0xff;


                }
            }

            return outputArray; // return the raw pixels as a byte array
        }
    /// <summary>
    /// Packs four-byte pixels into little-endian words: the first byte &gt;&gt; 3 in bits 0-4, the
    /// second &gt;&gt; 2 in bits 5-10, the third &gt;&gt; 3 in bits 11-15; the fourth is skipped.
    /// Identical neighbours are counted and written by emit_run. data is expected to be a multiple
    /// of 4 bytes, because the three reads in one expression would otherwise index past the end.
    /// </summary>
    public static byte[] EncodeRgb555Stream(int width, int height, byte[] data)
    {
        var output = new List<byte>();
        byte serial = 0x20;
        ushort max_length = 0xFFF;
        ushort current_pixel = 0;
        uint counter = 0;
        int index = 0;
        while (index < data.Length)
        {
            // Green keeps six bits, so its lowest bit lands in bit 5, the same bit the decoders
            // treat as the run flag.
            int to_write = data[index++] >> 3 | data[index++] >> 2 << 5 | data[index++] >> 3 << 11;
            index++;
            if (to_write == current_pixel)
            {
                // Flushes at 4095 pixels and restarts the count at 0, so the next equal pixel
                // opens a new run instead of overflowing the 12-bit count.
                if (++counter == max_length)
                {
                    emit_run();
                    counter = 0;
                }
            }
            else
            {
                emit_run();
                current_pixel = (ushort)to_write;
                counter = 1;
            }
        }
        // Flushes the last run; emit_run reads counter and current_pixel from the enclosing
        // method.
        emit_run();

        return output.ToArray();

        void emit_run()
        {
            switch (counter)
            {
                case 0:
                    return;

                case 1:
                    // Clears bit 5 so a lone pixel is not read as a run, at the cost of green's
                    // lowest bit.
                    output.Add((byte)(current_pixel & ~serial));
                    output.Add((byte)((current_pixel & ~serial) >> 8));
                    return;

                // Two pixels cost the same four bytes as plain words or as a run, so they are
                // written plain.
                case 2:
                    for (int i = 0; i < 2; i++)
                    {
                        output.Add((byte)(current_pixel & ~serial));
                        output.Add((byte)((current_pixel & ~serial) >> 8));
                    }
                    return;
            }
            output.Add((byte)(current_pixel | serial));
            output.Add((byte)((current_pixel | serial) >> 8));
            // The count is stored as counter - 1 because decoders add 1. Example: counter 300
            // gives 299 | 0x3000 = 0x312B, written 0x2B, 0x31, and decoders read 1 + 0x12B = 300.
            // counter never exceeds 4095, so the value fits in 12 bits.
            output.Add((byte)((counter - 1) | 0x3000)); // (3 << 12) = 12288
            output.Add((byte)(((counter - 1) | 0x3000) >> 8));
        }
    }

    /// <summary>
    /// colors and runs are parallel lists. Only the low 16 bits of each colour are used, and
    /// runs[i] is read only when bit 5 is set, adding runs[i] pixels to the one pixel. Writes are
    /// blue, green, red, 255, and pixels beyond width*height are counted but not written.
    /// </summary>
    public static byte[] ExpandRgb555Lists(int width, int height, List<uint> colors, List<uint> runs)
    {
        // Used to parse runs directly at end of reading.
        int pixelIndex;

        var output = new byte[width * height * 4]; // Array to hold the 32-bit color values
        int runLength;
        int i;
        int pixelCount = width * height;
        pixelIndex = 0;
        for (i = 0; i < colors.Count; i++)
        {
            uint my_color = colors[i] & 0xffff;

            int red = (((int)my_color >> 11) & 0x1F) << 3;
            int green = (((int)my_color >> 6) & 0x1F) << 3;
            int blue = (((int)my_color & 0x1F) << 3);
            runLength = 1;

            if ((my_color & 0x20u) == 0x20u)
            {
                runLength += (int)runs[i];
            }

            // Write the repeated pixels to the output array
            while (runLength-- > 0)
            {
                pixelIndex += 1;
                if (pixelIndex > pixelCount)
                {
                    // continue rather than break: the while condition still decrements runLength,
                    // so the rest of the run is consumed without writing.
                    continue;
                }
                output[(pixelIndex - 1) * 4] = (byte)blue;
                output[((pixelIndex - 1) * 4) + 1] = (byte)green;
                output[((pixelIndex - 1) * 4) + 2] = (byte)red;
                output[((pixelIndex - 1) * 4) + 3] = 0xff;


            }
        }

        return output; // return the raw pixels as a byte array
    }

    /// <summary>
    /// runs and values are parallel, as SplitRuns returns them; values must have at least
    /// runs.Count entries. A value without the 0x80 flag writes one pixel and ignores runs[i]. A
    /// flagged value fills runs[i] pixels, clipped to the output.
    /// </summary>
    public static byte[] ExpandIndexedRuns(int width, int height, List<uint> runs, List<byte> values)
        {
            // Used to parse runs directly at end of reading.
            var output = new byte[width * height];
            int runLength;

            int position, j;
            position = 0;
            for (int i = 0; i < runs.Count; i++)
            {
                if (position >= output.Length || i >= runs.Count)
                {
                    break;
                }
                // Example: 0xB2 gives (0x32) << 1 = 100 with the run flag set.
                int value = (values[i] & 127) << 1;

                bool isSingle = !((values[i] & 128) == 128);

                // 254 becomes 255 so full-white bytes, halved by SplitRuns to 0x7F, come back as
                // 255.
                if (value == 254)
                {
                    value += 1;
                }

                if (isSingle)
                {
                    output[position] = (byte)value;
                    position += 1;
                }
                else
                {
                    runLength = (int)runs[i];
                    for (j = position; j < position + runLength; j++)
                    {
                        if (j < output.Length)
                        {
                            output[j] = (byte)value;
                        }

                    }
                    position += runLength;
                }

            }

            return output;

        }
    /// <summary>
    /// Reads height*2 rows of width/2 bytes each, which covers width*height bytes when width is
    /// even. Each row is encoded on its own, so runs never cross rows. A changed value is written
    /// as v &gt;&gt; 1 | 0x80, followed by a byte counting the extra repeats. Example row
    /// 0x40,0x40,0x40,0x80 gives 0xA0, 0x02, 0xC0, which DecodeByteRuns expands back.
    /// </summary>
    public static byte[] EncodeLineRuns(byte[] data, int width, int height)
        {
            int row, col;
            byte count;
            byte value;

            var output = new List<byte>();
            for (row = 0; row < height * 2; row++)
            {
                // previous starts at 0, while every value byte has its high bit set, so the first
                // pixel of a row always writes a value byte.
                byte previous = 0;
                count = 0;
                var lineRuns = new List<byte>();
                for (col = 0; col < width / 2; col++)
                {
                    value = (byte)((data[(row * (width / 2)) + col] >> 1) | 0x80);
                    // Input 0xFE or 0xFF gives 255 here and is stored as 252, which DecodeByteRuns
                    // decodes as 0xF8.
                    if (value == 255)
                    {
                        value = 252;
                    }

                    if (value != previous)
                    {
                        if (count != 0)
                        {
                            lineRuns.Add(count);
                        }

                        lineRuns.Add(value);
                        count = 0;
                        previous = value;
                    }
                    else
                    {
                        count += 1;
                        // After 125 repeats a count byte is flushed; the value stays current, so
                        // further repeats start a new count byte and DecodeByteRuns keeps
                        // repeating the same value.
                        if (count == 125)
                        {
                            lineRuns.Add(count);
                            count = 0;
                        }
                    }
                }

                if (count > 0)
                {
                    lineRuns.Add(count);
                }

                output.AddRange(lineRuns);
            }

            return output.ToArray();
        }
    /// <summary>
    /// Returns how many bytes are greater than zero; returns 0 for an empty array.
    /// </summary>
    public static int CountNonZero(byte[] data)
        {
            int count = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] > 0)
                {
                    count += 1;
                }
            }

            return count;
        }
}
