/*
 * Static helpers for a build platform record. They find, copy and delete its model file under the
 * app data folder, and turn its dead-zone margins and the machine size into centered rectangles
 * and boxes. ExportPlatformStl writes a model file, and CopyStlFile and DeleteStlFile keep that
 * file in step when a platform is duplicated or cleared. StartStlLoad hands a PlatformLoadContext
 * to a background task, which builds a SliceOutlines, stores it in the session's component cache
 * under the file name and publishes PlatformCacheChangedMessage. Several methods use the session's
 * current platform or machine when passed null.
 */
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class BuildPlatformTools
{
    public static string GetStlPath(BuildPlatform i)
    {
        // Plain concatenation with no separator, so the stored file name is a path relative to the
        // app data folder.
        return AppBootstrap.GetAppDataFolder() + i.BpPlatformStlFileName;
    }

    public static string GetStlDisplayName(BuildPlatform i)
    {
        if (string.IsNullOrEmpty(i.BpPlatformStlFileName))
            return string.Empty;

        // Names of 37 characters or fewer are returned whole. Longer names lose their first 37
        // characters: a 40-character name returns its last 3.
        var minLength = 37;
        if (i.BpPlatformStlFileName.Length > minLength)
        {
            return i.BpPlatformStlFileName.Substring(37);
        }

        return CoreExtensions.ToStringOrEmpty(i.BpPlatformStlFileName);
    }

    public static string DescribeDeadZone(BuildPlatform i)
    {
        // Joins xmin, xmax, ymin and ymax in that order, each formatted with the same format
        // string and separated by the same pooled separator, with a different pooled string at the
        // end.
        var ret = string.Concat(
            i.BpDeadzoneXmin.ToString(StringPool.GetString(313763240)),
            StringPool.GetString(313768996),
            i.BpDeadzoneXmax.ToString(StringPool.GetString(313763240)),
            StringPool.GetString(313768996),
            i.BpDeadzoneYmin.ToString(StringPool.GetString(313763240)),
            StringPool.GetString(313768996),
            i.BpDeadzoneYmax.ToString(StringPool.GetString(313763240)),
            StringPool.GetString(313639793));
        return ret;
    }

    public static BuildPlatform DuplicatePlatform(BuildPlatform i, Guid machid)
    {
        // The clone gets a fresh id before CopyStlFile runs. CopyStlFile builds the new file name
        // from destination.BpId, so if it ran first both platforms would point at the same file.
        var platform = i.Clone();
        platform.BpId = Guid.NewGuid();
        platform.BpMachineId = machid;
        platform.BpName = platform.BpName + StringPool.GetString(313760837) + ResourceStrings.GetText315();
        
        CopyStlFile(i, platform);
        return platform;
    }

    public static void CopyStlFile(BuildPlatform source, BuildPlatform destination)
    {
        if (string.IsNullOrEmpty(source.BpPlatformStlFileName))
            return;

        var stlPath = GetStlPath(source);

        // Names written by ExportPlatformStl contain the platform id, so swapping the source id
        // for the destination id gives each platform its own file.
        destination.BpPlatformStlFileName = source.BpPlatformStlFileName.Replace(source.BpId.ToString(), destination.BpId.ToString());

        var stlName = GetStlPath(destination);
        try
        {
            // Overwrites any existing target. Copy failures are swallowed, so the destination
            // keeps its new file name even if no file was written.
            File.Copy(stlPath, stlName, true);
        }
        catch (Exception)
        {
        }
    }

    public static void DeleteStlFile(BuildPlatform i)
    {
        if (string.IsNullOrEmpty(i.BpPlatformStlFileName))
            return;

        var stlPath = GetStlPath(i);
        
        try
        {
            if (File.Exists(stlPath))
            {
                File.Delete(stlPath);
            }

            // The name is cleared only when the delete did not throw. A file that was already gone
            // still clears it.
            i.BpPlatformStlFileName = string.Empty;
        }
        catch (Exception)
        {
        }
    }

    public static void GetDeadZone(out float deadzone_xmin, out float deadzone_xmax, out float deadzone_ymin, out float deadzone_ymax, BuildPlatform platform2)
    {
        // A null platform falls back to the session's current platform.
        if (platform2 == null)
            platform2 = PrintSession.GetCurrentBuildPlatform();

        deadzone_xmin = platform2.BpDeadzoneXmin;
        deadzone_xmax = platform2.BpDeadzoneXmax;
        deadzone_ymin = platform2.BpDeadzoneYmin;
        deadzone_ymax = platform2.BpDeadzoneYmax;
    }

    public static bool ShouldShowDeadZone()
    {
        // With no current platform the dead zone is shown by default.
        if (PrintSession.GetCurrentBuildPlatform() == null)
            return true;
        
        if (PrintSession.GetCurrentBuildPlatform().BpHideDeadZone)
            return false;

        return true;
    }

    public static QuadNode GetDeadZoneRect(BuildPlatform platform, Machine machine)
    {
        if (platform == null)
            platform = PrintSession.GetCurrentBuildPlatform();
        if (machine == null)
            machine = PrintSession.GetCurrentMachine();

        // The machine area is centered on the origin, and each margin is taken inward from its own
        // edge. Example: SizeX 100 and SizeY 60 with margins xmin 5, xmax 10, ymin 2, ymax 3 give
        // x1 = -45 and x2 = 40 (width 85), and y1 = -28 and y2 = 27 (height 55).
        var sizeX = machine.SizeX / 2f;
        var sizeY = machine.SizeY / 2f;
        
        var x1 = -sizeX + platform.BpDeadzoneXmin;
        var x2 = +sizeX - platform.BpDeadzoneXmax;

        var y1 = -sizeY + platform.BpDeadzoneYmin;
        var y2 = +sizeY - platform.BpDeadzoneYmax;

        var ret = new QuadNode(x1, y1, x2 - x1, y2 - y1);
        return ret;
    }

    public static BoundingBox3 GetMachineBounds()
    {
        var x = PrintSession.GetCurrentMachine().SizeX; var y = PrintSession.GetCurrentMachine().SizeY; var z = PrintSession.GetCurrentMachine().SizeZ;
        // The box spans the full machine footprint centered on X/Y zero, with Z running from 0 up
        // to SizeZ.
        var p1 = new Vector32(-x / 2f, -y / 2f, 0);
        var p2 = new Vector32(x / 2f, y / 2f, z);
        return new BoundingBox3(p1, p2);
    }

    public static BoundingBox3 GetBuildBox(BuildPlatform platform, Machine machine)
    {
        // The X/Y extent is the dead-zone rectangle. Its height comes from the passed machine, or
        // from the session's current machine when none is given.
        var rect = BuildPlatformTools.GetDeadZoneRect(platform, machine);

        var sizez = PrintSession.GetCurrentMachine().SizeZ;
        if (machine != null)
            sizez = machine.SizeZ;

        var p1 = new Vector32(rect.Min, 0);
        var p2 = new Vector32(rect.Max, sizez);
        return new BoundingBox3(p1, p2);
    }

    public static bool ShouldScaleBuildBoxToDeadZone(BuildPlatform platform)//scale to deadzone
    {
        if (platform == null)
            platform = PrintSession.GetCurrentBuildPlatform();

        return platform.BpScaleBuildBoxToDeadZone;
    }

    public static bool TryGetStlPath(out string path2, BuildPlatform platform)
    {
        if (platform == null)
            platform = PrintSession.GetCurrentBuildPlatform();

        // path2 receives the stored file name, not the full path from GetStlPath. It is set even
        // when the method returns false because drawing is turned off.
        path2 = CoreExtensions.ToStringOrEmpty(platform.BpPlatformStlFileName);
        if (string.IsNullOrEmpty(path2))
            return false;

        if (!platform.BpPlatformDraw)
            return false;
        
        return true;
    }

    /// <summary>
    /// Holds what the background load needs, captured before Task.Run, so the task does not read
    /// session state for these values.
    /// </summary>
    private sealed class PlatformLoadContext
    {
        public string stlPath;
        public string cacheKey;
        public Machine machine;
        public BuildPlatform platform;

        internal void LoadPlatformModel()
        {
            try
            {
                var ext = Path.GetExtension(stlPath).ToLower();
                // These four extensions are treated as images. The image is decoded and drawn as a
                // texture scaled to the machine's X/Y size instead of being imported as a mesh.
                if (ext.Equals(StringPool.GetString(313759914))
                || ext.Equals(StringPool.GetString(313639611))
                || ext.Equals(StringPool.GetString(313639598))
                || ext.Equals(StringPool.GetString(313639586)))
                {
                    var bitmap = SKBitmap.Decode(stlPath);
                    var outlines2 = new SliceOutlines(cacheKey);

                    var img = new GeometryTextureFill(bitmap, Matrix42.CreateScale(machine.SizeX, machine.SizeY, 1f));

                    outlines2.GetChildren().Add(img);
                    PrintSession.ComponentCache.TryAdd(cacheKey, outlines2);

                    // The cache entry is added first, then the key is removed from ajle, then a
                    // PlatformCacheChangedMessage message is published. Listeners therefore see the entry in the cache.
                    PrintSession.CachedKeys.Remove(cacheKey);
                    MessageBus.GetInstance().Publish<PlatformCacheChangedMessage>(new PlatformCacheChangedMessage());
                    return;
                }
                
                // Any other extension returns without caching anything.
                ImporterBase importer = null;
                if (ext.Equals(StringPool.GetString(313763995)))
                    importer = new StlcImporter(null, null, stlPath);
                else if (ext.Equals(StringPool.GetString(313769306)))
                    importer = new StlImporter(null, null, stlPath);
                else if (ext.Equals(StringPool.GetString(313769297)))
                    importer = new ObjImporter(null, null, stlPath);
                else if (ext.Equals(StringPool.GetString(313769275)))
                    importer = new AmfImporter(null, null, stlPath, true);
                else
                    return;

                importer.SetActive(true);

                if (importer.importedParts.Count() > 0)
                {
                    var outlines = new SliceOutlines(cacheKey);
                    // Only the first child of the first imported part becomes the platform mesh.
                    var m0 = (ConnectedMesh)importer.importedParts.First().GetChildren().First();
                    m0.SetUpdating(false);
                    m0.creasesHidden = true;

                    if (importer.triangleVertexSets.Count > 0)
                    {
                        // Welding and crease edges are built only when the importer collected
                        // triangle vertex sets.
                        m0.WeldVertices(importer.triangleVertexSets[0], 30, 30, false, null);
                        m0.BuildCreaseEdges(60, 35, false);
                    }

                    m0.RecomputeBounds();

                    var color = PrintSession.GetAppSettings().BuildPlatformColor;
                    // A color string on the platform overrides the app-wide build platform color.
                    if (!string.IsNullOrEmpty(platform.BpPlatformStlColor))
                        color = SkiaHelpers.ParseColor(platform.BpPlatformStlColor);

                    m0.SetColorClamped(color);

                    outlines.SetChildren(new List<FoldableMesh>());
                    outlines.GetChildren().Add(m0);

                    if (platform.BpPlatformAutoCenter)
                    {
                        // bd is taken before any move. The Z shift leaves X/Y unchanged, so its
                        // center is still valid for the second move.
                        var bd = m0.GetBounds();
                        if (bd.GetMax().Z != 0.0f)
                        {
                            // Moves the mesh so its top sits 0.0001 below Z = 0.
                            m0.TranslateBy(0, 0, -bd.GetMax().Z - 0.0001f);
                        }

                        if (m0.GetBounds().Center().Xy() != Vector2.Zero)
                        {
                            m0.TranslateBy(-bd.Center().VectorX, -bd.Center().VectorY, 0);
                        }

                        //rotate
                        if ((machine.SizeX > machine.SizeY && bd.Size().VectorY > bd.Size().VectorX)
                            || (machine.SizeX < machine.SizeY && bd.Size().VectorY < bd.Size().VectorX))
                        {
                            m0.ApplyRotation(0, 0, 90, Vector32.Zero, false);
                        }
                    }

                    outlines.ComputeOutlines();
                    PrintSession.ComponentCache.TryAdd(cacheKey, outlines);
                    PrintSession.CachedKeys.Remove(cacheKey);
                    MessageBus.GetInstance().Publish<PlatformCacheChangedMessage>(new PlatformCacheChangedMessage());
                }
            }
            catch (Exception ex)
            {
                DebugDraw.LogDebugOutput(StringPool.GetString(313639577) + ex.Message);
            }
        }
    }

    public static void StartStlLoad(BuildPlatform platform, Machine machine)
    {
        var apiBlock = new PlatformLoadContext();
        apiBlock.machine = machine;
        apiBlock.platform = platform;
        // The file name doubles as the cache key, so the loader stores its result under the same
        // key checked below.
        apiBlock.cacheKey = apiBlock.platform.BpPlatformStlFileName;

        if (apiBlock.cacheKey == null)
            return;

        apiBlock.stlPath = GetStlPath(apiBlock.platform);
        if (apiBlock.stlPath == null)
            return;

        // An empty file name resolves to the app data folder itself, which File.Exists reports as
        // false, so nothing is loaded.
        if (!File.Exists(apiBlock.stlPath))
            return;

        // Skips the load when a model for this file name is already cached.
        if (PrintSession.ComponentCache.ContainsKey(apiBlock.cacheKey))
            return;

        // Loading runs on the thread pool, and the caller returns at once. Completion is signalled
        // only by PlatformCacheChangedMessage.
        System.Threading.Tasks.Task.Run(new Action(apiBlock.LoadPlatformModel));
    }

    public static string ExportPlatformStl(Machine machine, BuildPlatform platform, bool close, float height, int countX, int countY, float diameter, float spacingX, float spacingY)
    {
        try
        {
            // Builds a solid plate covering the machine footprint from Z = -height to Z = 0. When
            // close is true and both counts are positive, a grid of round holes is cut through it.
            var platform_points = new List<Vector2>();
            var x = 0f;
            var SizeX = machine.SizeX / 2f;
            var SizeY = machine.SizeY / 2f;
            platform_points.Add(new Vector2(-SizeX, -SizeY));
            platform_points.Add(new Vector2(+SizeX, -SizeY));
            platform_points.Add(new Vector2(+SizeX, SizeY));
            platform_points.Add(new Vector2(-SizeX, SizeY));

            var segments2d_rect = new List<List<Vector2>> { };
            segments2d_rect.Add(platform_points);
            var segments2d = new List<List<Vector2>> { };
            segments2d.Add(platform_points);
            var points2d_rect = new List<List<Vector2>> { };

            if (close)
            {
                if (countX > 0 && countY > 0)
                {
                    // Centers the hole grid on the plate. Example: SizeX 100, countX 3 and
                    // spacingX 30 give off_x = 20, so px is -30, 0 and 30.
                    var off_x = (machine.SizeX - (countX - 1) * spacingX) / 2f;
                    var off_y = (machine.SizeY - (countY - 1) * spacingY) / 2f;

                    for (var r = 0; r < countX; r++)
                    {
                        for (var c = 0; c < countY; c++)
                        {
                            var px = off_x + r * spacingX - SizeX;
                            var py = off_y + c * spacingY - SizeY;

                            // Holes whose center lies outside the plate outline are dropped. Each
                            // kept hole is a 12-point circle.
                            if (GeometryHelpers.ClassifyPointInPolygon(platform_points, new Vector2(px, py)) != 'o')
                            {
                                points2d_rect.Add(GeometryHelpers.GenerateCirclePoints(
                                    new Vector2(px, py),
                                    diameter / 2f,
                                    12,
                                    false));
                            }
                        }
                    }

                    if (points2d_rect.Count > 0)
                    {
                        //spec platform must fill circle.
                        segments2d_rect.AddRange(points2d_rect);
                        segments2d.AddRange(points2d_rect);
                    }
                }
            }

            var _slices = new List<Triangle2>();
            // Both face lists hold the outer rectangle plus every hole. The bottom face at -height
            // and the top face at 0 are built with opposite flag values.
            var _slices2 = FaceBuilder.BuildLayerFaces(segments2d, -height + x, true, 5000f, null);
            var _slices1 = FaceBuilder.BuildLayerFaces(segments2d_rect, x, false, 5000f, null);
            
            var _slice0 = StripBuilder.BuildStrip(StripBuilder.WithZ(platform_points, x - height), StripBuilder.WithZ(platform_points, x), false);

            _slices.AddRange(_slices1);
            _slices.AddRange(_slices2);
            _slices.AddRange(_slice0);

            foreach (var points2d in points2d_rect)
            {
                // Hole walls pass the top ring first, the reverse of the outer wall's order, and
                // use the opposite flag.
                var _slice1 = StripBuilder.BuildStrip(StripBuilder.WithZ(points2d, x), StripBuilder.WithZ(points2d, x - height), true);
                _slices.AddRange(_slice1);
            }

            var drawMesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeColor, _slices);
            var stl_ = new StlcExporter(null, null, drawMesh, StringPool.GetString(313639783), false);

            var stream = stl_.BuildArchiveStream();

            var bitmapBlock = StringPool.GetString(313639770);
            {
                // The new name embeds BpId and ends with the same extension that LoadPlatformModel
                // opens with StlcImporter.
                var newPath = bitmapBlock + platform.BpId.ToString() + StringPool.GetString(313763995);
                platform.BpPlatformStlFileName = newPath;
                
                var stlName = GetStlPath(platform);

                using (var fileStream = new FileStream(stlName, FileMode.Create))
                {
                    stream.WriteTo(fileStream);
                }
                stream.Dispose();
                // An empty string signals success. On failure the file name is cleared, and the
                // message text is returned instead.
                return string.Empty;
            }
        }
        catch (Exception e)
        {
            platform.BpPlatformStlFileName = string.Empty;
            return ResourceStrings.ResourceString216() + StringPool.GetString(313761014) + e.Message;
        }
    }
}
