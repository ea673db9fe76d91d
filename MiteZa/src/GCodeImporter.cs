/*
 * Provides menu-bound commands and a G-code importer. The exit command may stop to ask about
 * saving, then stores the last used machine and profile in the settings, saves them and shuts the
 * app down. The device connector command builds a connector from the current machine's connector
 * type and opens a printer connect page for it. The importer reads ASCII text from a file or a
 * given stream. It turns each move line into a coloured line segment grouped by Z height and adds
 * one layer preview object with its bounds to importedParts.
 */
using MiteZa;
using MiteZa.fservices;
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

[MenuItem("Exit", CommandCategory.File, "Will close the program", 0)]
sealed class ExitCommand : DocumentBase
{
    /// <summary>
    /// Set once the exit is under way, so a later pass through SaveAndExit skips the save prompt;
    /// it goes back to false only when the prompt is cancelled.
    /// </summary>
    public bool exitMachine = false;
    /// <summary>
    /// Set when the user answered yes and a save was raised, cleared on cancel; nothing in this
    /// file reads it.
    /// </summary>
    public bool resetMachine = false;
    public ExitCommand():base("basic.exit")
    {
        SetTag("basic.file");
        SetDescription("basic.file");
        SetKey(KeyService.FKey.Escape | KeyService.FKey.F3 | KeyService.FKey.Alt);
        SetVisible(true);
        SetPriority(0);
        SetItemType(typeof(CrossMarkDrawer));
        SetCategory(ResourceStrings.ResourceString239());
        SetDeletable(false);
    }
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString239();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString239();
    }
    /// <summary>
    /// The result of SaveAndExit is not used further here; both branches end the handler.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        if (SaveAndExit())
        {
            return;
        }
    }
    /// <summary>
    /// Returns true when the exit is put off (overlay open, prompt cancelled or save requested) and
    /// false after ExitApp has been called.
    /// </summary>
    public bool SaveAndExit()
    {
        // An open overlay blocks the exit outright: only the message is shown, and no settings are
        // saved.
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.GetString173());
            return true;
        }
        // A prompt is needed when the document has changes, or for that white label once the model
        // cache is ready; otherwise exitMachine is set and shutdown follows at once.
        if (PrintSession.ActiveDocument.GetChangeCount() > 0 || (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.DordaNor && ModelCacheLoader.GetIsReady()))
        {
            // The prompt appears only while exitMachine is false, so after a yes and the save, the
            // next call skips it and goes straight to shutdown.
            if (!exitMachine)
            {
                exitMachine = true;
                bool? closeMachine = AppBootstrap.GetLogger().AskYesNo(ResourceStrings.ResourceString313701297(), ResourceStrings.ResourceString313726208());
                // A null answer means cancel: both flags are reset so the next attempt asks again.
                if (closeMachine == null)
                {
                    exitMachine = false;
                    resetMachine = false;
                    return true;
                }
                // Yes raises Save and puts off the exit until a later call; a false answer falls
                // through to shutdown without saving.
                if (closeMachine == true)
                {
                    resetMachine = true;
                    ToolbarCommands.Save.RaiseChanged(EventArgs.Empty);
                    return true;
                }
            }
        }
        else
        {
            exitMachine = true;
        }
        // A failed tool view refresh is reported, but shutdown continues.
        try
        {
            AppBootstrap.GetMainForm()?.RefreshToolView();
        }
        catch (Exception)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + StringPool.GetString(313597491));
        }
        try
        {
            // The last machine and profile are recorded only when machine, settings and profile
            // are all present; SaveSettings runs either way.
            if (PrintSession.GetCurrentMachine() != null && PrintSession.GetAppSettings() != null && PrintSession.GetCurrentPrintProfile() != null)
            {
                PrintSession.GetAppSettings().LastUsedMachine = PrintSession.GetCurrentMachine().Id;
                PrintSession.GetAppSettings().LastUsedMachinePrintProfile = PrintSession.GetCurrentPrintProfile().PId;
            }
            SettingsManager.SaveSettings(PrintSession.GetAppSettings(), string.Empty);
        }
        catch (Exception ex)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + "\r\n" + ResourceStrings.LocalizedString064() + Environment.NewLine + ex.Message);
        }
        // Resources are released before ExitApp, and false tells the caller the exit was not put
        // off.
        AppBootstrap.CloseAppResources();
        AppBootstrap.ExitApp();
        return false;
    }
    /// <summary>
    /// Exits directly, without the overlay check, the save prompt or the settings save that
    /// SaveAndExit performs.
    /// </summary>
    public override CommandResult Execute(params string[] a)
    {
        AppBootstrap.CloseAppResources();
        AppBootstrap.ExitApp();
        return CommandResult.Success;
    }
}

[MenuItem(CommandCategory.Slice, "\r\nWith this generic device connector command you can send print jobs to your printer after slicing. It is setup the configuration of the printer", 0)]
sealed class GenericDeviceConnectorCommand : DocumentBase
{
    public GenericDeviceConnectorCommand():base("basic.device_connector")
    {
        SetTag("basic.print");
        SetDescription("basic");
        SetItemType(typeof(DrawOutlineCommand));
        SetCategory(ResourceStrings.GetString107());
        DefaultHeight = 1224;
    }
    public override string GetToolName()
    {
        return ResourceStrings.GetString116();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.GetString117();
    }
    protected override void OnChanged(EventArgs a)
    {
        // Menu activation sends with a null path, so the path rewrite below is skipped and the
        // page opens with no file.
        base.OnChanged(a);
        SendPrintJob(null);
    }
    public void SendPrintJob(string filePath)
    {
        // The current machine must have its device connector section enabled; otherwise a message
        // is shown and nothing is sent.
        if (!PrintSession.GetCurrentMachine().SectionDeviceConnector)
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.LocalizedString040());
            return;
        }
        
        var connector = DeviceConnectorBase.CreateConnector(PrintSession.GetCurrentMachine().DeviceConnectorType);
        // The machine's connector type string selects the implementation; if none is created, the
        // error names that type.
        if (connector == null)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText270() + ":" + ResourceStrings.LocalizedString081() + "\r\n" + PrintSession.GetCurrentMachine().DeviceConnectorType);
            return;
        }


        // Only a non-empty path that IsDirectoryPath accepts goes through FormatMessage, and a
        // null or empty result keeps the original path.
        if (!string.IsNullOrEmpty(filePath) && FileSystemUtils.IsDirectoryPath(filePath))
        {
            var processedPath = connector.FormatMessage(filePath);
            if (!string.IsNullOrEmpty(processedPath))
            {
                filePath = processedPath;
            }
        }

        // The new page is built and updated at once; no reference to it is kept.
        new PrinterConnectPage(AppBootstrap.ResourceProvider.GetPathProvider(), AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313651143), true), connector, filePath).Update();
    }
}
/// <summary>
/// Wraps a single int, which the constructor stores through SetValue.
/// </summary>
sealed class IndexHolder : ConnectionBase
{
    private int _id;
    public IndexHolder(int id)
    {
        SetValue(id);
    }
    public int GetValue()
    {
        IndexHolder t = this;
        return t._id;
    }
    public void SetValue(int value)
    {
        _id = value;
    }
}

[MenuItem(".gcode importer", CommandCategory.Open, "\r\n    (GCode file) GCode files contain XYZ coordinates for controlling your FDM/SLA machine. You can import the file to check what you are about to print.\r\n    ", 0)]
sealed class GCodeImporter : ImporterBase
{
    /// <summary>
    /// Supplied by the stream constructor; when null, ExecuteCore opens the source path instead.
    /// </summary>
    private Stream mfile = null;
    private LayerPreviewObject result;
    /// <summary>
    /// With the stream constructor this is false, so the line-count pass and rewind are skipped and
    /// a fixed count of 100000 drives progress.
    /// </summary>
    private bool DoParse = true;
    public GCodeImporter(CompletionCallback a, ProgressCallback d, string o) : base(a, d, o)
    {
        // The imported preview is neither scaled nor auto-placed.
        allowScaleOnImport = false;
        autoPlaceSingle = false;
    }
    public GCodeImporter(CompletionCallback a, ProgressCallback d, Stream o, string t) : this(a, d, t)
    {
        SetStream(o);
        DoParse = false;
    }

    private static char[] charBuffer = new char[] { ' ' };
    private Stream GetStream() { var t = this; return t.mfile; }
    private void SetStream(Stream value) { mfile = value; }
    public LayerPreviewObject GetModel()
    {
        GCodeImporter t = this;
        return t.result;
    }
    public void SetModel(LayerPreviewObject value)
    {
        result = value;
    }
    protected override void ExecuteCore()
    {
        // A source path is required even when a stream was given.
        if (string.IsNullOrEmpty(GetSourcePath()))
        {
            throw new ArgumentNullException("fileName");
        }
        if (GetStream() != null)
        {
            // Both branches read ASCII with byte-order-mark detection and a 2048 buffer; disposing
            // the reader also closes the passed-in stream.
            using (var reader = new StreamReader(GetStream(), System.Text.Encoding.ASCII, true, 2048))
            {
                ParseLines(reader);
            }
        }
        else
        {
            using (Stream file = System.IO.File.OpenRead(GetSourcePath()))
            using (var reader = new StreamReader(file, System.Text.Encoding.ASCII, true, 2048))
            {
                ParseLines(reader);
            }
        }
    }
    public void ParseLines(StreamReader reader)
    {
        string line;
        int numberOfLines = 0;
        if (DoParse)
        {
            // The first pass only counts lines, then BaseStream.Position is set to 0 so the second
            // loop reads from the start.
            while ((line = reader.ReadLine()) != null)
            {
                numberOfLines++;
            }
            reader.BaseStream.Position = 0;
        }
        else
        {
            numberOfLines = 100000;
        }
        SetModel(new LayerPreviewObject(GetFileName()));
        var steps = (numberOfLines / 100);
        int counter = 0;
        int lineCounter = 0;
        float zValue = 0.0f;
        var currentPosition = Vector32.Zero;
        // Starting the min corner at float.MaxValue and the max corner at float.MinValue lets the
        // first ComponentMin and ComponentMax take real coordinates.
        Vector32 lastPosition = new Vector32(float.MaxValue);
        Vector32 maxPosition = new Vector32(float.MinValue);
        // Segment scale is 2 for G1 moves and 1 for G0 and G5.
        float scalefactor = 1.0f;
        SKColor currentColor = SKColors.DarkGreen;
        SKColor toolpathColor = SKColors.Red;
        float feed = 0;
        float lastfeed = 0;
        SKColor feedColor = SKColors.Black;
        List<DimensionLine> subList = new List<DimensionLine>();
        // The platform origin is added to every parsed X and Y.
        Vector32 rootPosition = MachineHelpers.GetPlatformOrigin(PrintSession.GetCurrentMachine());
        // Each distinct feed value gets one random dark colour, which is reused for every later
        // line with that feed.
        Dictionary<float, SKColor> feedmap = new Dictionary<float, SKColor>();
        while ((line = reader.ReadLine()) != null)
        {
            bool xchanged = false;
            bool ychanged = false;
            lineCounter++;
            // Blank and ';' lines never make segments; a comment naming a section sets the colour
            // for later G1 moves, and the first match wins, so a comment with both "Perimeter" and
            // "Infill" gives YellowGreen.
            if (line.Trim() == string.Empty || line.StartsWith(";"))
            {
                if (line.Contains("Perimeter"))
                {
                    toolpathColor = SKColors.YellowGreen;
                }
                else if (line.Contains("Shells"))
                {
                    toolpathColor = SKColors.Orange;
                }
                else if (line.Contains("Infill"))
                {
                    toolpathColor = SKColors.Red;
                }
                else if (line.Contains("Interior wall"))
                {
                    toolpathColor = SKColors.SkyBlue;
                }
                else if (line.Contains("Overhang wall"))
                {
                    toolpathColor = SKColors.DarkCyan;
                }
                continue;
            }
            // Only lines starting with G1, G0 or G5 are moves; other lines still update lastfeed
            // and progress.
            if (line.StartsWith("G1") || line.StartsWith("G0") || line.StartsWith("G5"))
            {
                if (line.StartsWith("G1"))
                {
                    currentColor = toolpathColor;
                    scalefactor = 2;
                }
                else if (line.StartsWith("G5"))
                {
                    currentColor = SKColors.Khaki;
                    scalefactor = 1f;
                }
                else
                {
                    currentColor = SKColors.Khaki;
                    scalefactor = 1;
                }
                float newPositionX = 0.0f;
                float newPositionY = 0.0f;
                // G5 ignores its parameters and moves to X 0, Y 0, Z 0, which after the origin
                // offset is (rootPosition.X, rootPosition.Y, 0).
                if (line.StartsWith("G5"))
                {
                    newPositionX = 0.0f;
                    newPositionY = 0.0f;
                    zValue = 0.0f;
                    xchanged = true;
                    ychanged = true;
                }
                else
                {
                    // Splitting on single spaces leaves empty parts for runs of spaces, and the
                    // length check skips them. The first character picks the axis
                    // case-sensitively, so "G1 X10.5 Y20 F1800" gives X 10.5, Y 20 and feed 1800.
                    string[] lineparts = line.Split(" ".ToCharArray());
                    for (int i = 0; i < lineparts.Length; i++)
                    {
                        if (lineparts[i].Length > 0)
                        {
                            if (lineparts[i][0] == 'F')
                            {
                                // The letter becomes a space, which float parsing allows as
                                // leading whitespace; a failed parse leaves feed at 0. The colour
                                // changes only when feed differs from the previous line's value.
                                float.TryParse(lineparts[i].Replace('F', ' '), out feed);
                                if (feed != lastfeed)
                                {
                                    if (!feedmap.ContainsKey(feed))
                                    {
                                        feedmap.Add(feed, SkiaHelpers.RandomDarkColor());
                                    }
                                    feedColor = feedmap[feed];
                                }
                            }
                            if (lineparts[i][0] == 'X' && float.TryParse(lineparts[i].Replace('X', ' '), out newPositionX))
                            {
                                xchanged = true;
                            }
                            if (lineparts[i][0] == 'Y' && float.TryParse(lineparts[i].Replace('Y', ' '), out newPositionY))
                            {
                                ychanged = true;
                            }
                            if (lineparts[i][0] == 'Z')
                            {
                                // A Z word that fails to parse sets zValue to 0.
                                float.TryParse(lineparts[i].Replace('Z', ' '), out zValue);
                            }
                        }
                    }
                }
                // A line with only Z or F makes no segment, but its Z and feed carry over to the
                // next XY move.
                if (!xchanged && !ychanged)
                {
                    continue;
                }
                // On a height change, the segments gathered so far are filed under the old Z and
                // appended if that Z already has a list. For example, moves at 0.2 followed by one
                // with Z0.4 file the earlier list under 0.2, and the climbing segment starts the
                // new list.
                if (zValue != currentPosition.Z)
                {
                    DebugDraw.LogDebugOutput("Starting layer " + zValue);
                    if (GetModel().GetLayerSegments().ContainsKey(currentPosition.Z))
                    {
                        GetModel().GetLayerSegments()[currentPosition.Z].AddRange(subList);
                    }
                    else
                    {
                        GetModel().GetLayerSegments().Add(currentPosition.Z, subList);
                    }

                    subList = new List<DimensionLine>();
                }
                // G-code coordinates are relative to the platform origin; adding rootPosition
                // places them in scene space. An axis missing from the line keeps the previous
                // position.
                var newPosition = new Vector32(xchanged ? newPositionX + rootPosition.X : currentPosition.X, ychanged ? newPositionY + rootPosition.Y : currentPosition.Y, zValue);
                // The first segment starts at Vector32.Zero, so the first XY move draws a line
                // from that start point.
                var line1 = new DimensionLine(currentPosition, newPosition, currentColor, null, scalefactor, false, false);
                // Offset carries the feed value and TextColor carries its mapped colour.
                line1.Offset = feed;
                line1.TextColor = feedColor;
                subList.Add(line1);
                // Both endpoints widen the bounds, so the first segment's Vector32.Zero start is
                // included; lastPosition holds the minimum corner.
                maxPosition = Vector32.ComponentMax(currentPosition, maxPosition);
                lastPosition = Vector32.ComponentMin(currentPosition, lastPosition);
                maxPosition = Vector32.ComponentMax(newPosition, maxPosition);
                lastPosition = Vector32.ComponentMin(newPosition, lastPosition);
                currentPosition = newPosition;
            }
            // lastfeed follows every non-comment line, so the feed colour lookup runs only when F
            // differs from the previous line's value.
            lastfeed = feed;
            var msg = ResourceStrings.ResourceString313703306();
            if (counter * steps < lineCounter)
            {
                counter++;
                // With the stream constructor the total is fixed at 100000, so lineCounter can
                // pass it.
                Logger.Write(lineCounter, numberOfLines, msg);
            }
        }
        // The final layer never sees a following Z change, so its segments are flushed here under
        // the Z they were drawn at.
        if (subList.Count > 0)
        {
            if (GetModel().GetLayerSegments().ContainsKey(currentPosition.Z))
            {
                GetModel().GetLayerSegments()[currentPosition.Z].AddRange(subList);
            }
            else
            {
                GetModel().GetLayerSegments().Add(currentPosition.Z, subList);
            }
        }
        // With no segments, the box keeps its starting corners: minimum at float.MaxValue and
        // maximum at float.MinValue.
        GetModel().SetBoundingBox(new BoundingBox3(lastPosition, maxPosition));
        GetModel().SetClipBox(new BoundingBox3(lastPosition, maxPosition));
        // The same box is used as the clip box, and the model becomes the importer's single output
        // part.
        importedParts.Add(GetModel());
    }
}

/// <summary>
/// Draws a rectangle outline in the fill colour with a dot at each of its four corners in the
/// foreground colour, using coordinates between 0 and 1.
/// </summary>
sealed class CornerMarkersDrawer : GlyphRenderer
{
    protected override void Initialize()
    {
        float rectangle = 2f;
        float sizeWidth = .25f;
        DrawLine(0.1f, 0.2f, 0.9f, 0.2f, UiTheme.GetFillColor(), rectangle);
        DrawLine(0.9f, 0.2f, 0.9f, 0.8f, UiTheme.GetFillColor(), rectangle);
        DrawLine(0.9f, 0.8f, 0.1f, 0.8f, UiTheme.GetFillColor(), rectangle);
        DrawLine(0.1f, 0.8f, 0.1f, 0.2f, UiTheme.GetFillColor(), rectangle);
        DrawDot(new SKPoint(0.1f, 0.2f), sizeWidth, ForegroundColor(), false);
        DrawDot(new SKPoint(0.9f, 0.2f), sizeWidth, ForegroundColor(), false);
        DrawDot(new SKPoint(0.1f, 0.8f), sizeWidth, ForegroundColor(), false);
        DrawDot(new SKPoint(0.9f, 0.8f), sizeWidth, ForegroundColor(), false);
    }
}
