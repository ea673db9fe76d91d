/// <summary>
/// Layout of the exposure calibration: the machine power and intensity, the resin's critical dose,
/// penetration depth and correction, then the computed dose and exposure time; then the OK/Cancel
/// row. The controls must be on the view before ReflectionMapper reads the profile into them.
/// </summary>
internal sealed partial class ExposureCalibrationPanel
{
    private void CreatePropertyTable()
    {
        InitializeCharts(true);
        inputGrid.AddColumns(new float[] { 100f });
        inputGrid.AddRow(new object[] { powerInput });
        inputGrid.AddRow(new object[] { intensityInput });
        inputLabel.AddChild(inputGrid);
        calibrationGrid.AddColumns(new float[] { 100f });
        calibrationGrid.AddRow(new object[] { doseInput });
        calibrationGrid.AddRow(new object[] { depthInput });
        calibrationGrid.AddRow(new object[] { modeInput });
        calibrationLabel.AddChild(calibrationGrid);
        resultGrid.AddColumns(new float[] { 100f });
        resultGrid.AddRow(new object[] { doseOutput });
        resultGrid.AddRow(new object[] { exposureOutput });
        calibrationLabel.AddChild(resultGrid);
        baseControl.AddItems(new INamedObject[] { inputLabel, calibrationLabel, chart });
    }
}
