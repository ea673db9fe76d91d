/*
 * Turns a profile's layer-thickness table into an ordered list of layers that reaches the model
 * height, keeps an exposure time and every table column for each layer, and can draw the layers as
 * a coloured strip chart. BuildLayers fills all the lists, skips work when the text and model
 * height match the last build, and publishes LayersChangedEvent after a successful rebuild.
 * GetExposureTime, GetValues and RenderLayer only read what it filled. The first text line holds
 * space-separated labels, and each later row starts with a repeat count and a thickness.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

internal sealed class LayerProfileLoader : ItemSequence, ILayerBuilder
{
    private string lastThicknessData;

    /// <summary>
    /// Together with the null text above, the -1 makes the first BuildLayers call always rebuild.
    /// </summary>
    private float lastModelHeight = -1;

    private bool hasExposureColumn;

    private List<float> exposureTimes = new List<float>();

    private List<string> labels = new List<string>();

    /// <summary>
    /// Holds one list per header label, each with that column's value for every built layer, so all
    /// of them grow in step with GetItems().
    /// </summary>
    private List<List<float>> columnValues = new List<List<float>>();

    public LayerProfileLoader() : base(true, false, false)
    {
    }
    public void BuildLayers(List<StlModel> Stls, PrintProfile Profile)
    {
        float ModelHeight = TickHelper.GetMaxExtent(Stls);
        // The header is added before the cache test, so the compared text already includes it, and
        // the profile's own string is modified in place.
        if (!(Profile.LayerThicknessData.StartsWith(StringPool.GetString(313768981))))
        {
            Profile.LayerThicknessData =
                StringPool.GetString(313769198) + Environment.NewLine + Profile.LayerThicknessData;
        }

        if (!string.IsNullOrEmpty(lastThicknessData) && Profile.LayerThicknessData.Equals(lastThicknessData) &&
                ModelHeight == lastModelHeight)
        {
            return;
        }

        lastThicknessData = Profile.LayerThicknessData;
        lastModelHeight = ModelHeight;
        using (StringReader reader = new StringReader(Profile.LayerThicknessData))
        {
            labels.Clear();
            string line = reader.ReadLine();
            if (!string.IsNullOrEmpty(line))
            {
                List<string> parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                labels = parts;
            }

            // The label count fixes how many columns are kept. Row fields beyond it are ignored,
            // and missing ones are stored as 0, including the repeat count in column 0.
            int PartsFromIndex = labels.Count;
            hasExposureColumn = false;
            if (labels.Count > 2)
            {
                if (labels[2].Equals(StringPool.GetString(313769146)))
                {
                    // This flag is cleared above for each rebuilt profile and set only here.
                    hasExposureColumn = true;
                }
            }

            columnValues.Clear();
            for (int i = 0; i < PartsFromIndex; i++)
            {
                columnValues.Add(new List<float>());
            }

            float OutthicknessV2 = 0;
            string rowLine = "";

            int ExposureValueCounter = 0;
            float ThicknessVal = 0.0f;
            float Height = 0;
            float ExposureVal = 0; //曝光值
            float LastLayerThickness = 0;

            GetItems().Clear();
            exposureTimes.Clear();
            LayerBuilder ExposureValueCi = new LayerBuilder();

            while ((rowLine = reader.ReadLine()) != null)
            {
                string[] Columns = rowLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (Columns.Length >= 2)
                {
                    // A row that fails either parse adds no layers. A failed thickness parse also
                    // sets ThicknessVal to 0, which later stops the padding loop.
                    if (int.TryParse(Columns[0], out int RepeatLayerValve) &&
                        float.TryParse(Columns[1].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out ThicknessVal))
                    {
                        for (int j = 0; j < RepeatLayerValve; j++)
                        {
                            int lc = GetItems().Count;
                            // Thickness is scaled by 0.001 and each LayerInfo gets its centre
                            // height: row "10 50" starting at 0 gives layers 0.05 thick, centred
                            // at 0.025, 0.075 and so on.
                            float fdsf = ThicknessVal * 0.001f;
                            LayerInfo BaseLayer = new LayerInfo(fdsf, Height + 0.5f * fdsf, lc);
                            Height += fdsf;
                            // The default exposure comes from LayerBuilder. A third field
                            // overrides it only when the exposure label was found, and an
                            // unparsable field gives 0 because TryParse writes 0 on failure.
                            OutthicknessV2 = ExposureValueCi.GetExposureTime(lc,
                                PrintSession.GetCurrentPrintProfile(), PrintSession.GetCurrentMachine());
                            if (hasExposureColumn)
                            {
                                if (Columns.Length > 2)
                                {
                                    float.TryParse(Columns[2].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out OutthicknessV2);
                                }
                            }

                            exposureTimes.Add(OutthicknessV2);
                            GetItems().Add(BaseLayer);
                            for (int exposurendx = 0; exposurendx < PartsFromIndex; exposurendx++)
                            {
                                ExposureVal = 0;
                                if (Columns.Length > exposurendx)
                                {
                                    float.TryParse(Columns[exposurendx].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out ExposureVal);
                                }

                                columnValues[exposurendx].Add(ExposureVal);
                            }

                            // Building stops once the top reaches ModelHeight. With ModelHeight
                            // 0.12 and 0.05 layers it stops after the third layer at 0.15, so the
                            // last layer may overshoot.
                            if (Height >= ModelHeight)
                            {
                                break;
                            }
                        }
                    }

                    ExposureValueCounter++;
                    if (Height >= ModelHeight)
                    {
                        break;
                    }
                }
            }

            // With no usable rows, GenerateItems builds 0.05 layers instead, and this path returns
            // without publishing LayersChangedEvent.
            if (GetItems().Count == 0)
            {
                GenerateItems(Profile, ModelHeight, 0.05f);
                return;
            }

            // Pads a short table by repeating the last parsed thickness, the last exposure and the
            // last value of each column until the height is reached. The ThicknessVal > 0
            // condition keeps this loop finite.
            while (Height < ModelHeight && ThicknessVal > 0)
            {
                LastLayerThickness = ThicknessVal * 0.001f;

                LayerInfo lastLayerModel = new LayerInfo(LastLayerThickness, Height + 0.5f * LastLayerThickness,
                        GetItems().Count);
                Height += LastLayerThickness;

                GetItems().Add(lastLayerModel);
                exposureTimes.Add(OutthicknessV2);
                for (int i = 0; i < PartsFromIndex; i++)
                {
                    if (columnValues.Count > 0)
                    {
                        columnValues[i].Add(columnValues[i].Last());
                    }
                }
            }

            MessageBus.GetInstance().Publish(new LayersChangedEvent());
        }
    }

    public int GetExposureTime(int layerIndex, PrintProfile prf, Machine mc)
    {
        // An index beyond the built layers falls back to the profile's exposure time, and stored
        // values are truncated to int.
        if (exposureTimes.Count <= layerIndex)
        {
            return prf.ExposureTime;
        }

        return (int)exposureTimes[layerIndex];
    }

    public override List<string> GetLabels(int index)
    {
        return labels;
    }

    public override List<float> GetValues(int index)
    {
        List<float> fe = null;
        List<float> list = new List<float>();

        // Takes entry index from every column that has it, in label order. After a build all
        // columns have equal length, so the result is either a full row or empty.
        foreach (List<float> zz in columnValues)
        {
            if (!ListExtensions.HasIndex(zz, index))
            {
                continue;
            }

            fe = zz;
            list.Add(fe[index]);
        }

        return list;
    }

    public SKBitmap RenderLayer(int imageWidth, int imageHeight, SKColor color)
    {
        SKBitmap Imagemap = SkiaHelpers.CreateBlankBitmap(imageWidth, imageHeight);
        using (SKCanvas canvas = new SKCanvas(Imagemap))
        {
            canvas.Clear(color);
            if (ItemCount() > 0)
            {
                // Leaves a 16 px margin at top and bottom and stacks one strip per layer upward
                // from the bottom, each at least 1 px tall. With height 232 and 100 layers, strips
                // are 2 px and layer 0 starts at y 214.
                int Ysium = 16;
                float rowHeight = (float)(imageHeight - 2 * Ysium) / ItemCount();
                float Rhy = Math.Max(1, rowHeight);
                float maxT = GetItems().Max(t => t.Thickness);
                float minT = GetItems().Min(t => t.Thickness);
                using (SKPaint paint = new SKPaint())
                {
                    for (int i = 0; i < ItemCount(); i++)
                    {
                        // The thickest layer maps to 0.01 and the thinnest to 0.99 for the colour
                        // blend. When all thicknesses are equal the division is meaningless, so 1
                        // is used instead.
                        float normalizedT = Math.Max(0.01f, Math.Min(0.99f, (maxT - GetItems()[i].Thickness) / (float)(maxT - minT)));
                        if ((float)(maxT - minT) == 0)
                        {
                            normalizedT = 1;
                        }

                        float y = imageHeight - (rowHeight * (1 + i) + Ysium);
                        float width = Rhy;
                        float height = imageWidth;
                        paint.Color = SkiaHelpers.LerpColor(normalizedT, SKColors.Yellow, SKColors.GreenYellow);
                        // Here height holds imageWidth and width holds Rhy, so each strip spans
                        // the full image width and is Rhy tall.
                        canvas.DrawRect(0, y, height, width, paint);
                    }
                }
            }
        }
        return Imagemap;
    }
}
