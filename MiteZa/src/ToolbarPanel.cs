/*
 * Builds a collapsible panel: a TableLayoutPanel whose first row holds a ToolStrip header with
 * icon, title and toggle buttons, and whose second row holds one hosted control. Clicking the
 * icon, title or toggle flips IsExpanded through ApplyExpanded. That shows or hides the hosted
 * control, swaps the tooltips and toggle image, and raises the mode-changed handlers. With verbose
 * buttons off, the title becomes a plain label, the toggle is hidden and ApplyExpanded does
 * nothing, so the panel stays as built.
 */
using System;
using System.Windows.Forms;

public sealed class ToolbarPanel : TableLayoutPanel
{
    /// <summary>
    /// Control in row 1; SetHostedControl sets it and RemoveHostedControl clears it.
    /// </summary>
    private Control hostedControl;

    private ToolStrip toolStrip;
    private ToolStripButton titleButton;
    private ToolStripButton iconButton;
    private ToolStripButton toggleButton;
    /// <summary>
    /// Multicast handlers raised by ApplyExpanded, changed only through the compare-exchange loops
    /// below.
    /// </summary>
    private EventHandler modeChanged;
    /// <summary>
    /// Only stored and returned by SetLocked and IsLocked; no other member here reads it.
    /// </summary>
    private Boolean locked;

    public Boolean IsExpanded = true;
    /// <summary>
    /// False when the panel is built without verbose buttons; ApplyExpanded then returns at once.
    /// </summary>
    private Boolean canToggle = true;

    public ToolbarPanel(String pdrtTitle = null, SkiaSharp.SKBitmap pvrtIcon = null, Boolean pblnVerboseButtons = true)
    {
        this.Dock = DockStyle.Fill;
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

        // A single column spanning the full width; row 0 holds the tool strip and row 1 the hosted
        // control.
        this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));

        this.RowCount = 2;
        this.ColumnCount = 1;

        this.toolStrip = new ToolStrip();
        this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
        this.toolStrip.ImageScalingSize = new System.Drawing.Size(IconCache.GetIconSize(), IconCache.GetIconSize());

        this.iconButton = new ToolStripButton();
        this.iconButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.iconButton.Image = BitmapExtensions.SkBitmapToBitmap(pvrtIcon);

        if (pblnVerboseButtons)
        {
            this.iconButton.ToolTipText = ResourceStrings.GetText271();
        }

        this.iconButton.Click += this.OnTitleClick;

        this.toolStrip.Items.Add(this.iconButton);

        this.titleButton = new ToolStripButton();
        this.titleButton.DisplayStyle = ToolStripItemDisplayStyle.Text;

        if (pblnVerboseButtons)
        {
            this.titleButton.ToolTipText = ResourceStrings.GetText271();
        }

        this.titleButton.Click += OnTitleClick;

        this.toolStrip.Items.Add(this.titleButton);

        this.toggleButton = new ToolStripButton();

        if (pblnVerboseButtons)
        {
            this.toggleButton.ToolTipText = ResourceStrings.GetText271();
        }

        this.toggleButton.Image = BitmapExtensions.SkBitmapToBitmap(new TriangleMarker(UiTheme.iconSize).Bitmap);
        // Evaluated while canToggle still has its initial value of true; the non-verbose branch
        // below hides the button afterwards.
        this.toggleButton.Visible = canToggle;
        this.toggleButton.Alignment = ToolStripItemAlignment.Right;
        this.toggleButton.Click += this.OnToggleClick;

        this.toolStrip.Items.Add(this.toggleButton);

        this.Controls.Add(this.toolStrip, 0, 0);


        // The text goes to the title button even in non-verbose mode, where that button is removed
        // below and a label shows the title instead.
        if (!string.IsNullOrEmpty(pdrtTitle))
        {
            SetButtonText(pdrtTitle);
        }

        this.canToggle = pblnVerboseButtons;

        if (!pblnVerboseButtons)
        {
            this.toolStrip.Items.Remove(this.titleButton);
            // Index 1 places the label right after the icon button, where the title button was.
            this.toolStrip.Items.Insert(1, new ToolStripLabel(pdrtTitle) { ToolTipText = string.Empty });

            this.toggleButton.Visible = false;
        }


        ToolTipHelper.ConfigureToolStripTip(this.toolStrip);
    }

    /// <summary>
    /// Adds a handler without a lock. The combined delegate is stored only if the field still holds
    /// the value it was built from; otherwise the loop retries with the newer value, so concurrent
    /// additions are not lost.
    /// </summary>
    public void AddModeChangedHandler(EventHandler pevrtEvent)
    {
        EventHandler tmp = modeChanged;
        EventHandler comparand;
        do
        {
            comparand = tmp;
            EventHandler value = (EventHandler)Delegate.Combine(comparand, pevrtEvent);
            tmp = System.Threading.Interlocked.CompareExchange(ref modeChanged, value, comparand);
        } while (tmp != comparand);
    }

    /// <summary>
    /// Same retry loop with Delegate.Remove; removing a handler that isn't subscribed leaves the
    /// list unchanged.
    /// </summary>
    public void RemoveModeChangedHandler(EventHandler pevrtEvent)
    {
        EventHandler tmp = modeChanged;
        EventHandler comparand;
        do
        {
            comparand = tmp;
            EventHandler value = (EventHandler)Delegate.Remove(comparand, pevrtEvent);
            tmp = System.Threading.Interlocked.CompareExchange(ref modeChanged, value, comparand);
        } while (tmp != comparand);
    }

    public Boolean IsLocked()
    {
        return locked;
    }
    public void SetLocked(Boolean pbln)
    {
        locked = pbln;
    }

    /// <summary>
    /// Appended after the existing items; Right alignment places it at the right end along with the
    /// toggle button.
    /// </summary>
    public void AddAlignedButton(ToolStripButton pobjButton, ToolStripItemAlignment pobjAlignment)
    {
        pobjButton.Alignment = pobjAlignment;
        toolStrip.Items.Add(pobjButton);
    }
    public void SetButtonImage(SkiaSharp.SKBitmap icon)
    {
        this.iconButton.Image = BitmapExtensions.SkBitmapToBitmap(icon);
    }

    /// <summary>
    /// Docks the control to fill the row 1 cell. It doesn't remove a control already hosted, so
    /// call RemoveHostedControl first when replacing one.
    /// </summary>
    public void SetHostedControl(Control pctrCrl)
    {
        pctrCrl.Dock = DockStyle.Fill;

        this.Controls.Add(pctrCrl, 0, 1);

        this.hostedControl = pctrCrl;
    }

    /// <summary>
    /// Removes the control at index 1 only when the panel holds exactly the tool strip and one
    /// other control, then disposes the stored control. With no hosted control set, the Dispose
    /// call throws NullReferenceException.
    /// </summary>
    public void RemoveHostedControl()
    {
        if (this.Controls.Count == 2)
        {
            this.Controls.RemoveAt(1);
        }

        this.hostedControl.Dispose();
        this.hostedControl = null;
    }
    public Control GetHostedControl()
    {
        return this.hostedControl;
    }

    /// <summary>
    /// Null-safe pair; call ResumeHostedLayout after each SuspendHostedLayout so the hosted control
    /// lays out again.
    /// </summary>
    public void SuspendHostedLayout()
    {
        this.hostedControl?.SuspendLayout();
    }
    public void ResumeHostedLayout()
    {
        this.hostedControl?.ResumeLayout();
    }

    /// <summary>
    /// In non-verbose mode the title button is not in the strip, so this text is stored but not
    /// shown.
    /// </summary>
    public String GetButtonText()
    {
        return this.titleButton.Text;
    }
    public void SetButtonText(String pdrtTitle)
    {
        this.titleButton.Text = pdrtTitle;
    }

    /// <summary>
    /// Does nothing, not even raising the event, when toggling is disabled. Otherwise it applies
    /// the state even if unchanged and updates all three tooltips. It shows TriangleMarker when
    /// expanded and TriangleIcon when collapsed, then raises modeChanged.
    /// </summary>
    public void ApplyExpanded(Boolean pblnExpand)
    {
        if (!this.canToggle)
        {
            return;
        }

        if (this.hostedControl != null)
        {
            this.hostedControl.Visible = pblnExpand;
        }


        if (!pblnExpand)
        {
            this.titleButton.ToolTipText = ResourceStrings.GetText273();
            this.toggleButton.ToolTipText = ResourceStrings.GetText273();
            this.iconButton.ToolTipText = ResourceStrings.GetText273();
        }
        else
        {
            this.titleButton.ToolTipText = ResourceStrings.GetText271();
            this.toggleButton.ToolTipText = ResourceStrings.GetText271();
            this.iconButton.ToolTipText = ResourceStrings.GetText271();
        }


        this.IsExpanded = pblnExpand;

        this.toggleButton.Image = this.IsExpanded ? BitmapExtensions.SkBitmapToBitmap(IconCache.GetIcon(typeof(TriangleMarker), null)) : BitmapExtensions.SkBitmapToBitmap(IconCache.GetIcon(typeof(TriangleIcon), null));
        this.modeChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnToggleClick(Object pobjSender, EventArgs pevrtArgs)
    {
        ApplyExpanded(!this.IsExpanded);
    }

    /// <summary>
    /// The icon and title buttons both use this handler, so either click flips the state the same
    /// way as the toggle.
    /// </summary>
    private void OnTitleClick(Object pobjSender, EventArgs pevrtArgs)
    {
        ApplyExpanded(!this.IsExpanded);
    }

}
