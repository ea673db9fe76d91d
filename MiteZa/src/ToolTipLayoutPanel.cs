/*
 * Lays out a vertical stack of child controls in one full-width column, and gives each added item
 * its tooltip through a ToolTip owned by the panel. Items arrive through AddItems, or as a whole
 * Document through SetParent. GetItems later walks the child tree to collect the IVisualItem
 * controls. Changed handlers are kept in one delegate updated with compare-and-swap loops, and
 * disposing the panel also disposes its ToolTip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SkiaSharp;
using System.Windows;

public sealed class ToolTipLayoutPanel : TableLayoutPanel, Document
{
    private string _caption;
    private bool _isCompact;
    private ToolTip toolTip;
    private EventHandler changedHandlers;

    public ToolTipLayoutPanel(string caption, bool isCompact = false)
    {
        Caption = caption;

        IsCompact = isCompact;

        Dock = DockStyle.Fill;
        Height = 20;

        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;

        // A single 100 percent column makes every child fill the panel's width. With AutoSize and
        // GrowAndShrink, the height follows the children, starting from 20.
        ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        ColumnCount = 1;
        SetToolTip(new ToolTip());
        ToolTipHelper.ConfigureToolTip(GetToolTip());
    }

    #region basic SetGet methods

    public string Caption
    {
        get
        {
            return this._caption;
        }
        set
        {
            _caption = value;
        }
    }

    public bool IsCompact
    {
        get
        {
            return this._isCompact;
        }
        set
        {
            _isCompact = value;
        }
    }

    private ToolTip GetToolTip()
    {
        return toolTip;
    }

    private void SetToolTip(ToolTip value)
    {
        toolTip = value;
    }
    #endregion

    #region Control 
    /// <summary>
    /// Lock-free add: combine the handler with the snapshot, then swap only if the field still
    /// holds that snapshot. If another thread changed it, CompareExchange returns the newer list
    /// and the loop retries from it, so no concurrent add is lost.
    /// </summary>
    public void AddChangedHandler(EventHandler handler)
    {
        EventHandler prev = changedHandlers;

        EventHandler assumed;

        do
        {
            assumed = prev;

            EventHandler next = (EventHandler)Delegate.Combine(assumed, handler);

            prev = System.Threading.Interlocked.CompareExchange(ref changedHandlers, next, assumed);
        }
        while (!ReferenceEquals(prev, assumed));
    }

    public void RemoveChangedHandler(EventHandler handler)
    {
        EventHandler prev = changedHandlers;

        EventHandler assumed;

        do
        {
            assumed = prev;

            // If the handler is not in the list, Delegate.Remove returns the list unchanged;
            // removing the last handler leaves null.
            EventHandler next = (EventHandler)Delegate.Remove(assumed, handler);

            prev = System.Threading.Interlocked.CompareExchange(ref changedHandlers, next, assumed);
        }
        while (!ReferenceEquals(prev, assumed));
    }

    public void AddItems(List<INamedObject> listControl)
    {
        if (listControl.Count == 0)
        {
            return;
        }

        this.SuspendLayout();

        // Every item must be a Control, since the loop casts each one; children are added in list
        // order, one per row.
        foreach (Control control in listControl)
        {
            control.Dock = DockStyle.Fill;

            if (control is ColumnPanel columnPanel)
            {
                columnPanel.AddBlankCells();
            }

            this.Controls.Add(control);
        }

        // Tooltips are assigned in a second pass, once all controls are in place.
        foreach (INamedObject item in listControl)
        {
            ToolTipHelper.SetToolTipText(GetToolTip(), item);
        }

        this.ResumeLayout();
    }

    public void AddItems(params INamedObject[] listControl)
    {
        AddItems(listControl.ToList());
    }

    public void SetParent(Document imForm)
    {
        this.SuspendLayout();

        // The Document passed in must be a TableLayoutPanel, or this cast throws; it becomes a
        // child of this panel.
        TableLayoutPanel itemForm = (TableLayoutPanel)imForm;

        itemForm.Dock = DockStyle.Fill;

        this.Controls.Add(itemForm);

        this.ResumeLayout();
    }

    public List<IVisualItem> GetOperationsItemRange()
    {
        List<IVisualItem> listOperationsItem = new List<IVisualItem>();

        Control control;

        foreach (Control item in this.Controls)
        {
            control = item;

            GetOperationsItemRange(listOperationsItem, control);
        }

        return listOperationsItem;
    }

    /// <summary>
    /// Depth-first search that stops at the first IVisualItem on each branch, so visual items
    /// nested inside another visual item are not collected.
    /// </summary>
    private void GetOperationsItemRange(List<IVisualItem> listOperationsItem, Control systemControl)
    {
        if (systemControl is IVisualItem iOperationsItem)
        {
            listOperationsItem.Add(iOperationsItem);
        }
        else
        {
            foreach (Control control in systemControl.Controls)
            {
                GetOperationsItemRange(listOperationsItem, control);
            }
        }
    }

    string Document.Caption() => Caption;
    void Document.Caption(string value) => Caption = value;
    bool Document.IsCompact() => IsCompact;
    void Document.IsCompact(bool value) => IsCompact = value;
    public List<IVisualItem> GetItems() => GetOperationsItemRange();

    public void DoNothing()
    {

    }

    protected override void Dispose(bool release_all)
    {
        GetToolTip().Dispose();
        
        base.Dispose(release_all);
    }

    public void ProcessPendingEvents()
    {
        Application.DoEvents();
    }

    public void ReleaseResources()
    {
        // Any exception from disposing the tooltip or the control is swallowed, so this call does
        // not throw.
        try
        {
            GetToolTip()?.Dispose();

            this.Dispose(true);
        }
        catch (Exception)
        { }
    }
    #endregion

}
