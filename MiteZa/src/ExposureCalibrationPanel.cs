/*
 * Edits exposure calibration for a print profile and derives a dose and an exposure value from
 * five inputs. The constructor fills zero-valued profile fields with defaults and hands the
 * profile and view to ReflectionMapper.ReadParameters. It then wires every input so that any
 * change reruns CalculateExposureTime. On the primary action, the power input and the computed
 * exposure are copied into the public fields, and the controls are written back into the profile
 * passed at construction.
 */
using System;

internal sealed partial class ExposureCalibrationPanel : ControlPanelBase
{
    public float ExposureDose;

    public float ExposureEnergy;

    /// <summary>
    /// Profile given to the constructor; ApplyToProfile writes back into this same object.
    /// </summary>
    private MiteZa.fsettings.PrintProfile savePrintProfile;

    private Label2 inputLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.ResourceText055(), null);

    private GridLayout inputGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);

    private NumericInput powerInput = AppBootstrap.ControlFactory.CreateNumericInput("R_EXPOSURE_POWER", 100f, 1, 2000000f, 1, StringPool.GetString(313600841), String.Empty);

    private NumericInput intensityInput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313746483), 100f, 1, 2000000f, 1, StringPool.GetString(313600841), String.Empty);

    private Label2 calibrationLabel = AppBootstrap.ControlFactory.CreateLabel(ResourceStrings.ResourceString313702148(), null);

    private GridLayout calibrationGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);

    private NumericInput doseInput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313746539), 100f, 1, 2000000f, 1, StringPool.GetString(313600830), String.Empty);

    private NumericInput depthInput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313746455), 100f, 1, 2000000f, 1, StringPool.GetString(313600841), String.Empty);

    private NumericInput modeInput = AppBootstrap.ControlFactory.CreateNumericInput("R_EXPOSURE_MODE", 0, -1000, 1000, 1, StringPool.GetString(313764406), String.Empty);

    private GridLayout resultGrid = AppBootstrap.ControlFactory.CreateGridLayout(null);

    private NumericInput doseOutput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313746510), 100f, -200000f, 2000000f, 1, StringPool.GetString(313600819), String.Empty);

    private NumericInput exposureOutput = AppBootstrap.ControlFactory.CreateNumericInput(StringPool.GetString(313746813), 0, -200000f, 200000f, 1, StringPool.GetString(313764723), String.Empty);

    public ExposureCalibrationPanel(IPanelView tapp, MiteZa.fsettings.PrintProfile selected, float RCOATER) : base(tapp, ResourceStrings.GetText221(), true, true, false)
    {
        savePrintProfile = selected;
        CreatePropertyTable();

        // Zero counts as unset, so these defaults are stored in the passed profile itself before
        // its parameters are read.
        if (selected.ExposureCriticalDose == 0.0f)
            selected.ExposureCriticalDose = 230f;

        if (selected.ExposurePenetrationDepth == 0.0f)
            selected.ExposurePenetrationDepth = 80f;

        if (selected.ExposureEnergyMachine == 0.0f)
            selected.ExposureEnergyMachine = 10f;

        powerInput.FloatValue = RCOATER;
        ReflectionMapper.ReadParameters(selected, tapp);

        // Power, intensity and depth recompute inline; dose and mode reach the same calculation
        // through their named handlers.
        powerInput.ValueChanged += delegate (object sender, EventArgs e)
        {
            CalculateExposureTime();
        };
        intensityInput.ValueChanged += delegate (object sender, EventArgs e)
        {
            CalculateExposureTime();
        };
        doseInput.ValueChanged += OnDoseChanged;
        depthInput.ValueChanged += delegate (object sender, EventArgs e)
        {
            CalculateExposureTime();
        };
        modeInput.ValueChanged += OnModeChanged;

        // Runs once so both outputs reflect the starting values before any edit.
        CalculateExposureTime();
    }

    /// <summary>
    /// Dose output is dose * 0.0001 * depth, and exposure is 1000 * exp(power / depth) * (dose
    /// output / intensity) * (1 + mode / 100); with the defaults 100, 100, 100, 100 and 0, dose
    /// output is 1.0 and exposure is 1000 * e * 0.01, about 27.18.
    /// </summary>
    private void CalculateExposureTime()
    {
        double machinePowerValue = powerInput.FloatValue;
        double manualPowerValue = intensityInput.FloatValue;
        double doseInputValue = doseInput.FloatValue;
        double powerFactor = depthInput.FloatValue;
        // Mode is a percentage correction: 10 gives 1.1 and -20 gives 0.8.
        double correctionFactor = 1.0 + modeInput.FloatValue / 100.0;
        double doseValue = doseInputValue * 0.0001 * powerFactor;

        // A zero dose or depth returns early and leaves both outputs at their previous values.
        if (doseValue == 0.0)
            return;

        if (powerFactor == 0.0)
            return;

        doseOutput.FloatValue = (float)doseValue;

        double calc = 1000.0 * Math.Exp(machinePowerValue / powerFactor) * (doseValue / manualPowerValue) * correctionFactor;
        // A result above this threshold is replaced by a value ten times smaller; an infinite
        // result from Math.Exp overflowing is caught the same way.
        if (calc > 7.922816251426434e+28)
        {
            calc = 7.922816251426434e+27;
        }
        exposureOutput.FloatValue = (float)calc;
    }

    private void ApplyToProfile()
    {
        // Copies the control values under baseControl into the saved profile.
        ReflectionMapper.WriteParameters(savePrintProfile, baseControl);
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Public fields are set before the profile write, so callers can read the chosen power and
    /// computed exposure afterwards.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        ExposureDose = powerInput.FloatValue;
        ExposureEnergy = exposureOutput.FloatValue;
        ApplyToProfile();
    }

    private void OnDoseChanged(object sender, EventArgs e)
    {
        CalculateExposureTime();
    }

    private void OnModeChanged(object sender, EventArgs e)
    {
        CalculateExposureTime();
    }
}
