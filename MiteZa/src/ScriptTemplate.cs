/*
 * Turns one line of a machine command template into final text for a given layer. At construction
 * the text is scanned for top-level bracket groups. When they balance, each group is compiled by
 * FormulaNode2 against VariableNames, and problems are kept in isValid, parseError, EvaluationOk
 * and EvaluationErrors. RenderTemplate evaluates the compiled groups with the layer's values,
 * swaps each group's text for its result, then replaces the remaining plain placeholder names in a
 * fixed order. ParseIntegerResult renders the line and reads an integer after one of two pooled
 * markers.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class ScriptTemplate
{
    /// <summary>
    /// Stays true until a segment fails to compile; once false, RenderTemplate substitutes no
    /// formula results at all, even for segments that compiled.
    /// </summary>
    public bool EvaluationOk = true;
    /// <summary>
    /// ParseSegments overwrites this on unbalanced brackets, while EvaluateSegments appends one
    /// text per failing segment with no separator.
    /// </summary>
    public string EvaluationErrors = "";

    private string gcp_t;
    /// <summary>
    /// Top-level bracket groups in source order, each with its start index, closing index, exact
    /// text including both brackets and, after EvaluateSegments, its compiled formula.
    /// </summary>
    private List<ItemRecord> segments;

    /// <summary>
    /// True when the bracket depth returned to zero, or when parsing was skipped for empty or ';('
    /// text.
    /// </summary>
    private bool isValid;
    private string parseError;

    /// <summary>
    /// Empty text and text starting with ';(' count as valid with no segments, so brackets on such
    /// a line are never evaluated; any other text, even one character long, is scanned, and it is
    /// compiled only when its brackets balance.
    /// </summary>
    public ScriptTemplate(string t)
    {
        gcp_t = t;
        segments = [];
        if (t.Length == 0)
        {
            isValid = true;
            parseError = "";
            return;
        }
        if (t.Length > 1)
        {
            if (t[0] == ';' & t[1] == '(')
            {
                isValid = true;
                parseError = "";
                return;
            }
        }
        ParseSegments();
        if (isValid)
        {
            EvaluateSegments();
        }
    }

    /// <summary>
    /// Names that formulas may use; RenderTemplate passes values in the same order, so a new name
    /// needs its value at the same position.
    /// </summary>
    public static string[] VariableNames = new string[] { StringPool.GetString(313558043), "total_height", "initial_exposure_time", "exposure_time", StringPool.GetString(313558240), StringPool.GetString(313558227), "z_off_time_ms", "z_off_time_ms_1", StringPool.GetString(313558153), StringPool.GetString(313558392), StringPool.GetString(313558374), StringPool.GetString(313558359), StringPool.GetString(313558343), StringPool.GetString(313558321), StringPool.GetString(313558300), StringPool.GetString(313558280), StringPool.GetString(313558523), "z_lift_distance_slow_retract_bottom", "z_lift_distance_fast_retract_bottom", "z_lift_distance_fast_retract", "z_lift_distance_slow_retract", "z_lift_distance_fast_bottom", "z_lift_distance_fast", "z_lift_distance_slow_bottom", "z_lift_distance_slow", "z_lift_speed_fast_retract_bottom", "z_lift_speed_fast_retract", "z_lift_speed_fast_bottom", "z_lift_speed_fast", "z_lift_speed_slow_retract_bottom", "z_lift_speed_slow_retract", "z_lift_speed_slow_bottom", "z_lift_speed_slow", "z_lift_speed_bottom", "z_lift_speed_retract_bottom", "z_lift_speed_retract", "z_off_time_bottom", "z_off_time", "rest_time_before_lift_bottom", "rest_time_before_lift", "rest_time_after_lift_bottom", "rest_time_after_lift", "transition_layers" };
    public string GetSourceText()
    {
        return gcp_t;
    }

    public List<ItemRecord> GetSegments()
    {
        return segments;
    }

    public bool IsBalanced()
    {
        return isValid;
    }

    public string GetParseError()
    {
        return parseError;
    }

    /// <summary>
    /// Only replaces the text; segments and validity keep describing the old text until
    /// ParseSegments and EvaluateSegments run again.
    /// </summary>
    public void SetSourceText(string gc)
    {
        gcp_t = gc;
    }

    public void SetSegments(List<ItemRecord> p)
    {
        segments = p;
    }

    public void SetBalanced(bool v)
    {
        isValid = v;
    }

    public void SetParseError(string v)
    {
        parseError = v;
    }

    /// <summary>
    /// Walks the text once with a depth counter: a '(' at depth 0 opens a record at its index, and
    /// the ')' that brings depth back to 0 closes it. Example: 'G1 Z(a+(b*2))' yields the one
    /// segment '(a+(b*2))'. Results are appended without clearing the list.
    /// </summary>
    public void ParseSegments()
    {
        ItemRecord n = new();

        int k = 0;
        for (int i = 0; i < GetSourceText().Length; i++)
        {
            char c = GetSourceText()[i];
            if (c == '(')
            {
                if (k == 0)
                {
                    ItemRecord m = new();
                    m.SetIndex(i);
                    n = m;
                }
                k++;
            }
            else if (c == ')')
            {
                k--;
                if (k == 0)
                {
                    // SetCount gets the closing bracket's index, not a length; the inclusive slice
                    // keeps both brackets, which is the exact text RenderTemplate later searches
                    // for.
                    n.SetCount(i);
                    n.SetLabel(GetSourceText()[n.GetIndex()..(n.GetCount() + 1)]);
                    GetSegments().Add(n);
                }
            }
        }

        // Only the final depth decides validity; a missing ')' leaves it positive and marks the
        // line invalid.
        if (k == 0)
        {
            isValid = true;
            parseError = "";
            return;
        }
        isValid = false;
        parseError = ResourceStrings.ResourceString229();
        EvaluationErrors = ResourceStrings.ResourceString217();
    }

    /// <summary>
    /// Compiles each segment separately: one that fails validation or throws gets no formula, its
    /// message is appended, and the loop continues. Elapsed milliseconds are stored for every
    /// attempt, successful or not.
    /// </summary>
    public void EvaluateSegments()
    {
        foreach (ItemRecord fgcp_ in GetSegments())
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                if (FormulaNode2.IsValid(fgcp_.GetLabel(), VariableNames, null))
                {
                    fgcp_.SetSource(new FormulaNode2(fgcp_.GetLabel(), VariableNames, null));
                }
                else
                {
                    EvaluationErrors += ResourceStrings.ResourceString217();
                    EvaluationOk = false;
                }
            }
            catch (Exception e)
            {
                EvaluationErrors += e.Message;
                EvaluationOk = false;
            }
            sw.Stop();
            fgcp_.SetTimestamp(sw.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// Works on a copy in two passes: first bracket groups become evaluated results, then plain
    /// names become profile, machine, slicer and session values. Name replacement is ordinal
    /// substring replacement on the running text.
    /// </summary>
    public string RenderTemplate(int layer, int totalLayers, PrintProfile p, Machine m, int fastTime, int exposureTimeOfLayer)
    {
        string dump = String.Copy(GetSourceText());
        float buffer;
        int ibuffer;
        int bottomLayers = p.GetBottomLayerCount(m.Type);
        // Distance divided by speed per second (speed/60), in ms. Example: distance 5 at speed 60
        // gives 1000*5/1 = 5000, and a retract speed of 120 then adds 2500, giving 7500.
        int liftTime = (int)(1000f * p.ZLiftDistance / (p.ZLiftSpeed / 60d));
        // Layers with an index below the bottom-layer count use the bottom speed for the upward
        // part; the distance and the retract part are the same for every layer.
        if (layer < bottomLayers)
        {
            liftTime = (int)(1000f * p.ZLiftDistance / (p.ZLiftSpeedBottom / 60d));
        }
        liftTime += (int)(1000f * p.ZLiftDistance / (p.ZLiftSpeedRetract / 60d));
        float height = PrintSession.GetSlicer().GetItem(layer).Height;
        int layerExposureTime = PrintSession.GetSlicer().GetExposureTime(layer, p, m);
        // -1 goes to formulas as the sixth value and also replaces the sixth name in plain text.
        int notAvailable = -1;
        if (IsBalanced())
        {
            // A single failed compile leaves every bracket group as written; plain names inside
            // them are still replaced below.
            if (EvaluationOk)
            {
                foreach (ItemRecord gcp in GetSegments())
                {
                    // One value per VariableNames entry, in the same order, 43 each; for example,
                    // index 1 is height for total_height and index 10 is liftTime.
                    double[] values = new double[] { exposureTimeOfLayer, height, p.ExposureTimeBottom, layerExposureTime, p.ExposureNrOfBottomLayers, notAvailable, p.ExposureOffTimeBetweenLayersBottom, p.ExposureOffTimeBetweenLayers, layer, totalLayers, liftTime, layer, 0d, totalLayers, 0d, 0d, height, p.ZLiftDistanceRetractSlowBottom, p.ZLiftDistanceRetractFastBottom, p.ZLiftDistanceRetractFast, p.ZLiftDistanceRetractSlow, p.ZLiftDistanceFastBottom, p.ZLiftDistanceFast, p.ZLiftDistanceBottom, p.ZLiftDistance, p.ZLiftSpeedRetractFastBottom, p.ZLiftSpeedRetractFast, p.ZLiftSpeedFastBottom, p.ZLiftSpeedFast, p.ZLiftSpeedRetractBottom, p.ZLiftSpeedRetract, p.ZLiftSpeedBottom, p.ZLiftSpeed, p.ZLiftSpeedBottom, p.ZLiftSpeedRetractBottom, p.ZLiftSpeedRetract, p.ExposureOffTimeBetweenLayersBottom, p.ExposureOffTimeBetweenLayers, p.RestTimeBeforeLiftBottom, p.RestTimeBeforeLift, p.RestTimeAfterLiftBottom, p.RestTimeAfterLift, p.TransitionLayers };
                    double r = gcp.GetSource().Evaluate(values);
                    // A result whose fractional part is within 1e-6 of zero is written as a whole
                    // number with F0, without the group separators that a machine cannot read.
                    if (!(Math.Abs(r % 1) > 0.000001))
                    {
                        dump = dump.Replace(gcp.GetLabel(), r.ToString("F0"));
                    }
                    else
                    {
                        dump = dump.Replace(gcp.GetLabel(), r.ToString(StringPool.GetString(313723746)));
                    }
                }
            }
        }
        dump = dump.Replace("total_height", height.ToString(StringPool.GetString(313723746)));

        // Each name is replaced before any shorter name it contains; if z_lift_speed_fast ran
        // first, z_lift_speed_fast_bottom would become a number followed by _bottom.
        buffer = (float)p.ZLiftSpeedBottom;
        dump = dump.Replace("z_lift_speed_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedRetractBottom;
        dump = dump.Replace("z_lift_speed_retract_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedRetract;
        dump = dump.Replace("z_lift_speed_retract", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedRetractFastBottom;
        dump = dump.Replace("z_lift_speed_fast_retract_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedRetractBottom;
        dump = dump.Replace("z_lift_speed_slow_retract_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedFastBottom;
        dump = dump.Replace("z_lift_speed_fast_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedBottom;
        dump = dump.Replace("z_lift_speed_slow_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedRetractFast;
        dump = dump.Replace("z_lift_speed_fast_retract", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedRetract;
        dump = dump.Replace("z_lift_speed_slow_retract", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeedFast;
        dump = dump.Replace("z_lift_speed_fast", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftSpeed;
        dump = dump.Replace("z_lift_speed_slow", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceRetractFastBottom;
        dump = dump.Replace("z_lift_distance_fast_retract_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceRetractSlowBottom;
        dump = dump.Replace("z_lift_distance_slow_retract_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceFastBottom;
        dump = dump.Replace("z_lift_distance_fast_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceBottom;
        dump = dump.Replace("z_lift_distance_slow_bottom", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceRetractFast;
        dump = dump.Replace("z_lift_distance_fast_retract", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceRetractSlow;
        dump = dump.Replace("z_lift_distance_slow_retract", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistanceFast;
        dump = dump.Replace("z_lift_distance_fast", buffer.ToString(StringPool.GetString(313723746)));
        buffer = (float)p.ZLiftDistance;
        dump = dump.Replace("z_lift_distance_slow", buffer.ToString(StringPool.GetString(313723746)));
        // Millisecond fields are divided by 1000, so 2500 becomes 2.5 before formatting; the _sec
        // names go first because they contain exposure_time and z_off_time.
        buffer = p.ExposureTimeBottom / 1000f;
        dump = dump.Replace("initial_exposure_time_sec", buffer.ToString(StringPool.GetString(313762683)));
        buffer = layerExposureTime / 1000f;
        dump = dump.Replace("exposure_time_sec", buffer.ToString(StringPool.GetString(313762683)));
        buffer = p.ExposureOffTimeBetweenLayers / 1000f;
        dump = dump.Replace("z_off_time_sec_1", buffer.ToString(StringPool.GetString(313762683)));
        buffer = p.ExposureOffTimeBetweenLayersBottom / 1000f;
        dump = dump.Replace("z_off_time_sec", buffer.ToString(StringPool.GetString(313762683)));
        ibuffer = p.ExposureOffTimeBetweenLayers;
        dump = dump.Replace("z_off_time_ms_1", ibuffer.ToString("F0"));
        ibuffer = p.ExposureOffTimeBetweenLayersBottom;
        dump = dump.Replace("z_off_time_ms", ibuffer.ToString("F0"));
        ibuffer = p.ExposureOffTimeBetweenLayersBottom;
        dump = dump.Replace("z_off_time_bottom", ibuffer.ToString("F0"));
        ibuffer = p.RestTimeBeforeLiftBottom;
        dump = dump.Replace("rest_time_before_lift_bottom", ibuffer.ToString("F0"));
        ibuffer = p.RestTimeAfterLiftBottom;
        dump = dump.Replace("rest_time_after_lift_bottom", ibuffer.ToString("F0"));
        ibuffer = p.ExposureOffTimeBetweenLayers;
        // z_off_time comes after the _ms, _ms_1 and _bottom forms, which contain it.
        dump = dump.Replace("z_off_time", ibuffer.ToString("F0"));
        ibuffer = p.RestTimeBeforeLift;
        dump = dump.Replace("rest_time_before_lift", ibuffer.ToString("F0"));
        ibuffer = p.RestTimeAfterLift;
        dump = dump.Replace("rest_time_after_lift", ibuffer.ToString("F0"));
        ibuffer = p.TransitionLayers;
        dump = dump.Replace("transition_layers", ibuffer.ToString("F0"));
        ibuffer = p.ExposureTimeBottom;
        // initial_exposure_time must precede exposure_time, which is part of it.
        dump = dump.Replace("initial_exposure_time", ibuffer.ToString("F0"));
        dump = dump.Replace("exposure_time", layerExposureTime.ToString("F0"));
        ibuffer = p.ExposureNrOfBottomLayers;
        // These pooled keys equal entries of VariableNames, so a name outside brackets gets the
        // same value a formula sees, differing only in formatting.
        dump = dump.Replace(StringPool.GetString(313558240), ibuffer.ToString("F0"));
        dump = dump.Replace(StringPool.GetString(313558227), notAvailable.ToString("F0"));
        dump = dump.Replace(StringPool.GetString(313558153), layer.ToString());
        dump = dump.Replace(StringPool.GetString(313558392), totalLayers.ToString());
        dump = dump.Replace(StringPool.GetString(313558374), liftTime.ToString());
        dump = dump.Replace(StringPool.GetString(313558043), exposureTimeOfLayer.ToString());
        string modelName = StringPool.GetString(313558959);
        // Picks the first visible model whose mode equals the default value; with none, the pooled
        // fallback name stays.
        StlModel model = PrintSession.Models.Where(s => s.GetMode() == default && s.IsVisible).FirstOrDefault();
        if (model != null)
        {
            modelName = model.Name;
        }
        dump = dump.Replace(StringPool.GetString(313558940), modelName);
        dump = dump.Replace(StringPool.GetString(313558921), fastTime.ToString());
        // Volume is divided by 1000 before formatting, e.g. 12500 becomes 12.5.
        buffer = PrintSession.Geometry.Volume / 1000f;
        dump = dump.Replace(StringPool.GetString(313557102), buffer.ToString(StringPool.GetString(313762683)));
        dump = dump.Replace("P.Name", p.PName);
        buffer = PrintSession.Geometry.Weight;
        dump = dump.Replace(StringPool.GetString(313557069), buffer.ToString(StringPool.GetString(313723746)));
        buffer = PrintSession.Geometry.Price;
        dump = dump.Replace(StringPool.GetString(313557055), buffer.ToString(StringPool.GetString(313723746)));
        dump = dump.Replace("printer_res_X", m.PixelsX.ToString());
        dump = dump.Replace("printer_res_Y", m.PixelsY.ToString());
        buffer = m.SizeX;
        dump = dump.Replace("printer_size_X", buffer.ToString(StringPool.GetString(313762683)));
        buffer = m.SizeY;
        dump = dump.Replace("printer_size_Y", buffer.ToString(StringPool.GetString(313762683)));
        buffer = m.SizeZ;
        dump = dump.Replace("printer_size_Z", buffer.ToString(StringPool.GetString(313762683)));
        dump = dump.Replace(StringPool.GetString(313557356), m.Name);

        int nextLayer = layer + 1;
        // Chained replacements run strictly left to right on the running text, so the longer names go first.
        dump = dump.Replace("current_layer_1_index", nextLayer.ToString(StringPool.GetString(313730350))).Replace("current_layer_index", layer.ToString(StringPool.GetString(313730350))).Replace("current_layer_1", nextLayer.ToString()).Replace("current_layer", layer.ToString());

        // A setting with a non-empty key replaces 'P.cs1_' plus that key with its value to three
        // decimal places; a setting with an empty key changes nothing.
        if (!String.IsNullOrEmpty(p.CustomSetting1Key))
            dump = dump.Replace("P.cs1_" + p.CustomSetting1Key, p.CustomSetting1.ToString("F3"));
        if (!String.IsNullOrEmpty(p.CustomSetting2Key))
            dump = dump.Replace("P.cs1_" + p.CustomSetting2Key, p.CustomSetting2.ToString("F3"));
        if (!String.IsNullOrEmpty(p.CustomSetting3Key))
            dump = dump.Replace("P.cs1_" + p.CustomSetting3Key, p.CustomSetting3.ToString("F3"));
        if (!String.IsNullOrEmpty(p.CustomSetting4Key))
            dump = dump.Replace("P.cs1_" + p.CustomSetting4Key, p.CustomSetting4.ToString("F3"));
        if (!String.IsNullOrEmpty(p.CustomSetting5Key))
            dump = dump.Replace("P.cs1_" + p.CustomSetting5Key, p.CustomSetting5.ToString("F3"));

        return dump;
    }

    /// <summary>
    /// Returns 0 whenever no integer follows a marker. The line is rendered with fastTime and
    /// exposureTimeOfLayer both 0, so formulas using them see 0.
    /// </summary>
    public int ParseIntegerResult(int layer, int totalLayers, PrintProfile p, Machine m)
    {
        // Check if start of line is a comment.
        if (GetSourceText().StartsWith(";"))
        {
            // A comment line is skipped unless it holds one of the two markers.
            if (!GetSourceText().Contains(StringPool.GetString(313557481)) & !GetSourceText().Contains(StringPool.GetString(313557466)))
            {
                return 0;
            }
        }

        string t_1 = RenderTemplate(layer, totalLayers, p, m, 0, 0);
        string gl = String.Copy(t_1).Trim();
        // For f( lines without a marker, only the first non-empty ';'-separated piece of the
        // rendered text is checked.
        if (GetSourceText().Contains("f("))
        {
            if (!GetSourceText().Contains(StringPool.GetString(313557481)) & !GetSourceText().Contains(StringPool.GetString(313557466)))
            {
                gl = t_1.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
            }
        }
        if (gl.Contains(StringPool.GetString(313557481)))
        {
            // The marker must open the line; every occurrence is then removed, and the rest must
            // parse as an int. Example: the marker followed by ' 25' gives 25, while text before
            // the marker gives 0.
            if (gl[0..6].Equals(StringPool.GetString(313557481)))
            {
                int km = 0;
                if (int.TryParse(gl.Replace(StringPool.GetString(313557481), string.Empty), out km))
                {
                    return km;
                }
                else
                {
                    return 0; // Not a valid entry
                }
            }
            else
            {
                return 0;
            }
        }
        else if (gl.Contains(StringPool.GetString(313557466)))
        {
            // Same check for the second marker, comparing the first eight characters.
            if (gl[0..8].Equals(StringPool.GetString(313557466)))
            {
                int km = 0;
                if (int.TryParse(gl.Replace(StringPool.GetString(313557466), string.Empty), out km))
                {
                    return km;
                }
                else
                {
                    return 0; // Not a valid entry
                }
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }
}
