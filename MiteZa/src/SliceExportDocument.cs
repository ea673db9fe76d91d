/*
 * Slice renderer for TIFF slice sets, writing each layer to its own file inside the directory
 * FilePath. The machine's slice format sets a reversed flag and a bit depth of 1 or 8. LoadSlices
 * wraps each Layer in a TiffImageCodec; ProcessLayer finds a layer's codec and gives it a newly
 * created file stream; IsFileHandled accepts two extensions and passes a stream to a new codec,
 * which it appends to Slices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa.fsettings;
using SkiaSharp;

sealed class SliceExportDocument : SliceRendererBase
{
    #region Variables
    private bool reversed;

    private int bitDepth = 1;
    #endregion

    #region Constructors
    public SliceExportDocument
    (
        string path, 
        Machine machine, 
        PrintProfile profile, 
        SKBitmap glyph, 
        int i, 
        float pixelSize
    ) 
    : base(machine, profile, path)
    {
        this.SetIsPrepared(true);

        this.SliceCount = i;

        // Only the two _Reversed formats set the flag; for example, Tiff8_Reversed gives reversed
        // true with a bit depth of 8.
        if (machine.SliceFormatId == SliceFormat.Tiff1_Reversed 
        ||  machine.SliceFormatId == SliceFormat.Tiff8_Reversed)
        {
            this.SetReversed(true);
        }
        else
        {
            this.SetReversed(false);
        }

        if (machine.SliceFormatId == SliceFormat.Tiff8 
        ||  machine.SliceFormatId == SliceFormat.Tiff8_Reversed)
        {
            this.SetBitDepth(8);
            // 8-bit formats return here, so SetSampleCount(None) runs only for the 1-bit path and
            // 8-bit formats leave the sample count unchanged.
            return;
        }

        this.SetBitDepth(1);
        
        this.SetSampleCount(AntiAliasingSamples.None);
    }

    /// <summary>
    /// The path-only constructor leaves reversed false and bit depth at its field default of 1.
    /// </summary>
    public SliceExportDocument(string path) : base(path)
    { 
        this.SetIsPrepared(true);
    }
    #endregion

    #region IsReversed
    public bool IsReversed()
    {
        return this.reversed;
    }
    #endregion

    #region SetReversed
    public void SetReversed(bool isFlipped)
    {
        this.reversed = isFlipped;
    }
    #endregion

    #region GetBitDepth
    public int GetBitDepth()
    {
        return this.bitDepth;
    }
    #endregion

    #region SetBitDepth
    public void SetBitDepth(int bitDepth)
    {
        this.bitDepth = bitDepth;
    }
    #endregion

    #region GetFormatName
    public override string GetFormatName()
    {
        return this.FilePath;
    }
    #endregion

    #region LoadSlices
    public override void LoadSlices(List<Layer> file)
    {
        foreach (Layer readwrite in file)
        {
            // The running Slices count is passed as the first argument, so successive layers get
            // consecutive values after any slices already present; the file name argument starts
            // null.
            var neoStairstepFile =
            new TiffImageCodec
            (
                this.Slices.Count,
                readwrite.ZMm,
                readwrite.TMm,
                null
            );

            neoStairstepFile.AssignParts(readwrite.GetParts());

            Slices.Add(neoStairstepFile);
        }
    }
    #endregion

    #region ProcessLayer
    protected override void ProcessLayer(int layerIndex)
    {
        Layer file =

        this.Slices.Where(slice => slice.LayerNrZeroBased == layerIndex).FirstOrDefault();

        // A layer index with no matching slice is skipped without writing anything.
        if (file == null)
        {
            return;
        }

        var stairstepFile = (TiffImageCodec)file; 

        // The file name is built once from the slice file name pattern through ExpandPlaceholders
        // and then cached on the codec.
        if (stairstepFile.Filename == null)
        {
            stairstepFile.Filename = stairstepFile.ExpandPlaceholders(this.GetSliceFileName(), this);
        }

        // FileMode.Create replaces any existing file of that name in the FilePath directory.
        var fileStream = new FileStream(this.FilePath + FileSystemUtils.GetDirectorySeparator() + stairstepFile.Filename, FileMode.Create);
        
        try
        {
            stairstepFile.ReadFrom(fileStream, this);
        }
        finally
        {
            fileStream.Dispose();
        }
    }
    #endregion

    #region IsFileHandled
    public override bool IsFileHandled(Stream stream, string fileName)
    {
        var extensionStr = FileSystemUtils.GetNormalizedExtension(fileName);

        // Any other extension returns false without touching the stream or Slices.
        if (extensionStr.Equals(StringPool.GetString(313731040)) == false &&
            extensionStr.Equals(StringPool.GetString(313731031)) == false)
            return false;

        // The codec is built with zeros and the file name, handed the stream, and appended to
        // Slices.
        var stairstepFile = new TiffImageCodec(0, 0, 0, fileName);
        stairstepFile.WriteTo(stream, this);
        this.Slices.Add(stairstepFile);

        return true;
    }
    #endregion
}
