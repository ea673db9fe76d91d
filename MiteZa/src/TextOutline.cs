/*
 * Turns a string into a triangle mesh of extruded letter outlines. RenderText draws the text into
 * a bitmap, traces the white pixels into polylines, centres them horizontally and keeps simplified
 * copies. ApplyOffsets then extrudes the simplified copies into top, bottom and side triangles, so
 * it relies on RenderText having filled those paths first. Translate, Scale and Rotate apply the
 * same change to raw paths, simplified paths and triangles, so the three stay aligned.
 * DistributeClones places rotated copies of template outlines at even spacing along a polyline.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TextOutline {
    private string fontFamily;
    private string text;
    private float thickness;
    /// <summary>
    /// Raw traced outlines, one list per contour; they feed the bounds and the simplified copies.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> paths;
    private System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> simplifiedPaths;
    /// <summary>
    /// Triangles built by ApplyOffsets from the simplified paths.
    /// </summary>
    private System.Collections.Generic.List<Triangle2> elements;
    private Vector2 min;
    private Vector2 max;
    /// <summary>
    /// Width and height are written only by UpdateBounds and stay 0 until it runs.
    /// </summary>
    private float width;
    private float height;
    /// <summary>
    /// The lists start empty because RenderText and ApplyOffsets append to them rather than replace
    /// them.
    /// </summary>
    public TextOutline(string text, string fontFamily, float thickness) {
        SetText(text);
        SetFontFamily(fontFamily);
        SetPaths(new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>());
        SetSimplifiedPaths(new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>());
        SetThickness(thickness);
        SetElements(new System.Collections.Generic.List<Triangle2>());
    }
    private string GetFontFamily() {
        TextOutline self = this;
        return self.fontFamily;
    }
    private void SetFontFamily(string value) {
        fontFamily = value;
    }
    private string GetText() {
        TextOutline self = this;
        return self.text;
    }
    private void SetText(string value) {
        text = value;
    }
    private float GetThickness() {
        TextOutline self = this;
        return self.thickness;
    }
    private void SetThickness(float value) {
        thickness = value;
    }
    private System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> GetPaths() {
        TextOutline self = this;
        return self.paths;
    }
    private void SetPaths(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> value) {
        paths = value;
    }
    private System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> GetSimplifiedPaths() {
        TextOutline self = this;
        return self.simplifiedPaths;
    }
    private void SetSimplifiedPaths(System.Collections.Generic.List<System.Collections.Generic.List<Vector2>> value) {
        simplifiedPaths = value;
    }
    public System.Collections.Generic.List<Triangle2> GetElements() {
        TextOutline self = this;
        return self.elements;
    }
    public void SetElements(System.Collections.Generic.List<Triangle2> value) {
        elements = value;
    }
    public Vector2 GetMin() {
        TextOutline self = this;
        return self.min;
    }
    public void SetMin(Vector2 value) {
        min = value;
    }
    public Vector2 GetMax() {
        TextOutline self = this;
        return self.max;
    }
    public void SetMax(Vector2 value) {
        max = value;
    }
    public Vector2 GetSize() {
        return GetMax() - GetMin();
    }
    public Vector2 GetCenter() {
        return (GetMax() + GetMin()) / 2f;
    }
    private float GetWidth() {
        TextOutline self = this;
        return self.width;
    }
    private void SetWidth(float value) {
        width = value;
    }
    private float GetHeight() {
        TextOutline self = this;
        return self.height;
    }
    private void SetHeight(float value) {
        height = value;
    }
    /// <summary>
    /// A freshly built outline has width and height 0, so only the path count makes it fail here.
    /// If UpdateBounds finds no points, width becomes float.MinValue - float.MaxValue, which
    /// overflows to negative infinity and fails the width check.
    /// </summary>
    public bool IsValid() {
        if (GetPaths() == null || GetPaths().Count == 0) {
            return false;
        }
        if (GetWidth() < 0f || float.IsInfinity(GetWidth())) {
            return false;
        }
        if (GetHeight() < 0f || float.IsInfinity(GetHeight())) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// MemberwiseClone shares the list references, so the paths and triangles are replaced with
    /// copies; otherwise transforming the clone would also change this outline.
    /// </summary>
    public TextOutline Clone() {
        TextOutline a = (TextOutline)MemberwiseClone();
        a.SetPaths(PolylineTools.CopyNestedPaths(GetPaths()));
        a.SetSimplifiedPaths(PolylineTools.CopyNestedPaths(GetSimplifiedPaths()));
        a.SetElements(new System.Collections.Generic.List<Triangle2>());
        foreach (Triangle2 i in GetElements()) {
            a.GetElements().Add(i.Clone());
        }
        return a;
    }
    /// <summary>
    /// Calling this again appends a second set of paths and simplified paths to the existing ones.
    /// </summary>
    public void RenderText() {
        const float resolution = 2f;
        int w = 300;
        int h = 300;
        using var bmp = new SkiaSharp.SKBitmap(w, h);
        using (var cv = new SkiaSharp.SKCanvas(bmp)) {
            cv.Clear(SkiaSharp.SKColors.Black);
            // The font size is 2 * 300 / 3 = 200 in integer arithmetic, and the baseline sits at
            // (80, 220).
            using (var font = new SkiaSharp.SKFont(SkiaSharp.SKTypeface.FromFamilyName(GetFontFamily(), SkiaSharp.SKFontStyle.Bold), 2 * h / 3))
            using (var p = new SkiaSharp.SKPaint(font)) {
                p.Color = SkiaSharp.SKColors.White;
                p.IsAntialias = false;
                cv.DrawText(GetText(), new SkiaSharp.SKPoint(80, 220), p);
            }
        }

        byte[] pixels = SkiaHelpers.GetPixelBytes(bmp, true);
        for (int i = 0; i < pixels.Length; i++) {
            // Every byte is forced to 0 or 255, so the tracer sees only two values.
            if (pixels[i] >= 128) pixels[i] = 255; else pixels[i] = 0;
        }

        var bp = new SliceBuffer(w, h, pixels);
        bp.BuildNodes((int)resolution);
        // Each node adds its own record list, and each of its items adds another list; all become
        // separate paths.
        foreach (var pr in bp.GetNodes()) {
            GetPaths().Add(pr.GetRecords());
            foreach (var po in pr.GetItems()) GetPaths().Add(po.GetRecords());
        }

        // Bounds are computed here only so the horizontal centre can be found.
        UpdateBounds();

        float centerX = (GetMax().VectorX + GetMin().VectorX) / 2f;
        // The vertical shift does not depend on the glyphs; with h = 300 it is -75.
        float centerY = -(float)h / 4;

        var crd1 = new List<List<Vector2>>();
        foreach (var list in GetPaths()) {
            // Adding (-centerX, -75) puts the horizontal centre of the text at x = 0.
            crd1.Add(GeometryHelpers.TranslatePolygon(list, new Vector2(-centerX, centerY)));
        }
        SetPaths(crd1);
        UpdateBounds();

        foreach (var list in GetPaths()) {
            // The tolerance is w / 200 = 1.5 for the 300-pixel bitmap.
            var finalList = PolylineTools.SimplifyPolyline(list, w / 200f);
            GetSimplifiedPaths().Add(finalList);
        }
    }
    private void UpdateBounds() {
        // Seeding min with MaxValue and max with MinValue lets the first point replace both.
        SetMin(new Vector2(float.MaxValue));
        SetMax(new Vector2(float.MinValue));
        foreach (var list in GetPaths()) {
            foreach (var item in list) {
                SetMin(Vector2.ComponentMin(GetMin(), item));
                SetMax(Vector2.ComponentMax(GetMax(), item));
            }
        }
        SetWidth(GetMax().VectorX - GetMin().VectorX);
        SetHeight(GetMax().VectorY - GetMin().VectorY);
    }
    /// <summary>
    /// New lists are built instead of editing the old ones in place. Triangles move with z = 0. Min
    /// and max keep their old values until the next UpdateBounds call.
    /// </summary>
    public void Translate(Vector2 offset) {
        var nl = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (var ol in GetPaths()) nl.Add(GeometryHelpers.TranslatePolygon(ol, offset));
        SetPaths(nl);
        nl = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (var ol in GetSimplifiedPaths()) nl.Add(GeometryHelpers.TranslatePolygon(ol, offset));
        SetSimplifiedPaths(nl);
        if (GetElements() != null)
            foreach (var jl in GetElements()) {
                jl.Translate(new Vector32(offset.VectorX, offset.VectorY, 0f));
            }
    }
    /// <summary>
    /// The z factor reaches only the triangles, because the paths are two-dimensional.
    /// </summary>
    public void Scale(float x, float y, float z) {
        var nl = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (var ol in GetPaths()) {
            var li = new System.Collections.Generic.List<Vector2>();
            foreach (var ov in ol) li.Add(new Vector2(ov.VectorX * x, ov.VectorY * y));
            nl.Add(li);
        }
        SetPaths(nl);
        nl = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (var ol in GetSimplifiedPaths()) {
            var li = new System.Collections.Generic.List<Vector2>();
            foreach (var ov in ol) li.Add(new Vector2(ov.VectorX * x, ov.VectorY * y));
            nl.Add(li);
        }
        SetSimplifiedPaths(nl);
        if (GetElements() != null)
            foreach (var jp in GetElements()) jp.Scale(x, y, z);
        UpdateBounds();
    }
    /// <summary>
    /// DistributeClones passes the angle in degrees, taken from Atan2.
    /// </summary>
    public void Rotate(float angle) {
        var pi = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (var gk in GetPaths())
            pi.Add(gk.Select(po => CoreExtensions.Rotate(po, angle)).ToList());
        SetPaths(pi);
        pi = new System.Collections.Generic.List<System.Collections.Generic.List<Vector2>>();
        foreach (var gk in GetSimplifiedPaths())
            pi.Add(gk.Select(po => CoreExtensions.Rotate(po, angle)).ToList());
        SetSimplifiedPaths(pi);
        foreach (var jl in GetElements()) jl.Rotate(angle);
        UpdateBounds();
    }
    public void ScanPaths(float value) {
        foreach (var di in GetPaths()) { }
        foreach (var di in GetSimplifiedPaths()) { }
    }
    /// <summary>
    /// The bottom faces sit at z = bottom and the top faces at bottom + thickness; for example,
    /// bottom 1 and thickness 2 give z = 1 and z = 3. The two face calls differ only in height and
    /// the boolean flag.
    /// </summary>
    public void ApplyOffsets(float bottom) {
        var v1 = bottom;
        var v2 = GetThickness() + v1;
        GetElements().AddRange(FaceBuilder.BuildLayerFaces(GetSimplifiedPaths(), v1, true, 5000f, null));
        GetElements().AddRange(FaceBuilder.BuildLayerFaces(GetSimplifiedPaths(), v2, false, 5000f, null));
        // Each simplified contour is lifted to both heights, and BuildStrip joins the two rings
        // into the side wall.
        foreach (var li in GetSimplifiedPaths()) {
            var t1s = li.Select(q => new Vector32(q.VectorX, q.VectorY, v1)).ToList();
            var t2s = li.Select(q => new Vector32(q.VectorX, q.VectorY, v2)).ToList();
            GetElements().AddRange(StripBuilder.BuildStrip(t1s, t2s, false));
        }
    }
    public static System.Collections.Generic.List<TextOutline> DistributeClones(System.Collections.Generic.List<Vector2> path, System.Collections.Generic.List<TextOutline> templates) {
        // The spacing is 1.5 times the mean template width; widths of 10 and 20 give 22.5. Average
        // throws on an empty template list, and a path with fewer than two points returns an empty
        // result.
        var avg = templates.Average(q => q.GetWidth()) * 1.5f;
        var points = new List<Vector2>();
        var cloneIndex = 0;
        var result = new List<TextOutline>();
        const int iterations = 3;
        float offset = 0f;
        // offset is the distance along the current segment where the last clone was placed. It
        // carries over between segments, so the spacing continues through corners.
        for (int i = 1; i < path.Count; i++) {
            var last = path[i] - path[i - 1];
            var lastd = last.Normalized();
            var lastl = last.Length();
            var cat = (float)Math.Atan2(last.VectorY, last.VectorX) * MathUtil.RadToDeg;
            // This runs only on the first segment and places a clone at the path's start point.
            if (points.Count == 0) {
                var l = path[i - 1];
                points.Add(l);
                // cloneIndex runs through 0 to 3 * Count - 1, but only indices below Count make a
                // clone. With 2 templates, indices 0 and 1 place clones, 2 to 5 leave gaps, and
                // then the index resets.
                if (cloneIndex < templates.Count) {
                    var cc = templates[cloneIndex].Clone();
                    cc.Rotate(cat);
                    cc.Translate(l);
                    result.Add(cc);
                }
                cloneIndex++;
                if (cloneIndex == templates.Count * iterations) cloneIndex = 0;
            }
            // The strict comparison means no clone is placed exactly at a segment's end. With
            // spacing 22.5 on a segment of length 50, clones land at 22.5 and 45.
            while (offset + avg < lastl) {
                offset += avg;
                var l = path[i - 1] + offset * lastd;
                points.Add(l);
                if (cloneIndex < templates.Count) {
                    var cc = templates[cloneIndex].Clone();
                    cc.Rotate(cat);
                    cc.Translate(l);
                    result.Add(cc);
                }
                cloneIndex++;
                if (cloneIndex == templates.Count * iterations) cloneIndex = 0;
            }
            // In that example offset becomes 45 - 50 = -5, so on the next segment the first clone
            // lands 17.5 along it. That is still 22.5 along the path from the previous clone.
            offset -= lastl;
        }

        return result;
    }
}
