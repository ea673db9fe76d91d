/*
 * Panel where the user sets a grid of circular items (size, counts, spacings) and sees a scaled
 * thumbnail of the machine area with them drawn. Every input's change handler calls UpdatePreview,
 * which draws the pattern on one bitmap, copies it with a margin and border into a second, and
 * shows that. The constructor lays out controls and wires handlers before seeding defaults from
 * the machine size, so each seeded value triggers a redraw.
 */
using MiteZa.fsettings;
using SkiaSharp;

sealed class NestPatternPreviewPanel : ControlPanelBase
{
  private Machine machine;
  private GridLayout mainGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
  private ImageView previewImage = AppBootstrap.ViewRegistry.CreateImageItem(250, 250, null, null, null);
  private Label2 settingsLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText208(), null);
  private GridLayout settingsGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
  private NumericInput spacingInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313598979), 5.0f, 0.1f, 1000.0f, 1.0f, StringPool.GetString(313765065), string.Empty);

  private IPreviewItem showPatternCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313599219), ResourceStrings.GetText025(), true, string.Empty);

  private NumericInput itemSizeInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599207), 8f, 0.1f, 1000.0f, 1.0f, StringPool.GetString(313765065), string.Empty);

  private NumericInput countXInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599190), 8.0f, 1.0f, 1000.0f, 1.0f, StringPool.GetString(313760863), string.Empty);

  private NumericInput countYInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599177), 5.0f, 1.0f, 1000.0f, 1.0f, StringPool.GetString(313760863), string.Empty);

  private NumericInput distanceXInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599160), 10.0f, 1.0f, 1000.0f, 1.0f, StringPool.GetString(313765065), string.Empty);

  private NumericInput distanceYInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599144), 10.0f, 1.0f, 1000.0f, 1.0f, StringPool.GetString(313765065), string.Empty);

  public NestPatternPreviewPanel(IPanelView view, Machine machine)
      : base(view, ResourceStrings.ResourceString017(), true, true, false)
  {
    this.machine = machine;
    InitializeLayout();
    countXInput.AddValueChangedHandler(new System.EventHandler(OnInputChanged));
    countYInput.AddValueChangedHandler(new System.EventHandler(OnInputChanged));
    distanceYInput.AddValueChangedHandler(new System.EventHandler(OnInputChanged));
    distanceXInput.AddValueChangedHandler(new System.EventHandler(OnInputChanged));
    itemSizeInput.AddValueChangedHandler(new System.EventHandler(OnInputChanged));
    spacingInput.AddValueChangedHandler(new System.EventHandler(OnInputChanged));
    showPatternCheck.AddSelectionChanged(new System.EventHandler(OnInputChanged));
    // Defaults for a 300 x 200 machine: item size 20, 10 across at 30 apart, (int)(200 / 300 * 10)
    // = 6 down, also 30 apart.
    itemSizeInput.SetValue(machine.SizeX / 15f);
    countXInput.SetValue(10.0f);
    distanceXInput.SetValue(machine.SizeX / countXInput.GetValue());
    // The cast keeps the size ratio in floating point, and the (int) truncates the product to a
    // whole count.
    countYInput.SetValue((int)((float)machine.SizeY / machine.SizeX * countXInput.GetValue()));
    distanceYInput.SetValue(distanceXInput.GetValue());
  }

  private void InitializeLayout()
  {
    InitializeCharts(true);
    settingsGrid.AddColumns(new float[]
    {
      60.0f,
      40.0f
    });
    settingsGrid.AddRow(new object[]
    {
      ResourceStrings.GetString020(),
      spacingInput
    });
    settingsGrid.AddRow(new object[]
    {
      showPatternCheck
    });
    settingsGrid.AddRow(new object[]
    {
      ResourceStrings.LocalizedString122(),
      itemSizeInput
    });
    settingsGrid.AddRow(new object[]
    {
      ResourceStrings.LocalizedString115() + StringPool.GetString(313599128),
      countXInput
    });
    settingsGrid.AddRow(new object[]
    {
      ResourceStrings.LocalizedString115() + StringPool.GetString(313599121),
      countYInput
    });
    settingsGrid.AddRow(new object[]
    {
      ResourceStrings.LocalizedString117() + StringPool.GetString(313599128),
      distanceXInput
    });
    settingsGrid.AddRow(new object[]
    {
      ResourceStrings.LocalizedString117() + StringPool.GetString(313599121),
      distanceYInput
    });
    // Counts display without decimals; UpdatePreview also truncates them with (int).
    countXInput.SetDecimals(0);
    countYInput.SetDecimals(0);
    settingsLabel.AddChild(settingsGrid);
    mainGrid.AddColumns(new float[]
    {
      60.0f,
      40.0f
    });
    mainGrid.AddRow(new object[]
    {
      settingsLabel,
      previewImage
    });
    baseControl.AddItems(new INamedObject[]
    {
      mainGrid,
      chart
    });
  }

  private void OnInputChanged(object sender, System.EventArgs e)
  {
    UpdatePreview();
  }

  private void UpdatePreview()
  {
    bool flag = showPatternCheck.GetValue();
    int x0 = (int)countXInput.GetValue();
    int y0 = (int)countYInput.GetValue();
    float sizeX = itemSizeInput.GetValue();
    float lateralDistance = distanceXInput.GetValue();
    float depthDistance = distanceYInput.GetValue();
    spacingInput.GetValue();
    // Scales so the machine width maps to 244 pixels; a 300 x 200 machine gives a ratio of about
    // 0.813 and a 244 x 162 bitmap.
    float scaleRatio = 244.0f / (float)machine.SizeX;
    SKBitmap sKBitmap = new SKBitmap((int)((float)machine.SizeX * scaleRatio), (int)((float)machine.SizeY * scaleRatio));
    SKCanvas sKCanvas = new SKCanvas(sKBitmap);
    try
    {
      sKCanvas.Clear(SKColors.Gray);
      // With the pattern unchecked or a zero count, only the gray background is drawn.
      if (flag && x0 > 0 && y0 > 0)
      {
        // Centres the pattern: (n - 1) * distance spans first to last centre, and half the item
        // size is subtracted to reach the first item's corner. For 300 wide, 10 items 30 apart,
        // size 20: (300 - 270) / 2 - 10 = 5, so centres fall at 15 through 285.
        float startX = ((float)machine.SizeX - (x0 - 1) * lateralDistance) / 2f - (sizeX / 2f);
        float startY = ((float)machine.SizeY - (y0 - 1) * depthDistance) / 2f - (sizeX / 2f);
        SKPaint sKPaint = new SKPaint();
        sKPaint.Style = SKPaintStyle.Fill;
        sKPaint.Color = SKColors.White;
        sKPaint.IsAntialias = true;
        SKPaint sKPaint2 = new SKPaint();
        sKPaint2.Style = SKPaintStyle.Stroke;
        sKPaint2.Color = SKColors.Black;
        sKPaint2.IsAntialias = true;
        for (int i = 0; i < x0; i++)
        {
          for (int j = 0; j < y0; j++)
          {
            float x = startX + i * lateralDistance;
            float y = startY + j * depthDistance;
            float radius = sizeX / 2f * scaleRatio;
            // Fills then strokes the same circle for a white disc with a black outline; adding the
            // radius turns the corner position back into a centre.
            sKCanvas.DrawCircle(x * scaleRatio + radius, y * scaleRatio + radius, radius, sKPaint);
            sKCanvas.DrawCircle(x * scaleRatio + radius, y * scaleRatio + radius, radius, sKPaint2);
          }
        }
      }
    }
    finally
    {
      // Disposing in finally releases the canvas even when drawing throws.
      sKCanvas.Dispose();
    }
    // The output bitmap is 5% larger and the first is drawn offset by 2.5% on each axis, leaving a
    // margin around it.
    SKBitmap sKBitmap2 = new SKBitmap((int)((float)machine.SizeX * scaleRatio * 1.05f), (int)((float)machine.SizeY * scaleRatio * 1.05f));
    SKCanvas sKCanvas2 = new SKCanvas(sKBitmap2);
    try
    {
      SKPaint sKPaint3 = new SKPaint();
      try
      {
        sKPaint3.FilterQuality = SKFilterQuality.High;
        sKPaint3.IsAntialias = true;
        sKCanvas2.DrawBitmap(sKBitmap, new SKPoint((float)machine.SizeX * 0.025f * scaleRatio, (float)machine.SizeY * 0.025f * scaleRatio), sKPaint3);
        sKPaint3.Style = SKPaintStyle.Stroke;
        sKPaint3.Color = SKColors.Black;
        // DrawRect takes position then width and height, so the border frames exactly the copied
        // image at the same offset.
        sKCanvas2.DrawRect((float)machine.SizeX * 0.025f * scaleRatio, (float)machine.SizeY * 0.025f * scaleRatio, (float)machine.SizeX * scaleRatio, (float)machine.SizeY * scaleRatio, sKPaint3);
      }
      finally
      {
        ((System.IDisposable)sKPaint3)?.Dispose();
      }
    }
    finally
    {
      sKCanvas2.Dispose();
    }
    // The intermediate bitmap is released once copied; the framed one goes to the image view and
    // is not disposed here.
    sKBitmap.Dispose();
    previewImage.SetThumbnail(sKBitmap2);
  }

  protected override void OnSecondaryChanged(object sender, System.EventArgs e)
  {
  }

  protected override void OnPrimaryChanged(object sender, System.EventArgs e)
  {
    _ = showPatternCheck.GetValue();
    _ = countXInput.GetValue();
    countYInput.GetValue();
    itemSizeInput.GetValue();
    distanceXInput.GetValue();
    distanceYInput.GetValue();
    spacingInput.GetValue();
  }
}
