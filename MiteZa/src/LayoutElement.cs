/*
 * Positions overlay elements in a zoomable scene view and draws their frames and strokes. It also
 * holds a method-based wrapper over a WinForms user control, a weighted 2D edge segment, and two
 * menu commands. LayoutElement works from an Anchor and margins scaled by the container's zoom:
 * Arrange computes X and Y, and the Overlays list order decides how elements sharing a middle
 * anchor stack. Both commands run only for two white labels or with a paid license. The import
 * command opens a file dialog. The join command merges the sliced curve layers of several models
 * into one new object and runs the change as a single composite command.
 */
using MiteZa.fservices.KeyService;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

internal abstract class LayoutElement : IResettable
{
    /// <summary>
    /// Ausrichtung des Items im Zeichenbereich.
    /// </summary>
    private Anchor _LayoutPos;
    public float X;
    public float Y;
    public float Height;
    public float Width;
    public float Depth;
    public SKColor Color;
    public SKColor Foreground;
    // Names the elements use for the background colour.
    public SKColor img { get => Color; set => Color = value; }
    public SKColor Background { get => Color; set => Color = value; }
    public bool IsLocked;
    public bool IsHidden;
    public int Rank;
    public int Level;
    public int Slot;
    public float PaddingX;
    public float PaddingY;
    public SceneView Container;
    public bool NeedsRefresh;

    public abstract void ResetState();
    public abstract void Refresh();
    public abstract bool HitTest(int X, int Y);
    public abstract bool IsInside(int X, int Y);
    public abstract bool Intersects(int X, int Y, int b, bool press);
    public abstract void MoveBy(int X, int Y);
    public abstract bool TryResize(int X, int Y);
    public abstract bool HandleKey(FKey key);
    public abstract void OnAttached();
    public abstract void Apply();

    /// <summary>
    /// Unscaled base spacing and margin. The setters below store raw values, and the Scaled*
    /// getters multiply them by the current zoom on every call.
    /// </summary>
    float itemSep = 6.0f;
    float lineSep = 8.0f;
    public bool Joinable = true;
    protected bool Autoflow = true;

    /// <summary>
    /// Kind label read by GetKind. Arrange compares it against a pooled string to decide whether a
    /// grid control joins the BottomMid stack.
    /// </summary>
    private string _Name = StringPool.GetString(313577256);
    public LayoutElement(SceneView _owner)
    {
        this.Container = _owner;
    }

    /// <summary>
    /// Ausrichtung des Items im Zeichenbereich.
    /// </summary>
    /// <returns>Aktuelle Layout Position</returns>
    public Anchor GetAnchor()
    {
        return _LayoutPos;
    }

    /// <summary>
    /// Ausrichtung des Items im Zeichenbereich.
    /// </summary>
    /// <param name="align">Zu setzende Layout Position</param>
    public void SetAnchor(Anchor align)
    {
        _LayoutPos = align;
    }

    public virtual bool GetAutoflow()
    {
        return Autoflow;
    }

    /// <summary>
    /// Calls MarkDirty only when the value actually changes, so setting the same value twice does
    /// not force a refresh.
    /// </summary>
    public virtual void SetAutoflow(bool value)
    {
        if (value != Autoflow)
        {
            MarkDirty();
        }
        Autoflow = value;
    }

    /// <summary>
    /// Gibt die aktuell eingestellte Skalierung zurück.
    /// Standardmäßig 1.0f.
    /// </summary>
    /// <returns>1.0f als Standardfall</returns>
    public float GetScale()
    {
        // Without a container there is no zoom, so every scaled value falls back to its base size.
        if (this.Container == null) return 1.0f;
        else return this.Container.GetZoom();
    }

    /// <summary>
    /// With the default margin of 8 and a zoom of 1.5, this returns 12.
    /// </summary>
    public float ScaledMargin()
    {
        return lineSep * GetScale();
    }

    public void SetMargin(float h)
    {
        lineSep = h;
    }

    public float ScaledSpacing()
    {
        return itemSep * GetScale();
    }

    public void SetSpacing(float s)
    {
        itemSep = s;
    }

    /// <summary>
    /// The default gap is fixed at 24 before scaling, so a zoom of 2 gives 48.
    /// </summary>
    public float ScaledDefaultGap()
    {
        return 24 * GetScale();
    }

    /// <summary>
    /// When colWhenOdd is true, the unscaled icon size is returned. Otherwise the size is scaled
    /// and truncated by the int cast: an icon size of 16 at zoom 1.3 gives 20.8, which becomes 20.
    /// </summary>
    public int ResolveFlagSize(bool colWhenOdd)
    {
        if (colWhenOdd) return IconCache.GetIconSize();
        return (int)(IconCache.GetIconSize() * GetScale());
    }

    /// <summary>
    /// Positioniert das Item entsprechend seiner Ausrichtung, solange der Zeichenbereich existiert.
    /// </summary>
    public virtual void Arrange()
    {
        // An element with zero width or height, or with no container, keeps its current position.
        // Manual anchoring also leaves X and Y as set by the caller.
        if (this.Width == 0 || this.Height == 0 || this.Container == null) return;
        if (GetAnchor() == Anchor.Manual) { return; }
        // Y is measured upward here: Bottom anchors put Y at the margin, and Top anchors subtract
        // the element's height from the view height.
        if (GetAnchor() == Anchor.BottomLeft)
        {
            this.X = ScaledMargin();
            this.Y = ScaledMargin();
        }
        else if (GetAnchor() == Anchor.BottomMid)
        {
            this.X = (Container.GetViewWidth() - this.Width) / 2;
            this.Y = ScaledMargin();
            // A grid control whose kind matches the pooled string does not stack vertically. It
            // sits one scaled margin to the right of the first grid control in overlay order that
            // shares this anchor, at that control's Y.
            var si = this as ItemGridControl;
            if (si != null && si.GetKind().Equals(StringPool.GetString(313614950)))
            {
                var lis = Container.Overlays().Where(x => x.GetAnchor() == GetAnchor() && x is ItemGridControl).ToList();
                if (lis.Count > 0)
                {
                    this.X = lis[0].X + lis[0].Width + ScaledMargin();
                    this.Y = lis[0].Y;
                }
                return;
            }
            // Stacks upward in Overlays order: each earlier joinable BottomMid element adds its
            // height plus margin to Y. The loop stops on reaching this element. An element that is
            // not itself joinable is never matched, so it is offset by all of them.
            foreach (LayoutElement f in (Container.Overlays().Where(x => x.Joinable && x.GetAnchor() == Anchor.BottomMid && !x.GetKind().Equals(StringPool.GetString(313614950)))))
            {
                if (f == this)
                    return;
                Y += f.Height + f.ScaledMargin();
            }
        }
        else if (GetAnchor() == Anchor.BottomRight)
        {
            X = Container.GetViewWidth() - ScaledMargin() - this.Width;
            Y = ScaledMargin();
        }
        else if (GetAnchor() == Anchor.TopLeft)
        {
            this.X = ScaledMargin();
            // With a view height of 600, a margin of 8 and a height of 40, the element's Y is 552.
            this.Y = Container.GetViewHeight() - ScaledMargin() - this.Height;
        }
        else if (GetAnchor() == Anchor.TopMid)
        {
            this.X = (Container.GetViewWidth() - this.Width) / 2;
            this.Y = Container.GetViewHeight() - ScaledMargin() - this.Height;
            // Stacks downward from the top in overlay order. Continuing the example above, one
            // earlier joinable TopMid element of height 30 moves Y from 552 to 552 - 38 = 514.
            foreach (LayoutElement t in (Container.Overlays().Where(x => x.Joinable && x.GetAnchor() == Anchor.TopMid)))
            {
                if (t == this)
                    return;
                Y -= t.Height + t.ScaledMargin();
            }
        }
        else if (GetAnchor() == Anchor.TopRight)
        {
            X = Container.GetViewWidth() - ScaledMargin() - this.Width;
            Y = Container.GetViewHeight() - ScaledMargin() - this.Height;
        }
        else if (GetAnchor() == Anchor.LeftMid)
        {
            X = ScaledMargin();
            Y = (Container.GetViewHeight() - this.Height) / 2;
        }
        else if (GetAnchor() == Anchor.RightMid)
        {
            X = Container.GetViewWidth() - ScaledMargin() - this.Width;
            Y = (Container.GetViewHeight() - this.Height) / 2;
        }
        else if (GetAnchor() == Anchor.MidMid)
        {
            this.X = (Container.GetViewWidth() - this.Width) / 2;
            this.Y = (Container.GetViewHeight() - this.Height) / 2;
        }
    }

    /// <summary>
    /// Only sets the flag. Callers that draw check NeedsRefresh and decide when to rebuild.
    /// </summary>
    public virtual void MarkDirty()
    {
        NeedsRefresh = true;
    }
    public void Invalidate() => MarkDirty();

    /// <summary>
    /// Liefert einen spezifischen Namen für ein Item.
    /// </summary>
    /// <returns>Bezeichnung vom Item</returns>
    public string GetKind()
    {
        return this._Name;
    }

    /// <summary>
    /// Setzt den spezifischen Namen für ein Item.
    /// </summary>
    /// <param name="name">Name um das Item zu charakterisieren</param>
    public void SetKind(string name)
    {
        _Name = name;
    }

    protected void DrawFrame(float x, float y, float w, float h, float fSize, SKColor clr, BaseGlTexture indicator, bool lockToGrid)
    {
        // Snaps the frame to whole pixels. Math.Round with zero digits rounds halves to even, so
        // 2.5 gives 2 and 3.5 gives 4.
        x = (float)Math.Round(x, 0);
        y = (float)Math.Round(y, 0);
        // The label uses the rounded position but this element's own Width and Height, not the w
        // and h passed in.
        if (lockToGrid) BuildOverlayRenderer.DrawLabelText(x, y, fSize, this.Width, this.Height);
        if (indicator != null)
        {
            // Binds the indicator texture around the plane draw and unbinds it straight after, so
            // the texture does not leak into later draws.
            indicator.Bind(true);
            // The plane renderer takes a centre point, so the corner is shifted by half the size:
            // x = 10 and w = 40 draw centred at 30.
            AppBootstrap.GetMainForm().View.planeRenderer.Draw(w, h, x + w / 2, y + h / 2, fSize);
            indicator.Unbind();
        }
        else
        {
            AppBootstrap.GetMainForm().View.planeRenderer.Draw(w, h, x + w / 2, y + h / 2, fSize, SkiaHelpers.ToHsla(clr), DrawLayer.SDF_NORMAL);
        }
    }

    /// <summary>
    /// Zeichnet eine Linie mit Farbe, Dicke, Start- und Endposition.
    /// </summary>
    /// <param name="x">Start Pos X</param>
    /// <param name="y">Start Pos Y</param>
    /// <param name="w">Ende Pos X</param>
    /// <param name="h">Ende Pos Y</param>
    /// <param name="z">Pos Z</param>
    /// <param name="clr">Zu zeichnende Farbe</param>
    /// <param name="d">Dicke der Linie</param>
    protected void DrawStroke(float x, float y, float w, float h, float z, SKColor clr, float d)
    {
        // Both ends share the same z, so the line lies flat in one plane.
        WireframeRenderer.DrawLine(new Vector32(x, y, z), new Vector32(w, h, z), SkiaHelpers.ToHsla(clr), d);
    }
}

/// <summary>
/// Exposes Control properties as Get/Set method pairs. Caption, sort order and group id are kept in
/// separate fields that the control itself never reads.
/// </summary>
public sealed class WrappedControl : System.Windows.Forms.UserControl
{
    /// <summary>
    /// Gets or sets the name of this object.
    /// </summary>
    public string GetName() { return base.Name; }

    public void SetName(string value) { base.Name = value; }

    private string _SName;

    /// <summary>
    /// Gets or sets the text associated with this object.
    /// </summary>
    public string GetCaption() { return _SName; }

    /// <summary>
    /// Stored apart from Control.Text, so setting the caption does not change any displayed text.
    /// </summary>
    public void SetCaption(string value) { _SName = value; }

    /// <summary>
    /// Gets or sets whether this object can respond to user interaction.
    /// </summary>
    public bool IsEnabled() { return base.Enabled; }

    public void SetEnabled(bool value) { base.Enabled = value; }

    /// <summary>
    /// Gets or sets the height of this object.
    /// </summary>
    public int GetHeight() { return base.Height; }

    public void SetHeight(int value) { base.Height = value; }

    /// <summary>
    /// Gets or sets the width of this object.
    /// </summary>
    public int GetWidth() { return base.Width; }

    public void SetWidth(int value) { base.Width = value; }

    /// <summary>
    /// Gets or sets whether the object is visible or hidden.
    /// </summary>
    public bool GetVisible() { return base.Visible; }

    public void SetVisible(bool value) { base.Visible = value; }

    public int GetTop()
    {
        return base.Location.Y;
    }

    public void SetTop(int value)
    {
        // Location is a struct-valued property, so its Y cannot be assigned in place. A new Point
        // is built that keeps the current X.
        Point pt = new Point(Location.X, value);
        Location = pt;
    }

    public int GetLeft()
    {
        return base.Location.X;
    }

    public void SetLeft(int value)
    {
        Point pt = new Point(value, Location.Y);
        Location = pt;
    }

    private int _SortOrder;

    public int GetSortOrder() { return _SortOrder; }

    public void SetSortOrder(int value) { _SortOrder = value; }

    /// <summary>
    /// Gets or sets any data associated with this object.
    /// </summary>
    public object GetTag() { return base.Tag; }

    public void SetTag(object value) { base.Tag = value; }

    private int _GroupId;

    public int GetGroupId() { return _GroupId; }

    public void SetGroupId(int value) { _GroupId = value; }
}

/// <summary>
/// Directed 2D segment that carries an index into a point array and one integer weight for each
/// end.
/// </summary>
internal struct EdgeSegment
{
    public Vector2D Start;
    public Vector2D End;
    public int PartIndex;
    public int StartWeight;
    public int EndWeight;

    public EdgeSegment(Vector2D s, Vector2D t, int a, int rev, int prop)
    {
        Start = s;
        End = t;
        PartIndex = a;
        StartWeight = rev;
        EndWeight = prop;
    }

    /// <summary>
    /// Swaps the endpoints together with their weights, so each weight stays attached to its point.
    /// PartIndex is left as is. The updated struct is then returned by value.
    /// </summary>
    public EdgeSegment Reverse()
    {
        Vector2D pTemp = Start;
        Start = End;
        End = pTemp;
        var dTemp = StartWeight;
        StartWeight = EndWeight;
        EndWeight = dTemp;
        return this;
    }

    /// <summary>
    /// Overwrites every field, just as the constructor does, so an existing value can be reused.
    /// </summary>
    public void Assign(Vector2D s, Vector2D t, int a, int rev, int prop)
    {
        Start = s;
        End = t;
        PartIndex = a;
        StartWeight = rev;
        EndWeight = prop;
    }

    public bool IsOnSegment(Vector32[] points)
    {
        // A PartIndex of -1 marks a segment with no associated point, and it tests as false before
        // the array is indexed.
        if (this.PartIndex == -1) return false;
        Vector2 pt = Vector2.Zero;
        // Tests the indexed point against the edge direction End - Start, with the edge placed at
        // the origin.
        return GeometryHelpers.IsRightOfEdge(pt, CoreExtensions.ToFloat(this.End - this.Start), points[this.PartIndex].ToVector2());
    }

    public DimensionLine ToStroke(double z, SKColor color, float width)
    {
        // Lifts both 2D ends to the given z and converts them to float vectors for the returned
        // dimension line.
        Vector32 from = CoreExtensions.ToFloat(new Point3D(Start.VectorX, Start.VectorY, z));
        Vector32 to = CoreExtensions.ToFloat(new Point3D(End.VectorX, End.VectorY, z));
        return new DimensionLine(from, to, color, null, width, true, false);
    }
}

[MenuItem("Import", CommandCategory.File, "Import a file with advanced options such as error detection and direct repair of files.", 0)]
internal sealed class ImportCommand2 : DocumentBase
{
    public ImportCommand2() : base(StringPool.GetString(313775917))
    {
        SetTag(StringPool.GetString(313728075));
        SetDescription(StringPool.GetString(313751533));
        SetItemType(typeof(IconPainter));
        SetLocked(true);
        SetCategory(ResourceStrings.ResourceText319());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString165() + GetTenantLabel();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString166() + GetTenantLabelNormalized();
    }

    /// <summary>
    /// The two listed white labels always allow the command. Every other build depends on
    /// HasPaidLicense.
    /// </summary>
    public override bool IsSupported()
    {
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE)
        {
            return true;
        }
        return HasPaidLicense();
    }

    protected override void OnChanged(EventArgs e)
    {
        // An unsupported build only writes a headless message and returns before base.OnChanged,
        // so none of the base handling runs.
        if (!IsSupported())
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313596563));
            return;
        }
        base.OnChanged(e);
        // The open dialog is shown only after the base handler has run.
        ToolbarCommands.OpenFile.ShowOpenDialog(true, true, null);
    }
}

[MenuItem(CommandCategory.SliceCurves, "\r\n        This command allows you to join slice curves to one part. If you have sliced parts like SLC,CLI,SVG this can be used to manipulate the sliced curves. \r\n", 0)]
internal sealed class JoinSliceCurvesCommand : DocumentBase
{
    public JoinSliceCurvesCommand() : base(StringPool.GetString(313781875))
    {
        SetTag(StringPool.GetString(313690372));
        SetDescription(StringPool.GetString(313690600));
        DefaultHeight = 1186;
        SetCategory(ResourceStrings.LocalizedString1292());
        SetItemType(typeof(CurveSampleScene2));
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString276() + GetTenantLabel();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString277() + GetTenantLabelNormalized();
    }

    public override bool IsSupported()
    {
        // Uses the same gate as the import command: the two white labels or a paid license.
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE)
        {
            return true;
        }
        return HasPaidLicense();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Candidates are stale models in raster, hatch or vector mode.
        List<StlModel> project = PrintSession.Models
            .Where((msg) => msg.GetIsStale())
            .Where((msg) => msg.GetMode() == ObjectKind.Raster ||
                             msg.GetMode() == ObjectKind.Hatch ||
                             msg.GetMode() == ObjectKind.Vector).ToList();
        // Joining needs at least two candidates, so zero or one candidate shows a message and
        // stops before the busy indicator appears.
        if (project.Count == 0)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceText241());
            return;
        }
        else if (project.Count == 1)
        {
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.LocalizedString0122());
            return;
        }
        SelectionHelper.ShowBusy();

        int count = 0;
        var undo = new CompositeNode();
        var result = new SortedDictionary<float, List<Vector2[]>>();
        foreach (StlModel model in project)
        {
            // Only models whose single child is a GeometryLayer2 are merged. Other candidates are
            // skipped without a message, even though they counted toward the two-model check.
            if (model.GetChildren().Count == 1 && model.GetChildren().First() is GeometryLayer2)
            {
                var dat = (GeometryLayer2)model.GetChildren().First();
                foreach (var curv in dat.GetLayers())
                {
                    // The running total of points across all curves is later used to size the
                    // merged GeometryLayer2.
                    count += curv.Value.Sum(x => x.Length);
                    var lst = new List<Vector2[]>();
                    // These working vectors are reused for every point, so the inner loop
                    // allocates nothing beyond the output arrays.
                    Vector32 pt = Vector32.Zero;
                    Vector32 npTemp = Vector32.Zero;
                    Matrix42 mt = dat.GetDisplayedTransform(false);
                    foreach (Vector2[] curve in curv.Value)
                    {
                        var pts = new Vector2[curve.Length];
                        for (int k = 0; k < curve.Length; k++)
                        {
                            pt.VectorX = curve[k].VectorX;
                            pt.VectorY = curve[k].VectorY;
                            // The layer key is used as the Z height, so the displayed transform
                            // places each point at its slice level before Z is dropped again.
                            pt.VectorZ = curv.Key;
                            Vector32.Transform(ref pt, ref mt, out npTemp);
                            pts[k].VectorX = npTemp.VectorX;
                            pts[k].VectorY = npTemp.VectorY;
                        }
                        lst.Add(pts);
                    }
                    // Layers at the same height from different models are appended under one key.
                    // Models with layers 0.1, 0.2 and 0.2, 0.3 give 0.1, 0.2 (both models) and
                    // 0.3, in ascending order from the SortedDictionary. Float keys must match
                    // exactly to be merged.
                    if (result.ContainsKey(curv.Key))
                    {
                        result[curv.Key].AddRange(lst);
                    }
                    else
                    {
                        result.Add(curv.Key, lst);
                    }
                }
                // Each merged model adds its own store command, so it joins the same composite
                // change as the new object.
                undo.Add(new StoreItemCommand(model));
            }
        }
        // The merged layer holds coordinates with the transforms already applied, built from the
        // combined dictionary.
        var seg = new GeometryLayer2(count);
        {
            var maxSegment = new ObjectListDisplay(StringPool.GetString(313596850));
            seg.SetLayers(result);
            seg.ComputeBounds();
            maxSegment.GetChildren().Add(seg);
            maxSegment.SetObjectNames(new List<string>());
            undo.Add(new SelectedStlItem(maxSegment));
            if (undo.HasChildren())
            {
                // Executes the stores and the new object as one composite command on the active
                // document.
                PrintSession.ActiveDocument.Execute(undo, false);
            }
            SelectionHelper.HideBusy();
        }
    }
}
