/*
 * Builds a pink preview mesh: a 50 by 16 by 2 block whose x = 50 side is lowered by one layer
 * thickness, sixteen numeric labels made of text outlines, and a row of swept trapezoid ridges
 * beneath it. BuildSceneGeometry makes the block triangles itself, then uses GenerateGridPaths to
 * get zigzag column paths and StitchRings to sweep a profile ring along each one. OnChanged runs a
 * SectionBuilder over the session's first model and records composite results into the active
 * document. Two plain setting bags and a hidden copy command that clears the paste counter sit
 * alongside.
 */
using MiteZa;
using MiteZa.fservices;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class LayerPreviewPage : DocumentBase
{
    /// <summary>
    /// Name, tag, description and both tool texts all come from one pool entry; the page starts
    /// frozen and selected.
    /// </summary>
    public LayerPreviewPage() : base(StringPool.GetString(313643585))
    {
        SetTag(StringPool.GetString(313643585));
        SetDescription(StringPool.GetString(313643585));
        SetFrozen(true);
        Selected = true;
    }

    public override string GetToolName() => StringPool.GetString(313643585);

    public override string GetToolDescription() => StringPool.GetString(313643585);

    /// <inheritdoc/>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Only the first loaded model is used; with no models loaded, the list passed below holds
        // null.
        StlModel stl = PrintSession.Models.FirstOrDefault();
        // The first callback discards its arguments. The second records a result only when it is a
        // CompositeNode with children, so leaf results are dropped. The builder is set inactive
        // right after it is built.
        new SectionBuilder(
            (name, index, count, text) => { },
            (result, obj, tp) =>
            {
                if (obj is CompositeNode node && node.HasChildren())
                {
                    PrintSession.ActiveDocument.RecordAction(node, false);
                }
            },
            new List<StlModel>() { stl }, 0.3f, 50000000, null
            ).SetActive(false);
    }

    public ConnectedMesh BuildSceneGeometry()
    {
        float cutterWidth = 50;
        float cutterHeight = 2;
        float ASpeed = 16;
        // The layer thickness is divided by 1000, so 100 gives 0.1. That amount lowers the two z =
        // cutterHeight corners at x = cutterWidth.
        float by = PrintSession.GetCurrentPrintProfile().LayerThickness / 1000f;

        var RayTubeTopL = new Vector32(0, 0, 0);
        var RayTubeTopR = new Vector32(cutterWidth, 0, 0);
        var RayTubeTopUR = new Vector32(cutterWidth, ASpeed, 0);
        var RayTubeTopUL = new Vector32(0, ASpeed, 0);

        // The corners at x = 0 stay at cutterHeight and the two at x = cutterWidth sit `by` lower,
        // so this face slopes across X.
        var RayTubeBotR = new Vector32(0, 0, cutterHeight);
        var RayTubeBotUR = new Vector32(cutterWidth, 0, cutterHeight - by);
        var RayTubeBotUL = new Vector32(cutterWidth, ASpeed, cutterHeight - by);
        var RayTubeBotL = new Vector32(0, ASpeed, cutterHeight);

        // Edge-midpoint and centre vertices on the lowered level let the faces be split into the
        // triangle fan below.
        var vgapTop = new Vector32(cutterWidth, ASpeed / 2, cutterHeight - by);
        var hgapTop = new Vector32(cutterWidth / 2, ASpeed, cutterHeight - by);
        var gapTop = new Vector32(cutterWidth / 2, ASpeed / 2, cutterHeight - by);
        var RayTuberef = new Vector32(cutterWidth / 2, ASpeed / 2, cutterHeight - by / 2);

        var focus = new Vector32(cutterWidth / 2, ASpeed / 2, cutterHeight);
        var RayTubeTip = new Vector32(cutterWidth / 2, ASpeed, cutterHeight);
        var RayTubeCenter = new Vector32(0, ASpeed / 2, cutterHeight);
        var triangles = new List<Triangle2>
        {
            new Triangle2(RayTubeTopL, RayTubeTopUL, RayTubeTopR),
            new Triangle2(RayTubeTopR, RayTubeTopUL, RayTubeTopUR),
            new Triangle2(RayTubeTopL, RayTubeTopR, RayTubeBotR),
            new Triangle2(RayTubeTopR, RayTubeBotUR, RayTubeBotR),
            new Triangle2(vgapTop, RayTubeBotUR, RayTubeTopR),
            new Triangle2(RayTubeBotUL, vgapTop, RayTubeTopUR),
            new Triangle2(RayTubeTopR, RayTubeTopUR, vgapTop),
            new Triangle2(RayTubeTopUR, RayTubeTopUL, RayTubeBotUL),
            new Triangle2(RayTubeBotUL, RayTubeTopUL, hgapTop),
            new Triangle2(hgapTop, RayTubeTopUL, RayTubeBotL),
            new Triangle2(hgapTop, RayTubeBotL, RayTubeTip),
            new Triangle2(RayTubeTopUL, RayTubeTopL, RayTubeCenter),
            new Triangle2(RayTubeTopL, RayTubeBotR, RayTubeCenter),
            new Triangle2(RayTubeTopUL, RayTubeCenter, RayTubeBotL),
            new Triangle2(RayTubeCenter, RayTubeBotR, RayTubeBotUR),
            new Triangle2(RayTubeBotUR, vgapTop, RayTubeCenter),
            new Triangle2(hgapTop, gapTop, vgapTop),
            new Triangle2(hgapTop, vgapTop, RayTubeBotUL),
            new Triangle2(RayTubeBotL, RayTubeCenter, focus),
            new Triangle2(RayTubeBotL, focus, RayTubeTip),
            new Triangle2(RayTubeTip, focus, gapTop),
            new Triangle2(RayTubeTip, gapTop, hgapTop),
            new Triangle2(RayTuberef, vgapTop, gapTop),
            new Triangle2(focus, RayTubeCenter, RayTuberef)
        };

        float Scale = 0.01f;
        float TextHeight = 0.25f;
        // This makes sixteen labels, m = 255, 239, … down to 15. Each digit of m becomes its own
        // outline.
        for (int o = 0; o < 16; o++)
        {
            int m = 255 - (o * 16);
            string es = m.ToString();
            List<TextOutline> texts = new();
            foreach (char color in es)
            {
                TextOutline okchar = new TextOutline(color.ToString(), StringPool.GetString(313757701), TextHeight);
                okchar.RenderText();
                okchar.Scale(Scale, Scale, Scale);
                okchar.ApplyOffsets(cutterHeight - TextHeight / 5);
                texts.Add(okchar);
            }
            // Despite its name, textWidth is the mean Y size of the label's glyphs.
            float textWidth = texts.Average(ft => ft.GetSize().VectorY);
            {
                // Label columns are cutterWidth/16 = 3.125 apart and centred in their slot, so o =
                // 0 gives 1.5625 and o = 1 gives 4.6875. The digits are spread along a vertical
                // line from y = 12 to y = 16.
                float LocateX = (o * cutterWidth / 16) + cutterWidth / 32;
                float yDeltaOffset = 3 * ASpeed / 4;
                float bot = ASpeed;

                List<Vector2> lineFine = new() { new Vector2(LocateX + textWidth / 2, yDeltaOffset), new Vector2(LocateX + textWidth / 2, bot) };
                foreach (TextOutline fine in TextOutline.DistributeClones(lineFine, texts))
                {
                    triangles.AddRange(fine.GetElements());
                }
            }
        }

        float hri = 0.8f;
        // Everything built so far is lifted by hri so the ridges, which are hri tall, fit
        // underneath.
        triangles.ForEach(x => x.Translate(new Vector32(0, 0, hri)));
        // The grid spans (0,0) to (50,16). Columns start at x = 0 and step 0.8 while below 50.
        // Each column has points at y = 0.75, 2.75 … 14.75, eight in all, with x alternating x −
        // 0.75 and x + 0.75.
        var cuff = GenerateGridPaths(RayTubeTopL.Xy(), RayTubeTopUR.Xy(), 2, 1.5f, 0.8f);
        // This is a closed four-point trapezoid profile in the XZ plane, 0.8 wide at the top and
        // hri tall.
        List<Vector32> toolbtm = new()
        {
            new Vector32(0.3f, 0, 0),
            new Vector32(0.5f, 0, 0),
            new Vector32(0.8f , 0,hri ),
            new Vector32(0 , 0,hri)
        };
        // StitchRings uses only the steps between path points, so the profile's own position sets
        // each ridge's X. Shifting it 0.8 after each column matches the column spacing. Entries
        // are replaced rather than edited, so triangles already built keep their earlier
        // positions.
        foreach (var f in cuff)
        {
            var tri = StitchRings(f, toolbtm, true);
            triangles.AddRange(tri);
            for (int i = 0; i < toolbtm.Count; i++)
            {
                toolbtm[i] = new Vector32(toolbtm[i].VectorX + 0.8f, toolbtm[i].VectorY, toolbtm[i].Z);
            }
        }
        return new ConnectedMesh(SKColors.Pink, triangles);
    }

    /// <summary>
    /// Sweeps ring m along path n. Each step copies the previous ring, moved by that path segment,
    /// and joins the two rings with two triangles per edge. When connected is true, fan caps close
    /// both ends. A 4-point ring on an 8-point path gives 2 + 7·8 + 2 = 60 triangles. A path
    /// shorter than two points gives only the caps.
    /// </summary>
    public List<Triangle2> StitchRings(List<Vector32> n, List<Vector32> m, bool connected)
    {
        List<Triangle2> result = new();
        // firstver starts as the caller's list itself. It is only reassigned, never written to, so
        // m is left unchanged.
        List<Vector32> firstver = m;
        List<Vector32> wset = new(firstver.Count);

        if (connected)
        {
            for (int i = 0; i < m.Count - 2; i++)
            {
                int i1 = i + 1;
                int i2 = i + 2;
                result.Add(new Triangle2(m[0], m[i1], m[i2]));
            }
        }
        for (int i = 1; i < n.Count; i++)
        {
            Vector32 dirInVec = n[i] - n[i - 1];
            wset = new List<Vector32>(firstver.Count);
            for (int ix = 0; ix < firstver.Count; ix++)
            {
                wset.Add(firstver[ix] + dirInVec);
            }
            for (int i11 = 0; i11 < firstver.Count; i11++)
            {
                // The modulo pairs the last ring vertex with the first, closing the tube.
                int ix = (i11 + 1) % firstver.Count;
                Triangle2 t11 = new Triangle2(firstver[i11], wset[i11], wset[ix]);
                Triangle2 t22 = new Triangle2(firstver[ix], firstver[i11], wset[ix]);
                result.Add(t11);
                result.Add(t22);
            }
            firstver = wset;
        }
        if (connected)
        {
            // The indices i2 and i1 are swapped compared with the start cap, so the end cap winds
            // the opposite way.
            for (int i = 0; i < firstver.Count - 2; i++)
            {
                int i1 = i + 1;
                int i2 = i + 2;
                result.Add(new Triangle2(firstver[0], firstver[i2], firstver[i1]));
            }
        }
        return result;
    }

    /// <summary>
    /// Returns one zigzag path per column. Columns run from a.X in steps of xZwischen. Rows start
    /// at ymin/2 and step by yMax, and x alternates by ±ymin/2. a.Y is unused. The result is empty
    /// when a.X ≥ d.X.
    /// </summary>
    public List<List<Vector32>> GenerateGridPaths(Vector2 a, Vector2 d, float yMax, float ymin, float xZwischen)
    {
        List<List<Vector32>> result = new();
        int i = 0;
        for (float x = a.VectorX; x < d.VectorX; x += xZwischen)
        {
            // The counter is reset for each column, so every column starts on its negative-offset
            // side.
            i = 0;
            float dy = ymin / 2;
            List<Vector32> ylinie = new();
            for (float y = ymin / 2; y < d.VectorY; y += yMax)
            {
                float derX = x + ((i % 2 == 0) ? -dy : dy);
                ylinie.Add(new Vector32(derX, y, 0));
                i++;
            }
            result.Add(ylinie);
        }
        return result;
    }
}

internal sealed class DoubleSetting
{
    public string type { get; set; }
    public double currentvalue { get; set; }
    public double defaultvalue { get; set; }
    public double maxvalue { get; set; }
    public double minvalue { get; set; }
    public double maxalarmvalue { get; set; }
    public double minalarmvalue { get; set; }
    public double stepvalue { get; set; }
    public int @decimal { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public string unit { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}

/// <summary>
/// Matches DoubleSetting with integer values and no decimal count.
/// </summary>
internal sealed class IntSetting
{
    public string type { get; set; }
    public int currentvalue { get; set; }
    public int defaultvalue { get; set; }
    public int maxvalue { get; set; }
    public int minvalue { get; set; }
    public int maxalarmvalue { get; set; }
    public int minalarmvalue { get; set; }
    public int stepvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public string unit { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
}

[MenuItem("Copy", CommandCategory.Edit, "Will copy any selected items to the clipboard.", 0)]
internal sealed class CopyCommand : DocumentBase
{
    public CopyCommand() : base(StringPool.GetString(313774305))
    {
        SetTag(StringPool.GetString(313737956));
        SetDescription(StringPool.GetString(313737956));
        SetItemType(typeof(RectIcon));
        // The key binding combines the F1, A and Control flags into one value.
        SetKey(KeyService.FKey.F1 | KeyService.FKey.A | KeyService.FKey.Control);
        SetHidden(true);
        SetDraggable(false);
        SetCategory(ResourceStrings.GetText316());
    }

    public override string GetToolName() => ResourceStrings.GetText316();

    public override string GetToolDescription() => ResourceStrings.GetText316();

    /// <summary>
    /// Every change here resets the static PasteCommand.PasteCount to zero.
    /// </summary>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        PasteCommand.PasteCount = 0;
    }
}
