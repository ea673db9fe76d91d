/*
 * Menu tool that passes the payload of a value change event to the STL link export. It also lists
 * files from the printer service as image items, each with its full path and file name. The
 * constructor leaves the tool frozen and disabled.
 */
using System;
using SkiaSharp;

[MenuItem("Export to Program as .stl", CommandCategory.File, @"Will export the selected models to a temporary file and then opens a program of choice with these files.
This can be used if your printer has a proprietary file format. ")]
internal sealed class ExportToProgram : DocumentBase
{
    public ExportToProgram() : base(StringPool.GetString(313776117))
    {
        SetTag(StringPool.GetString(313721533));
        SetDescription(StringPool.GetString(313721533));
        SetItemType(typeof(ShapeDemoPainter));
        SetFrozen(true);
        SetCategory(ResourceStrings.ResourceString242());
        SetEnabled(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString277();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString277();
    }

    protected override void OnChanged(EventArgs echoArgs)
    {
        base.OnChanged(echoArgs);

        // Only value events carry a payload; any other event args run just the base handler.
        if (echoArgs is ValueEventArgs echo)
            ToolbarCommands.StlLinkExport.PrepareExport(echo.GetPayload().ToString());
    }
    
    public override System.Collections.Generic.List<ImageItem> GetProperties2()
    {
        ImageItem __alq;
        System.Collections.Generic.List<ImageItem> outList = new System.Collections.Generic.List<ImageItem>();
        System.Collections.Generic.List<string> neighbors = AppBootstrap.GetPrinterService().ListFiles(StringPool.GetString(313755577));
        // A file whose image fails to load is logged and skipped, so the result can be shorter
        // than the file list.
        foreach (string pathStl in neighbors)
        {
            try
            {
                SKBitmap bitmap = AppBootstrap.GetPrinterService().LoadImage(pathStl);
                string text = System.IO.Path.GetFileName(pathStl);
                __alq = new ImageItem();
                __alq.Image = bitmap;
                __alq.Description = pathStl;
                __alq.Title = text;
                outList.Add(__alq);
            }
            catch (Exception ex)
            {
                DebugDraw.LogDebugOutput(StringPool.GetString(313597606)+ ex.Message);
            }
        }
        // Printing is turned off only when no files were listed at all, not when every load
        // failed.
        if (neighbors.Count == 0)
            SetPrintable(false);
        return outList;                
    }
}
