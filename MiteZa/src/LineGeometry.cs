/*
 * Represents a set of 3D line segments as a foldable mesh with no vertices or triangles. Drawing
 * goes through a lazily built LineMesh that is loaded from the PointPair3 list. The line count
 * serves as both the id and the triangle count. Persistence writes the base data and the line
 * count, but not the points themselves. Draw calls ResetState whenever the mesh is missing or
 * flagged for upload, and Reset relies on the mesh that this creates.
 */
using OpenTK.Graphics.OpenGL;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using static System.Net.Mime.MediaTypeNames;
using CheckBox = System.Windows.Forms.CheckBox;
using File = System.IO.File;


[FileType(MiteZa.io.FTypes.FGeometryLines)]
internal sealed class LineGeometry : FoldableMesh, IPersistable
{
    private int lineCount = 0;
    private List<PointPair3> lines;
    private LineMesh lineMesh;

    /// <summary>
    /// lines must not be null, since its Count is read. The empty arrays leave the base mesh
    /// without triangle geometry, and the gumball allows free scaling but not rotation.
    /// </summary>
    public LineGeometry(List<PointPair3> lines, SKColor color) : base(color)
    {
        SetLines(lines);
        SetVertices(new Vector32[0]);
        SetTriangles(new Triangle[0]);
        gumballFlags = new GumballFlags(true, false, false, false)
        {
            ScaleFree = true,
            RotateEnabled = false
        };
        // This count is provisional; ResetState replaces it with the LineMesh's own count.
        SetLineCount(lines.Count);
    }//end constructor      

    /// <summary>
    /// Returns the line count, the same value CountTriangles reports.
    /// </summary>
    public override int GetId()
    {
        return GetLineCount();
    }//end function

    protected int GetLineCount()
    {
        return lineCount;
    }//end function

    protected void SetLineCount(int count)
    {
        lineCount = count;
    }//end procedure

    public List<PointPair3> GetLines()
    {
        return lines;
    }//end function

    public void SetLines(List<PointPair3> value)
    {
        lines = value;
    }//end property

    public short PropertyCount => 1;

    public void WriteData(DataWriter writer)
    {
        // Base properties come first unless TypeRegistry.SkipBaseData is set, then the depth
        // marker for PropertyCount, then the count. Deserialize reads them back in the same order.
        if (!TypeRegistry.SkipBaseData) base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(GetLineCount());
    }//end procedure

    public void Deserialize(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBaseData) base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
        SetLineCount(reader.GetInt());
    }//end procedure

    /// <summary>
    /// Clone
    /// </summary>
    public LineGeometry CloneLines()
    {
        return (LineGeometry)CloneCore();
    }//end function

    protected override FoldableMesh CloneCore()
    {
        var result = (LineGeometry)base.CloneCore();
        // Clearing lineMesh makes the clone build its own LineMesh on its first Draw, because Draw
        // calls ResetState when lineMesh is null.
        result.lineMesh = null;
        return result;
    }//end function

    public override int CountTriangles()
    {
        return GetLineCount();
    }//end function

    /// <summary>
    /// Creates the LineMesh only once, then reloads the current lines into it and takes the count
    /// from it. Clearing needsUpload stops Draw from rebuilding the mesh on every frame.
    /// </summary>
    public override void ResetState()
    {
        if (lineMesh == null)
        {
            lineMesh = new LineMesh(StringPool.GetString(313721955));
        }

        lineMesh.SetPoints(GetLines());
        SetLineCount(lineMesh.LineCount());

        needsUpload = false;
    }//end procedure

    public override void Draw(BoundingBox3 bounds = null, ImageFilter? filter = null, BaseGlTexture texture = null)
    {
        if (lineMesh == null || needsUpload)
        {
            ResetState();
        }

        // An extra pass draws the lines through the scene manager's transform while a slice is
        // active.
        if (PrintSession.IsSliceActive)
        {
            ServiceLocator.GetSceneManager().ApplyTransform(GetDisplayedTransform(false), SkiaHelpers.ToHsla(GetColor()), 1f, 0f);
            lineMesh.Draw();
        }

        // While a non-identity transform is pending during interaction, the lines are drawn twice.
        // The first pass uses the combined transform in selection or own colour, and the second
        // uses the displayed transform in gray, so both positions are visible.
        if (PrintSession.History.IsInteracting && pendingTransform != Matrix42.Identity && !PrintSession.IsSliceTracking)
        {
            ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(GetCombinedTransform(), IsSelected() ? SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor) : SkiaHelpers.ToHsla(GetColor()), false);
            lineMesh.Draw();

            ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(GetDisplayedTransform(false), SkiaHelpers.ToHsla(SKColors.Gray), false);
            lineMesh.Draw();
        }
        else
        {
            ServiceLocator.GetCameraManager().ApplyOutsideTableStyle(GetDisplayedTransform(false), IsSelected() ? SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SelectionColor) : SkiaHelpers.ToHsla(GetColor()), true);
            lineMesh.Draw();
        }

        ServiceLocator.ClearCache();
    }//end procedure

    public override void Reset()
    {
        var renderer = ServiceLocator.GetPreviewManager();

        renderer.UpdateSelection(GetDisplayedTransform(false), OverlayMode.Picking, this);

        // lineMesh must already exist here; it is created by ResetState, which Draw calls.
        lineMesh.Draw();

        ServiceLocator.GetPreviewManager().ResetProgram();
    }//end procedure

    public override void Apply()
    {
        lineMesh?.Apply();
        base.Apply();
    }//end procedure

}//end class
