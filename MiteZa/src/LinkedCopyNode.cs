/*
 * Tree-list node that mirrors one FLinkedCopy from PrintSession.LinkedCopies, found by matching
 * object id. The constructor and UpdateFrom copy the copy's name, visibility and GetIsStale flag
 * into the node, the flag going into FSelected. A single tree icon binds LoadIcon, GetCaption and
 * ToggleVisibility as its image, caption and action. Clicking runs ToggleSelection, which shows or
 * hides the copy for layer 0; ToggleVisibility flips the visibility of the copy and of the node,
 * then refreshes the session. Both publish a ToggleOptions message at the end.
 */
using System;
using System.Linq;
using FTreeListObjects;
using MiteZa;
using MiteZa.fobject;
using SkiaSharp;

sealed class LinkedCopyNode : FTreeNode
{
    #region Variables
    private bool visible;

    private ObjectKind partType;
    #endregion

    #region Constructors
    public LinkedCopyNode(FLinkedCopy linkedCopy) : base(linkedCopy.Name, linkedCopy.Id)
    {
        FVisible = linkedCopy.IsVisible;

        this.FPartType = ObjectKind.Object;

        FSelected = linkedCopy.GetIsStale();

        // The icon takes delegates rather than values, so its bitmap and caption read FVisible
        // each time they are requested, not once here.
        this.FIcon1 = new FTreeIcon((Func<SKBitmap>)(this.LoadIcon), (Func<string>)(this.GetCaption), (Action)(this.ToggleVisibility), ResourceStrings.GetString160(), null);

        FTreeIcons.Add(this.FIcon1);
    }
    #endregion

    #region FVisible
    public bool FVisible
    {
        get
        {
            return this.visible;
        }
        set
        {
            this.visible = value;
        }
    }
    #endregion

    #region FPartType
    public ObjectKind FPartType
    {
        get
        {
            return this.partType;
        }
        set
        {
            this.partType = value;
        }
    }
    #endregion

    #region UpdateFrom
    public void UpdateFrom(FLinkedCopy linkedCopy)
    {
        // Only name, visibility and the stale flag are refreshed; FPartType stays as the
        // constructor set it.
        Update(linkedCopy.Name);

        this.FVisible = linkedCopy.IsVisible;

        FSelected = linkedCopy.GetIsStale();
    }
    #endregion

    #region Click
    public override void Click()
    {
        // Selection is toggled before the base click handling runs.
        this.ToggleSelection();

        base.Click();
    }
    #endregion

    #region LoadIcon
    public SKBitmap LoadIcon()
    {
        // The icon follows FVisible: GradientSample when hidden, RingIcon when visible, so it
        // changes after each ToggleVisibility.
        if (this.FVisible == false)
        {
            return IconCache.GetIcon(typeof(GradientSample), null);
        }

        return IconCache.GetIcon(typeof(RingIcon), null);
    }
    #endregion

    #region GetCaption
    public string GetCaption()
    {
        // Appends the bool's text form, "True" or "False", to a pooled string.
        return StringPool.GetString(313607368) + this.FVisible;
    }
    #endregion

    #region ToggleSelection
    public void ToggleSelection()
    {
        // A hidden node ignores selection clicks entirely, and no message is published.
        if (this.FVisible == true)
        {
            // When the session reports neither GetIsSupportsHidden nor GetIsSupportsVisible, the
            // current selection is cleared before this copy is toggled.
            if (PrintSession.GetIsSupportsHidden() == false && PrintSession.GetIsSupportsVisible() == false)
            {
                ToolbarCommands.DeselectAll.ClearSelection(false);
            }

            // If no copy has this node's id, the toggle is skipped but ToggleOptions is still
            // published.
            FLinkedCopy linkedCopy = PrintSession.LinkedCopies.FirstOrDefault(copy => copy.Id.Equals(FObjectId));

            if (linkedCopy != null)
            {
                // The copy's stale flag decides the direction: stale copies are hidden for layer
                // 0, all others shown, and FSelected is set to match.
                if (linkedCopy.GetIsStale())
                {
                    // unselect
                    linkedCopy.HideForLayer(0);
                    FSelected = false;
                }
                else
                {
                    // select
                    linkedCopy.ShowForLayer(0);
                    FSelected = true;
                }
            }

            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
        }
    }
    #endregion

    #region ToggleVisibility
    public void ToggleVisibility()
    {
        // Unlike ToggleSelection, this runs whether the node is visible or not.
        FLinkedCopy file = PrintSession.LinkedCopies.FirstOrDefault(MatchesObjectId);

        if (file != null)
        {
            // A visible stale copy is hidden for layer 0 first, so it is unselected before it
            // becomes invisible.
            if (file.IsVisible == true && file.GetIsStale())
            {
                file.HideForLayer(0); // unselect
            }

            file.IsVisible = !file.IsVisible;

            // The node flips its own flag instead of re-reading the copy, so the two agree
            // afterwards only if they agreed before.
            FVisible = !FVisible;
        }

        // These refreshes run even when no matching copy was found, in this order, before the
        // message is published.
        PrintSession.History.RecalculateCenter();

        PrintSession.UpdateModelCounts();
        PrintSession.RefreshSliceState();

        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
    }
    #endregion

    private bool MatchesObjectId(FLinkedCopy linkedCopy)
    {
        return linkedCopy.Id == base.FObjectId;
    }
}
