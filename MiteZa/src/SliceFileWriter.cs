/*
 * Writes a plain-text slice job header to a stream: fixed section lines, the slice count, the
 * pixel density and its reciprocal per axis, the layer thickness scaled down by 1000, and the
 * machine size. It then writes the current Windows user, the profile name and the preview size.
 * Last come one line per slice with its white pixel count, and the total of those counts. Labels
 * and number formats come from pooled strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using MiteZa.fsettings;
using MiteZa.slicer;

internal sealed class SliceFileWriter
{
    public void WriteHeader(Stream stream, PrintProfile pp, Machine machine, SliceJob slicejob)
    {
        using StreamWriter sw = new StreamWriter(stream);
        // The writer is disposed when the method returns, which flushes it and also closes the
        // passed stream, so the caller cannot write to that stream afterwards.
        sw.WriteLine(StringPool.GetString(313619136));
        sw.WriteLine(StringPool.GetString(313619120));
        sw.WriteLine(string.Empty);
        sw.WriteLine(StringPool.GetString(313619100));
        sw.WriteLine(StringPool.GetString(313619082) + slicejob.AmountOfSlices.ToString());
        sw.WriteLine(string.Empty);
        sw.WriteLine(StringPool.GetString(313619318));
        // Gives pixels per unit of machine size. For example, 2560 pixels over 128 gives 20, and
        // its reciprocal, 0.05, is the size of one pixel.
        var pixelsizex = machine.PixelsX / machine.SizeX;
        var pixelsizey = machine.PixelsY / machine.SizeY;
        var exposuretimeX = 1f / pixelsizex;
        var exposuretimeY = 1f / pixelsizey;
        // Divided by 1000.0, so a thickness of 50 becomes 0.05 as a double.
        var exposuretimeZ = pp.LayerThickness / 1000.0;
        var hasburnedin = StringPool.GetString(313619283);
        sw.WriteLine(StringPool.GetString(313619267) + pixelsizex.ToString(StringPool.GetString(313765072)));
        sw.WriteLine(StringPool.GetString(313619232) + pixelsizey.ToString(StringPool.GetString(313765072)));
        // These lines reuse the prefixes of the two lines above but print the reciprocals with a
        // different format.
        sw.WriteLine(StringPool.GetString(313619267) + exposuretimeX.ToString(StringPool.GetString(313605867)));
        sw.WriteLine(StringPool.GetString(313619232) + exposuretimeY.ToString(StringPool.GetString(313605867)));
        sw.WriteLine(StringPool.GetString(313619201) + machine.PixelsX.ToString());
        sw.WriteLine(StringPool.GetString(313619422) + machine.PixelsY.ToString());
        sw.WriteLine(StringPool.GetString(313619391) + exposuretimeZ.ToString(StringPool.GetString(313605867)));
        sw.WriteLine(StringPool.GetString(313619356) + hasburnedin);
        sw.WriteLine(string.Empty);
        sw.WriteLine(StringPool.GetString(313560189));
        sw.WriteLine(StringPool.GetString(313560159) + machine.SizeX.ToString(StringPool.GetString(313763240)));
        sw.WriteLine(StringPool.GetString(313560124) + machine.SizeY.ToString(StringPool.GetString(313763240)));
        sw.WriteLine(StringPool.GetString(313560093) + machine.SizeZ.ToString(StringPool.GetString(313763240)));
        sw.WriteLine(StringPool.GetString(313560314));
        try
        {
            // Reading the Windows identity can throw, for example on platforms without Windows
            // identities. The catch writes a fixed line instead, so the header stays complete.
            sw.WriteLine(StringPool.GetString(313560277) + WindowsIdentity.GetCurrent().Name);
        }
        catch (Exception)
        {
            sw.WriteLine(StringPool.GetString(313560242));
        }
        sw.WriteLine(StringPool.GetString(313560205) + pp.PName);
        sw.WriteLine(string.Empty);
        sw.WriteLine(StringPool.GetString(313560426));
        sw.WriteLine(StringPool.GetString(313560410));
        // Only the first preview PNG export entry is used. When there is none, two fixed lines
        // take the place of the width and height.
        var exportfile = machine.exportfiles.FirstOrDefault(file => file.FTypeId == MachineExportFileType.PreviewPng);
        if (exportfile != null)
        {
            sw.WriteLine(StringPool.GetString(313560381) + exportfile.FPreviewWidth.ToString());
            sw.WriteLine(StringPool.GetString(313560359) + exportfile.FPreviewHeight.ToString());
        }
        else
        {
            sw.WriteLine(StringPool.GetString(313560337));
            sw.WriteLine(StringPool.GetString(313560567));
        }
        sw.WriteLine(string.Empty);
        sw.WriteLine(string.Empty);
        sw.WriteLine(StringPool.GetString(313560541));
        // The running total is a long, which gives more headroom than an int when summing many
        // per-slice counts.
        long num = 0;
        foreach (Slice slice in slicejob.Slices)
        {
            sw.WriteLine(slice.FileName + StringPool.GetString(313560523) + slice.WhitePixelcount.ToString());
            num += slice.WhitePixelcount;
        }
        sw.WriteLine(string.Empty);
        sw.WriteLine(StringPool.GetString(313560513));
        // Equals the sum of the counts listed above. For example, slices with 100 and 250 white
        // pixels give 350.
        sw.WriteLine(StringPool.GetString(313560482) + num.ToString());
    }
}
