/*
 * Provides a vertical slider over a count of layer pages: one handle picks a start index, and in
 * range mode a second handle picks an end index. The start index uses int.MinValue and the end
 * index uses int.MaxValue as "unset", and these place the handles in slots above and below the
 * track. Mouse presses arrive in MoveBy, drags in IsInside and releases in TryResize, while the
 * wheel and keys step the handles; every change goes through SetSelectionStartValue or
 * SetSelectionEndValue, which clamp the value and keep a minimum gap between handles. Dirty flags
 * defer bitmap rebuilding until Refresh, which rebuilds stale textures and then draws the icon,
 * track, handles and labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using SkiaSharp;

internal sealed class PagedSlider : LayoutElement
{
    /// <summary>
    /// Number of selectable indices; valid indices run from 0 to pageCount - 1, and the step size,
    /// track positions and clamping are all derived from it.
    /// </summary>
    private int pageCount;
    /// <summary>
    /// End handle index, or int.MaxValue when no end is set, which parks the handle in the slot
    /// below the track.
    /// </summary>
    private int endIndex;
    /// <summary>
    /// Start handle index, or int.MinValue when no start is set, which parks the handle in the slot
    /// above the track.
    /// </summary>
    private int startIndex;
    private EventHandler pageChanged;
    private EventHandler selectionChanged;
    private EventHandler pageClicked;
    /// <summary>
    /// When false, only the start handle is drawn and moved; the end index stays at its sentinel
    /// unless set directly.
    /// </summary>
    private bool rangeMode;
    /// <summary>
    /// Set by a press on a handle in MoveBy and cleared on release in TryResize; while set,
    /// IsInside turns pointer motion into index changes.
    /// </summary>
    private bool draggingStart;
    private bool draggingEnd;
    /// <summary>
    /// GPU textures rebuilt from Skia bitmaps; the handle and label textures are regenerated
    /// whenever their dirty flag is set.
    /// </summary>
    private BaseGlTexture startHandleTexture;
    private BaseGlTexture endHandleTexture;
    private BaseGlTexture startLabelTexture;
    private BaseGlTexture endLabelTexture;
    private BaseGlTexture trackTexture;
    private BaseGlTexture sketchIconTexture;
    private BaseGlTexture faceIconTexture;
    /// <summary>
    /// Label bitmap size, set in UpdateLayout to 5 and 3 handle widths, so at scale 1 with a
    /// 16-pixel handle a label is 80 by 48.
    /// </summary>
    private int labelWidth;
    private int labelHeight;
    /// <summary>
    /// Each flag marks one group of textures for rebuilding on the next Refresh; MarkDirty sets all
    /// four.
    /// </summary>
    private bool labelsDirty;
    private bool handlesDirty;
    private bool iconsDirty;
    private bool trackDirty;
    /// <summary>
    /// Hover results from the last IsInside call, used to lighten and enlarge the matching handle
    /// when it is redrawn.
    /// </summary>
    private bool hoverStart;
    private bool hoverEnd;
    /// <summary>
    /// Index the dragged handle had at press time; drag offsets are added to it, so the handle
    /// moves relative to where it started rather than jumping to the pointer.
    /// </summary>
    private int dragStartIndex = -1;
    /// <summary>
    /// Adds one to the index shown on the labels, so index 0 is displayed as 1.
    /// </summary>
    public bool OneBasedIndices = true;

    /// <summary>
    /// Starts with 1000 pages and both handles at their sentinels, meaning no selection; the
    /// subscription made here is removed again in Apply.
    /// </summary>
    public PagedSlider(SceneView view, bool isRangeMode, Anchor anchor) : base(view)
    {
        SetAnchor(anchor);
        SetRangeMode(isRangeMode);
        SetPageCount(1000);
        SetStartIndex(int.MinValue);
        SetEndIndex(int.MaxValue);
        Foreground = UiTheme.GetHeaderColor();
        UpdateLayout();
        MarkDirty();
        MessageBus.GetInstance().Subscribe<LayersChangedEvent>(new Action<LayersChangedEvent>(OnLayersChanged), default(Guid));
    }

    public int GetPageCount()
    {
        return pageCount;
    }

    public void SetPageCount(int h)
    {
        pageCount = h;
    }

    private int GetEndIndex()
    {
        return endIndex;
    }

    private void SetEndIndex(int h)
    {
        endIndex = h;
    }

    private int GetStartIndex()
    {
        return startIndex;
    }

    private void SetStartIndex(int h)
    {
        startIndex = h;
    }

    /// <summary>
    /// Adds a handler with a compare-and-swap retry loop: the combined delegate is stored only if
    /// the field still holds the value it was built from, otherwise the loop rereads and tries
    /// again, so concurrent adds and removes are not lost.
    /// </summary>
    public void AddPageChanged(EventHandler h)
    {
        EventHandler event_ = pageChanged;
        EventHandler event_2;
        do
        {
            event_2 = event_;
            EventHandler value = (EventHandler)Delegate.Combine(event_2, h);
            event_ = Interlocked.CompareExchange(ref pageChanged, value, event_2);
        } while (event_ != event_2);
    }

    /// <summary>
    /// Same retry loop as AddPageChanged, but removes the handler from the delegate chain.
    /// </summary>
    public void RemovePageChanged(EventHandler h)
    {
        EventHandler event_ = pageChanged;
        EventHandler event_2;
        do
        {
            event_2 = event_;
            EventHandler value = (EventHandler)Delegate.Remove(event_2, h);
            event_ = Interlocked.CompareExchange(ref pageChanged, value, event_2);
        } while (event_ != event_2);
    }

    public void AddSelectionChanged(EventHandler h)
    {
        EventHandler event_ = selectionChanged;
        EventHandler event_2;
        do
        {
            event_2 = event_;
            EventHandler value = (EventHandler)Delegate.Combine(event_2, h);
            event_ = Interlocked.CompareExchange(ref selectionChanged, value, event_2);
        } while (event_ != event_2);
    }

    public void RemoveSelectionChanged(EventHandler h)
    {
        EventHandler event_ = selectionChanged;
        EventHandler event_2;
        do
        {
            event_2 = event_;
            EventHandler value = (EventHandler)Delegate.Remove(event_2, h);
            event_ = Interlocked.CompareExchange(ref selectionChanged, value, event_2);
        } while (event_ != event_2);
    }

    public void AddPageClicked(EventHandler h)
    {
        EventHandler event_ = pageClicked;
        EventHandler event_2;
        do
        {
            event_2 = event_;
            EventHandler value = (EventHandler)Delegate.Combine(event_2, h);
            event_ = Interlocked.CompareExchange(ref pageClicked, value, event_2);
        } while (event_ != event_2);
    }

    public void RemovePageClicked(EventHandler h)
    {
        EventHandler event_ = pageClicked;
        EventHandler event_2;
        do
        {
            event_2 = event_;
            EventHandler value = (EventHandler)Delegate.Remove(event_2, h);
            event_ = Interlocked.CompareExchange(ref pageClicked, value, event_2);
        } while (event_ != event_2);
    }

    public bool IsRangeMode()
    {
        return rangeMode;
    }

    public void SetRangeMode(bool h)
    {
        rangeMode = h;
    }

    /// <summary>
    /// Extra hit area under the slider, matching the icon Refresh draws below the track when a
    /// slicer exists and its outline is hidden; the value is not multiplied by the scale.
    /// </summary>
    private int GetBottomPadding()
    {
        int result = 0;
        if (PrintSession.GetSlicer() != null && !PrintSession.GetSlicer().GetShowOutline())
        {
            result = 16;
        }
        return result;
    }

    public override void MarkDirty()
    {
        this.labelsDirty = true;
        this.handlesDirty = true;
        this.iconsDirty = true;
        this.trackDirty = true;
    }

    /// <summary>
    /// The event may arrive off the UI thread, so the track flag is set and the follow-up message
    /// is published inside a main-thread callback.
    /// </summary>
    private void OnLayersChanged(LayersChangedEvent e)
    {
        SelectionHelper.InvokeOnMain(new Action(delegate()
        {
            this.trackDirty = true;
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, false));
        }));
    }

    public override void OnAttached()
    {
        UpdateLayout();
    }

    /// <summary>
    /// Only the start sentinel counts outside range mode; an end index set without range mode does
    /// not count as a selection.
    /// </summary>
    public bool HasSelection()
    {
        return GetStartIndex() != int.MinValue || (IsRangeMode() && GetEndIndex() != int.MaxValue);
    }

    /// <summary>
    /// Height is two thirds of the container and the handle size follows the UI scale, so the track
    /// and step size change whenever this runs.
    /// </summary>
    private void UpdateLayout()
    {
        Height = Container.GetHeight() * 2 / 3;
        Width = 16f * GetScale();
        labelWidth = (int)(Width * 5f);
        labelHeight = (int)(Width * 3f);
        Arrange();
        trackDirty = true;
    }

    /// <summary>
    /// Insets the slider from the side it is anchored to by four scaled margins; other anchors keep
    /// the base position.
    /// </summary>
    public override void Arrange()
    {
        base.Arrange();
        if (GetAnchor() == Anchor.RightMid)
        {
            X -= 4f * ScaledMargin();
        }
        else if (GetAnchor() == Anchor.LeftMid)
        {
            X += 4f * ScaledMargin();
        }
    }

    protected void OnPageChanged(EventArgs e)
    {
        if (pageChanged != null)
        {
            pageChanged(this, e);
        }
    }

    protected void OnSelectionChanged(EventArgs e)
    {
        if (selectionChanged != null)
        {
            selectionChanged(this, e);
        }
    }

    /// <summary>
    /// Maps an index to the handle's top-left corner: the start sentinel sits at Y, the end
    /// sentinel one handle above the bottom, and real indices are spread over the track beginning
    /// one handle below Y. With Height 300 and Width 16 the track is 252 long, so with 10 pages
    /// index 3 lands at Y + 16 + 252 * 3 / 9 = Y + 100, and index 9 at Y + 268.
    /// </summary>
    private Vector2 GetHandlePosition(int index)
    {
        if (index == int.MaxValue)
        {
            return new Vector2(X, Y + Height - Width);
        }
        if (index == int.MinValue)
        {
            return new Vector2(X, Y);
        }
        float posX = X;
        float posY = Y + Width + GetTrackLength() * index / (GetPageCount() - 1);
        return new Vector2(posX, posY);
    }

    /// <summary>
    /// The handle hit box is a square whose side equals the slider width, taken at the position of
    /// the chosen handle.
    /// </summary>
    private bool IsOverHandle(int mx, int my, bool end)
    {
        Vector2 d = GetHandlePosition(end ? GetEndIndex() : GetStartIndex());
        return mx <= d.X + Width && mx >= d.X && (my <= d.VectorY + Width && my >= d.VectorY);
    }

    /// <summary>
    /// Covers the slider column plus the bottom padding, so presses on the icon below the track are
    /// included.
    /// </summary>
    public override bool HitTest(int mx, int my)
    {
        return mx <= X + Width && mx >= X && (my <= Y + Height + this.GetBottomPadding() && my >= Y);
    }

    /// <summary>
    /// Handles the mouse wheel: each 120 units of delta is one notch, and each notch steps the
    /// start handle, back for negative delta and forward for positive. A delta of 240 gives two
    /// forward steps, while a delta of 60 truncates to zero and the event is not consumed. Wheel
    /// input is ignored while a handle is being dragged.
    /// </summary>
    public override bool Intersects(int mx, int my, int delta, bool checkBounds = true)
    {
        if (checkBounds)
        {
            if (!HitTest(mx, my))
            {
                return false;
            }
        }
        if (checkBounds)
        {
            if (draggingStart || draggingEnd)
            {
                return false;
            }
        }
        int num = delta / 120;
        if (num == 0)
        {
            return false;
        }
        for (int i = 0; i < Math.Abs(num); i++)
        {
            if (num < 0)
            {
                StepStartBack();
            }
            else
            {
                this.StepStartForward();
            }
        }
        return true;
    }

    /// <summary>
    /// Distance along the track between neighbouring indices; 252 pixels over 10 pages gives 28.
    /// </summary>
    private float GetStepSize()
    {
        return GetTrackLength() / (GetPageCount() - 1);
    }

    /// <summary>
    /// One handle width is reserved for each sentinel slot and one for the last handle itself,
    /// leaving Height - 3 * Width for the positions of real indices.
    /// </summary>
    private float GetTrackLength()
    {
        return Height - 3f * Width;
    }

    /// <summary>
    /// Page Up, Home and Up step forward, and Page Down, End and Down step back. Outside range mode
    /// they all move the start handle. In range mode the page and arrow keys move the end handle,
    /// while Home and End move the start handle.
    /// </summary>
    public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
    {
        int num = 0;
        if (key == MiteZa.fservices.KeyService.FKey.PageUp || key == MiteZa.fservices.KeyService.FKey.Home || key == MiteZa.fservices.KeyService.FKey.Up)
        {
            num = 1;
        }
        else if (key == MiteZa.fservices.KeyService.FKey.PageDown || key == MiteZa.fservices.KeyService.FKey.End || key == MiteZa.fservices.KeyService.FKey.Down)
        {
            num = -1;
        }
        if (num == 0)
        {
            return false;
        }
        if (!IsRangeMode())
        {
            if (num < 0)
            {
                this.StepStartBack();
            }
            else
            {
                this.StepStartForward();
            }
        }
        else if (key == MiteZa.fservices.KeyService.FKey.PageDown || key == MiteZa.fservices.KeyService.FKey.PageUp || key == MiteZa.fservices.KeyService.FKey.Down || key == MiteZa.fservices.KeyService.FKey.Up)
        {
            if (num < 0)
            {
                this.StepEndBack();
            }
            else
            {
                this.StepEndForward();
            }
        }
        else if (num < 0)
        {
            this.StepStartBack();
        }
        else
        {
            this.StepStartForward();
        }
        return true;
    }

    /// <summary>
    /// Acts as the press: it records the press point in Level and Slot, raises selectionChanged,
    /// and sets IsHidden so that IsInside and TryResize treat later events as part of this press.
    /// The end handle is checked after the start handle, so when both overlap the end handle's
    /// index and position are the ones kept.
    /// </summary>
    public override void MoveBy(int mx, int my)
    {
        if (HitTest(mx, my))
        {
            DebugDraw.LogDebugOutput(StringPool.GetString(313575513) + my.ToString());
            Level = mx;
            Slot = my;
            OnSelectionChanged(EventArgs.Empty);
            IsHidden = true;
            if (IsOverHandle(mx, my, false))
            {
                dragStartIndex = GetStartIndex();
                PaddingX = GetHandlePosition(GetStartIndex()).VectorY;
                draggingStart = true;
                handlesDirty = true;
            }
            if (IsRangeMode() && IsOverHandle(mx, my, true))
            {
                dragStartIndex = GetEndIndex();
                PaddingX = GetHandlePosition(GetEndIndex()).VectorY;
                draggingEnd = true;
                handlesDirty = true;
            }
        }
    }

    /// <summary>
    /// Despite its name, this replaces the page count when it differs and re-clamps the end before
    /// the start without raising events. Clamping the end first lets an end beyond the new count
    /// fall back to its sentinel before the start is checked against it: shrinking from 1000 to 100
    /// pages turns an end of 500 into int.MaxValue, and a start of 150 is then clamped to 99.
    /// </summary>
    public void SetCurrentPage(int i)
    {
        if (i != GetPageCount())
        {
            SetPageCount(i);
            this.SetSelectionEndValue(GetEndIndex(), false);
            this.SetSelectionStartValue(GetStartIndex(), false);
        }
        labelsDirty = true;
        // Only this slicer type causes the track image to be re-rendered when the count changes.
        if (PrintSession.GetSlicer() is AdaptiveLayerPlanner)
        {
            trackDirty = true;
        }
        OnPageChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Clamping order: any negative value becomes the sentinel; in range mode with both ends set,
    /// the start is pulled back so it stays at least GetMinGap below the end and becomes the
    /// sentinel if that would go negative; finally it is capped at the last index. With end 50 and
    /// a gap of 64, a request for 10 gives 50 - 64 = -14, so the start is unset.
    /// </summary>
    public void SetSelectionStartValue(int i, bool notify)
    {
        if (i < 0)
        {
            i = int.MinValue;
        }
        if (IsRangeMode() && GetEndIndex() != int.MaxValue && i != int.MinValue)
        {
            int num = this.GetMinGap();
            if (GetEndIndex() - i < num)
            {
                i = GetEndIndex() - num;
                if (i < 0)
                {
                    i = int.MinValue;
                }
            }
        }
        if (i > GetPageCount() - 1)
        {
            i = GetPageCount() - 1;
        }
        SetStartIndex(i);
        if (notify)
        {
            labelsDirty = true;
            OnPageChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Mirrors SetSelectionStartValue: anything past the last index becomes the sentinel, the end
    /// is pushed at least GetMinGap above a set start and becomes the sentinel if that would pass
    /// the last index, and negatives are raised to 0. With 1000 pages, start 900 and a gap of 64, a
    /// request for 920 becomes 964.
    /// </summary>
    public void SetSelectionEndValue(int i, bool notify)
    {
        if (i > GetPageCount() - 1)
        {
            i = int.MaxValue;
        }
        if (IsRangeMode() && GetStartIndex() != int.MinValue && i != int.MaxValue)
        {
            int num = this.GetMinGap();
            if (i - GetStartIndex() < num)
            {
                i = GetStartIndex() + num;
                if (i > GetPageCount() - 1)
                {
                    i = int.MaxValue;
                }
            }
        }
        if (i < 0)
        {
            i = 0;
        }
        SetEndIndex(i);
        if (notify)
        {
            labelsDirty = true;
            OnPageChanged(EventArgs.Empty);
        }
    }

    private bool IsValidIndex(int index)
    {
        return index >= 0 && index < GetPageCount();
    }

    /// <summary>
    /// Smallest index gap at which the two handles do not overlap on screen: with 1000 pages on a
    /// 252-pixel track the step is about 0.252, so 16 / 0.252 truncates to 63 and the gap is 64.
    /// </summary>
    private int GetMinGap()
    {
        return (int)(Width / this.GetStepSize()) + 1;
    }

    /// <summary>
    /// Stepping forward from the unset state selects index 0 instead of adding one to int.MinValue.
    /// </summary>
    private void StepStartForward()
    {
        if (GetStartIndex() == int.MinValue)
        {
            SetSelectionStartValue(0, true);
            return;
        }
        SetSelectionStartValue(GetStartIndex() + 1, true);
    }

    /// <summary>
    /// At index 0 or below, stepping back returns the start to its sentinel.
    /// </summary>
    private void StepStartBack()
    {
        if (GetStartIndex() <= 0)
        {
            SetSelectionStartValue(int.MinValue, true);
            return;
        }
        SetSelectionStartValue(GetStartIndex() - 1, true);
    }

    /// <summary>
    /// From the unset end, stepping back selects the last index instead of subtracting one from
    /// int.MaxValue.
    /// </summary>
    private void StepEndBack()
    {
        if (GetEndIndex() == int.MaxValue)
        {
            SetSelectionEndValue(GetPageCount() - 1, true);
            return;
        }
        SetSelectionEndValue(GetEndIndex() - 1, true);
    }

    /// <summary>
    /// At or beyond the last index, stepping forward returns the end to its sentinel.
    /// </summary>
    private void StepEndForward()
    {
        if (GetEndIndex() >= GetPageCount() - 1)
        {
            SetSelectionEndValue(int.MaxValue, true);
            return;
        }
        SetSelectionEndValue(GetEndIndex() + 1, true);
    }

    /// <summary>
    /// Tracks pointer motion. IsLocked holds the previous hit result, so the container hover state
    /// is updated and the handles redrawn only when the pointer enters or leaves. While a press is
    /// active and a handle is being dragged, the vertical distance from the press point is turned
    /// into whole index steps, and the result is true so the caller sees the motion as consumed.
    /// </summary>
    public override bool IsInside(int mx, int my)
    {
        bool result = false;
        bool flag = HitTest(mx, my);
        hoverStart = this.IsOverHandle(mx, my, false);
        hoverEnd = this.IsOverHandle(mx, my, true);
        if (flag != IsLocked)
        {
            result = true;
            Container.SetHoverState(flag ? HoverState.Hover : HoverState.Normal);
            handlesDirty = true;
        }
        IsLocked = flag;
        if (IsHidden)
        {
            if (draggingStart || (draggingEnd && IsRangeMode()))
            {
                float handleSize = Width;

                float offset = my - Slot;

                int index;

                if (draggingStart)
                {
                    // A drag that starts in the top slot must first cover one handle width before
                    // reaching index 0. With Width 16 and step 28, a 50-pixel drag leaves 34,
                    // which gives index 1, and a 10-pixel drag leaves -6, which keeps the start
                    // unset.
                    if (dragStartIndex == int.MinValue)
                    {
                        offset -= handleSize;
                        if (offset < 0)
                        {
                            this.SetSelectionStartValue(int.MinValue, true);
                        }
                        else
                        {
                            this.SetSelectionStartValue((int)(offset / GetStepSize()), true);
                        }
                    }
                    else
                    {
                        // Truncation toward zero means movement shorter than one step changes
                        // nothing. From index 3, a 60-pixel drag with step 28 adds 2, giving 5.
                        index = dragStartIndex + (int)(offset / GetStepSize());
                        if (index < 0)
                        {
                            this.SetSelectionStartValue(int.MinValue, true);
                        }
                        else
                        {
                            this.SetSelectionStartValue(index, true);
                        }
                    }
                }
                if (draggingEnd)
                {
                    // From the bottom slot, an upward drag must first cover one handle width. With
                    // 10 pages, Width 16 and step 28, a drag of -50 leaves -34, and -34 / 28
                    // truncates to -1, giving index 8.
                    if (dragStartIndex == int.MaxValue)
                    {
                        offset += handleSize;
                        if (offset > 0)
                        {
                            this.SetSelectionEndValue(int.MaxValue, true);
                        }
                        else
                        {
                            this.SetSelectionEndValue(GetPageCount() - 1 + (int)(offset / GetStepSize()), true);
                        }
                    }
                    else
                    {
                        index = dragStartIndex + (int)(offset / GetStepSize());
                        if (index > GetPageCount() - 1)
                        {
                            this.SetSelectionEndValue(int.MaxValue, true);
                        }
                        else
                        {
                            this.SetSelectionEndValue(index, true);
                        }
                    }
                }
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Acts as the release. A press that was not on a handle and ends on the track sets the start
    /// to the index under the pointer, in range mode as well. Otherwise, when both the press and
    /// the release fall inside the slider, labels are shown and the outline is hidden, pageClicked
    /// is raised. Any drag is then ended and the press state cleared.
    /// </summary>
    public override bool TryResize(int mx, int my)
    {
        bool result = false;
        if (!draggingStart)
        {
            if (!draggingEnd && IsHidden)
            {
                if (my > Y + Width && my < Y + Height - Width)
                {
                    // The track starts one handle below Y, so with Width 16 and step 28, a release
                    // at Y + 100 gives 84 / 28 = 3.
                    int clickedIndex = (int)((my - Y - Width) / this.GetStepSize());
                    this.SetSelectionStartValue(clickedIndex, true);
                    result = true;
                }
                else if (HitTest(mx, my) && HitTest(Level, Slot) && PrintSession.GetSlicer().GetShowLabels() && !PrintSession.GetSlicer().GetShowOutline())
                {
                    pageClicked?.Invoke(this, new EventArgs());
                    result = true;
                }
            }
        }
        if (draggingStart)
        {
            draggingStart = false;
            handlesDirty = true;
            result = true;
        }
        if (draggingEnd)
        {
            draggingEnd = false;
            handlesDirty = true;
            result = true;
        }
        IsHidden = false;
        return result;
    }

    /// <summary>
    /// True while either handle is being dragged, not only the end handle.
    /// </summary>
    public bool IsEndDragging()
    {
        return draggingStart || draggingEnd;
    }

    public int GetSelectionEndIndex()
    {
        return GetEndIndex();
    }

    public int GetSelectionStartIndex()
    {
        return GetStartIndex();
    }

    public override void ResetState()
    {
    }

    /// <summary>
    /// Rebuilds only the texture groups whose flags are set, then draws every frame. The track
    /// strip is 4 scaled pixels wide, centered in the column, and spans from half a handle below Y
    /// to half a handle above the bottom. Negative depth offsets put the icon and track behind the
    /// handles and labels, which use a positive offset.
    /// </summary>
    public override void Refresh()
    {
        if (this.labelsDirty)
        {
            UpdateLabels();
        }
        if (this.iconsDirty)
        {
            UpdateIcons();
            this.iconsDirty = false;
        }
        if (this.trackDirty)
        {
            UpdateTrackImage();
        }
        if (this.handlesDirty)
        {
            // Both handles are redrawn together, each with its own hover state, because the hover
            // and drag colours of either handle may have changed.
            RenderHandleBitmap(false, this.hoverStart);
            RenderHandleBitmap(true, this.hoverEnd);
            this.handlesDirty = false;
        }
        float handleSize = this.Width;
        float num = 4f * this.GetScale();
        float num2 = this.X + this.Width / 2f - num / 2f;
        float num3 = this.Y + handleSize / 2f;
        float num4 = num;
        float num5 = this.Height - handleSize;
        SKColor pd;
        // The icon below the slider depends on the label setting: the face icon when labels are
        // shown, the sketch icon otherwise.
        if (PrintSession.GetSlicer() != null && !PrintSession.GetSlicer().GetShowOutline())
        {
            float num6 = this.ResolveFlagSize(false);
            if (PrintSession.GetSlicer().GetShowLabels())
            {
                this.DrawFrame(this.X + this.Width / 2f - num6 / 2f, this.Y + this.Height, num6, num6, this.Depth - 0.8f, SKColors.White, this.faceIconTexture, false);
            }
            else
            {
                this.DrawFrame(this.X + this.Width / 2f - num6 / 2f, this.Y + this.Height, num6, num6, this.Depth - 0.8f, SKColors.White, this.sketchIconTexture, false);
            }
        }
        pd = SKColors.DarkGray;
        if (this.HasSelection())
        {
            pd = SkiaHelpers.OffsetChannels(this.Foreground, 35);
        }
        // While the pointer is over the slider, a frame one pixel larger is drawn just behind the
        // track to outline it.
        if (this.IsLocked)
        {
            this.DrawFrame(num2 - 0.5f, num3 - 0.5f, num4 + 1f, num5 + 1f, this.Depth - 0.9f, pd, this.trackTexture, false);
        }
        this.DrawFrame(num2, num3, num4, num5, this.Depth - 0.8f, pd, this.trackTexture, false);
        // These strokes mark where the top and bottom sentinel slots meet the track.
        this.DrawStroke(this.X, this.Y + this.Width, this.X + this.Width, this.Y + this.Width, this.Depth, SKColors.Gray, 1f);
        this.DrawStroke(this.X, this.Y + this.Height - this.Width, this.X + this.Width, this.Y + this.Height - this.Width, this.Depth, SKColors.Gray, 1f);
        Vector2 t = this.GetHandlePosition(this.GetStartIndex());
        this.DrawFrame(t.X, t.VectorY, this.Width, this.Width, this.Depth + 0.9f, this.Foreground, this.startHandleTexture, false);
        if (this.draggingStart || this.HasSelection())
        {
            if (this.GetStartIndex() != int.MinValue)
            {
                // The label is vertically centred on the handle and placed to its left, half a
                // handle width away.
                float num7 = t.VectorY + this.Width / 2f - this.labelHeight / 2;
                this.DrawFrame(t.X - this.labelWidth - this.Width / 2f, num7, this.labelWidth, this.labelHeight, this.Depth + 0.9f, this.Foreground, this.startLabelTexture, false);
            }
        }
        if (this.IsRangeMode() || this.draggingEnd)
        {
            t = this.GetHandlePosition(this.GetEndIndex());
            this.DrawFrame(t.X, t.VectorY, this.Width, handleSize, this.Depth + 0.9f, this.Foreground, this.endHandleTexture, false);
            if (this.draggingEnd || this.HasSelection())
            {
                if (this.GetEndIndex() != int.MaxValue)
                {
                    float num8 = t.VectorY + this.Width / 2f - this.labelHeight / 2;
                    this.DrawFrame(t.X - this.labelWidth - this.Width / 2f, num8, this.labelWidth, this.labelHeight, this.Depth + 0.9f, this.Foreground, this.endLabelTexture, false);
                }
            }
        }
    }

    /// <summary>
    /// Draws a filled circle in a bitmap one handle wide. Hover lightens the colour and enlarges
    /// the radius by half a pixel, and a handle being dragged is drawn dark orange whatever its
    /// hover state. Apply is called on the old texture before the new one replaces it.
    /// </summary>
    public void RenderHandleBitmap(bool end, bool hovered)
    {
        int num = (int)this.Width;
        int num2 = num;
        SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(num, num);
        SKCanvas sKCanvas = new SKCanvas(bitmap);
        SKColor color = this.Foreground;
        if (hovered)
        {
            color = SkiaHelpers.OffsetChannels(color, 20);
        }

        if (draggingStart && !end)
        {
            color = SKColors.DarkOrange;
        }
        if (draggingEnd & end)
        {
            color = SKColors.DarkOrange;
        }
        SKPaint sKPaint = new SKPaint();
        sKPaint.Style = SKPaintStyle.Fill;
        sKPaint.IsAntialias = true;
        sKPaint.FilterQuality = SKFilterQuality.High;
        sKPaint.Color = color;
        if (hovered)
        {
            sKCanvas.DrawCircle(num / 2, num2 / 2, (num - 2f) / 2f, sKPaint);
        }
        else
        {
            sKCanvas.DrawCircle(num / 2, num2 / 2, (num - 3f) / 2f, sKPaint);
        }
        sKPaint.Dispose();
        sKCanvas.Dispose();
        BaseGlTexture texture = new BaseGlTexture(bitmap, StringPool.GetString(313575495));
        if (end)
        {
            if (endHandleTexture != null)
            {
                endHandleTexture.Apply();
            }
            endHandleTexture = texture;
            return;
        }
        if (startHandleTexture != null)
        {
            startHandleTexture.Apply();
        }
        startHandleTexture = texture;
    }

    /// <summary>
    /// Draws a rounded rectangle split into three rows, each (height - 4) / 3 tall: the index, then
    /// the layer's end value and micrometre value from the slicer. The font size is multiplied by
    /// the scale for drawing and divided back afterwards, so the font object is left at the size it
    /// had. A reference string is measured once and its vertical centre is used to centre every
    /// row.
    /// </summary>
    public SKBitmap RenderLabel(bool end)
    {
        SKBitmap sKBitmap = SkiaHelpers.CreateBlankBitmap(this.labelWidth, this.labelHeight);
        SKCanvas sKCanvas = new SKCanvas(sKBitmap);
        SKPaint sKPaint = new SKPaint();
        sKPaint.Color = this.Foreground;
        sKPaint.Style = SKPaintStyle.Fill;
        sKPaint.IsAntialias = true;
        sKCanvas.DrawRoundRect(1f, 1f, sKBitmap.Width - 2, sKBitmap.Height - 2, this.ScaledSpacing(), this.ScaledSpacing(), sKPaint);
        sKPaint.Dispose();
        float num2 = (sKBitmap.Height - 4) / 3f;
        SKColor sKColor = UiTheme.PickContrastColor(0.3f);
        SKFont font = UiTheme.GetFont(StringPool.GetString(313600304));
        font.Size *= this.GetScale();
        SKPaint sKPaint2 = new SKPaint(font);
        sKPaint2.Color = sKColor;
        sKPaint2.TextAlign = SKTextAlign.Center;
        SKRect sKRect = default(SKRect);
        sKPaint2.MeasureText(StringPool.GetString(313600304), ref sKRect);
        float centerX = this.labelWidth / 2;
        string text = StringPool.GetString(313698944);
        // With OneBasedIndices on, a start index of 0 is shown as 1.
        int num3 = this.OneBasedIndices ? 1 : 0;

        if (end && this.GetEndIndex() != int.MaxValue)
        {
            text = (num3 + this.GetEndIndex()).ToString();
        }
        else if (!end && this.GetStartIndex() != int.MinValue)
        {
            text = (num3 + this.GetStartIndex()).ToString();
        }
        string heightText = string.Empty;
        string angleText = string.Empty;

        // The layer rows are filled only for an index within 0 to pageCount - 1 whose layer the
        // slicer returns; otherwise they stay empty.
        if (!end && this.GetStartIndex() != int.MinValue && this.IsValidIndex(this.GetStartIndex()))
        {
            LayerInfo startLayer = PrintSession.GetSlicer().GetItem(this.GetStartIndex());
            if (startLayer != null)
            {
                heightText = startLayer.GetEnd().ToString(StringPool.GetString(313762683)) + StringPool.GetString(313639793);
                angleText = startLayer.GetMicrometers().ToString() + StringPool.GetString(313575472);
            }
        }
        if (end && this.GetEndIndex() != int.MaxValue && this.IsValidIndex(this.GetEndIndex()))
        {
            LayerInfo endLayer = PrintSession.GetSlicer().GetItem(this.GetEndIndex());
            if (endLayer != null)
            {
                heightText = endLayer.GetEnd().ToString(StringPool.GetString(313762683)) + StringPool.GetString(313639793);
                angleText = endLayer.GetMicrometers().ToString() + StringPool.GetString(313575472);
            }
        }
        sKCanvas.DrawText(text, centerX, 2f + num2 / 2f - sKRect.MidY, sKPaint2);
        sKCanvas.DrawText(heightText, centerX, 2f + num2 + num2 / 2f - sKRect.MidY, sKPaint2);
        sKCanvas.DrawText(angleText, centerX, 2f + 2f * num2 + num2 / 2f - sKRect.MidY, sKPaint2);
        sKPaint2.Dispose();
        font.Size /= this.GetScale();
        sKCanvas.Dispose();
        return sKBitmap;
    }

    /// <summary>
    /// The slicer renders the layer strip at the track's width and at least 100 pixels high. The
    /// existing texture is reloaded when present, and the dirty flag is cleared only when a slicer
    /// exists, so without one the flag stays set and the next Refresh tries again.
    /// </summary>
    public void UpdateTrackImage()
    {
        if (PrintSession.GetSlicer() == null)
        {
            return;
        }
        float num = this.Width;
        float num2 = 4f * this.GetScale();
        float num3 = Math.Max(100f, this.Height - num);
        SKBitmap sKBitmap = PrintSession.GetSlicer().RenderLayer((int)num2, (int)num3, SKColors.LightGray);
        if (this.trackTexture != null)
        {
            this.trackTexture.LoadBitmap(sKBitmap);
        }
        else
        {
            this.trackTexture = new BaseGlTexture(sKBitmap, StringPool.GetString(313575461));
        }
        this.trackDirty = false;
    }

    /// <summary>
    /// Both icons are fetched at the size Refresh draws them and loaded into the existing textures
    /// when present, so resizing does not create new textures.
    /// </summary>
    public void UpdateIcons()
    {
        if (this.faceIconTexture != null)
        {
            SKBitmap sKBitmap = IconCache.GetIcon(typeof(FaceIconShape), new int?(this.ResolveFlagSize(false)));
            this.faceIconTexture.LoadBitmap(sKBitmap);
        }
        else
        {
            SKBitmap sKBitmap2 = IconCache.GetIcon(typeof(FaceIconShape), new int?(this.ResolveFlagSize(false)));
            this.faceIconTexture = new BaseGlTexture(sKBitmap2, StringPool.GetString(313575442));
        }
        if (this.sketchIconTexture != null)
        {
            this.sketchIconTexture.LoadBitmap(IconCache.GetIcon(typeof(GraySketch), new int?(this.ResolveFlagSize(false))));
            return;
        }
        this.sketchIconTexture = new BaseGlTexture(IconCache.GetIcon(typeof(GraySketch), new int?(this.ResolveFlagSize(false))), StringPool.GetString(313575673));
    }

    /// <summary>
    /// Rebuilds both labels from the current indices, reusing existing textures when present.
    /// </summary>
    public void UpdateLabels()
    {
        if (this.startLabelTexture != null)
        {
            this.startLabelTexture.LoadBitmap(this.RenderLabel(false));
        }
        else
        {
            SKBitmap sKBitmap = this.RenderLabel(false);
            this.startLabelTexture = new BaseGlTexture(sKBitmap, StringPool.GetString(313575644));
        }
        if (this.endLabelTexture != null)
        {
            this.endLabelTexture.LoadBitmap(this.RenderLabel(true));
        }
        else
        {
            SKBitmap sKBitmap2 = this.RenderLabel(true);
            this.endLabelTexture = new BaseGlTexture(sKBitmap2, StringPool.GetString(313575625));
        }
        this.labelsDirty = false;
    }

    /// <summary>
    /// Calls Apply on the handle and label textures and removes the layers subscription made in the
    /// constructor.
    /// </summary>
    public override void Apply()
    {
        if (this.startHandleTexture != null)
        {
            this.startHandleTexture.Apply();
        }
        if (this.endHandleTexture != null)
        {
            this.endHandleTexture.Apply();
        }
        if (this.startLabelTexture != null)
        {
            this.startLabelTexture.Apply();
        }
        if (this.endLabelTexture != null)
        {
            this.endLabelTexture.Apply();
        }
        MessageBus.GetInstance().Unsubscribe<LayersChangedEvent>(new Action<LayersChangedEvent>(this.OnLayersChanged));
    }
}
