/// <summary>
/// Layout of the build platform editor: the name; the usable size with the four dead-zone margins
/// and their options; the platform model (draw, auto-centre, file with select/delete, colour,
/// preview); then the OK/Cancel row.
/// </summary>
internal sealed partial class BuildPlatformEditor
{
    private void InitializeUI()
    {
        InitializeCharts(true);
        nameGrid.AddColumns(new float[] { 100f });
        nameGrid.AddRow(new object[] { C_p_es__BpName });
        nameHeader.AddChild(nameGrid);
        deadZoneGrid.AddColumns(new float[] { 50f, 50f });
        deadZoneGrid.AddRow(new object[] { D_p_es__deadzonex, D_p_es__deadzoney });
        deadZoneGrid.AddRow(new object[] { C_p_es__BpDeadzoneXmin, C_p_es__BpDeadzoneXmax });
        deadZoneGrid.AddRow(new object[] { C_p_es__BpDeadzoneYmin, C_p_es__BpDeadzoneYmax });
        deadZoneGrid.AddRow(new object[] { C_p_es__BpScaleBuildBoxToDeadZone });
        deadZoneGrid.AddRow(new object[] { C_p_es__BpHideDeadZone });
        deadZoneHeader.AddChild(deadZoneGrid);
        platformGrid.AddColumns(new float[] { 60f, 20f, 20f });
        platformGrid.AddRow(new object[] { C_p_es__BpPlatformDraw });
        platformGrid.AddRow(new object[] { C_p_es__BpPlatformAutoCenter });
        platformGrid.AddRow(new object[] { C_p_es__BpPlatformStlFileName, selectStlButton, deleteStlButton });
        platformGrid.AddRow(new object[] { C_p_es__BpPlatformStlColor });
        platformGrid.AddRow(new object[] { previewButton });
        platformHeader.AddChild(platformGrid);
        baseControl.AddItems(new INamedObject[] { nameHeader, deadZoneHeader, platformHeader, chart });
    }
}
