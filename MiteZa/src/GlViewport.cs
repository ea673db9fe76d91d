using System;
using System.Windows.Forms;

/// <summary>
/// Stand-in for the OpenGL surface of the 3D view (an OpenTK GLControl, whose package is not
/// served). It is a plain WinForms control: it keeps the requested graphics mode, has no GL
/// context, and turns the control's own events into the IModelItem events that SceneView listens
/// to, so the view's code runs. Created once by ServiceFactory.GetSlot.
/// </summary>
public sealed class GlViewport : Control, IModelItem
{
    private readonly OpenTK.Graphics.GraphicsMode graphicsMode;
    private EventHandler created;
    private EventHandler resized;
    private EventHandler painted;
    private EventHandler<ProgressEventArgs> mouseDown;
    private EventHandler<ProgressEventArgs> mouseMoved;
    private EventHandler<ProgressEventArgs> mouseUp;
    private EventHandler<ProgressEventArgs> mouseWheel;

    public GlViewport(OpenTK.Graphics.GraphicsMode mode)
    {
        graphicsMode = mode;
        Dock = DockStyle.Fill;
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
    }

    public OpenTK.Graphics.GraphicsMode GetGraphicsMode()
    {
        return graphicsMode;
    }

    // SceneView subscribes its load step to the click slot, its resize step to the change slot and
    // its paint step to the load slot; the four pointer slots are down, move, up and wheel.
    public void AddClickedHandler(EventHandler handler) { created += handler; }
    public void RemoveClickedHandler(EventHandler handler) { created -= handler; }
    public void AddChangedHandler(EventHandler handler) { resized += handler; }
    public void RemoveChangedHandler(EventHandler handler) { resized -= handler; }
    public void AddLoadedHandler(EventHandler handler) { painted += handler; }
    public void RemoveLoadedHandler(EventHandler handler) { painted -= handler; }
    public void AddDragHandler(EventHandler<ProgressEventArgs> handler) { mouseDown += handler; }
    public void RemoveDragHandler(EventHandler<ProgressEventArgs> handler) { mouseDown -= handler; }
    public void AddDropHandler(EventHandler<ProgressEventArgs> handler) { mouseMoved += handler; }
    public void RemoveDropHandler(EventHandler<ProgressEventArgs> handler) { mouseMoved -= handler; }
    public void AddSelectedHandler(EventHandler<ProgressEventArgs> handler) { mouseUp += handler; }
    public void RemoveSelectedHandler(EventHandler<ProgressEventArgs> handler) { mouseUp -= handler; }
    public void AddHoverHandler(EventHandler<ProgressEventArgs> handler) { mouseWheel += handler; }
    public void RemoveHoverHandler(EventHandler<ProgressEventArgs> handler) { mouseWheel -= handler; }

    /// <summary>
    /// Width and height of the drawing surface; setting them resizes the control.
    /// </summary>
    public int GetPriority() { return ClientSize.Width; }
    public void SetPriority(int priority) { ClientSize = new System.Drawing.Size(priority, ClientSize.Height); }
    public int GetOrder() { return ClientSize.Height; }
    public void SetOrder(int order) { ClientSize = new System.Drawing.Size(ClientSize.Width, order); }

    public void SetHoverState(HoverState state)
    {
        Cursor = MainForm.GetCursorFor(state);
    }

    /// <summary>
    /// The pointer position in client coordinates; setting it moves the mouse pointer.
    /// </summary>
    public GridPoint GetBounds()
    {
        System.Drawing.Point point = PointToClient(Cursor.Position);
        return new GridPoint(point.X, point.Y);
    }

    public void SetBounds(GridPoint bounds)
    {
        Cursor.Position = PointToScreen(new System.Drawing.Point(bounds.Width, bounds.Height));
    }

    /// <summary>
    /// Would make the GL context current; the stand-in has none.
    /// </summary>
    public void Validate()
    {
    }

    /// <summary>
    /// Would swap the GL buffers after a frame; the stand-in has none.
    /// </summary>
    public void Reset()
    {
    }

    public void Release()
    {
        Dispose();
    }

    /// <summary>
    /// Scale from window to surface pixels; WinForms runs DPI-unaware here, so 1.
    /// </summary>
    public float GetOpacity()
    {
        return 1f;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        created?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        resized?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.Clear(BackColor);
        painted?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        Focus();
        mouseDown?.Invoke(this, ToArgs(e));
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        mouseMoved?.Invoke(this, ToArgs(e));
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        mouseUp?.Invoke(this, ToArgs(e));
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);
        mouseWheel?.Invoke(this, ToArgs(e));
    }

    private static ProgressEventArgs ToArgs(MouseEventArgs e)
    {
        EntrySource button = EntrySource.Left;
        if ((e.Button & MouseButtons.Right) != 0)
        {
            button = EntrySource.Right;
        }
        else if ((e.Button & MouseButtons.Middle) != 0)
        {
            button = EntrySource.Middle;
        }
        return new ProgressEventArgs(e.X, e.Y, e.Delta, button);
    }
}
