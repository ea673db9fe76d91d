/// <summary>
/// Lays out a row of toggle buttons side by side with a rounded background panel behind them, and
/// routes hit tests and clicks to the button under a point. LayoutItems sizes the group from its
/// buttons. Refresh rebuilds the panel texture when NeedsRefresh is set, then repositions and draws
/// each button from the group's X. SelectItem leaves only the chosen button checked. IsInside,
/// MoveBy and TryResize act only while Autoflow is on: MoveBy records a position in Level and Slot,
/// and TryResize fires a button's Click only when its own point lands on the same button as that
/// stored position.
/// </summary>
internal sealed class ItemGroupControl : LayoutElement
{
    private BaseGlTexture texture;

    /// <summary>
    /// This gap goes between neighbouring buttons in both LayoutItems and Refresh, and no gap is
    /// counted after the last button.
    /// </summary>
    private int spacing;

    private System.Collections.Generic.List<ToggleButton> items = new System.Collections.Generic.List<ToggleButton>();


    private SkiaSharp.SKColor idleColor = SkiaSharp.SKColors.LightGray;

    private bool isExpanded = true;


    // Constructor
    public ItemGroupControl(string kind, System.Collections.Generic.List<ToggleButton> buttons, SceneView view, SkiaSharp.SKColor foreColor, SkiaSharp.SKColor backColor, Anchor anchor) : base(view)
    {
        SetKind(kind);
        SetAnchor(anchor);
        img = UiTheme.GetBorderShade();
        Foreground = SkiaSharp.SKColors.White;
        items.AddRange(buttons);
        PrepareItems();
        LayoutItems();
    }

    public override bool GetAutoflow()
    {
        return Autoflow;
    }

    public override void SetAutoflow(bool value)
    {
        // Only a real change marks the group dirty, but the value is pushed to every button either
        // way.
        bool flag = value != Autoflow;
        if (flag)
        {
            MarkDirty();
        }

        foreach (ToggleButton item in items)
        {
            item.SetAutoflow(value);
        }

        Autoflow = value;
    }

    private void PrepareItems()
    {
    }

    public void LayoutItems()
    {
        // Layout waits until the control has a container, and OnAttached runs it again at that
        // point.
        bool flag = Container == null;
        if (!flag)
        {
            Width = 0f;
            float num = 0f;
            for (int i = 0; i < items.Count; i++)
            {
                // Buttons are placed starting from 0 here; Refresh moves them again starting from
                // the group's X.
                items[i].SetPosition(num, Y);
                Width += items[i].Width;
                // Spacing goes only between buttons: three buttons 40 wide with spacing 5 give a
                // width of 130.
                bool flag2 = i < items.Count - 1;
                if (flag2)
                {
                    Width += spacing;
                }

                items[i].MarkDirty();
                num += items[i].Width + spacing;
            }

            bool flag3 = items.Count > 0;
            if (flag3)
            {
                // Height is the height of the tallest button; an empty group falls back to a 1 by
                // 1 size.
                Height = System.Linq.Enumerable.Max(items, (ToggleButton item) => item.Height);
            }
            else
            {
                Height = 1f;
                Width = 1f;
            }

            Arrange();
            MarkDirty();
        }
    }

    // Gets if an element in the node with the given coordinates exists and returns the index, if not -1
    public int FindItemIndex(int x, int y)
    {
        // The group's own bounds are checked first, so a point outside returns -1 without testing
        // any button; otherwise the first button containing the point wins.
        bool flag = !HitTest(x, y);
        int result;
        if (flag)
        {
            result = -1;
        }
        else
        {
            for (int i = 0; i < items.Count; i++)
            {
                bool flag2 = items[i].HitTest(x, y);
                if (flag2)
                {
                    result = i;
                    return result;
                }
            }

            result = -1;
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the frame behind the buttons: a rounded panel in the group's shade (img).
    /// </summary>
    public override void ResetState()
    {
        texture?.Apply();
        using (SkiaSharp.SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height))
        {
            using (SkiaSharp.SKCanvas canvas = new SkiaSharp.SKCanvas(bitmap))
            using (SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint() { Color = img, Style = SkiaSharp.SKPaintStyle.Fill, IsAntialias = true })
            {
                canvas.DrawRoundRect(0, 0, bitmap.Width, bitmap.Height, ScaledSpacing(), ScaledSpacing(), paint);
            }
            texture = new BaseGlTexture(bitmap, GetKind());
        }
        // Clearing NeedsRefresh stops Refresh from rebuilding the texture on every call until the
        // group is marked dirty again.
        NeedsRefresh = false;
    }

    // Draw
    public override void Refresh()
    {
        bool flag = NeedsRefresh;
        if (flag)
        {
            ResetState();
        }

        bool flag2 = texture != null;
        if (flag2)
        {
            // The panel is drawn first, then each button is repositioned from the group's X with
            // the same spacing as LayoutItems and drawn.
            DrawFrame(X, Y, Width, Height, Depth, SkiaSharp.SKColors.White, texture, false);
        }

        float num = X;
        foreach (ToggleButton item in items)
        {
            item.SetPosition(num, Y);
            item.Refresh();
            num += item.Width + spacing;
        }
    }

    public void SelectItem(int index)
    {
        // An out-of-range index changes nothing and leaves the current check states as they are.
        bool flag = !ListExtensions.HasIndex(items, index);
        if (!flag)
        {
            foreach (ToggleButton item in items)
            {
                item.SetChecked(false);
            }

            items[index].SetChecked(true);
        }
    }

    public override void Apply()
    {
        foreach (ToggleButton item in items)
        {
            item.Apply();
        }

        texture?.Apply();
    }

    public override bool HitTest(int x, int y)
    {
        // Points on any of the four edges count as inside.
        bool flag = x >= X && x <= X + Width;
        bool result;
        if (flag)
        {
            bool flag2 = y <= Y + Height;
            result = flag2 && y >= Y;
        }
        else
        {
            result = false;
        }

        return result;
    }

    public override bool IsInside(int x, int y)
    {
        // With Autoflow off the group never reports a point as inside; otherwise the answer comes
        // only from the buttons' own IsInside, and the HitTest and FindItemIndex results are
        // discarded.
        bool flag = !Autoflow;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            bool b = false;
            HitTest(x, y);
            FindItemIndex(x, y);
            foreach (ToggleButton item in items)
            {
                bool flag2 = item.IsInside(x, y);
                if (flag2)
                {
                    b = true;
                }
            }

            result = b;
        }

        return result;
    }

    public override bool Intersects(int x, int y, int size, bool inclusive = true)
    {
        return false;
    }

    public override void MoveBy(int x, int y)
    {
        bool flag = !Autoflow;
        if (!flag)
        {
            // The position is only stored in Level and Slot for TryResize to compare against;
            // nothing is moved.
            Level = x;
            Slot = y;
        }
    }

    public override bool TryResize(int x, int y)
    {
        bool flag = !Autoflow;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            // Both the stored position and the new one must be inside the group, and true is then
            // returned even if no button fires.
            bool flag2 = HitTest(x, y) && HitTest(Level, Slot);
            if (flag2)
            {
                int num = FindItemIndex(x, y);
                int num2 = FindItemIndex(Level, Slot);
                bool flag3 = num > -1;
                if (flag3)
                {
                    bool flag4 = num2 > -1;
                    if (flag4)
                    {
                        // Click fires only when both points fall on the same button: a stored
                        // point on button 1 and a new point on button 2 fire nothing.
                        bool flag5 = num == num2;
                        if (flag5)
                        {
                            bool flag6 = num < items.Count;
                            if (flag6)
                            {
                                items[num].Click.Invoke(this, System.EventArgs.Empty);
                            }
                        }
                    }
                }

                result = true;
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
    {
        return false;
    }

    public override void OnAttached()
    {
        // Layout is rerun on attach because LayoutItems does nothing while Container is null.
        LayoutItems();
        MarkDirty();
    }
}
