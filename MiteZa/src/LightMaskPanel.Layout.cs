/// <summary>
/// Layout of the light mask editor: the point counts with the button that applies them on top;
/// one tab for the measured values (mm) and one for the brightness values (0-255), each titled
/// with the caption of its own action and holding its value grid and buttons; the test model
/// buttons below.
/// </summary>
internal sealed partial class LightMaskPanel
{
    private void BuildLayout()
    {
        InitializeCharts(true);
        points_layout.AddColumns(new float[] { 40f, 40f, 20f });
        points_layout.AddRow(new object[] { line_mask_x_num, line_mask_y_num, draw_pixel_mask });
        line_layout.AddColumns(new float[] { 33f, 34f, 33f });
        line_layout.AddRow(new object[] { line_mask_view });
        line_layout.AddRow(new object[] { clear_percent_line_mask, get_line_mask_value, draw_line_mask });
        pixel_layout.AddColumns(new float[] { 33f, 34f, 33f });
        pixel_layout.AddRow(new object[] { pixel_mask_view });
        pixel_layout.AddRow(new object[] { clear_pixel_mask, get_pixel_value, show_mask_bitmap });
        scene.AddLinkedObject(nameof(line_layout), ResourceStrings.LocalizedString076(), line_layout, true, null);
        scene.AddLinkedObject(nameof(pixel_layout), ResourceStrings.LocalizedString074(), pixel_layout, true, null);
        model_layout.AddColumns(new float[] { 50f, 50f });
        model_layout.AddRow(new object[] { load_mask_model, preview_mask_model });
        baseControl.AddItems(new INamedObject[] { points_layout, scene, model_layout, chart });
    }
}
