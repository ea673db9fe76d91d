/*
 * Draws 3D meshes, lines, slice outlines and sprites into a CPU-side BGRA byte buffer, which has a
 * matching float depth buffer, and exports the result as a PNG, a text report or raw bytes.
 * SetCamera must run before drawing because it builds the view and projection matrices.
 * SetTransform and ResetTransform bracket each mesh so that Project maps model-space points to
 * pixel coordinates plus a depth value. Triangles are culled, flat-shaded and filled by
 * barycentric tests, and lines are stepped integer-wise; both write through SetPixel under one of
 * four static locks chosen by image quadrant. With ThreadSafeWrites set, Rasterize also records
 * screen-space triangles for ExportReport.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Path = System.IO.Path;
using Rectangle = System.Drawing.Rectangle;
using SkiaSharp;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;
using MiteZa.objects;
using MiteZa.fobject;

/// <summary>
/// Both buffers are sized once in the constructor and indexed row-major, with y * width + x for
/// depth and four times that for pixels.
/// </summary>
internal sealed class SoftwareRenderer : IDisposable {
    int imageHeight;
    int imageWidth;
    /// <summary>
    /// The integer halves select the lock quadrant, and the float halves map normalized device
    /// coordinates to pixels in Project.
    /// </summary>
    int halfHeight;
    int halfWidth;
    float halfWidthF;
    float halfHeightF;
    /// <summary>
    /// A smaller value is nearer. ResetDepth fills it with float.MaxValue, and sprites write
    /// float.MinValue so that nothing overdraws them.
    /// </summary>
    float[] depthBuffer;
    /// <summary>
    /// Each pixel takes four bytes in blue, green, red, alpha order, matching what FillColor and
    /// SetPixel write.
    /// </summary>
    byte[] pixels;
    bool useParallel;
    /// <summary>
    /// Rasterize fills this only while ThreadSafeWrites is true, and it holds projected screen
    /// coordinates rather than model coordinates.
    /// </summary>
    public List<ShadedTriangle> ShadedTriangles = new List<ShadedTriangle>();
    Vector32 cameraPosition;
    Vector32 cameraTarget;
    /// <summary>
    /// SetCamera replaces this only for the Top and Bottom modes, so that value persists into later
    /// SetCamera calls with other modes.
    /// </summary>
    Vector32 cameraUp = Vector32.Up;
    Matrix42 projection;
    Matrix42 view;
    Matrix42 worldViewProjection;
    Vector32 lightColor;
    Vector32 eyePosition;
    Vector32 lightDirection;
    /// <summary>
    /// This is lightDirection carried through the current model transform. ShadeFlat uses it so
    /// that model-space normals and the light share one space.
    /// </summary>
    Vector32 currentLightDirection;
    SKColor lineColor;
    bool useLineColor;
    public bool ThreadSafeWrites = false;
    public SoftwareRenderer(int width, int height, bool parallel = true) {
        imageHeight = height;
        imageWidth = width;
        halfHeightF = imageHeight / 2.0f;
        halfWidthF = imageWidth / 2.0f;
        halfHeight = imageHeight / 2;
        halfWidth = imageWidth / 2;
        useParallel = parallel;
        // Every pixel starts at float.MaxValue, so the first fragment written anywhere passes the
        // depth test.
        depthBuffer = new float[imageWidth * imageHeight]; ResetDepth();
        pixels = new byte[imageWidth * imageHeight * 4];
    }
    /// <summary>
    /// There is one lock per image quadrant. Bit 0 is set for the lower half and bit 1 for the
    /// right half: on 800x600, pixel (500,100) gives 0|2 = 2. The array is static, so all instances
    /// share it.
    /// </summary>
    static object[] locks = new object[] { new object(), new object(), new object(), new object() };
    /// <summary>
    /// Writes into target when it is given, otherwise into the renderer's own buffer. A transparent
    /// fill zeroes only alpha and keeps the colour bytes, which CenterContent later compares
    /// against.
    /// </summary>
    public void FillColor(SKColor color, bool transparent, byte[] target) {
        byte[] buffer = pixels;
        if (target != null) {
            buffer = target;
        }

        for (int i = 0; i < buffer.Length / 4; i++) {
            buffer[i * 4] = color.Blue;
            buffer[i * 4 + 1] = color.Green;
            buffer[i * 4 + 2] = color.Red;
            buffer[i * 4 + 3] = (transparent) ? (byte)0 : color.Alpha;
        }
    }
    public void ResetDepth() {
        for (int i = 0; i < depthBuffer.Length; i++) {
            depthBuffer[i] = float.MaxValue;
        }
    }
    /// <summary>
    /// size matters only for orthographic modes, where it sets the view width, and the height
    /// follows the image aspect: size 200 on 800x600 gives 150. Perspective uses a fixed field of
    /// view with near and far planes at 1 and 10000.
    /// </summary>
    public void SetCamera(Vector32 position, Vector32 target, ViewMode2 mode, float size) {
        cameraPosition = position;
        cameraTarget = target;
        if (mode == ViewMode2.Perspective) {
            float aspect = imageWidth / (float)imageHeight;
            projection = Matrix42.CreatePerspectiveFieldOfView(0.62831855f, aspect, 1, 10000);
            view = Matrix42.CreateLookAt(cameraPosition, cameraTarget, cameraUp);
        } else {
            var viewWidth = size;
            var viewHeight = viewWidth * imageHeight / imageWidth;
            if (mode == ViewMode2.Top) {
                cameraUp = Vector32.Front;
            }
            if (mode == ViewMode2.Bottom) {
                cameraUp = -Vector32.Front;
            }
            // The very wide depth range keeps geometry on either side of the camera position from
            // being clipped in orthographic views.
            projection = Matrix42.CreateOrthographic(viewWidth, viewHeight, -1e6f, 1e6f);
            view = Matrix42.CreateLookAt(cameraPosition, cameraTarget, cameraUp);
        }

        // Matrices compose left to right as row vectors, so the world transform applies first,
        // then view, then projection.
        worldViewProjection = view * projection;
        lightColor = new Vector32(0.8f, 0.8f, 0.8f);
        eyePosition = cameraPosition;
        // The light acts as a headlight: it points from the target back toward the eye, so faces
        // turned to the camera get full intensity.
        lightDirection = (eyePosition - cameraTarget).Normalized();
        currentLightDirection = lightDirection;
    }
    /// <summary>
    /// Starts just beyond corner 4, on the line from the box centre through it, then steps back one
    /// unit per pass. It stops once all eight corners project inside the image, leaving the camera
    /// at the last position tested.
    /// </summary>
    public void FitViewToBounds(BoundingBox3 bounds) {
        Vector32[] corners = bounds.Corners();
        Vector32 projected, position;
        var offset = corners[4] - bounds.Center();
        offset.Normalize();
        position = corners[4] + offset;
        // offset is already unit length, so each pass moves the eye one world unit.
        var step = offset.Normalized();
        var fits = false;
        while (!fits) {
            fits = true;
            SetCamera(position, bounds.Center(), ViewMode2.Perspective, 1);
            int i;
            for (i = 0; i < corners.Length; i++) {
                projected = Vector32.Zero;
                Project(ref corners[i], out projected);
                if (projected.X < 0 || (projected.X > imageWidth) || projected.Y < 0 || projected.Y > imageHeight) {
                    fits = false;
                    break;
                }
            }
            // This runs after the passing test too, but the camera keeps the position that
            // SetCamera received on that pass.
            position += step;
        }
    }
    public void SetLineColor(SKColor color) {
        useLineColor = true;
        lineColor = color;
    }
    public void SetTransform(Matrix42 matrix) {
        // The model matrix comes first, so mesh-local vertices go through it before view and
        // projection. The light is turned by the same matrix to stay comparable with the mesh's
        // stored normals.
        worldViewProjection = matrix * view * projection;
        currentLightDirection = Vector32.Transform(lightDirection, matrix).Normalized();
    }
    /// <summary>
    /// Restores the plain camera state, so the next draw is not affected by the previous mesh's
    /// matrix.
    /// </summary>
    public void ResetTransform() {
        worldViewProjection = view * projection;
        currentLightDirection = lightDirection;
    }


    /// <summary>
    /// Multiplies the point as a row vector with an implied w of 1, divides by the resulting w,
    /// then maps x from -1..1 to 0..width and flips y so that +1 lands on row 0. For example, NDC
    /// (0, 1) on 800x600 becomes (400, 0). Z stays in NDC and serves as depth.
    /// </summary>
    void Project(ref Vector32 point, out Vector32 result) {
        result.X = point.X * worldViewProjection.Row0.X + point.Y * worldViewProjection.Row1.X + point.Z * worldViewProjection.Row2.X + worldViewProjection.Row3.X;
        result.Y = point.X * worldViewProjection.Row0.Y + point.Y * worldViewProjection.Row1.Y + point.Z * worldViewProjection.Row2.Y + worldViewProjection.Row3.Y;
        result.Z = point.X * worldViewProjection.Row0.Z + point.Y * worldViewProjection.Row1.Z + point.Z * worldViewProjection.Row2.Z + worldViewProjection.Row3.Z;
        var w = point.X * worldViewProjection.Row0.W + point.Y * worldViewProjection.Row1.W + point.Z * worldViewProjection.Row2.W + worldViewProjection.Row3.W;
        result.X /= w;
        result.Y /= w;
        result.Z /= w;
        result.X = result.X * halfWidthF + halfWidthF;
        result.Y = halfHeightF - result.Y * halfHeightF;
    }
    /// <summary>
    /// Uses Bresenham-style integer stepping between the projected endpoints, taking one pixel per
    /// step along the longer axis.
    /// </summary>
    public void DrawLine(ref Vector32 from, ref Vector32 to, ref Vector32 color) {
        int x, y; Vector32 start;
        Project(ref from, out start);
        int dx, dy, longest, numerator;
        Vector32 end;
        Project(ref to, out end);
        x = (int)start.X;
        y = (int)start.Y;
        dx = (int)end.X - x;
        dy = (int)end.Y - y;

        // stepX1/stepY1 form the diagonal step taken when the error term overflows, and
        // stepX2/stepY2 form the straight step along the major axis.
        int stepX2, stepX1 = 0, stepY1 = 0, stepY2;
        stepX2 = stepY2 = 0;
        if (dx < 0) {
            stepX1 = -1;
        }
        else if (dx > 0) {
            stepX1 = 1;
        }

        if (dy < 0) {
            stepY1 = -1;
        }
        else if (dy > 0) {
            stepY1 = 1;
        }

        if (dx < 0) {
            stepX2 = -1;
        }
        else if (dx > 0) {
            stepX2 = 1;
        }

        longest = Math.Abs(dx);
        int shortest = Math.Abs(dy);

        // When |dy| >= |dx|, y becomes the major axis, so the straight step moves only in y.
        if (longest <= shortest) { // need to swap delta x and delta y
            longest = Math.Abs(dy);
            shortest = Math.Abs(dx);

            if (dy < 0)
                stepY2 = -1;
            else if (dy > 0)
                stepY2 = 1;

            stepX2 = 0;
        }

        // Starting the error at half the longest span centres the rounding. For dx=10 and dy=4:
        // 5+4=9 gives a straight step, then 13 gives a diagonal step and leaves 3.
        numerator = longest >> 1;

        float deltaX, deltaZ = end.Z - start.Z,
            deltaY;
        deltaX = end.X - start.X;
        deltaY = end.Y - start.Y;
        var pixelColor = lineColor;
        if (!useLineColor) {
            // The shading normal is perpendicular to the on-screen direction with z=0, so a line's
            // brightness depends on its screen angle relative to the current light.
            var perpendicular = new Vector32(deltaY, -deltaX, 0);
            var normal = perpendicular.Normalized();
            pixelColor = ShadeFlat(ref color, ref normal);
        }

        float depth;

        for (int i = 0; i <= longest; i++) {
            // Depth is interpolated along x unless the line spans under 0.1 pixel in x. This
            // avoids dividing by a near-zero deltaX for near-vertical lines.
            if (Math.Abs(deltaX) > .1f) {
                depth = start.Z + (deltaZ * (x - start.X)) / deltaX;
            }
            else {
                depth = start.Z + (deltaZ * (y - start.Y)) / deltaY;
            }

            // Off-image pixels are skipped, but stepping continues so the visible part keeps the
            // right slope.
            if (y >= 0 && y <= imageHeight - 1 && x >= 0 && x <= imageWidth - 1) {
                int lockIndex = ((y < halfHeight) ? 0 : 1) | ((x < halfWidth) ? 0 : 2);
                lock (locks[lockIndex]) {
                    SetPixel(ref x, ref y, ref depth, ref pixelColor);
                }
            }
            numerator += shortest;

            if (numerator >= longest) {
                numerator -= longest;
                x += stepX1;
                y += stepY1;
            } else {
                x += stepX2;
                y += stepY2;
            }
        }
    }
    /// <summary>
    /// Projects the three corners, drops back-facing triangles, shades the face once and fills it.
    /// A zero normal is replaced by the normalized cross product of the edges, written back through
    /// the ref parameter into the caller's storage.
    /// </summary>
    public void DrawTriangle(ref Vector32 a, ref Vector32 b, ref Vector32 c, ref Vector32 color, ref Vector32 normal) {
        Vector32 p0;
        Project(ref a, out p0);
        Vector32 p1;
        Project(ref b, out p1);
        Vector32 p2;
        Project(ref c, out p2);
        // This is the 2D cross product of the screen edges. A negative value means the winding is
        // reversed after the y flip, so the face is treated as back-facing; zero-area triangles
        // are not culled here.
        if ((p2.X - p0.X) * (p1.Y - p0.Y) - (p2.Y - p0.Y) * (p1.X - p0.X) < 0) {
            return;
        }

        var pixelColor = lineColor;
        if (normal.Equals(Vector32.Zero)) {
            Vector32 edge2 = c - a;
            Vector32 edge1 = b - a;
            Vector32.Cross(ref edge1, ref edge2, out normal);
            normal.Normalize();
        }
        if (!useLineColor) {
            pixelColor = ShadeFlat(ref color, ref normal);
        }
        Rasterize(ref p0, ref p1, ref p2, ref pixelColor);
    }
    /// <summary>
    /// Draws the three positive axes from the origin with the current transform. Each colour goes
    /// through SkiaHelpers.ToHsv and then the same shading as any other line, unless SetLineColor
    /// was called.
    /// </summary>
    public void DrawAxes(float length) {
        var origin = Vector32.Zero;

        var xAxis = new Vector32(length, 0, 0);
        var yAxis = new Vector32(0, length, 0);
        var zAxis = new Vector32(0, 0, length);
        var red = SkiaHelpers.ToHsv(SKColors.Red);
        var green = SkiaHelpers.ToHsv(SKColors.Green);
        var blue = SkiaHelpers.ToHsv(SKColors.Blue);

        DrawLine(ref origin, ref xAxis, ref red);
        DrawLine(ref origin, ref yAxis, ref green);
        DrawLine(ref origin, ref zAxis, ref blue);
    }
    /// <summary>
    /// Draws twelve edges: the loop of corners 0 to 3, the loop of corners 4 to 7, and four
    /// connectors pairing each corner i with i + 4.
    /// </summary>
    public void DrawBoxEdges(BoundingBox3 bounds, SKColor color) {
        var corners = bounds.Corners();
        var edgeColor = SkiaHelpers.ToHsv(color);
        DrawLine(ref corners[0], ref corners[1], ref edgeColor);
        DrawLine(ref corners[1], ref corners[2], ref edgeColor);
        DrawLine(ref corners[2], ref corners[3], ref edgeColor);
        DrawLine(ref corners[3], ref corners[0], ref edgeColor);

        DrawLine(ref corners[0], ref corners[4], ref edgeColor);
        DrawLine(ref corners[1], ref corners[5], ref edgeColor);
        DrawLine(ref corners[2], ref corners[6], ref edgeColor);
        DrawLine(ref corners[3], ref corners[7], ref edgeColor);

        DrawLine(ref corners[4], ref corners[5], ref edgeColor);
        DrawLine(ref corners[5], ref corners[6], ref edgeColor);
        DrawLine(ref corners[6], ref corners[7], ref edgeColor);
        DrawLine(ref corners[7], ref corners[4], ref edgeColor);
    }
    /// <summary>
    /// Centres the sprite on the projected point. clamp pulls it back inside with a one-pixel
    /// margin: width 800, sprite 32, x 790 gives left 774, then 774+32 &gt; 799 so left becomes
    /// 767.
    /// </summary>
    public void DrawSprite(Vector32 position, SKBitmap sprite, bool clamp) {
        Vector32 projected;
        Project(ref position, out projected);
        int left = (int)projected.X - sprite.Width / 2;
        int top = (int)projected.Y - sprite.Height / 2;

        if (clamp) {
            if (left < 0) {
                left = 0;
            }

            if (left + sprite.Width > imageWidth - 1) {
                left = imageWidth - sprite.Width - 1;
            }

            if (top < 0) {
                top = 0;
            }

            if (top + sprite.Height > imageHeight - 1) {
                top = imageHeight - sprite.Height - 1;
            }
        }

        DrawSprite(left, top, sprite);
    }
    /// <summary>
    /// Copies every source pixel with alpha above zero verbatim, without blending, and takes no
    /// quadrant lock. Source bytes are read as four per pixel in rows of Width * 4.
    /// </summary>
    public void DrawSprite(int left, int top, SKBitmap sprite) {
        byte[] bytes = sprite.Bytes;
        for (int column = 0; column < sprite.Width; column++) {
            for (int row = 0; row < sprite.Height; row++) {
                int sourceIndex, targetX = left + column, targetY = top + row;
                if (targetX >= 0 && targetX <= imageWidth - 1 && targetY >= 0 && targetY <= imageHeight - 1) {
                    int targetIndex = targetY * imageWidth * 4 + targetX * 4;
                    sourceIndex = row * sprite.Width * 4 + column * 4;
                    if (bytes[sourceIndex + 3] > 0) {
                        pixels[targetIndex] = bytes[sourceIndex];
                        pixels[targetIndex + 1] = bytes[sourceIndex + 1];
                        pixels[targetIndex + 2] = bytes[sourceIndex + 2];
                        pixels[targetIndex + 3] = bytes[sourceIndex + 3];
                        // float.MinValue marks sprite pixels as nearest, so later triangles or
                        // lines fail the depth test there.
                        depthBuffer[targetY * imageWidth + targetX] = float.MinValue;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads a flat list in which every three vertices make one triangle; one or two trailing
    /// vertices are dropped by integer division. It uses whatever transform is current, and a fresh
    /// zero normal makes each triangle compute its own.
    /// </summary>
    public void DrawTriangles(Vector32[] vertices, SKColor color) {
        var colorVector = ToVector4(color);
        if (useParallel) {
            Parallel.For(0, vertices.Length / 3, i => {
                var normal = Vector32.Zero;
                DrawTriangle(ref vertices[i * 3], ref vertices[i * 3 + 1], ref vertices[i * 3 + 2], ref colorVector, ref normal);
            });
        } else {
            for (int i = 0; i < vertices.Length / 3; i++) {
                var normal = Vector32.Zero;
                DrawTriangle(ref vertices[i * 3], ref vertices[i * 3 + 1], ref vertices[i * 3 + 2], ref colorVector, ref normal);
            }
        }
    }
    /// <summary>
    /// Dispatches on the model's kind. Model draws the first child mesh and, when drawParts is set
    /// and GetChildren2 is non-empty, the parts plus the meshes of unlocked children. Support and
    /// Base draw only the first child, the slice kinds draw outlines, and any other kind draws
    /// nothing.
    /// </summary>
    public void DrawStl(StlModel model, bool drawParts, bool hideLocked) {
        if (!model.IsVisible) {
            return;
        }

        if (model.GetChildren() == null || model.GetChildren().Count == 0) {
            return;
        }

        if (model.GetMode() == ObjectKind.Model) {
            DrawMesh(model.GetChildren().First(), false, null);

            if (drawParts) {
                var includeLocked = !hideLocked;
                if (model.GetChildren2() != null && model.GetChildren2().Count > 0) {
                    foreach (var part in model.GetAllParts(includeLocked)) {
                        DrawMesh(part, false, null);
                    }

                    foreach (var child in model.GetUnlockedChildren()) {
                        foreach (var mesh in child.GetChildren()) {
                            DrawMesh(mesh, false, null);
                        }
                    }
                }
            }
        }
        else if (model.GetMode() is ObjectKind.Support or ObjectKind.Base) {
            DrawMesh(model.GetChildren().First(), false, null);
        }
        else if (model.GetMode() is ObjectKind.Slices or ObjectKind.Layers or ObjectKind.Contours) {
            GeometryLayer2 layer = model.GetChildren().First() as GeometryLayer2;
            if (layer != null) {
                DrawSliceMesh(layer, null);
            }
        }
    }
    /// <summary>
    /// Draws the source's first mesh and its parts in the linked-copy colour, with the copy's
    /// translation appended after each mesh's own transform.
    /// </summary>
    public void DrawLinkedCopy(FLinkedCopy copy) {
        if (!copy.IsVisible) {
            return;
        }

        var source = copy.GetSource();
        if (source == null) {
            return;
        }

        var translation = copy.GetTranslation();
        DrawMesh(source.GetChildren().First(), true, translation);
        if (source.GetChildren2() != null) {
            if (source.GetChildren2().Count > 0) {
                foreach (var part in source.GetAllParts(false)) {
                    DrawMesh(part, true, translation);
                }
            }
        }
    }
    /// <summary>
    /// The mesh's displayed transform comes first and extraTransform is multiplied after it. The
    /// triangle normals are passed by ref into the mesh's data, so zero normals are filled in there
    /// when computed.
    /// </summary>
    public void DrawMesh(FoldableMesh mesh, bool linkedCopy, Matrix42? extraTransform) {
        var colorVector = ToVector4(mesh.GetColor());

        if (linkedCopy) {
            colorVector = ToVector4(PrintSession.GetAppSettings().LinkedCopyColor);
        }

        var meshTransform = mesh.GetDisplayedTransform(false);
        if (extraTransform != null) {
            meshTransform *= extraTransform.Value;
        }

        SetTransform(meshTransform);
        if (useParallel) {
            Parallel.For(0, mesh.GetTriangles().Length, i => {
                DrawTriangle(ref mesh.GetVertices()[mesh.GetTriangles()[i].Indices[0]], ref mesh.GetVertices()[mesh.GetTriangles()[i].Indices[1]],
                    ref mesh.GetVertices()[mesh.GetTriangles()[i].Indices[2]], ref colorVector, ref mesh.GetTriangles()[i].Normal);
            });
        } else {
            for (int i = 0; i < mesh.GetTriangles().Length; i++) {
                DrawTriangle(ref mesh.GetVertices()[mesh.GetTriangles()[i].Indices[0]], ref mesh.GetVertices()[mesh.GetTriangles()[i].Indices[1]], ref mesh.GetVertices()[mesh.GetTriangles()[i].Indices[2]], ref colorVector, ref mesh.GetTriangles()[i].Normal);
            }
        }

        // Without this reset, the next draw would inherit this mesh's model matrix and rotated
        // light.
        ResetTransform();
    }

    public void DrawSliceMesh(GeometryLayer2 layer, Matrix42? extraTransform) {
        var colorVector = ToVector4(layer.GetColor());

        var layerTransform = layer.GetDisplayedTransform(false);
        if (extraTransform != null) {
            layerTransform *= extraTransform.Value;
        }

        SetTransform(layerTransform);
        // Slice outlines are drawn in sky blue.
        colorVector = ToVector4(SKColors.SkyBlue);
        if (useParallel) {
            // Each level pairs a Z height (Key) with closed 2D polygons (Value). Start and end are
            // per-worker locals here because DrawLine takes them by ref.
            Parallel.ForEach(layer.GetLayers(), level => {
                var start = Vector32.Zero;
                var end = Vector32.Zero;
                foreach (var polygon in level.Value) {
                    for (int i = 0; i < polygon.Length; i++) {
                        // The modulo closes each polygon: with four points the edges are 0-1, 1-2,
                        // 2-3 and 3-0.
                        int next = (i + 1) % polygon.Length;
                        start.X = polygon[i].X;
                        start.Y = polygon[i].Y;
                        start.Z = level.Key;
                        end.X = polygon[next].X;
                        end.Y = polygon[next].Y;
                        end.Z = level.Key;
                        DrawLine(ref start, ref end, ref colorVector);
                    }
                }
            });
        } else {
            var start = Vector32.Zero;
            var end = Vector32.Zero;
            foreach (var level in layer.GetLayers()) {
                foreach (var polygon in level.Value) {
                    for (int i = 0; i < polygon.Length; i++) {
                        int next = (i + 1) % polygon.Length;
                        start.X = polygon[i].X;
                        start.Y = polygon[i].Y;
                        start.Z = level.Key;
                        end.X = polygon[next].X;
                        end.Y = polygon[next].Y;
                        end.Z = level.Key;
                        DrawLine(ref start, ref end, ref colorVector);
                    }
                }
            }
        }

        ResetTransform();
    }

    /// <summary>
    /// Returns only red, green and blue scaled to 0..1; alpha is not carried over.
    /// </summary>
    public static Vector32 ToVector4(SKColor color) {
        var red = Math.Min(Math.Max(color.Red / 255.0f, 0), 1);
        var green = Math.Min(Math.Max(color.Green / 255.0f, 0), 1);
        var blue = Math.Min(Math.Max(color.Blue / 255.0f, 0), 1);
        Vector32 result = new Vector32(red, green, blue);
        return result;
    }

    /// <summary>
    /// Scales each component by 255 and truncates. The three-argument SKColor constructor makes the
    /// result opaque.
    /// </summary>
    public static SKColor ToColor(Vector32 vector) {
        var red = (byte)(vector.X * 255);
        var green = (byte)(vector.Y * 255);
        var blue = (byte)(vector.Z * 255);
        var result = new SKColor(red, green, blue);
        return result;
    }

    /// <summary>
    /// Mirrors vector about the plane whose normal is axis, computed as v - 2(v·n)n, then
    /// normalizes.
    /// </summary>
    public static Vector32 Reflect(Vector32 axis, Vector32 vector) {
        return (vector - 2.0f * (Vector32.Dot(vector, axis)) * axis).Normalized();
    }

    /// <summary>
    /// Computes Phong-style lighting for one face: 0.4 ambient, diffuse from the face normal
    /// against lightDirection, and specular with exponent 32 from the view direction at the face
    /// centre.
    /// </summary>
    SKColor ShadePhong(Vector32 a, Vector32 b, Vector32 c, SKColor color) {
        var baseColor = ToVector4(color);
        var cross = Vector32.Cross(b - a, c - a);
        var normal = cross.Normalized();
        var center = (a + b + c) * (1.0f / 3.0f);
        var ambient = 0.4f * lightColor;
        var diffuse = Math.Max(Vector32.Dot(normal, lightDirection), 0) * lightColor;
        var specularStrength = 0.5f;
        cross = eyePosition - center;
        var viewDirection = cross.Normalized();
        var reflected = Reflect(-lightDirection, normal);
        var shininess = (float)Math.Pow(Math.Max(Vector32.Dot(viewDirection, reflected), 0), 32);
        var specular = specularStrength * shininess * lightColor;
        return ToColor((ambient + diffuse + specular) * baseColor);
    }
    /// <summary>
    /// Lambert shading scales the colour by the cosine between the unit normal and the light, so a
    /// 60-degree angle halves it. Faces lit from behind come out black instead of negative.
    /// </summary>
    SKColor ShadeFlat(ref Vector32 color, ref Vector32 normal) {
        var intensity = Vector32.Dot(ref normal, ref currentLightDirection);
        if (intensity > 0) {
            return ToColor(color * intensity);
        } else {
            return SKColors.Black;
        }
    }
    void Rasterize(ref Vector32 a, ref Vector32 b, ref Vector32 c, ref SKColor color) {
        // The record keeps the projected corners and their mean Z as a sort key. It shares
        // locks[0] with the top-left quadrant's pixel writes.
        if (ThreadSafeWrites) {
            lock (locks[0]) {
                var triangles = ShadedTriangles;
                ShadedTriangle triangle = default;
                triangle.A = a;
                triangle.B = b;
                triangle.C = c;
                triangle.Depth = (a.Z + b.Z + c.Z) / 3.0f;
                triangle.Color = color;
                triangles.Add(triangle);
            }
        }

        var p0 = new IntVector32(a);
        var p1 = new IntVector32(b);
        var p2 = new IntVector32(c);
        var barycentric = Vector32.Zero;
        Vector32 u = Vector32.Zero,
            v = Vector32.Zero;
        var minX = Math.Min(Math.Min(p1.X, p2.X), p0.X);
        var minY = Math.Min(Math.Min(p1.Y, p2.Y), p0.Y);
        var maxX = Math.Max(Math.Max(p1.X, p2.X), p0.X);
        var maxY = Math.Max(Math.Max(p1.Y, p2.Y), p0.Y);

        // Clamping the bounding box confines the loops to the image. A triangle fully off one side
        // leaves min above max, so no pixel is visited.
        if (minX < 0) {
            minX = 0;
        }
        if (minY < 0) {
            minY = 0;
        }
        if (maxX > imageWidth - 1) {
            maxX = imageWidth - 1;
        }
        if (maxY > imageHeight - 1) {
            maxY = imageHeight - 1;
        }

        for (int x = minX; x <= maxX; x++) {
            for (int y = minY; y <= maxY; y++) {
                // barycentric, u and v are scratch values local to this call, so parallel
                // triangles do not share them.
                Barycentric(ref x, ref y, ref p0, ref p1, ref p2, ref barycentric, ref u, ref v);
                if (barycentric.X < 0 || barycentric.Y < 0 || barycentric.Z < 0) {
                    continue;
                }

                // Depth uses the float Z of the projected corners weighted by the barycentric
                // coordinates.
                var depth = barycentric.X * a.Z +
                            barycentric.Y * b.Z +
                            barycentric.Z * c.Z;
                int lockIndex = ((y < halfHeight) ? 0 : 1) | ((x < halfWidth) ? 0 : 2);
                lock (locks[lockIndex]) {
                    SetPixel(ref x, ref y, ref depth, ref color);
                }
            }
        }
    }

    /// <summary>
    /// Solves for barycentric weights with one cross product. Taking Cross as the standard one:
    /// p0=(0,0), p1=(4,0), p2=(0,4) and pixel (1,1) give cross (-4,-4,-16) and weights (0.5, 0.25,
    /// 0.25), which reproduce (1,1).
    /// </summary>
    void Barycentric(ref int x, ref int y, ref IntVector32 p0, ref IntVector32 p1
        , ref IntVector32 p2, ref Vector32 result, ref Vector32 u
        , ref Vector32 v) {
        u.X = p2.X - p0.X;
        u.Y = p1.X - p0.X;
        u.Z = p0.X - x;
        v.X = p2.Y - p0.Y;
        v.Y = p1.Y - p0.Y;
        v.Z = p0.Y - y;

        Vector32 cross;
        Vector32.Cross(ref u, ref v, out cross);
        // cross.Z is twice the signed integer area, so under 1 means a degenerate triangle.
        // Setting X to -1 makes the caller skip the pixel.
        if (Math.Abs(cross.Z) < 1) {
            result.X = -1;
            return;
        }

        result.X = 1.0f - (cross.X + cross.Y) / cross.Z;
        result.Y = cross.Y / cross.Z;
        result.Z = cross.X / cross.Z;
    }
    void SetPixel(ref int x, ref int y, ref float depth, ref SKColor color) {
        int index = y * imageWidth;
        // Keeps the nearer fragment. An equal depth still overwrites, so the later draw wins ties.
        if (depthBuffer[index + x] < depth) {
            return;
        }

        if (x >= imageWidth || x < 0 || y >= imageHeight || y < 0) {
            return;
        }

        depthBuffer[index + x] = depth;
        index = y * imageWidth * 4 + x * 4;
        pixels[index] = color.Blue;
        pixels[index + 1] = color.Green;
        pixels[index + 2] = color.Red;
        pixels[index + 3] = color.Alpha;
    }
    /// <summary>
    /// Finds the box of pixels whose blue, green and red differ from background, ignoring alpha. It
    /// then copies that box into a fresh background-filled buffer, shifted so that the margins
    /// match. The depth buffer is not moved.
    /// </summary>
    public void CenterContent(SKColor background, bool transparent) {
        int x, y, minX = imageWidth, minY, maxX = -1;
        minY = imageHeight;
        int maxY = -1, row, column, channel, index;
        for (x = 0; x < imageWidth; x++) {
            for (y = 0; y < imageHeight; y++) {
                index = y * imageWidth * 4 + x * 4;
                if (pixels[index] != background.Blue || pixels[index + 1] != background.Green || pixels[index + 2] != background.Red) {
                    if (x > maxX) {
                        maxX = x;
                    }

                    if (x < minX) {
                        minX = x;
                    }

                    if (y > maxY) {
                        maxY = y;
                    }

                    if (y < minY) {
                        minY = y;
                    }
                }
            }
        }

        // With no content found, the box falls back to the whole image, which gives zero offsets.
        if (minX == imageWidth) {
            minX = 0;
        }

        if (maxX == -1) {
            maxX = imageWidth - 1;
        }

        if (minY == imageHeight) {
            minY = 0;
        }

        if (maxY == -1) {
            maxY = imageHeight - 1;
        }

        byte[] centered;
        // For width 100 and content at columns 10..29: (100-29+10)/2-10 = 30, so the content lands
        // at 40..59 with 40 pixels on each side.
        int offsetX = (imageWidth - maxX + minX) / 2 - minX;
        int offsetY = (imageHeight - maxY + minY) / 2 - minY;
        centered = new byte[pixels.Length];
        FillColor(background, transparent, centered);
        for (row = minY; row <= maxY; row++) {
            for (column = minX; column <= maxX; column++) {
                int targetX = column + offsetX, targetY = row + offsetY, sourceIndex = row * imageWidth * 4 + column * 4, targetIndex = targetY * imageWidth * 4 + targetX * 4;
                for (channel = 0; channel < 4; channel++) {
                    centered[targetIndex + channel] = pixels[sourceIndex + channel];
                }
            }
        }

        pixels = centered;
    }
    /// <summary>
    /// Wraps the pinned pixel array without copying, so later drawing shows through the bitmap. The
    /// pin is released by the delegate Skia calls when the bitmap lets go of its pixels.
    /// </summary>
    public SKBitmap ToBitmap() {
        var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        var info = new SKImageInfo(imageWidth, imageHeight, SKImageInfo.PlatformColorType, SKAlphaType.Unpremul);
        var bitmap = new SKBitmap();

        bitmap.InstallPixels(info, handle.AddrOfPinnedObject(),
            info.RowBytes, (_, _) => { handle.Free(); }, null);

        return bitmap;
    }

    /// <summary>
    /// The single-channel form takes the first byte of each pixel, which is blue in this layout.
    /// The other form returns the live buffer itself.
    /// </summary>
    public byte[] GetPixels(bool singleChannel) {
        if (singleChannel) {
            byte[] channel = new byte[pixels.Length / 4];
            for (int i = 0; i < channel.Length; i++) {
                channel[i] = pixels[i * 4];
            }

            return channel;
        } else {
            return pixels;
        }
    }

    public void FlipVertically() {
        int channel;
        // Swaps row r with row height-1-r. With an odd height, the middle row stays in place.
        for (var row = 0; row < imageHeight / 2; row++) {
            var mirrorRow = imageHeight - row - 1;
            var topStart = row * imageWidth * 4;
            var mirrorStart = mirrorRow * imageWidth * 4;
            var bottomStart = mirrorStart;
            for (var column = 0; column < imageWidth; column++) {
                var offset = column * 4;
                // All four channels are swapped, so alpha moves with its colour.
                for (channel = 0; channel < 4; channel++) {
                    var swap = pixels[topStart + offset + channel];
                    pixels[topStart + offset + channel] = pixels[bottomStart + offset + channel];
                    pixels[bottomStart + offset + channel] = swap;
                }
            }
        }
    }
    /// <summary>
    /// The bitmap is disposed after encoding, which runs the release delegate that unpins the pixel
    /// array.
    /// </summary>
    public void SavePng(string path) {
        using var stream = new FileStream(path, FileMode.Create);
        var bitmap = ToBitmap();
        using var image = bitmap;
        image.Encode(SKEncodedImageFormat.Png, 100).SaveTo(stream);
    }

    /// <summary>
    /// Writes a header built from the image size, then one entry per recorded triangle. Entries are
    /// sorted from the largest depth to the smallest, so nearer triangles come later. Only
    /// triangles recorded while ThreadSafeWrites was true appear.
    /// </summary>
    public void ExportReport(string path) {
        var builder = new StringBuilder();
        builder.AppendLine($"{StringPool.GetString(313524607)}{StringPool.GetString(313524558)}{imageWidth}{StringPool.GetString(313572982)}{imageHeight}{StringPool.GetString(313524544)}{StringPool.GetString(313524537)}{imageWidth}{StringPool.GetString(313760837)}{imageHeight}{StringPool.GetString(313561953)}");

        var triangles = ShadedTriangles;
        var sorted = triangles.OrderByDescending(t => t.Depth);

        foreach (var triangle in sorted) {
            var points = $"{FormatNumber(triangle.A.X)}{StringPool.GetString(313768996)}{FormatNumber(triangle.A.Y)}{StringPool.GetString(313760837)}{FormatNumber(triangle.B.X)}{StringPool.GetString(313768996)}{FormatNumber(triangle.B.Y)}{StringPool.GetString(313760837)}{FormatNumber(triangle.C.X)}{StringPool.GetString(313768996)}{FormatNumber(triangle.C.Y)}";
            builder.AppendLine($"{StringPool.GetString(313524517)}{points}{StringPool.GetString(313524544)}{StringPool.GetString(313524491)}{FormatColor(triangle.Color)}{StringPool.GetString(313562091)}");
        }

        builder.AppendLine(StringPool.GetString(313573086));
        File.WriteAllText(path, builder.ToString());
    }
    static string FormatNumber(float value) {
        // The invariant culture keeps the decimal separator the same whatever the machine's
        // locale.
        return value.ToString(StringPool.GetString(313524732), CultureInfo.InvariantCulture);
    }
    static string FormatColor(SKColor color) {
        return $"{StringPool.GetString(313524720)}{color.Red}{StringPool.GetString(313768996)}{color.Green}{StringPool.GetString(313768996)}{color.Blue}{StringPool.GetString(313757229)}";
    }
    /// <summary>
    /// Reads binary STL: an 80-byte header, a 4-byte triangle count, then 50-byte records. Each
    /// record holds a normal, three vertices and a 2-byte attribute; the stored normal is skipped.
    /// </summary>
    public Vector32[] LoadStlTriangles(string path) {
        using var stream = new FileStream(path, FileMode.Open);
        using var reader = new BinaryReader(stream);
        reader.ReadBytes(0x50);
        var count = BitConverter.ToInt32(reader.ReadBytes(0x4), 0);
        long remaining = stream.Length - stream.Position;
        // The count is checked against the bytes left, in long arithmetic so that a large count
        // cannot overflow. For example, two triangles need 100 bytes.
        if (count < 0 || (long)count * 50 > remaining) {
            throw new InvalidDataException();
        }

        var vertices = new Vector32[3 * count];
        var values = new float[12];
        var data = reader.ReadBytes(count * 50);
        for (int triangle = 0; triangle < count; triangle++) {
            // Copies the 12 floats in machine byte order. Indices 0 to 2 hold the normal, so
            // vertex data starts at offset 3.
            Buffer.BlockCopy(data, 50 * triangle, values, 0, 48);
            for (int corner = 0; corner < 3; corner++) {
                vertices[triangle * 3 + corner].X = values[corner * 3 + 3];
                vertices[triangle * 3 + corner].Y = values[corner * 3 + 1 + 3];
                vertices[triangle * 3 + corner].Z = values[corner * 3 + 2 + 3];
            }
        }

        return vertices;
    }
    /// <summary>
    /// Drops both buffers, so any drawing or export afterwards fails on a null array.
    /// </summary>
    public void Dispose() {
        pixels = null;
        depthBuffer = null;
    }
}
