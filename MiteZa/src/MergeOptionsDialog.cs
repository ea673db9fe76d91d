/*
 * Shows two enum pickers of merge options, each inside its own group, stacked in one column. The
 * caller reads the public fields afterwards: the primary action copies both current picker values
 * into PrimaryMergeOption and SecondaryMergeOption, and the secondary action sets Cancelled
 * instead. Until the primary action runs, both option fields keep the enum's default value.
 */
using System;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Windows.Forms;
using MiteZa.fsettings;
using MiteZa.fui.Configuration;
using MiteZa.fui.Configuration.Dialogs;
using FTreeListObjects;

#pragma warning disable IDE1006

internal sealed class MergeOptionsDialog : ControlPanelBase
{
    public MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions PrimaryMergeOption;

    public MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions SecondaryMergeOption;

    /// <summary>
    /// Set only by the secondary action and never cleared here, so an instance stays cancelled once
    /// that action has run.
    /// </summary>
    public bool Cancelled;

    private Label2 primaryGroup;

    private Label2 secondaryGroup;

    private GridLayout mainLayout;

    private GridLayout primaryLayout;

    private GridLayout secondaryLayout;

    private ISelectionGroup<MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions> primarySelector;

    private ISelectionGroup<MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions> secondarySelector;

    /// <summary>
    /// The primary group sets how print profiles are merged, the secondary one support profiles.
    /// </summary>
    public MergeOptionsDialog(IPanelView view) : base(view, StringPool.GetString(313609751), true, true, false)
    {
        primaryGroup = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        secondaryGroup = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        primaryLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        secondaryLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        primarySelector = AppBootstrap.ViewRegistry.CreateEnumListItem<MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions>(string.Empty);
        secondarySelector = AppBootstrap.ViewRegistry.CreateEnumListItem<MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions>(string.Empty);
        BuildLayout();
    }

    private void BuildLayout()
    {
        InitializeCharts(true);
        primarySelector.SetDepth(400);
        secondarySelector.SetDepth(400);
        // Each layout has a single full-width column, so the two groups stack one above the other.
        mainLayout.AddColumns(100f);
        primaryLayout.AddColumns(100f);
        secondaryLayout.AddColumns(100f);
        // Nesting runs picker, its layout, its group, then mainLayout; the main layout and the
        // chart are the only items added to the base control.
        primaryLayout.AddControls(primarySelector);
        secondaryLayout.AddControls(secondarySelector);
        primaryGroup.AddChild(primaryLayout);
        secondaryGroup.AddChild(secondaryLayout);
        mainLayout.AddControls(primaryGroup);
        mainLayout.AddControls(secondaryGroup);
        baseControl.AddItems(new INamedObject[] { mainLayout, chart });
    }

    protected override void OnPrimaryChanged(object? sender, EventArgs e)
    {
        // Both values are read at the moment of the primary action, so later changes to the
        // pickers do not reach the fields.
        PrimaryMergeOption = primarySelector.GetSelectedEnum();
        SecondaryMergeOption = secondarySelector.GetSelectedEnum();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        Cancelled = true;
    }
}
