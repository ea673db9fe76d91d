using System;
using MiteZa.fsettings;
using MiteZa.objects;

/// <summary>
/// Support-size dialog of the support settings page: the tip diameter, diameter and foot height
/// from which SupportProfile.ApplyDimensions derives every structure's dimensions. They start at
/// the profile's single-support values; the preset slider fills them with one of the profile's
/// presets (minimal, small, default, large, extra large). Accepting applies them to the profile,
/// which the page then reloads.
/// </summary>
internal sealed class SaveAction : ControlPanelBase
{
    private static readonly Func<Point3D2>[] Presets =
    {
        SupportProfile.CreateMinimalDimensions,
        SupportProfile.CreateSmallDimensions,
        SupportProfile.CreateDefaultDimensions,
        SupportProfile.CreateLargeDimensions,
        SupportProfile.CreateExtraLargeDimensions,
    };

    /// <summary>
    /// CreateDefaultDimensions, the preset a new profile is built with.
    /// </summary>
    private const int DefaultPreset = 2;

    private SupportProfile profile;

    private GridLayout mainLayout;

    private IntEditor presetInput;

    private NumericInput tipDiameterInput;

    private NumericInput diameterInput;

    private NumericInput footHeightInput;

    public SaveAction(IPanelView view, SupportProfile profile) : base(view, StringPool.GetString(313599342), true, true, false)
    {
        this.profile = profile;
        mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        presetInput = AppBootstrap.ViewRegistry.CreateRangeItem(nameof(presetInput), DefaultPreset, 0, Presets.Length - 1, 1, string.Empty);
        tipDiameterInput = CreateInput(nameof(FSupportSingleSettings.DiameterTop), profile.SupportSingleSetting.DiameterTop);
        diameterInput = CreateInput(nameof(FSupportSingleSettings.DiameterMiddle), profile.SupportSingleSetting.DiameterMiddle);
        footHeightInput = CreateInput(nameof(FSupportSingleSettings.FootHeight), profile.SupportSingleSetting.FootHeight);
        presetInput.AddChanged(OnPresetChanged);
        BuildLayout();
    }

    private static NumericInput CreateInput(string field, float value)
    {
        FRange range = FRangeAttribute.GetMinMax(typeof(FSupportSingleSettings), field);
        NumericInput input = AppBootstrap.ViewRegistry.CreateBoxItem(range.Name, value, range.Min, range.Max, range.Delta, range.Unit);
        input.SetDecimals(range.Decimals);
        input.SetName(field);
        return input;
    }

    private void BuildLayout()
    {
        InitializeCharts(true);
        mainLayout.AddColumns(100f);
        mainLayout.AddControls(presetInput);
        mainLayout.AddControls(tipDiameterInput);
        mainLayout.AddControls(diameterInput);
        mainLayout.AddControls(footHeightInput);
        baseControl.AddItems(new INamedObject[] { mainLayout, chart });
    }

    /// <summary>
    /// Presets hold X = diameter, Y = tip diameter and Z = foot height.
    /// </summary>
    private void OnPresetChanged(object sender, EventArgs e)
    {
        Point3D2 preset = Presets[Math.Max(0, Math.Min(Presets.Length - 1, presetInput.GetValue()))]();
        tipDiameterInput.SetValue(preset.Y);
        diameterInput.SetValue(preset.X);
        footHeightInput.SetValue(preset.Z);
    }

    public void Execute()
    {
        Update();
    }

    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        profile.ApplyDimensions(tipDiameterInput.GetValue(), diameterInput.GetValue(), footHeightInput.GetValue());
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
