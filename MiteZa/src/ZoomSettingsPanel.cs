/*
 * Shows a combo box of zoom presets plus a hidden numeric input for a custom value, and reframes
 * the perspective view whenever either one changes. The combo's entries are built from zoomPresets
 * in the same order, so a selected index maps straight back to a preset. The final -1 entry is the
 * custom choice: it is shown with a localized label and, when selected, reveals the numeric input.
 * GetZoomPercent turns the current selection into the percentage passed to FrameModelInView.
 */
using System;
using System.Collections.Generic;

internal sealed class ZoomSettingsPanel : ControlPanelBase
{
    private ComboControl zoomCombo;
    private Label2 panelLabel = AppBootstrap.ControlFactory.CreateLabel(string.Empty, null);
    private GridLayout layout = AppBootstrap.ControlFactory.CreateGridLayout(null);
    private NumericInput customZoomInput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313569561), 10f, 10f, 600f, 1f, StringPool.GetString(313764406), string.Empty);
    /// <summary>
    /// The -1 entry must stay last, because both the visibility check and GetZoomPercent treat the
    /// last index as the custom choice.
    /// </summary>
    private List<int> zoomPresets = new List<int> { 400, 200, 100, 75, 50, -1 };

    public ZoomSettingsPanel(IPanelView panelView)
        : base(panelView, ResourceStrings.GetString255(), true, true, false)
    {
        panelView.IsCompact(false);
        BuildLayout();
    }

    private void BuildLayout()
    {
        InitializeCharts(true);
        layout.AddColumns(new float[1] { 100f });
        List<string> list = new List<string>();
        foreach (int item in zoomPresets)
        {
            if (item > 0)
            {
                list.Add(item.ToString());
            }
            else
            {
                list.Add(ResourceStrings.ResourceString055());
            }
        }

        zoomCombo = AppBootstrap.ControlFactory.CreateComboBox(StringPool.GetString(313569541), list, null);
        zoomCombo.AddSelectedIndexChangedHandler(new EventHandler(OnPresetChanged));
        customZoomInput.SetIsVisible(false);
        customZoomInput.AddValueChangedHandler(new EventHandler(OnCustomZoomChanged));
        layout.AddControls(new object[1] { zoomCombo });
        layout.AddControls(new object[1] { customZoomInput });
        panelLabel.AddChild(layout);
        baseControl.AddItems(new INamedObject[2] { panelLabel, chart });
    }

    private void OnCustomZoomChanged(object sender, EventArgs e)
    {
        ToolbarCommands.PerspectiveView.FrameModelInView(GetZoomPercent());
    }

    private void OnPresetChanged(object sender, EventArgs e)
    {
        // Visibility is recomputed on every change, so picking a preset again hides the custom
        // input.
        customZoomInput.SetIsVisible(zoomCombo.GetSelectedIndex() == zoomPresets.Count - 1);
        ToolbarCommands.PerspectiveView.FrameModelInView(GetZoomPercent());
    }

    private int GetZoomPercent()
    {
        if (zoomCombo.GetSelectedIndex() == zoomPresets.Count - 1)
        {
            // The cast truncates any fraction in the input's value.
            return (int)customZoomInput.GetValue();
        }

        return zoomPresets[zoomCombo.GetSelectedIndex()];
    }

    /// <summary>
    /// This override is left empty, so the base panel's primary and secondary change events do
    /// nothing here.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
