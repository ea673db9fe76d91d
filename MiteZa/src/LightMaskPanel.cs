/*
 * Edits a machine's light mask as two grids of per-point inputs, sized by the points-across and
 * points-down editors: a float grid stored in LightMaskValuesMm and a 0 to 255 grid stored in
 * LightMaskValuesBytes. Both grids are passed around as text in which each value is followed by a
 * pooled separator, so each Get/Set pair round-trips through the machine's strings. The float grid
 * can be converted into the byte grid, and the byte grid can be rendered to a heatmap for viewing.
 * The panel can also build a model of boxes placed at every mask point. OnPrimaryChanged writes
 * the counts and both strings back to the machine and saves the heatmap as a PNG.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;

using MiteZa.objects;
using MiteZa.fsettings;

using SkiaSharp;
using System.Linq;
using MiteZa;
using System.Drawing.Text;

using System.Resources;

internal sealed partial class LightMaskPanel : ControlPanelBase
{
    /// <summary>
    /// Read at construction and written by OnPrimaryChanged and the two draw handlers; the model
    /// builders use its size and stored point counts, not the editors.
    /// </summary>
    private MiteZa.fsettings.Machine machine;

    private IScene scene = AppBootstrap.ViewRegistry.CreateScene();
    private GridLayout points_layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private GridLayout line_layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private GridLayout pixel_layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private GridLayout model_layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    /// <summary>
    /// Points across (x) and down (y). The grid builders and the heatmap read these editors'
    /// current values rather than the machine's counts.
    /// </summary>
    private IntEditor line_mask_x_num = AppBootstrap.ViewRegistry.CreateRangeItem(StringPool.GetString(313606045), 8, 1, 50, 1, StringPool.GetString(313641261), string.Empty);
    private IntEditor line_mask_y_num = AppBootstrap.ViewRegistry.CreateRangeItem(StringPool.GetString(313606032), 8, 1, 50, 1, StringPool.GetString(313595200), string.Empty);

    private IFileEntry draw_pixel_mask = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetString103(), null, null);
    private IFileEntry load_mask_model = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString075(), null, null);

    //line light mask 
    private IFileEntry clear_percent_line_mask = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText266(), null, null);
    private IFileEntry get_line_mask_value = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText323(), null, null);
    private IFileEntry draw_line_mask = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString076(), null, null);
    private ChartSeries line_mask_view = AppBootstrap.ViewRegistry.CreateLayoutItem();
    /// <summary>
    /// Container for the float grid. SetMmValues replaces it on every call and adds it to the
    /// cleared line_mask_view, so GetMmValuesText always reads the newest grid.
    /// </summary>
    private GridLayout line_input_list = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    private IFileEntry clear_pixel_mask = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText266(), null, null);
    private IFileEntry get_pixel_value = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText323(), null, null);
    private IFileEntry show_mask_bitmap = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString074(), null, null);
    private ChartSeries pixel_mask_view = AppBootstrap.ViewRegistry.CreateLayoutItem();
    /// <summary>
    /// Byte-grid counterpart of line_input_list, rebuilt by SetByteValues and read by
    /// GetByteValuesText.
    /// </summary>
    private GridLayout pixel_input_list = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

    private IFileEntry preview_mask_model = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString079(), null, null);

    public LightMaskPanel(IPanelView parent, MiteZa.fsettings.Machine m) : base(parent, ResourceStrings.LocalizedString1462(), true, true, false)
    {
        machine = m;
        BuildLayout();
        // The counts must reach the editors before the grids are built, because SetMmValues and
        // SetByteValues size themselves from these editors; otherwise the stored values would land
        // in a grid of the wrong shape.
        line_mask_x_num.SetValue(m.LightMaskPointsX);
        line_mask_y_num.SetValue(m.LightMaskPointsY);
        // Stored strings are applied by position, and a value that is not a number makes the parse
        // throw out of the constructor.
        SetMmValues(m.LightMaskValuesMm);
        SetByteValues(m.LightMaskValuesBytes);

        get_pixel_value.AddNameChanged((sender, e) =>
        {
            AppBootstrap.GetLogger().CopyToClipboard(GetByteValuesText(), true);
        });
        get_line_mask_value.AddNameChanged((sender, e) =>
        {
            AppBootstrap.GetLogger().CopyToClipboard(GetMmValuesText(), true);
        });
        // An empty string splits into no values, so every cell keeps its default (6 or 255). The
        // machine is not touched until OnPrimaryChanged runs.
        clear_pixel_mask.AddNameChanged((sender, e) =>
        {
            SetByteValues(string.Empty);
        });
        clear_percent_line_mask.AddNameChanged((sender, e) =>
        {
            SetMmValues(string.Empty);
        });
        draw_pixel_mask.AddNameChanged(draw_pixel_mask_Click);
        // Builds the same box grid as preview_mask_model_Click, then merges it into one mesh,
        // hides the other models, records the result as the selected item and raises Slice.
        load_mask_model.AddNameChanged((sender, e) =>
        {
            float box_width = 8f;
            float box_depth = 2.5f;
            // The spacing puts the first and last box centres half a box in from the edges. For
            // example, SizeX 120 with 8 points gives (120 - 8) / 7 = 16, so the centres run from
            // -56 to 56. With one point the step is infinite, but it is only added after the last
            // box, so it has no effect.
            float step_x = (machine.SizeX - box_width) / (machine.LightMaskPointsX - 1);
            float step_y = (machine.SizeY - box_depth) / (machine.LightMaskPointsY - 1);
            // The layout is centred on the origin, so x and y start at minus half the size plus
            // half a box.
            float x = machine.SizeX / -2f + box_width / 2f;
            float y = machine.SizeY / -2f + box_depth / 2f;
            StlModel model = new StlModel(ResourceStrings.ResourceText029());

            for (int column = 0; column < machine.LightMaskPointsX; column++)
            {
                for (int row = 0; row < machine.LightMaskPointsY; row++)
                {
                    // The two points share x and y and differ only in z, running from 0 to
                    // DefaultLineWidth + 0.01.
                    BoxShape base_box = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, 0f), new Vector32(x, y, PrintSession.DefaultLineWidth + 0.01f), box_width, box_depth, false, false);
                    // Only the box at column 0, row 0 is turned by -20 about a point near that
                    // corner and given NodeColor, which sets it apart from the rest.
                    if (column == 0 && row == 0)
                    {
                        base_box.ApplyRotation(0f, 0f, -20f, new Vector32(machine.SizeX / -2f + box_width, machine.SizeY / -2f, 0f), false);
                        base_box.SetColorClamped(PrintSession.GetAppSettings().NodeColor);
                    }
                    model.GetChildren().Add(base_box);

                    // A half-width upper box, shifted a quarter box toward +x (2 for a width of
                    // 8), spanning z from DefaultLineWidth to DefaultSliceHeight.
                    BoxShape top_box = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x + box_width / 4f, y, PrintSession.DefaultLineWidth), new Vector32(x + 2f, y, PrintSession.DefaultSliceHeight), box_width / 2f, box_depth, false, false);
                    if (column == 0 && row == 0)
                    {
                        top_box.ApplyRotation(0f, 0f, -20f, new Vector32(machine.SizeX / -2f + box_width, machine.SizeY / -2f, 0f), false);
                        top_box.SetColorClamped(PrintSession.GetAppSettings().NodeColor);
                    }
                    model.GetChildren().Add(top_box);

                    // Row bars are added only in the first column, so each row gets a single bar
                    // centred at x 0 with a length of SizeX - box_width.
                    if (column == 0)
                    {
                        BoxShape row_bar = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(0f, y, 0f), new Vector32(0f, y, PrintSession.DefaultLineWidth - 1f), machine.SizeX - box_width, box_depth, false, false);
                        model.GetChildren().Add(row_bar);
                    }
                    y += step_y;
                }
                // One bar per column, centred at y 0 with a length of SizeY - box_depth. After it,
                // y is reset so the next column starts again at the first row.
                BoxShape column_bar = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, 0f, 0f), new Vector32(x, 0f, PrintSession.DefaultLineWidth - 1f), box_width / 2f, machine.SizeY - box_depth, false, false);
                model.GetChildren().Add(column_bar);
                x += step_x;
                y = machine.SizeY / -2f + box_depth / 2f;
            }

            // All boxes and bars become one mesh that replaces the model's children. The existing
            // models are then hidden so only this model stays visible.
            ConnectedMesh combined = ConnectedMesh.CombineMeshes(model.GetChildren(), PrintSession.GetAppSettings().NodeLineColor);
            model.GetChildren().Clear();
            model.GetChildren().Add(combined);
            foreach (StlModel item in PrintSession.Models)
            {
                item.IsVisible = false;
            }
            PrintSession.ActiveDocument.RecordAction(new SelectedStlItem(model), false);
            PrintSession.SetIsSessionActive(true);
            AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceText083());
            ToolbarCommands.Slice.RaiseChanged();
        });
        draw_line_mask.AddNameChanged(draw_line_mask_Click);
        // Renders the current byte grid into a bitmap shown in a viewer. Any failure is reported
        // through the logger instead of being thrown.
        show_mask_bitmap.AddNameChanged((sender, e) =>
        {
            try
            {
                HeatmapRenderer renderer = new HeatmapRenderer(machine.PixelsX, machine.PixelsY, line_mask_x_num.GetValue(), line_mask_y_num.GetValue(), machine.SizeX, machine.SizeY, GetByteValuesText());
                SkiaSharp.SKBitmap img = renderer.BuildBitmap();
                using (BitmapViewer editor_image = new BitmapViewer(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313604199), true), img, ResourceStrings.ResourceText028()))
                {
                    editor_image.Show();
                }
            }
            catch (Exception a)
            {
                AppBootstrap.GetLogger().ShowException(a, ResourceStrings.ResourceString003(), string.Empty);
            }
        });
        preview_mask_model.AddNameChanged(preview_mask_model_Click);
    }

    /// <summary>
    /// Each cell is formatted with a pooled format string and followed by the separator, so the
    /// text ends with a separator that the Split in SetMmValues drops.
    /// </summary>
    public string GetMmValuesText()
    {
        string mask = string.Empty;
        foreach (INamedObject node in line_input_list.GetChildren())
        {
            mask = mask + ((NumericInput)node).GetValue().ToString(StringPool.GetString(313640000)) + StringPool.GetString(313754504);
        }

        return mask;
    }
    /// <summary>
    /// Rebuilds the float grid from the count editors, fills it with defaults, then applies the
    /// values by position. Values beyond the cell count are dropped, and cells with no value keep
    /// 6.
    /// </summary>
    public void SetMmValues(string points_mask)
    {
        line_input_list = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

        line_mask_view.ClearAllControls();

        int value_per_row = line_mask_x_num.GetValue();
        int num = line_mask_y_num.GetValue();

        for (int rows = 0; rows < value_per_row; rows++)
        {
            // One column per point across, each 100 / count percent wide; 8 points give columns of
            // 12.5.
            line_input_list.AddColumn(value_per_row, false, 100f / value_per_row);
        }

        for (int i = 0; i < num; i++)
        {
            List<INamedObject> inputs = new List<INamedObject>();
            for (int ii = 0; ii < value_per_row; ii++)
            {
                // Each cell is named from its row and column index and starts at 6 with two
                // decimals.
                NumericInput temp = AppBootstrap.ViewRegistry.CreateBoxItem(i.ToString() + StringPool.GetString(313769127) + ii.ToString(), 6f, 0f, 100f, 1f, StringPool.GetString(313760863), string.Empty);
                temp.SetDecimals(2);
                temp.SetValue(6f);
                inputs.Add(temp);
            }
            line_input_list.AddRow(inputs.ToArray());
        }
        string[] l_points = points_mask.Split(new string[] { StringPool.GetString(313754504) }, StringSplitOptions.RemoveEmptyEntries);
        if (l_points.Length != 0)
        {
            for (int i = 0; i < l_points.Length; i++)
            {
                // float.Parse uses the current culture, the same one ToString used when the text
                // was written.
                if (line_input_list.GetChildren().Count > i)
                {
                    ((NumericInput)line_input_list.GetChildren()[i]).SetValue(float.Parse(l_points[i]));
                }
            }
        }

        line_mask_view.AddItem(line_input_list);
    }
    //pixel
    public string GetByteValuesText()
    {
        // Integer values, each followed by the pooled separator. This text feeds the heatmap, the
        // copy button and OnPrimaryChanged.
        string mask = string.Empty;
        foreach (INamedObject node in pixel_input_list.GetChildren())
        {
            mask = mask + ((IntEditor)node).GetValue().ToString() + StringPool.GetString(313754504);
        }

        return mask;
    }
    /// <summary>
    /// Same build-then-fill steps as SetMmValues, but with integer cells created at 255 with bounds
    /// 0 and 255, so any cell without a given value stays at 255.
    /// </summary>
    public void SetByteValues(string points_mask)
    {
        pixel_input_list = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

        pixel_mask_view.ClearAllControls();

        int value_per_row = line_mask_x_num.GetValue();
        int num = line_mask_y_num.GetValue();

        for (int rows = 0; rows < value_per_row; rows++)
        {
            pixel_input_list.AddColumn(value_per_row, false, 100f / value_per_row);
        }

        for (int i = 0; i < num; i++)
        {
            List<INamedObject> inputs = new List<INamedObject>();
            for (int ii = 0; ii < value_per_row; ii++)
            {
                IntEditor temp = AppBootstrap.ViewRegistry.CreateRangeItem(i.ToString() + StringPool.GetString(313758032) + ii.ToString(), 255, 0, 255, 1, StringPool.GetString(313760863), string.Empty);
                inputs.Add(temp);
            }
            pixel_input_list.AddRow(inputs.ToArray());
        }
        string[] l_points = points_mask.Split(new string[] { StringPool.GetString(313754504) }, StringSplitOptions.RemoveEmptyEntries);
        if (l_points.Length != 0)
        {
            for (int i = 0; i < l_points.Length; i++)
            {
                // Values beyond the cell count are skipped, and int.Parse throws on anything that
                // is not a whole number.
                if (pixel_input_list.GetChildren().Count > i)
                {
                    ((IntEditor)pixel_input_list.GetChildren()[i]).SetValue(int.Parse(l_points[i]));
                }
            }
        }

        pixel_mask_view.AddItem(pixel_input_list);
    }

    /// <summary>
    /// Converts the float grid into the byte grid. Each value v becomes (range - v) / range * 128 +
    /// 128, then all results are scaled so the largest maps to 255. The machine's byte string is
    /// cleared here and refilled only by OnPrimaryChanged.
    /// </summary>
    private void draw_line_mask_Click(object? sender, EventArgs e)
    {
        machine.LightMaskValuesBytes = string.Empty;

        // With a range of 10, a value of 0 gives 256, 5 gives 192 and 10 gives 128.
        float range = PrintSession.DefaultSliceHeight - PrintSession.DefaultLineWidth;
        List<float> display_points = new List<float>();

        foreach (string point in GetMmValuesText().Split(new string[] { StringPool.GetString(313754504) }, StringSplitOptions.RemoveEmptyEntries))
        {
            float value = (range - float.Parse(point)) / range * 128 + 128;
            display_points.Add(value);
        }
        float max_value = display_points.Max();

        List<int> masks_data = new List<int>();
        foreach (float v in display_points)
        {
            // Scaling keeps the proportions: with a largest value of 256, 192 becomes (int)(255 *
            // 192 / 256) = 191, truncated toward zero. The cap keeps every byte at or below 255.
            int byt = (int)(255 * v / max_value);
            if (byt > 255)
            {
                byt = 255;
            }
            masks_data.Add(byt);
        }

        // The bytes are joined in the separated form that SetByteValues parses.
        string masks = string.Empty;
        foreach (int text in masks_data)
        {
            masks = masks + text.ToString() + StringPool.GetString(313754504);
        }
        SetByteValues(masks);
        AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceText237());
    }
    /// <summary>
    /// After the user confirms, stores the editor counts in the machine and rebuilds both grids at
    /// the new size with default values, discarding their current contents.
    /// </summary>
    private void draw_pixel_mask_Click(object? sender, EventArgs e)
    {
        if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText126(), ResourceStrings.GetText119()))
        {
            machine.LightMaskPointsX = line_mask_x_num.GetValue();
            machine.LightMaskPointsY = line_mask_y_num.GetValue();
            SetByteValues(string.Empty);
            SetMmValues(string.Empty);
        }
    }
    /// <summary>
    /// Builds the same box grid as the load handler but without merging, hiding other models or
    /// slicing, and only records the separate boxes as the selected item.
    /// </summary>
    private void preview_mask_model_Click(object? sender, EventArgs e)
    {
        float box_width = 8f;
        float box_depth = 2.5f;
        float step_x = (machine.SizeX - box_width) / (machine.LightMaskPointsX - 1);
        float step_y = (machine.SizeY - box_depth) / (machine.LightMaskPointsY - 1);
        float x = machine.SizeX / -2f + box_width / 2f;
        float y = machine.SizeY / -2f + box_depth / 2f;
        StlModel model = new StlModel(ResourceStrings.ResourceText029());

        for (int column = 0; column < machine.LightMaskPointsX; column++)
        {
            for (int row = 0; row < machine.LightMaskPointsY; row++)
            {
                BoxShape base_box = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, 0f), new Vector32(x, y, PrintSession.DefaultLineWidth + 0.01f), box_width, box_depth, false, false);
                if (column == 0 && row == 0)
                {
                    base_box.ApplyRotation(0f, 0f, -20f, new Vector32(machine.SizeX / -2f + box_width, machine.SizeY / -2f, 0f), false);
                    base_box.SetColorClamped(PrintSession.GetAppSettings().NodeColor);
                }
                model.GetChildren().Add(base_box);

                BoxShape top_box = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x + 2f, y, PrintSession.DefaultLineWidth), new Vector32(x + 2f, y, PrintSession.DefaultSliceHeight), box_width / 2f, box_depth, false, false);
                if (column == 0 && row == 0)
                {
                    top_box.ApplyRotation(0f, 0f, -20f, new Vector32(machine.SizeX / -2f + box_width, machine.SizeY / -2f, 0f), false);
                    top_box.SetColorClamped(PrintSession.GetAppSettings().NodeColor);
                }
                model.GetChildren().Add(top_box);

                if (column == 0)
                {
                    BoxShape row_bar = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(0f, y, 0f), new Vector32(0f, y, PrintSession.DefaultLineWidth - 1f), machine.SizeX - box_width, box_depth, false, false);
                    model.GetChildren().Add(row_bar);
                }
                y += step_y;
            }
            BoxShape column_bar = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, 0f, 0f), new Vector32(x, 0f, PrintSession.DefaultLineWidth - 1f), box_width / 2f, machine.SizeY - box_depth, false, false);
            model.GetChildren().Add(column_bar);
            x += step_x;
            y = machine.SizeY / -2f + box_depth / 2f;
        }

        PrintSession.ActiveDocument.RecordAction(new SelectedStlItem(model), false);
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Saves the counts and both grid strings to the machine, then renders the byte grid and writes
    /// it as a PNG at quality 100 to a path built from a pooled prefix and the machine id.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        machine.LightMaskPointsX = line_mask_x_num.GetValue();
        machine.LightMaskPointsY = line_mask_y_num.GetValue();

        machine.LightMaskValuesBytes = GetByteValuesText();
        machine.LightMaskValuesMm = GetMmValuesText();

        // The renderer is created before the try, so only building, encoding and writing the
        // bitmap are reported by the handler.
        HeatmapRenderer renderer = new HeatmapRenderer(machine.PixelsX, machine.PixelsY, line_mask_x_num.GetValue(), line_mask_y_num.GetValue(), machine.SizeX, machine.SizeY, GetByteValuesText());
        try
        {
            using (SkiaSharp.SKBitmap img = renderer.BuildBitmap())
            {
                string path = HeatmapRenderer.BuildCacheKey(StringPool.GetString(313641441), machine.Id);
                // FileMode.Create overwrites any earlier file at that path.
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    img.Encode(SKEncodedImageFormat.Png, 100).SaveTo(stream);
                }
                // The path is stored only after the write succeeds; on failure the counts and
                // strings are already saved, but LightMaskCustomPath keeps its previous value.
                machine.LightMaskCustomPath = path;
            }
        }
        catch (Exception a)
        {
            AppBootstrap.GetLogger().ShowException(a, ResourceStrings.ResourceString003(), string.Empty);
        }
    }
}
