using MiteZa.fui.Configuration;
using MiteZa.fui.Configuration.Shortcuts;
using MiteZa.fui.UiControls;
using MiteZa.fui.DataManagement.ModelExporting;
using MiteZa.fui.DataManagement.ModelExporting.Presets;
using MiteZa.fui.DataManagement.ModelImporting;
using MiteZa.fui.Visualization.GalleryManagement;
using MiteZa.fui.Project.MasterData;
using MiteZa.fui.Printing;
using MiteZa.fui.Printing.TexturesPrint;
using MiteZa.fui.Dialogs;
using MiteZa.fui.rfe18bb47;
using MiteZa.fgui;
using MiteZa.fgl.Help;
using MiteZa.Licensing;
using MiteZa.fpath;
using MiteZa.Database;
using SkiaSharp;

#pragma warning disable IDE1006

/// <summary>
/// Help icon drawn in unit coordinates: a filled circle with its outline, crossed by axis lines and
/// two spokes.
/// </summary>
internal sealed class CircleGridSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
        // Outline box at 0.05 with size 0.9 puts the circle centre at 0.5, matching the filled
        // dot.
        DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.9f, 0.9f, 0f, 360f, OutlineWidth);
        DrawLine(0.5f, 0.1f, 0.5f, 0.9f, ForegroundColor(), OutlineWidth);
        DrawLine(0.1f, 0.5f, 0.9f, 0.5f, ForegroundColor(), OutlineWidth);
        // The two spokes run from the top-left (0.2, 0.2) and bottom-left (0.2, 0.8) into the
        // centre.
        DrawLine(0.2f, 0.2f, 0.5f, 0.5f, ForegroundColor(), OutlineWidth);
        DrawLine(0.2f, 0.8f, 0.5f, 0.5f, ForegroundColor(), OutlineWidth);
    }
}
