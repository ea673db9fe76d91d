/*
 * Turns three text sections (header, per-layer and footer) into ScriptTemplate lists and writes a
 * G-code file from them. LoadSections fills the lists with one template per text line and reports
 * whether every template evaluated and is balanced. WriteGCode then renders the header once, the
 * layer section once per slice, and the footer once into the file at the given path. The lists are
 * state shared between the two methods, so LoadSections or the setters must run first for
 * WriteGCode to have templates to render. The overload taking a SliceBuildConfig can also write a
 * fixed block of build and machine values first.
 */
using MiteZa.fjobV2.machineexportfiles.gcode_zaxis;
using MiteZa.fsettings;
using MiteZa.slicer;
using MiteZa.slicer.creationworkshop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Holds the loaded templates between LoadSections and WriteGCode; nothing here clears them, so one
/// instance keeps adding to the same lists.
/// </summary>
internal sealed class GCodeExporter2
{
    /// <summary>
    /// Rendered once at the start of the file, with layer index 0 and pixel count 0.
    /// </summary>
    private List<ScriptTemplate> headerLines;

    /// <summary>
    /// Rendered once for every slice of the job, in slice order.
    /// </summary>
    private List<ScriptTemplate> layerLines;

    /// <summary>
    /// Rendered once after the last slice, with layer index 0 and pixel count 0.
    /// </summary>
    private List<ScriptTemplate> footerLines;

    /// <summary>
    /// Read only by the WriteGCode overload that takes a SliceBuildConfig; the other overload never
    /// writes the extra block.
    /// </summary>
    private bool extendedHeader;
    /// <summary>
    /// Starts with empty lists so LoadSections can add to them straight away.
    /// </summary>
    public GCodeExporter2(bool extendedHeader)
    {
        SetHeaderLines( new List<ScriptTemplate>());
        SetFooterLines( new List<ScriptTemplate>());
        SetLayerLines( new List<ScriptTemplate>());
        SetExtendedHeader(extendedHeader);
    }
    public List<ScriptTemplate> GetHeaderLines()
    {
        return headerLines;
    }

    /// <summary>
    /// Stores the caller's list itself, so later LoadSections calls add into that same list; a null
    /// list makes LoadSections throw a NullReferenceException.
    /// </summary>
    public void SetHeaderLines(List<ScriptTemplate> lines)
    {
        headerLines = lines;
    }
    public List<ScriptTemplate> GetLayerLines()
    {
        return layerLines;
    }

    public void SetLayerLines(List<ScriptTemplate> lines)
    {
        layerLines = lines;
    }
    public List<ScriptTemplate> GetFooterLines()
    {
        return footerLines;
    }

    public void SetFooterLines(List<ScriptTemplate> lines)
    {
        footerLines = lines;
    }
    public bool GetExtendedHeader()
    {
        return extendedHeader;
    }

    public void SetExtendedHeader(bool value)
    {
        extendedHeader = value;
    }
    /// <summary>
    /// Appends to the existing lists rather than replacing them. Every line is added even when some
    /// fail, so on a false result the lists still hold the invalid templates.
    /// </summary>
    public bool LoadSections(string header, string layer, string footer)
    {
        // Splits only on Environment.NewLine, so text using another line ending stays one line. An
        // empty section still yields one empty part, so it adds one template.
        var headerParts = header.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        var layerParts = layer.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        var footerParts = footer.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        // Progress runs over all three sections as one range: with 2 header, 3 layer and 1 footer
        // lines, total is 6 and index goes 0 to 5.
        int total  = headerParts.Length + layerParts.Length + footerParts.Length;
        int index  = 0;
        foreach (string text in headerParts)
        {
            GetHeaderLines().Add(new ScriptTemplate(text));
            Logger.Write(index, total, ResourceStrings.GetText295());
            index++;
        }
        foreach (string text in layerParts)
        {
            GetLayerLines().Add(new ScriptTemplate(text));
            Logger.Write(index, total, ResourceStrings.GetText295());
            index++;
        }
        foreach (string text in footerParts)
        {
            GetFooterLines().Add(new ScriptTemplate(text));
            Logger.Write(index, total, ResourceStrings.GetText295());
            index++;
        }
        // A template fails if it did not evaluate or is not balanced; any failure in the header
        // stops the check and returns false.
        if (GetHeaderLines().Where((ScriptTemplate  arg) => !arg.EvaluationOk || !arg.IsBalanced()).Count() > 0)
        {
            return false;
        }
        if (GetLayerLines().Where((ScriptTemplate  arg) => !arg.EvaluationOk || !arg.IsBalanced()).Count() > 0)
        {
            return false;
        }
        // True only when no footer template fails, after the header and layer checks have passed.
        return GetFooterLines().Where((ScriptTemplate  arg) => !arg.EvaluationOk || !arg.IsBalanced()).Count() <= 0;
    }

    /// <summary>
    /// Creates or overwrites the file at path and returns the same path string once the writer is
    /// closed.
    /// </summary>
    public string WriteGCode(string path, SliceJob job, Machine machine, PrintProfile profile, SliceBuildConfig buildConfig)
    {
        using (var streamWriter = new StreamWriter(path))
        {
            int count = job.Slices.Count;
            // Picks the line ending from the machine setting; any other value leaves the writer's
            // default NewLine in place.
            if (machine.GCodeLineEnding == GCodeEndOfLineChar.CR)
            {
                streamWriter.NewLine = StringPool.GetString(313769894);
            }
            else if (machine.GCodeLineEnding == GCodeEndOfLineChar.CRLF)
            {
                streamWriter.NewLine = StringPool.GetString(313769905);
            }
            else if (machine.GCodeLineEnding == GCodeEndOfLineChar.LF)
            {
                streamWriter.NewLine = StringPool.GetString(313758690);
            }
            // Writes a block of build-config values, the slice count and the machine's X, Y and Z
            // sizes before any template output.
            if (GetExtendedHeader())
            {
                streamWriter.WriteLine(StringPool.GetString(313561009));
                streamWriter.WriteLine(StringPool.GetString(313560963) + string.Format(StringPool.GetString(313559134), buildConfig.DotsPermmX) + StringPool.GetString(313559116));
                streamWriter.WriteLine(StringPool.GetString(313559103) + string.Format(StringPool.GetString(313559134), buildConfig.DotsPermmY) + StringPool.GetString(313559116));
                streamWriter.WriteLine(StringPool.GetString(313559066) + buildConfig.XResolution + StringPool.GetString(313559289));
                streamWriter.WriteLine(StringPool.GetString(313559278) + buildConfig.YResolution + StringPool.GetString(313559289));
                streamWriter.WriteLine(StringPool.GetString(313559245) + string.Format(StringPool.GetString(313559134), buildConfig.InkConfig.SliceHeight) + StringPool.GetString(313559208));
                streamWriter.WriteLine(StringPool.GetString(313559196) + buildConfig.InkConfig.LayerTime + StringPool.GetString(313559419));
                streamWriter.WriteLine(StringPool.GetString(313559407) + buildConfig.RenderOutlines);
                streamWriter.WriteLine(StringPool.GetString(313559370) + buildConfig.OutlineWidth_Inset);
                streamWriter.WriteLine(StringPool.GetString(313559337) + buildConfig.OutlineWidth_Outset);
                streamWriter.WriteLine(StringPool.GetString(313559300) + buildConfig.InkConfig.FirstLayerTime + StringPool.GetString(313559419));
                streamWriter.WriteLine(StringPool.GetString(313559523) + buildConfig.InkConfig.NumberofBottomLayers + StringPool.GetString(313559289));
                streamWriter.WriteLine(StringPool.GetString(313559486) + buildConfig.BlankTime + StringPool.GetString(313559419));
                streamWriter.WriteLine(StringPool.GetString(313559453) + buildConfig.Direction + StringPool.GetString(313757229));
                streamWriter.WriteLine(StringPool.GetString(313559672) + buildConfig.LiftDistance + StringPool.GetString(313559208));
                streamWriter.WriteLine(StringPool.GetString(313559639) + 0 + StringPool.GetString(313757229));
                streamWriter.WriteLine(StringPool.GetString(313559602) + buildConfig.AntiAliasing + StringPool.GetString(313757229));
                streamWriter.WriteLine(StringPool.GetString(313559569) + buildConfig.AntiAliasingValue + StringPool.GetString(313559289));
                streamWriter.WriteLine(StringPool.GetString(313559788) + string.Format(StringPool.GetString(313559134), buildConfig.LiftFeedRate) + StringPool.GetString(313559755));
                streamWriter.WriteLine(StringPool.GetString(313559741) + string.Format(StringPool.GetString(313559134), buildConfig.BottomLiftFeedRate) + StringPool.GetString(313559755));
                streamWriter.WriteLine(StringPool.GetString(313559704) + string.Format(StringPool.GetString(313559134), buildConfig.LiftRetractRate) + StringPool.GetString(313559755));
                streamWriter.WriteLine(StringPool.GetString(313559927) + buildConfig.FlipX + StringPool.GetString(313757229));
                streamWriter.WriteLine(StringPool.GetString(313559890) + buildConfig.FlipY + StringPool.GetString(313757229));
                streamWriter.WriteLine(StringPool.GetString(313559857));
                // Uses the same slice count that bounds the layer loop below.
                streamWriter.WriteLine(StringPool.GetString(313559815) + count);
                streamWriter.WriteLine(StringPool.GetString(313560035));
                streamWriter.WriteLine(StringPool.GetString(313559993) + machine.SizeX + StringPool.GetString(313559956));
                streamWriter.WriteLine(StringPool.GetString(313559947) + machine.SizeY + StringPool.GetString(313559956));
                streamWriter.WriteLine(StringPool.GetString(313558118) + machine.SizeZ + StringPool.GetString(313559956));
                streamWriter.WriteLine(StringPool.GetString(313558085));
            }
            PrintSession.UpdateModelCounts();
            // Converts the profile's total time for all slices to whole seconds by truncating:
            // 12,345 ms gives 12.345, stored as 12.
            int totalSeconds  = (int) (profile.CalculateTotalTimeMs(count) / 1000f);
            foreach (ScriptTemplate attribute in GetHeaderLines())
            {
                // Header lines get layer index 0 and a white-pixel count of 0, as no single slice
                // applies.
                streamWriter.WriteLine(attribute.RenderTemplate(0, count, profile, machine, totalSeconds, 0));
            }
            // Each slice renders every layer template in turn, passing its index and its own
            // WhitePixelcount. With 3 slices and 2 layer lines, this writes 6 lines.
            for (int layerIndex  = 0; layerIndex  < count; layerIndex ++)
            {
                Slice slice = job.Slices[layerIndex ];
                foreach (ScriptTemplate attribute2 in GetLayerLines())
                {
                    streamWriter.WriteLine(attribute2.RenderTemplate(layerIndex , count, profile, machine, totalSeconds, slice.WhitePixelcount));
                }
            }
            // Footer lines are rendered like the header, with index 0 and pixel count 0.
            foreach (ScriptTemplate attribute3 in GetFooterLines())
            {
                streamWriter.WriteLine(attribute3.RenderTemplate(0, count, profile, machine, totalSeconds, 0));
            }
        }
        return path;
    }

    /// <summary>
    /// Same output as the other overload without the extended block, whatever GetExtendedHeader
    /// returns.
    /// </summary>
    public string WriteGCode(string path, SliceJob job, Machine machine, PrintProfile profile)
    {
        using (var streamWriter = new StreamWriter(path))
        {
            int count = job.Slices.Count;
            if (machine.GCodeLineEnding == GCodeEndOfLineChar.CR)
            {
                streamWriter.NewLine = StringPool.GetString(313769894);
            }
            else if (machine.GCodeLineEnding == GCodeEndOfLineChar.CRLF)
            {
                streamWriter.NewLine = StringPool.GetString(313769905);
            }
            else if (machine.GCodeLineEnding == GCodeEndOfLineChar.LF)
            {
                streamWriter.NewLine = StringPool.GetString(313758690);
            }
            PrintSession.UpdateModelCounts();
            // Truncated to whole seconds in the same way as the other overload.
            int totalSeconds  = (int) (profile.CalculateTotalTimeMs(count) / 1000f);
            foreach (ScriptTemplate attribute in GetHeaderLines())
            {
                streamWriter.WriteLine(attribute.RenderTemplate(0, count, profile, machine, totalSeconds , 0));
            }
            // One pass per slice, as in the other overload, so each layer template appears once
            // for every slice.
            for (int i = 0; i < count; i++)
            {
                Slice slice = job.Slices[i];
                foreach (ScriptTemplate attribute2 in GetLayerLines())
                {
                    streamWriter.WriteLine(attribute2.RenderTemplate(i, count, profile, machine, totalSeconds , slice.WhitePixelcount));
                }
            }
            foreach (ScriptTemplate attribute3 in GetFooterLines())
            {
                streamWriter.WriteLine(attribute3.RenderTemplate(0, count, profile, machine, totalSeconds , 0));
            }
        }
        return path;
    }
}
