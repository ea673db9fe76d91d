/*
 * Exports sliced layers as a G-code text file, using the current print profile and machine
 * settings held in PrintSession. The constructor copies speeds and adaptive-layer limits from the
 * profile, sets the static option flags, and parses the machine's line format into the static Has*
 * and *Value fields. ExecuteCore calls WriteGCodeFile, which builds one LayerStack per Layer,
 * slices the stacks and builds their offsets, and optionally builds infill and sorted paths. It
 * then streams the start, per-layer and end template lines around each stack's own G-code, and
 * ReplaceLayerTokens fills layer counts, progress and session totals into each rendered template
 * line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MiteZa.fsettings;

/// <summary>
/// Registers the exporter as a save command for the .gcode extension, with the help text shown.
/// </summary>
[MenuItem(".gcode", CommandCategory.Save, "\r\n   GCode files contain XYZ coordinates for controlling your SLA machine. All settings are residing inside the print profiles. Keep in mind your export origin required by your printer.\r\n    ", 0)]
internal sealed class GCodeExporter : FileOperationBase
{
    /// <summary>
    /// Holds one LayerStack per entry of models, in the same order; WriteGCodeFile rebuilds it on
    /// every call.
    /// </summary>
    private List<LayerStack> layerStacks;
    private float travelSpeed;
    private float bottomSpeed;
    private float normalSpeed;

    /// <summary>
    /// These are the speeds at the two ends of the adaptive thickness range. WriteGCodeFile
    /// interpolates between them for non-bottom layers when the slicer outline isn't shown.
    /// </summary>
    private float adaptiveSpeedMin;
    private float adaptiveSpeedMax;
    /// <summary>
    /// Stored as the profile values divided by 1000, e.g. a profile value of 50 becomes 0.05, and
    /// compared against LayerStack.GetThickness when the adaptive speed is computed.
    /// </summary>
    private float adaptiveThicknessMin;
    private float adaptiveThicknessMax;

    /// <summary>
    /// Results of ParseLineFormat. They are static, so every instance shares them and each newly
    /// constructed exporter overwrites what the previous one parsed.
    /// </summary>
    public static Boolean HasFeed, HasExtrude, HasZMove;
    public static String FeedValue, XValue, YValue, ZValue, DefaultValue;

    private List<Layer> models;

    /// <summary>
    /// Reads every setting from the current profile and machine at construction, so profile changes
    /// made afterwards don't reach this instance's speeds.
    /// </summary>
    public GCodeExporter(ExportContext context, ProgressCallback progress, String ExportFile, List<Layer> pobjModels) : base(context, progress, ExportFile, false)
    {
        this.SetSourcePath(ExportFile);
        this.SetFileName(Path.GetFileName(ExportFile));

        this.models = pobjModels;

        this.SetBottomSpeed(PrintSession.GetCurrentPrintProfile().SLASpeedBottom);
        this.SetTravelSpeed(PrintSession.GetCurrentPrintProfile().SLASpeedTravel);
        this.SetNormalSpeed(PrintSession.GetCurrentPrintProfile().SLASpeedNormal);

        this.adaptiveSpeedMax = PrintSession.GetCurrentPrintProfile().SLASpeedAdaptiveLayersMax;
        this.adaptiveSpeedMin = PrintSession.GetCurrentPrintProfile().SLASpeedAdaptiveLayersMin;
        this.adaptiveThicknessMax = PrintSession.GetCurrentPrintProfile().AdaptiveLayerThicknessMax / 1000f;
        this.adaptiveThicknessMin = PrintSession.GetCurrentPrintProfile().AdaptiveLayerThicknessMin / 1000f;

        // These option flags are static, so assigning them here changes them for every exporter,
        // not only this one.
        UseRandomNextPoint = PrintSession.GetCurrentPrintProfile().SLARandomNextPoint;
        UseInfill = PrintSession.GetCurrentPrintProfile().SLAInfill;
        WallsStartFromInside = PrintSession.GetCurrentPrintProfile().SLAWallsStartFromInside;
        OutputOriginalContour = PrintSession.GetCurrentPrintProfile().SLAOutputOriginalMeshContour;
        SkipSupports = PrintSession.GetCurrentPrintProfile().SLASkipSupports;


        // Parses the current machine's line format so the static Has* and *Value fields match that
        // machine.
        ParseLineFormat(PrintSession.GetCurrentMachine().GCodeLineFormat);


    }
    /// <summary>
    /// Defaults used until a constructor copies the profile values in; UseInfill decides whether
    /// WriteGCodeFile runs the infill and path pass.
    /// </summary>
    public static Boolean UseInfill = true;
    public static Boolean UseRandomNextPoint = false;
    public static Boolean WallsStartFromInside = false;
    public static Boolean OutputOriginalContour = false;
    public static Boolean SkipSupports = false;

    private List<LayerStack> GetLayerStacks()
    {
        return this.layerStacks;
    }
    private void SetLayerStacks(List<LayerStack> pobjList)
    {
        this.layerStacks = pobjList;
    }


    private float GetTravelSpeed()
    {
        return this.travelSpeed;
    }
    private void SetTravelSpeed(float vl)
    {
        this.travelSpeed = vl;
    }


    private float GetBottomSpeed()
    {
        return this.bottomSpeed;
    }
    private void SetBottomSpeed(float vl)
    {
        this.bottomSpeed = vl;
    }
    private float GetNormalSpeed()
    {
        return this.normalSpeed;
    }
    private void SetNormalSpeed(float vl)
    {
        this.normalSpeed = vl;
    }



    /// <summary>
    /// Resets the flags and value strings to pooled defaults, then splits the format on a pooled
    /// separator and inspects each segment by its first character. Segments starting with a
    /// character other than F, E, Z, X or Y are ignored.
    /// </summary>
    public static void ParseLineFormat(String pdrtGCodeFormat)
    {
        // A null or empty format falls back to a pooled default, so the split below always has
        // input.
        if (String.IsNullOrEmpty(pdrtGCodeFormat))
        {
            pdrtGCodeFormat = StringPool.GetString(313642424);
        }

        // Reset first, so that a flag from an earlier format does not survive when the new format
        // lacks that segment.
        GCodeExporter.HasExtrude = false;
        GCodeExporter.HasFeed = false;
        GCodeExporter.HasZMove = false;

        FeedValue = StringPool.GetString(313763240);
        XValue = StringPool.GetString(313762683);
        YValue = StringPool.GetString(313762683);
        ZValue = StringPool.GetString(313762683);
        DefaultValue = StringPool.GetString(313723746);


        // RemoveEmptyEntries means each segment has at least one character, which keeps
        // partGCodeFormat[0] in range.
        String[] arrSegments = pdrtGCodeFormat.Split(new String[] { StringPool.GetString(313760837) }, StringSplitOptions.RemoveEmptyEntries);
        Int32 intValue = 0;
        foreach (String partGCodeFormat in arrSegments)
        {
            switch (partGCodeFormat[0])
            {
                case 'F':
                    GCodeExporter.HasFeed = true;

                    // After three pooled substrings are stripped, a remainder that parses as an
                    // integer is clamped to 0..6 and appended to a pooled prefix. E.g. a remainder
                    // of 9 yields the prefix plus 6, while a non-numeric remainder keeps the
                    // default set above.
                    if (Int32.TryParse(partGCodeFormat.Replace(StringPool.GetString(313568095), String.Empty).Replace(StringPool.GetString(313644747), String.Empty).Replace(StringPool.GetString(313630574), String.Empty), out intValue))
                    {
                        FeedValue = StringPool.GetString(313568095) + MathUtil.Clamp(intValue, 0, 6).ToString();
                    }
                    break;
                case 'E':
                    GCodeExporter.HasExtrude = true;

                    // Parsed like the F segment with a different first substring removed; the
                    // clamped result is stored in FeedValue.
                    if (Int32.TryParse(partGCodeFormat.Replace(StringPool.GetString(313568087), String.Empty).Replace(StringPool.GetString(313644747), String.Empty).Replace(StringPool.GetString(313630574), String.Empty), out intValue))
                    {
                        FeedValue = StringPool.GetString(313568095) + MathUtil.Clamp(intValue, 0, 6).ToString();
                    }
                    break;

                // The Z, X and Y segments follow the same strip, parse and clamp steps, and only Z
                // sets a Has* flag.
                case 'Z':
                    GCodeExporter.HasZMove = true;

                    if (Int32.TryParse(partGCodeFormat.Replace(StringPool.GetString(313602090), String.Empty).Replace(StringPool.GetString(313644747), String.Empty).Replace(StringPool.GetString(313630574), String.Empty), out intValue))
                    {
                        ZValue = StringPool.GetString(313568095) + MathUtil.Clamp(intValue, 0, 6).ToString();
                    }

                    break;
                case 'X':
                    if (Int32.TryParse(partGCodeFormat.Replace(StringPool.GetString(313602106), String.Empty).Replace(StringPool.GetString(313644747), String.Empty).Replace(StringPool.GetString(313630574), String.Empty), out intValue))
                    {
                        XValue = StringPool.GetString(313568095) + MathUtil.Clamp(intValue, 0, 6).ToString();
                    }

                    break;
                case 'Y':
                    if (Int32.TryParse(partGCodeFormat.Replace(StringPool.GetString(313602098), String.Empty).Replace(StringPool.GetString(313644747), String.Empty).Replace(StringPool.GetString(313630574), String.Empty), out intValue))
                    {
                        YValue = StringPool.GetString(313568095) + MathUtil.Clamp(intValue, 0, 6).ToString();
                    }

                    break;
            }
        }
    }


    /// <summary>
    /// Throws ArgumentNullException before progress starts when no target path is set. Otherwise it
    /// writes the file, stops timing and reports through resultCallback with false and null.
    /// </summary>
    protected override void ExecuteCore()
    {


        if (String.IsNullOrEmpty(this.GetSourcePath()))
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }

        this.BeginProgress();

        this.WriteGCodeFile(this.GetSourcePath());


        this.StopTiming();
        this.resultCallback?.Invoke(false, null);
    }
    /// <summary>
    /// Runs three timed phases: slicing with offsets, the optional infill and paths, and writing.
    /// Each phase's time goes to DebugDraw, and the overall time goes to SetElapsedMs.
    /// </summary>
    public void WriteGCodeFile(String filename)
    {

        Stopwatch sw = new Stopwatch();
        sw.Start();

        Stopwatch sw2 = new Stopwatch();

        // The per-layer timing below reads PrintSession.TotalTime, and ReplaceLayerTokens prints
        // the totals, so they are reset at the start of each export.
        PrintSession.TotalWeight = 0.0M;
        PrintSession.TotalTime = 0.0;
        PrintSession.AlignmentX = PlanarVector.Zero;
        PrintSession.EstimatedFilament = 0.0f;

        sw2.Restart();

        this.SetLayerStacks(new List<LayerStack>());

        PrintProfile pprPrintProfile = PrintSession.GetCurrentPrintProfile();

        // Both offset lists use the same spot size and wall settings; only the custom offset
        // string differs between model parts and supports.
        List<Single> offsets = PrintProfile.BuildSlicePositions(
            pprPrintProfile.SLASpotSize,
            pprPrintProfile.SLAWallThickness,
            pprPrintProfile.SLAInnerWallLineWidth,
            pprPrintProfile.SLAUseCustomOffsets,
            pprPrintProfile.SLACustomOffsets
            );

        List<Single> offsetsSupports = PrintProfile.BuildSlicePositions(
            pprPrintProfile.SLASpotSize,
            pprPrintProfile.SLAWallThickness,
            pprPrintProfile.SLAInnerWallLineWidth,
            pprPrintProfile.SLAUseCustomOffsets,
            pprPrintProfile.SLACustomOffsetsSupports
            );


        // With no custom support offsets, supports reuse the model offsets; ToList makes a
        // separate list rather than sharing the same instance.
        if (String.IsNullOrEmpty(pprPrintProfile.SLACustomOffsetsSupports))
        {
            offsetsSupports = offsets.ToList();
        }

        // Object Layers
        LayerStack slicedModel;
        // Builds one LayerStack per Layer in models order, so index i in layerStacks is layer i in
        // the output.
        foreach (Layer mdl in this.models)
        {
            slicedModel = new LayerStack(
                mdl.GetParts(),
                mdl.ZMmTop,
                mdl.TMm,
                offsets,
                offsetsSupports,
                PrintSession.GetCurrentPrintProfile().SLASpotSize,
                mdl.LayerNrZeroBased);

            this.GetLayerStacks().Add(slicedModel);
        }


        Int32 completedLayers = 0;

        // Slice must run before BuildOffsets on each stack. Stacks don't touch each other in this
        // phase, so they can run in parallel when the app setting allows.
        if (PrintSession.GetAppSettings().CPUSlicingMultiThreaded)
        {
            Parallel.For(0, this.GetLayerStacks().Count, sliceid =>
            {
                this.GetLayerStacks()[sliceid].Slice();
                this.GetLayerStacks()[sliceid].BuildOffsets();

                // Interlocked keeps the progress counter correct when several threads finish at
                // once; the sequential branch uses the same call.
                Interlocked.Add(ref completedLayers, 1);
                Logger.Write(completedLayers, GetLayerStacks().Count, StringPool.GetString(313568109) + ResourceStrings.ResourceText307());
            });
        }
        else
        {
            for (Int32 cl = 0; cl < this.GetLayerStacks().Count; cl++)
            {
                this.GetLayerStacks()[cl].Slice();
                this.GetLayerStacks()[cl].BuildOffsets();

                Interlocked.Add(ref completedLayers, 1);
                Logger.Write(completedLayers, GetLayerStacks().Count, StringPool.GetString(313568109) + ResourceStrings.ResourceText307());
            }
        }

        sw2.Stop();
        String msgSectionTime = StringPool.GetString(313568079) + sw2.ElapsedMilliseconds.ToString();
        DebugDraw.LogDebugOutput(msgSectionTime);


        // Requires at least one stack, because with an empty model list index 0 below throws. The
        // first stack is marked bottom and the last top; a single stack gets both marks.
        if (UseInfill)
        {
            sw2.Restart();

            completedLayers = 0;

            this.GetLayerStacks()[0].MarkBottomLayer();
            this.GetLayerStacks()[this.GetLayerStacks().Count - 1].MarkTopLayer();

            // This pass always runs in parallel, whatever CPUSlicingMultiThreaded says.
            // BuildInfill reads the stacks above and below, so only interior indices get infill.
            // E.g. with 5 stacks, indices 1 to 3 get infill, while 0 and 4 only build and sort
            // paths.
            Parallel.For(0, this.GetLayerStacks().Count, sliceid =>
            {
                if (sliceid > 0 && sliceid < this.GetLayerStacks().Count - 1)
                {
                    this.GetLayerStacks()[sliceid].BuildInfill(this.GetLayerStacks()[sliceid + 1], this.GetLayerStacks()[sliceid - 1]);
                }

                this.GetLayerStacks()[sliceid].BuildPaths();
                this.GetLayerStacks()[sliceid].SortPaths(this.GetLayerStacks().Count);

                Interlocked.Add(ref completedLayers, 1);
                Logger.Write(completedLayers, GetLayerStacks().Count, StringPool.GetString(313568109) + ResourceStrings.LocalizedString0892());
            });

            sw2.Stop();
            String msgSectionTime2 = StringPool.GetString(313568058) + sw2.ElapsedMilliseconds.ToString();
            DebugDraw.LogDebugOutput(msgSectionTime2);
        }

        sw2.Restart();

        // Starting values before the layer loop: EstimatedMass holds the bottom speed and
        // EstimatedCost the travel speed.
        PrintSession.EstimatedMass = this.GetBottomSpeed();
        PrintSession.EstimatedCost = this.GetTravelSpeed();

        float layerFraction = 0.0f;
        Double ExposureTime = 0.0;

        // Time the previous layer added to PrintSession.TotalTime; it is 0 for the first layer.
        Double lastTick = 0;

        // Loads the machine's start, layer and end templates into the three sections the write
        // loops below read.
        GCodeExporter2 CurrentGCode = new GCodeExporter2(false);
        CurrentGCode.LoadSections(
                PrintSession.GetCurrentMachine().GCodeStart,
                PrintSession.GetCurrentMachine().GCodeLayer,
                PrintSession.GetCurrentMachine().GCodeEnd);


        // File.Create overwrites an existing file, and the text is encoded as ASCII. The nested
        // using blocks flush and close the file before the final timing is taken.
        using (Stream stm = File.Create(filename))
        using (StreamWriter writer = new StreamWriter(stm, Encoding.ASCII))
        {
            // The machine's line-ending setting picks the writer's NewLine; any other value keeps
            // the StreamWriter default.
            if (PrintSession.GetCurrentMachine().GCodeLineEnding == MiteZa.fjobV2.machineexportfiles.gcode_zaxis.GCodeEndOfLineChar.CR)
            {
                writer.NewLine = StringPool.GetString(313769894);
            }
            else if (PrintSession.GetCurrentMachine().GCodeLineEnding == MiteZa.fjobV2.machineexportfiles.gcode_zaxis.GCodeEndOfLineChar.CRLF)
            {
                writer.NewLine = StringPool.GetString(313769905);
            }
            else if (PrintSession.GetCurrentMachine().GCodeLineEnding == MiteZa.fjobV2.machineexportfiles.gcode_zaxis.GCodeEndOfLineChar.LF)
            {
                writer.NewLine = StringPool.GetString(313758690);
            }



            // Start commands
            foreach (ScriptTemplate gline in CurrentGCode.GetHeaderLines())
            {
                // Header lines are rendered as layer 0 and get no progress arguments, so only the
                // total-layer, session-total and thickness tokens are replaced.
                writer.WriteLine(this.ReplaceLayerTokens(gline.RenderTemplate(0, this.GetLayerStacks().Count, PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), 0, 0), this.GetLayerStacks().Count));
            }


            for (Int32 i = 0; i < this.GetLayerStacks().Count; i++)
            {
                // Snapshot of the running total, so the time this layer adds can be measured after
                // its G-code is written.
                ExposureTime = PrintSession.TotalTime;
                // The first SLANrOfBottomLayers layers use the bottom speed. Later layers use the
                // normal speed when the slicer outline is shown, and an adaptive speed otherwise.
                if (i < PrintSession.GetCurrentPrintProfile().SLANrOfBottomLayers)
                {
                    PrintSession.EstimatedMass = this.GetBottomSpeed();
                }
                else
                {
                    if (PrintSession.GetSlicer().GetShowOutline())
                    {
                        PrintSession.EstimatedMass = this.GetNormalSpeed();
                    }
                    else
                    {
                        // Linear interpolation by thickness. E.g. with limits 0.05 and 0.15 and a
                        // 0.10 layer, layerFraction is 0.5; with speeds of min 100 and max 200,
                        // 100 - 0.5 * (100 - 200) gives 150. The fraction isn't clamped, so a
                        // thickness outside the limits extrapolates past the two speeds.
                        layerFraction = ((Single)this.GetLayerStacks()[i].GetThickness() - this.adaptiveThicknessMin) / (this.adaptiveThicknessMax - this.adaptiveThicknessMin);
                        PrintSession.EstimatedMass = this.adaptiveSpeedMin - layerFraction * (this.adaptiveSpeedMin - this.adaptiveSpeedMax);
                    }
                }

                foreach (ScriptTemplate gline in CurrentGCode.GetLayerLines())
                {
                    // Layer lines get the current index and lastTick, which is the duration of the
                    // previous layer, not of this one.
                    writer.WriteLine(this.ReplaceLayerTokens(gline.RenderTemplate(i, this.GetLayerStacks().Count, PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), 0, 0), this.GetLayerStacks().Count, i, lastTick));
                }


                PrintSession.IsRefreshNeeded = true;
                this.GetLayerStacks()[i].WriteGCode(writer);

                // Change in TotalTime across this layer's template rendering and WriteGCode,
                // handed to the next layer's templates.
                lastTick = PrintSession.TotalTime - ExposureTime;

                Logger.Write(i, GetLayerStacks().Count, StringPool.GetString(313568109) + ResourceStrings.GetString204());
            }

            // End Commands
            foreach (ScriptTemplate gline in CurrentGCode.GetFooterLines())
            {
                // Footer lines are rendered like header lines, as layer 0 with no progress
                // arguments.
                writer.WriteLine(this.ReplaceLayerTokens(gline.RenderTemplate(0, this.GetLayerStacks().Count, PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine(), 0, 0), this.GetLayerStacks().Count));
            }
        }


        sw2.Stop();
        String msgSectionTime3 = StringPool.GetString(313568030) + sw2.ElapsedMilliseconds.ToString();
        DebugDraw.LogDebugOutput(msgSectionTime3);


        sw.Stop();
        this.SetElapsedMs(sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Replaces pooled placeholder tokens in one rendered line. The progress-layer and
    /// progress-seconds tokens are replaced only when the caller passes those values, so header and
    /// footer lines keep them as written. The remaining tokens are replaced in every line.
    /// </summary>
    public String ReplaceLayerTokens(String gLine, Int32 totalLayers, Int32? progressLayer = null, double? progressSeconds = null)
    {
        if (progressLayer.HasValue)
        {
            gLine = gLine.Replace(StringPool.GetString(313558359), progressLayer.Value.ToString());
        }

        if (progressSeconds.HasValue)
        {
            gLine = gLine.Replace(StringPool.GetString(313558343), progressSeconds.Value.ToString(StringPool.GetString(313765072)) ?? String.Empty);
        }

        gLine = gLine.Replace(StringPool.GetString(313558321), totalLayers.ToString());

        gLine = gLine.Replace(StringPool.GetString(313558300), PrintSession.TotalTime.ToString(StringPool.GetString(313765072)) ?? String.Empty);
        gLine = gLine.Replace(StringPool.GetString(313558280), PrintSession.TotalWeight.ToString(StringPool.GetString(313765072)) ?? String.Empty);

        // LayerThickness divided by 1000 as a float, e.g. 50 becomes 0.05, formatted with a pooled
        // format string.
        gLine = gLine.Replace(StringPool.GetString(313558523), (((Single)PrintSession.GetCurrentPrintProfile().LayerThickness) / 1000.0f).ToString(StringPool.GetString(313762683)) ?? String.Empty);

        return gLine;
    }
}
