/*
 * Binds print-profile settings to WinForms controls. Value properties read from and write to
 * numeric up-downs, checkboxes and a combo box. Enable setters switch whole groups of controls on
 * or off with a single flag. Custom events attach one handler to one or more controls' change
 * events, so a subscriber hears about changes to any of them.
 */
using System;
using System.Windows.Forms;
using MiteZa;
using MiteZa.fui.Configuration.Dialogs.PrintProfile;
using MiteZa.fsettings;

namespace FWinForms.ui;

public partial class PrintProfileView : ViewBase, IPrintProfileView, IPrintProfileSettings, IPrintProfileHost
{
    /// <summary>
    /// The same handler goes on both the spot-size and wall-thickness controls, so it fires when
    /// either value changes. Remove detaches it from both, mirroring add.
    /// </summary>
    public event EventHandler SlaSpotOrWallSizeChanged
    {
        add { numericUpDownSLASpotsize.ValueChanged += value; numericUpDownSLAWallthickness.ValueChanged += value; }
        remove { numericUpDownSLASpotsize.ValueChanged -= value; numericUpDownSLAWallthickness.ValueChanged -= value; }
    }
    public event EventHandler XYOffsetChanged
    {
        add { numericUpDownXYOffset.ValueChanged += value; numericUpDownXYOffsetBottom.ValueChanged += value; }
        remove { numericUpDownXYOffset.ValueChanged -= value; numericUpDownXYOffsetBottom.ValueChanged -= value; }
    }
    public event EventHandler ZBleedChanged { add => numericUpDownZBleed.ValueChanged += value; remove => numericUpDownZBleed.ValueChanged -= value; }
    
    public bool ShrinkageEnabled
    {
        // The chained assignment gives all three shrinkage controls the same Enabled state. There
        // is no getter, so the state cannot be read back here.
        set => numericUpDownShrinkageX.Enabled = numericUpDownShrinkageY.Enabled = numericUpDownShrinkageZ.Enabled = value;
    }

    public bool DimmingEnabled
    {
        set => numericUpDownPixelDimmingSkipBottomLayers.Enabled = numericUpDownPixelDimmingWallThickness.Enabled = value;
    }

    public string HintXYCompensation { set => labelPixelsHorzComp.Text = value; }

    public bool AdaptiveLayerThickness { get => checkBoxAdaptiveLayerThickness.Checked; set => checkBoxAdaptiveLayerThickness.Checked = value; }

    /// <summary>
    /// Reading casts the control's decimal Value to float. Writing goes through SaveValueSet
    /// instead of assigning Value directly.
    /// </summary>
    public float AdaptiveLayerThicknessMin { get => (float)numericUpDownAdaptiveMinimum.Value; set => numericUpDownAdaptiveMinimum.SaveValueSet(value); }
    public float AdaptiveLayerThicknessMax { get => (float)numericUpDownAdaptiveMaximum.Value; set => numericUpDownAdaptiveMaximum.SaveValueSet(value); }

    public bool AdaptiveLayerThicknessSkipBottomLayers { get => checkBoxAdaptiveSkipBottomLayers.Checked; set => checkBoxAdaptiveSkipBottomLayers.Checked = value; }

    public AdaptiveLayerExposureType AdaptiveLayerExposureType
    {
        // The combo is filled from the enum only while it has no items, so this getter or setter
        // works even if it is called first. Without a filled list, SelectedValue would not hold an
        // enum to cast.
        get
        {
            if (comboBoxAdaptiveExposureType.Items.Count == 0)
                comboBoxAdaptiveExposureType.FillWithEnum<AdaptiveLayerExposureType>();
            return (AdaptiveLayerExposureType)comboBoxAdaptiveExposureType.SelectedValue;
        }
        set
        {
            if (comboBoxAdaptiveExposureType.Items.Count == 0)
                comboBoxAdaptiveExposureType.FillWithEnum<AdaptiveLayerExposureType>();
            comboBoxAdaptiveExposureType.SelectedValue = value;
        }
    }
    /// <summary>
    /// Casting decimal to int truncates toward zero, so a Value of 2.7 reads as 2.
    /// </summary>
    public int AdaptiveLayerExposureMin { get => (int)numericUpDownAdaptiveMinExposure.Value; set => numericUpDownAdaptiveMinExposure.SaveValueSet((decimal)value); }
    public int AdaptiveLayerExposureMax { get => (int)numericUpDownAdaptiveMaxExposure.Value; set => numericUpDownAdaptiveMaxExposure.SaveValueSet((decimal)value); }

    public event EventHandler AdaptiveLayerThicknessChanged
    {
        add => checkBoxAdaptiveLayerThickness.CheckedChanged += value;
        remove => checkBoxAdaptiveLayerThickness.CheckedChanged -= value;
    }

    public bool AdaptiveLayerThicknessEnabled
    {
        // One flag switches all eight adaptive-layer controls, including the two SLA adaptive
        // up-downs.
        set => numericUpDownAdaptiveMinimum.Enabled = numericUpDownAdaptiveMaximum.Enabled = numericUpDownAdaptiveMinExposure.Enabled 
            = numericUpDownAdaptiveMaxExposure.Enabled = checkBoxAdaptiveSkipBottomLayers.Enabled 
            = comboBoxAdaptiveExposureType.Enabled = numericUpDownSLAAdaptiveMax.Enabled = numericUpDownSLAAdaptiveMin.Enabled = value;
    }

    public bool XYCompensationTransitionLayers
    {
        get => checkBoxXYCompensationTransitionLayers.Checked;
        set => checkBoxXYCompensationTransitionLayers.Checked = value;
    }

    public float SLAInnerWallLineWidth { get => (float)numericUpDownSlaInnerWallLineWidth.Value; set => numericUpDownSlaInnerWallLineWidth.SaveValueSet(value); }

    public bool SLAOutputOriginalMeshContour
    {
        get => checkBoxSLAOutputMeshSliceContours.Checked;
        set => checkBoxSLAOutputMeshSliceContours.Checked = value;
    }

    /// <summary>
    /// Empty handlers, kept only as targets of event wiring.
    /// </summary>
    private void PrintProfileView_Load(object sender, EventArgs e)
    { }

    private void label65_Click(object sender, EventArgs e)
    { }

    /// <summary>
    /// The components container is disposed only on explicit disposal and only if it was created.
    /// Base disposal always runs afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
