/*
 * Holds a row-major pixel buffer of width by height pixels and changes it in place. The bytes per
 * pixel are inferred from the buffer length, and every method indexes rows with that stride.
 * BuildNodes runs island detection on the buffer and flattens the island tree into a list of
 * ProfileState nodes holding ProfileItem entries. The other methods rewrite the first byte of
 * pixels, mirror each row, or reverse row order, and each returns the array it changed.
 */
using System.Collections.Generic;
using System.Diagnostics;

sealed class SliceBuffer
{
    #region Variables
    public byte DefaultOpacity = 255;

    public int DefaultLevel = 6;

    private byte[] data;

    private int bytesPerPixel;

    private int width = 0;

    private int height = 0;

    private List<ProfileState> nodes;
    #endregion

    #region Constructors
    public SliceBuffer(int width, int height, byte[] buffer)
    {
        this.width = width;
        this.height = height;
        // Integer division: a 4×2 image with a 32-byte buffer gives 4 bytes per pixel. Any
        // remainder is dropped, and a zero width or height throws DivideByZeroException.
        this.bytesPerPixel = buffer.Length / (width * height);
        this.data = buffer;
        this.SetNodes(new List<ProfileState>());
    }
    #endregion

    #region GetNodes
    public List<ProfileState> GetNodes()
    {
        return this.nodes;
    }
    #endregion

    #region SetNodes
    public void SetNodes(List<ProfileState> value)
    {
        this.nodes = value;
    }
    #endregion

    #region BuildNodes
    /// <summary>
    /// Each root island becomes a ProfileState whose items are its children; each grandchild
    /// becomes its own ProfileState, added to the list before its root. Example: one root with one
    /// child holding two grandchildren yields [grandchild, grandchild, root]. Deeper levels are not
    /// visited, and the list is not cleared, so repeated calls append.
    /// </summary>
    public void BuildNodes(int maxDepth)
    {
        var islands = new SupportIslandBuilder(data, width, height, true, bytesPerPixel, maxDepth).GetIslands(255);

        foreach (var island in islands)
        {
            var parentNode = new ProfileState();
            parentNode.SetItems(new List<ProfileItem>());
            parentNode.SetRecords(island.ProjectPoints());
            parentNode.SetBuffers(island.Points);
            parentNode.SetLevel(255);

            foreach (var islandChild in island.children)
            {
                var childItem = new ProfileItem();
                childItem.SetRecords(islandChild.ProjectPoints());
                childItem.SetBuffers(islandChild.Points);
                childItem.SetLevel(255);
                parentNode.GetItems().Add(childItem);

                foreach (var islandGrandChild in islandChild.children)
                {
                    var childNode = new ProfileState();
                    childNode.SetItems(new List<ProfileItem>());
                    childNode.SetRecords(islandGrandChild.ProjectPoints());
                    childNode.SetBuffers(islandGrandChild.Points);
                    childNode.SetLevel(255);

                    this.GetNodes().Add(childNode);
                }
            }

            this.GetNodes().Add(parentNode);
        }
    }
    #endregion

    #region ReplaceValue
    public void ReplaceValue(byte oldValue, byte newValue)
    {
        // Only the first byte of each pixel is compared and replaced; with 4 bytes per pixel,
        // indices 0, 4, 8 and so on are checked and the other channels stay as they are.
        for (int index = 0; index < data.Length; index += bytesPerPixel)
        {
            if (data[index] == oldValue)
            {
                data[index] = newValue;
            }
        }
    }
    #endregion

    #region RotateSlices
    /// <summary>
    /// Mirrors every row horizontally: pixel x moves to width-1-x with its channel bytes kept in
    /// order. Example: width 3 at one byte per pixel turns row [a, b, c] into [c, b, a]. Rows are
    /// mirrored into a separate array, so reads never see bytes already written.
    /// </summary>
    public byte[] RotateSlices()
    {
        for (int layer = 0; layer < this.height; layer++)
        {
            byte[] line = new byte[this.width * this.bytesPerPixel];

            for (int x = 0; x < this.width; x++)
            {
                int mirroredX = this.width - x - 1;

                for (int b = 0; b < this.bytesPerPixel; b++)
                {
                    line[mirroredX * this.bytesPerPixel + b] =
                    this.data[layer * this.bytesPerPixel * this.width + x * this.bytesPerPixel + b];
                }
            }

            // Copies the mirrored row back over the original row.
            for (int i = 0; i < line.Length; i++)
            {
                this.data[layer * this.bytesPerPixel * this.width + i] = line[i];
            }
        }

        return this.data;
    }

    /// <summary>
    /// Static form of RotateSlices on a buffer supplied by the caller. The single row array can be
    /// reused because each row writes every one of its width*bytesPerPixel entries before the copy
    /// back.
    /// </summary>
    public static byte[] RotateVolume(byte[] buffer, int width, int height, int bytesPerPixel)
    {
        Stopwatch watch = new Stopwatch();
        watch.Start();

        byte[] line = new byte[width * bytesPerPixel];

        for (int layer = 0; layer < height; layer++)
        {
            for (int x = 0; x < width; x++)
            {
                int mirroredX = width - x - 1;

                for (int b = 0; b < bytesPerPixel; b++)
                {
                    line[mirroredX * bytesPerPixel + b] =
                    buffer[layer * bytesPerPixel * width + x * bytesPerPixel + b];
                }

            }

            for (int i = 0; i < line.Length; i++)
            {
                buffer[layer * bytesPerPixel * width + i] = line[i];
            }
        }

        watch.Stop();

        return buffer;
    }

    public static byte[] FlipVolume(byte[] buffer, int width, int height, int bytesPerPixel)
    {
        Stopwatch watch = new Stopwatch();
        watch.Start();

        int index1 = 0;
        int index2 = 0;
        byte temp_value1 = 0;
        byte temp_value2 = 0;

        // Swaps row k with row height-1-k byte by byte; the loop stops at height/2, so with an odd
        // height the middle row, such as row 2 of 5, stays in place.
        for (int layer = 0; layer < height / 2; layer++)
        {
            int reversedLayer = height - layer - 1;

            for (int i = 0; i < width * bytesPerPixel; i++)
            {
                index1 = layer * width * bytesPerPixel + i;
                index2 = reversedLayer * width * bytesPerPixel + i;

                temp_value1 = buffer[index1];
                temp_value2 = buffer[index2];

                buffer[index1] = temp_value2;
                buffer[index2] = temp_value1;
            }
        }

        watch.Stop();

        return buffer;
    }

    /// <summary>
    /// Same row reversal as FlipVolume, applied to this buffer's own data and stride.
    /// </summary>
    public byte[] FlipSlices()
    {
        // Loop through each layer in half
        for (int layer = 0; layer < height / 2; layer++)
        {
            int reversedLayer = height - layer - 1;

            for (int i = 0; i < width * bytesPerPixel; i++)
            {
                int index1 = layer * width * bytesPerPixel + i;
                int index2 = reversedLayer * width * bytesPerPixel + i;

                byte temp_value1 = data[index1];
                byte temp_value2 = data[index2];

                data[index1] = temp_value2;
                data[index2] = temp_value1;
            }
        }

        return data;
    }
    #endregion
}
