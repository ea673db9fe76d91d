/*
 * Arranges a list of toggle buttons in a near-square grid on a rounded panel, which is drawn over
 * a translucent dark overlay that covers the whole container. LayoutItems computes the grid shape
 * and panel size. Refresh rebuilds the textures when NeedsRefresh is set, then positions and
 * refreshes each button row by row. Workflow messages keep the checked button in step with the
 * current flow's name. Pointer input works as a press/release pair: MoveBy records the press point
 * in Level/Slot, and TryResize clicks a button only when press and release land on the same one;
 * both require Autoflow and Joinable.
 */
using MiteZa.fservices;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

internal sealed class TileGridView : LayoutElement
{
    private List<ToggleButton> filters = new List<ToggleButton>();

    private SKColor backColor = SKColors.LightGray;
    private bool backChanged = true;

    private BaseGlTexture background = null;
    private BaseGlTexture backgroundLock = null;

    private int filtersPerRow;
    private int filterRowCount;

    private float filterSpacing;

    /// <summary>
    /// Every button gets top and bottom borders before it joins the list. LayoutItems returns early
    /// while Container is null, so OnAttached runs it again.
    /// </summary>
    public TileGridView(string aName, List<ToggleButton> aFilters, SceneView aParent, SKColor aOutlineColor, SKColor aOutlineColorLocked, Anchor aAnchor) : base(aParent)
    {
        SetKind(aName);
        SetAnchor(aAnchor);
        this.Background = UiTheme.GetBorderShade();
        this.Foreground = SKColors.White;
        foreach (var filter in aFilters)
        {
            filter.HasTopBorder = true;
            filter.HasBottomBorder = true;
        }
        filters.AddRange(aFilters);

        LayoutItems();

        MessageBus.GetInstance().Subscribe<WorkFlowEventArgs>(new Action<WorkFlowEventArgs>(SetFilterProgress), default(Guid));
    }

    public override bool GetAutoflow()
    {
        return Autoflow;
    }

    public override void SetAutoflow(bool value)
    {
        // Invalidation happens only on a real change, but the value is always pushed to every
        // button.
        if (value != Autoflow)
        {
            Invalidate();
        }
        foreach (var f in filters)
        {
            f.SetAutoflow(value);
        }
        Autoflow = value;
    }

    /// <summary>
    /// All buttons are unchecked first, then the one matching the flow is checked. A null flow
    /// checks the last button, and every button whose caption equals the flow name is checked. With
    /// no buttons the method returns after unchecking nothing.
    /// </summary>
    private void SetFilterProgress(WorkFlowEventArgs e)
    {
        foreach(var f in filters)
        {
            f.SetChecked(false);
        }

        if(filters.Count <= 0)
        {
            return;
        }

        if (e.Flow == null)
        {
            filters.Last().SetChecked(true);
            return;
        }

        foreach (var f in filters)
        {
            if (!f.Caption.Equals(e.Flow.Name))
            {
                continue;
            }
            f.SetChecked(true);
        }
    }

    /// <summary>
    /// Arranges filters in a square grid
    /// </summary>
    public void LayoutItems()
    {
        if (Container == null)
        {
            return;
        }

        filterSpacing = 20 * GetScale();
        // For 5 buttons: ceil(sqrt 5) = 3 per row, and rows start at 3; since 3*3 - 3 = 6 >= 5,
        // rows drop to 2. The last row is dropped when the rows above it already hold every
        // button.
        filtersPerRow = (int)Math.Ceiling(Math.Sqrt((float)filters.Count));
        filterRowCount = filtersPerRow;

        if (filterRowCount * filtersPerRow - filtersPerRow >= filters.Count)
        {
            filterRowCount--;
        }

        // Width starts with a left margin of one spacing, and each first-row button adds its width
        // plus one spacing.
        Width = filterSpacing;

        int filterIndex = 0;
        Height = Width;
        for (int y = 0; y < filterRowCount; y++)
        {
            float offsetX = 0;
            // Despite its name, Math.Min keeps the shortest button's height, which then sets the
            // row's height.
            float maxHeight = float.MaxValue;

            for (int x = 0; x < filtersPerRow; x++)
            {
                if(filters.Count <= filterIndex)
                {
                    break;
                }

                // Every row is placed at the panel's Y here; Refresh sets the final positions on
                // each draw.
                filters[filterIndex].SetPosition(offsetX, Y);
                filters[filterIndex].Invalidate();
                maxHeight = Math.Min(filters[filterIndex].Height, maxHeight);
                if(y == 0)
                {
                    Width += filters[filterIndex].Width + filterSpacing;
                }
                offsetX += filters[filterIndex].Width + filterSpacing;
                filterIndex++;
            }
            
            Height += maxHeight + filterSpacing;
        }

        Arrange();
        Invalidate();
    }

    /// <summary>
    /// Returns the index of the first button under the point, or -1 when the point is outside the
    /// panel or over no button.
    /// </summary>
    public int FindItemIndex(int x, int y)
    {
        if (HitTest(x, y) == false)
        {
            return -1;
        }

        for (int i = 0; i < filters.Count; i++)
        {
            if (filters[i].HitTest(x, y))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The panel texture is a rounded rectangle of the panel's size with ScaledSpacing corner
    /// radius. The overlay covers the whole container, cleared to black at alpha 80. Both are
    /// rebuilt on each call.
    /// </summary>
    public override void ResetState()
    {
        if (background != null)
        {
            background.Apply();
        }
        if (backgroundLock != null)
        {
            backgroundLock.Apply();
        }
        using (var bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height))
        {
            using (var canvas = new SKCanvas(bitmap))
            {
                using (var bmpPaint = new SKPaint() { Color = Background, Style = SKPaintStyle.Fill, IsAntialias = true })
                {
                    canvas.DrawRoundRect(0, 0, bitmap.Width, bitmap.Height, ScaledSpacing(), ScaledSpacing(), bmpPaint);
                }
            }
            background = new BaseGlTexture(bitmap, StringPool.GetString(313659153));
        }

        using (var bitmap = SkiaHelpers.CreateBlankBitmap(Container.GetWidth(), Container.GetHeight()))
        {
            SKCanvas canvas = new SKCanvas(bitmap);
            canvas.Clear(new SKColor(0, 0, 0, 80));
            canvas.Dispose();

            backgroundLock = new BaseGlTexture(bitmap, StringPool.GetString(313659379));
        }

        NeedsRefresh = false;
    }

    public override void Refresh()
    {
        if (NeedsRefresh)
        {
            ResetState();
        }

        // The overlay is drawn first, so the panel and buttons appear on top of it.
        DrawFrame(0, 0, Container.GetWidth(), Container.GetHeight(), Depth, SKColors.Gray, backgroundLock, false);

        if (background != null)
        {
            DrawFrame(X, Y, Width, Height, Depth, SKColors.White, background, false);
            DrawFrame(X, Y, Width, Height, Depth, SKColors.Red, background, true);
        }

        int filterIndex = 0;

        // The empty-list check is needed because Enumerable.Average throws on an empty sequence.
        float filtersHeight = filters.Count > 0 ? filters.Average(a => a.Height) : 0f;

        // The first row sits one spacing plus the average button height above the panel's bottom
        // edge, and each later row moves offsetY back by that row's height plus spacing.
        float offsetY = this.Y + this.Height - filterSpacing - filtersHeight;
        for (int y = 0; y < filterRowCount; y++)
        {
            float offsetX = this.X + filterSpacing;
            float maxHeight = float.MaxValue;

            for (int x = 0; x < filtersPerRow; x++)
            {
                if (filters.Count <= filterIndex)
                {
                    break;
                }

                var filter = filters[filterIndex];
                filter.SetPosition(offsetX, offsetY);
                filter.Refresh();
                offsetX += filter.Width + filterSpacing;

                maxHeight = Math.Min(filters[filterIndex].Height, maxHeight);

                filterIndex++;
            }

            offsetY -= maxHeight + filterSpacing;
        }
    }

    public override void Apply()
    {
        foreach (var filter in filters)
        {
            filter.Apply();
        }
        background?.Apply();
        backgroundLock?.Apply();
    }

    public override bool HitTest(int x, int y)
    {
        // Bounds are inclusive on all four edges.
        return x >= X && x <= X + Width && y <= Y + Height && y >= Y;
    }

    /// <summary>
    /// Reports true when any button reports the point as inside; it is always false unless Autoflow
    /// and Joinable are both set.
    /// </summary>
    public override bool IsInside(int aX, int aY)
    {
        if (Autoflow == false || Joinable == false)
        {
            return false;
        }

        bool hovering = false;
        HitTest(aX, aY);

        FindItemIndex(aX, aY);

        foreach (var filter in filters)
        {
            if (filter.IsInside(aX, aY))
            {
                hovering = true;
            }
        }

        return hovering;
    }

    /// <summary>
    /// The panel never reports an intersection.
    /// </summary>
    public override bool Intersects(int aX, int aY, int aDelta, bool aZoomOnGraph = true)
    {
        return false;
    }

    public override void MoveBy(int aX, int aY)
    {
        if (Autoflow == false || Joinable == false)
        {
            return;
        }
        
        // The press point is stored in Level and Slot so that TryResize can compare it with the
        // release point.
        Level = aX;
        Slot = aY;
    }

    public override bool TryResize(int aX, int aY)
    {
        if (Autoflow == false || Joinable == false)
        {
            return false;
        }

        HitTest(aX, aY);
        HitTest(Level, Slot);
        // True whenever both the release point and the stored press point are inside the panel,
        // even if no click fires. The click fires only when both points hit the same button.
        if (HitTest(aX, aY) && HitTest(Level, Slot))
        {
            int filterIndex = FindItemIndex(aX, aY);
            int filterIndex2 = FindItemIndex(Level, Slot);
            DebugDraw.LogDebugOutput(StringPool.GetString(313659340) + filterIndex);
            if (filterIndex > -1)
            {
                if (filterIndex2 > -1)
                {
                    if (filterIndex == filterIndex2)
                    {
                        if(filterIndex < filters.Count)
                        {
                            var filter = filters[filterIndex];
                            filter.Click.Invoke(filter, EventArgs.Empty);
                        }
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keys are never handled here.
    /// </summary>
    public override bool HandleKey(KeyService.FKey key)
    {
        return false;
    }

    /// <summary>
    /// Layout is redone here because the constructor's call skips the work while Container is still
    /// null.
    /// </summary>
    public override void OnAttached()
    {
        LayoutItems();
        Invalidate();
    }
}
