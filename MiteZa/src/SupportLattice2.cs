/*
 * Builds a lattice of supports under a model on a regular 3D grid of columns and levels, then
 * turns it into triangle meshes or beam graphs. Build is the entry point: it sizes the grid from
 * the model bounds, fills vertical columns by ray casts through the model's VolumeMesher, adds and
 * prunes diagonal braces, and routes each support point to a column tip, a bridge or a platform
 * tip, stored in four record lists. Every later stage reads the shared per-cell CellFlags array
 * and the per-column support levels, so Build must run before AddMeshes, Generate or
 * BuildLatticeMesh. Stopwatches keyed by pooled strings time each stage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// The FileType attribute ties this class to FTypes.FSupportLargeLattice. IPersistable is
/// implemented below with zero own properties, so only the base SceneObject state goes through
/// WriteProperties and ReadProperties.
/// </summary>
[FileType(MiteZa.io.FTypes.FSupportLargeLattice)]
internal sealed class SupportLattice2 : SceneObject, IPersistable
{
    /// <summary>
    /// Grid point (0,0,0) in world space: the model's minimum X and Y minus the margin, and
    /// FootHeight in Z. It is set in _initializeLattice and read through _topLeftVertex.
    /// </summary>
    private Vector32 _basecoordinates;
    /// <summary>
    /// Cell flags indexed [x][y][z]. VerticalUp marks a segment from this level to the next, and
    /// Node marks a point that ends a vertical run. DiagonalXUp at (x,y,z) runs to (x+1,y,z+1),
    /// while DiagonalXDown at (x,y,z) runs from (x,y,z+1) down to (x+1,y,z); the Y flags do the
    /// same along y. A point exists when VerticalUp or Node is set. TipAnchor marks a cell that a
    /// tip attaches to.
    /// </summary>
    private CellFlags[][][] _lattice;
    /// <summary>
    /// Per column: -1 until _fillColumn writes the highest start level of its runs. Most passes
    /// skip columns still at -1, so this doubles as the filled marker.
    /// </summary>
    private int[][] _supportedHeights;
    /// <summary>
    /// Grid counts along each axis, computed in _initializeLattice as floor(extent / spacing) + 1.
    /// </summary>
    private int _latticeSizeX;
    private int _latticeSizeY;
    private int _latticeSizeZ;
    /// <summary>
    /// Horizontal spacing is LatticeSpacing. Vertical spacing adds ExtraVerticalStiffness, so
    /// levels can lie farther apart than columns.
    /// </summary>
    private float _latticeSpacingXy;
    private float _latticeSpacingZ;
    /// <summary>
    /// Model geometry used for every ray cast and thick-segment intersection test. Build sets it
    /// before any other step.
    /// </summary>
    private VolumeMesher _currentmodelparttree;
    private FSupportLargeLatticeSettings _settingsx;
    /// <summary>
    /// Tangent of the overhang angle. _limitDirection uses it to force downward tip directions to
    /// at least this slope.
    /// </summary>
    private float _angleTangent;
    /// <summary>
    /// Bounds of the rectangle returned by BuildPlatformTools.GetDeadZoneRect, cached in Build and
    /// read by _PointCanExistContourTooClose.
    /// </summary>
    private float _upperX;
    private float _upperY;
    private float _lowerX;
    private float _lowerY;
    /// <summary>
    /// Scratch endpoints that every _distanceCheck call overwrites.
    /// </summary>
    private Vector32 _point0;
    private Vector32 _point1;
    /// <summary>
    /// Tips attached to an existing column point. _attachToNearbyColumn fills this list and flags
    /// the chosen cell TipAnchor.
    /// </summary>
    private List<SupportRecord> _supportstoMake = new List<SupportRecord>();
    /// <summary>
    /// Side tips where a column run ends on the model's underside, filled by _fillColumn. Later
    /// users drop records whose cell no longer has a point or anchor, or that already have a
    /// diagonal running down from them.
    /// </summary>
    private List<SupportRecord> _supportstoMakebasic = new List<SupportRecord>();
    /// <summary>
    /// Bridge supports from _addBridgeSupport: the point, its direction, the model hit below the
    /// tip end, the nearest-vertex value for that hit, and the tip end.
    /// </summary>
    private List<PointGroup> _topStructurePoints = new List<PointGroup>();
    /// <summary>
    /// Support points lower than _topStructureMaxDistance. They are built as standalone tips down
    /// to the platform and never touch the lattice.
    /// </summary>
    private List<PointPair2> _platformTips = new List<PointPair2>();
    /// <summary>
    /// One Stopwatch per timing key. Start resumes and Stop pauses, so a key's time is the sum of
    /// all its spans.
    /// </summary>
    private Dictionary<string, Stopwatch> _timingresults = new Dictionary<string, Stopwatch>();
    /// <summary>
    /// Holds the overhang angle in degrees once Build runs; Build replaces the initial 30 with its
    /// overhangAngle argument.
    /// </summary>
    private float _iteratorDistance = 30;
    /// <summary>
    /// Height below which support points go to _platformTips. Build sets it to twice
    /// LatticeSpacing.
    /// </summary>
    private float _topStructureMaxDistance = 10;
    /// <summary>
    /// Sixteen XY offsets in units of ColumnThickness, tried in order by _fillColumn when the
    /// straight ray finds no surface: the eight neighbours one step away, then the eight two steps
    /// away.
    /// </summary>
    private List<Vector2> rosette = new List<Vector2>
        {
            new Vector2( -1f, 0f ),
            new Vector2( 1f, 0f ),
            new Vector2( 0f, -1f ),
            new Vector2( 0f, 1f ),
            new Vector2( -1f, -1f ),
            new Vector2( 1f, 1f ),
            new Vector2( 1f, -1f ),
            new Vector2( -1f, 1f ),
            new Vector2( -2f, 0f ),
            new Vector2( 2f, 0f ),
            new Vector2( 0f, -2f ),
            new Vector2( 0f, 2f ),
            new Vector2( -2f, -2f ),
            new Vector2( 2f, 2f ),
            new Vector2( 2f, -2f ),
            new Vector2( -2f, 2f ),
        };

    /// <summary>
    /// The third base argument joins a localized string, a pooled string and a number one greater
    /// than the count of LatticeSplitSupport children the model already has.
    /// </summary>
    public SupportLattice2(string identifier, StlModel model, FSupportLargeLatticeSettings settings) : base(model, settings, ResourceStrings.LocalizedString2962() + StringPool.GetString(313760837) + (model.GetChildren2().OfType<LatticeSplitSupport>().Count() + 1).ToString())
    {
    }

    /// <summary>
    /// Parameterless constructor. Grid state stays empty until Build runs.
    /// </summary>
    public SupportLattice2()
    {
    }

    /// <summary>
    /// No own persisted properties; this count is what TypeRegistry.ApplyDepth records.
    /// </summary>
    public short PropertyCount { get { return 0; } }

    /// <summary>
    /// Writes the base SceneObject properties unless TypeRegistry.SkipBaseProperties is set, then
    /// records the property depth. ReadProperties must mirror this order exactly.
    /// </summary>
    public void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.SkipBaseProperties)
            base.WriteProperties(writer);

        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBaseProperties)
            base.ReadProperties(reader);

        TypeRegistry.LoadDepth(reader);
    }

    /// <summary>
    /// The getter and setter pairs below wrap the grid origin, the flag array and the support
    /// levels; every grid pass goes through them.
    /// </summary>
    private Vector32 _topLeftVertex()
    {
        return this._basecoordinates;
    }

    private void _topLeftVertex(Vector32 value)
    {
        this._basecoordinates = value;
    }

    private CellFlags[][][] _structure()
    {
        return this._lattice;
    }

    private void _structure(CellFlags[][][] value)
    {
        this._lattice = value;
    }

    private int[][] _supportLevelsRef()
    {
        return this._supportedHeights;
    }

    private void _supportLevelsRef(int[][] value)
    {
        this._supportedHeights = value;
    }

    /// <summary>
    /// Creates the Stopwatch the first time a key is used and resumes it on later calls, so time
    /// from repeated stages with one key accumulates.
    /// </summary>
    private void _startTimer(string key)
    {
        if (!_timingresults.ContainsKey(key))
            _timingresults.Add(key, new Stopwatch());

        _timingresults[key].Start();
    }

    /// <summary>
    /// The key must have been started at least once; the Dictionary indexer throws for an unknown
    /// key.
    /// </summary>
    private void _stopTimer(string key)
    {
        _timingresults[key].Stop();
    }

    /// <summary>
    /// Typed wrapper around CreateClone for callers that need a SupportLattice2.
    /// </summary>
    public SupportLattice2 CloneLattice()
    {
        return (SupportLattice2)CreateClone();
    }

    /// <summary>
    /// Gives the clone the result of GetSettings().Clone() instead of the original's settings
    /// reference. The grid state itself is rebuilt only by Build.
    /// </summary>
    protected override Part CreateClone()
    {
        SupportLattice2 clone = (SupportLattice2)base.CreateClone();
        clone.SetSettings(GetSettings().Clone());
        return clone;
    }

    /// <summary>
    /// Runs generation in a fixed order: grid setup, column filling from support points, lateral
    /// filling, beam-height filling, diagonals, tip attachment, hanging diagonals, two pruning
    /// passes, level-0 cleanup and junctions. Each pass reads flags left by the earlier ones, so
    /// reordering changes the result. stepX and stepY matter only when thinOut is true.
    /// </summary>
    public void Build(List<SupportPoint> supportPoints, VolumeMesher mesher, float overhangAngle, bool thinOut, int stepX, int stepY)
    {
        _currentmodelparttree = mesher;
        // The overhang angle is kept in _iteratorDistance, and its tangent is computed once here.
        // For example, 45 degrees gives a tangent of 1.
        _iteratorDistance = overhangAngle;
        _angleTangent = (float)Math.Tan(MathUtil.DegToRad * _iteratorDistance);
        int ix, iy, iz;
        float minGap, thickness;
        // The dead-zone rectangle bounds are cached so the contour test can check many points
        // without calling GetDeadZoneRect again.
        QuadNode deadZone = BuildPlatformTools.GetDeadZoneRect(null, null);
        _upperX = deadZone.Max.X;
        _upperY = deadZone.Max.Y;
        _lowerX = deadZone.Min.X;
        _lowerY = deadZone.Min.Y;
        BoundingBox3 bounds = GetModel().GetBoundingBox();
        // Settings must be cast before _initializeLattice, because it reads spacing, stiffness and
        // foot height from them.
        _settingsx = (FSupportLargeLatticeSettings)GetSettings();
        _initializeLattice(bounds);
        // A minGap of 0.001 merges ray hits closer than that in Z. The thickness is the column
        // diameter used for thick ray tests while filling columns.
        minGap = 0.001f;
        thickness = _settingsx.ColumnThickness;
        // Lowest Z of the model bounds, handed to the level-0 cleanup pass.
        float platformLevel = bounds.GetMin().Z;
        // For example, a LatticeSpacing of 5 sends support points below Z 10 to the platform-tip
        // list in _connectSupportPoints.
        _topStructureMaxDistance = _settingsx.LatticeSpacing * 2f;

        _startTimer(StringPool.GetString(313620183));
        _prepareLattice();
        _stopTimer(StringPool.GetString(313620183));

        // Highest points are processed first, so each column is filled from the highest point that
        // reaches it. _markPointInLattice returns 0 for columns already filled, so lower points
        // cannot refill them.
        supportPoints = supportPoints.OrderByDescending(p => p.WorldPosition.Z).ToList();

        _startTimer(StringPool.GetString(313620158));
        foreach (SupportPoint sp in supportPoints)
        {
            // Truncating indices picks the lower corner of the grid cell the point falls in. The
            // point then fills all four corner columns, (ix,iy), (ix+1,iy), (ix+1,iy+1) and
            // (ix,iy+1), skipping corners past the last index.
            ix = ToColumnIndexX(ref sp.WorldPosition);
            iy = ToColumnIndexY(ref sp.WorldPosition);
            iz = ToLevelIndex(ref sp.WorldPosition);

            _markPointInLattice(ix, iy, iz, minGap, thickness, false);
            if (ix + 1 < _latticeSizeX)
                _markPointInLattice(ix + 1, iy, iz, minGap, thickness, false);
            if (ix + 1 < _latticeSizeX && iy + 1 < _latticeSizeY)
                _markPointInLattice(ix + 1, iy + 1, iz, minGap, thickness, false);
            if (iy + 1 < _latticeSizeY)
                _markPointInLattice(ix, iy + 1, iz, minGap, thickness, false);
        }
        _stopTimer(StringPool.GetString(313620158));

        _startTimer(StringPool.GetString(313620143));
        // Columns whose top stands without an X or Y neighbour get a neighbour column filled
        // beside them.
        _ensurePointsAreSupported();
        _stopTimer(StringPool.GetString(313620143));

        _startTimer(StringPool.GetString(313620116));
        // Raises neighbour columns wherever a column would stand too tall without lateral
        // neighbours at the same height.
        _supportHorizontalBeamsFromBelow(minGap, thickness);
        _stopTimer(StringPool.GetString(313620116));

        _startTimer(StringPool.GetString(313620347));
        _addDiagonals(thinOut, stepX, stepY);
        _stopTimer(StringPool.GetString(313620347));

        _startTimer(StringPool.GetString(313620319));
        // Tips attach only after diagonals exist, so _pointExists and the tip path checks see the
        // final column shapes.
        _connectSupportPoints(supportPoints);
        _stopTimer(StringPool.GetString(313620319));

        _startTimer(StringPool.GetString(313620298));
        // Runs after tip attachment so TipAnchor points can qualify. It returns at once unless
        // MinimizeInternalSupports is set.
        _addTopStructures(1);
        _stopTimer(StringPool.GetString(313620298));

        _startTimer(StringPool.GetString(313620268));
        // Pruning runs after tips attach because both pruning passes keep TipAnchor cells.
        _removeVerticalBeamsNotSupported();
        _stopTimer(StringPool.GetString(313620268));

        _startTimer(StringPool.GetString(313620241));
        _removePointsNotSupportedByOneBelow();
        _stopTimer(StringPool.GetString(313620241));

        _startTimer(StringPool.GetString(313620475));
        // Clears level-0 cells that feed nothing upward, so no foot is built for them.
        _plaquePlatformOpeningsFromOutside(platformLevel);
        _stopTimer(StringPool.GetString(313620475));

        _startTimer(StringPool.GetString(313620453));
        _addJunctions();
        _stopTimer(StringPool.GetString(313620453));
    }

    /// <summary>
    /// Returns true when PreventGenerationOutsidePlatform is off. Otherwise it returns true only
    /// when the point lies inside the dead-zone rectangle shrunk by ColumnThickness on every side.
    /// For example, with X bounds 0 to 100 and thickness 2, X must lie between 2 and 98; X exactly
    /// 98 passes because the tests are strict.
    /// </summary>
    private bool _PointCanExistContourTooClose(ref Vector32 value)
    {
        if (!_settingsx.PreventGenerationOutsidePlatform)
            return true;

        if (value.X > _upperX - _settingsx.ColumnThickness)
            return false;

        if (value.X < _lowerX + _settingsx.ColumnThickness)
            return false;

        if (value.Y > _upperY - _settingsx.ColumnThickness)
            return false;

        if (value.Y < _lowerY + _settingsx.ColumnThickness)
            return false;

        return true;
    }

    /// <summary>
    /// True for a point above level 0 with no point directly beneath it and no diagonal running
    /// down from it, meaning a column bottom hanging in the air. _hangsOnDiagonal makes the same
    /// test but requires such a diagonal.
    /// </summary>
    private bool _canExistAsTopStructure(int ix, int iy, int iz)
    {
        if (iz > 0 && _pointExists(ix, iy, iz))
        {
            if (!_pointExists(ix, iy, iz - 1))
                return !_pointIsSupportedByOneBelow(ix, iy, iz);
        }
        return false;
    }

    private bool _hangsOnDiagonal(int ix, int iy, int iz)
    {
        if (iz > 0 && _pointExists(ix, iy, iz))
        {
            if (!_pointExists(ix, iy, iz - 1))
                return _pointIsSupportedByOneBelow(ix, iy, iz);
        }
        return false;
    }

    /// <summary>
    /// Hangs air-borne column bottoms on their neighbours. For each such point in an interior cell,
    /// it tries to add a diagonal from each of the four neighbours one level lower. The loop bounds
    /// skip level 0 and the outer ring of cells, so the -1 and +1 indices stay in range.
    /// </summary>
    private void _addTopStructures(int stage)
    {
        if (!_settingsx.MinimizeInternalSupports)
            return;

        int fx;
        int fy;
        int fz;
        float diameter;
        CellFlags current;

        Vector32 m = Vector32.Zero;
        Vector32 q = Vector32.Zero;

        diameter = _settingsx.ColumnThickness;
        for (fz = 1; fz < _latticeSizeZ - 1; fz++)
        {
            for (fx = 1; fx < _latticeSizeX - 1; fx++)
            {
                for (fy = 1; fy < _latticeSizeY - 1; fy++)
                {
                    // Unfilled columns have no points to hang.
                    if (_supportLevelsRef()[fx][fy] < 0) continue;

                    current = _structure()[fx][fy][fz];
                    if (!_canExistAsTopStructure(fx, fy, fz))
                        continue;

                    // Points that only start a VerticalUp run, or that carry a tip anchor,
                    // qualify. A plain Node without an anchor is left to
                    // _removeVerticalBeamsNotSupported.
                    if ((current & CellFlags.Node) != CellFlags.Node || (current & CellFlags.TipAnchor) == CellFlags.TipAnchor)
                    {
                        _setPointIndeces(ref m, fx, fy, fz);

                        _setPointIndeces(ref q, fx - 1, fy, fz - 1);
                        // A neighbour must exist and must not itself hang in the air or on a
                        // diagonal, and the segment between the two points, thickened by the
                        // column diameter, must miss the model. The flag goes on the lower cell of
                        // the segment: DiagonalXUp at (fx-1,fz-1) reaches (fx,fz).
                        if (_pointExists(fx - 1, fy, fz - 1) && !_canExistAsTopStructure(fx - 1, fy, fz - 1) && !_hangsOnDiagonal(fx - 1, fy, fz - 1) && !_currentmodelparttree.Intersect(ref m, ref q, diameter, null))
                            _structure()[fx - 1][fy][fz - 1] |= CellFlags.DiagonalXUp;

                        _setPointIndeces(ref q, fx, fy - 1, fz - 1);
                        if (_pointExists(fx, fy - 1, fz - 1) && !_canExistAsTopStructure(fx, fy - 1, fz - 1) && !_hangsOnDiagonal(fx, fy - 1, fz - 1) && !_currentmodelparttree.Intersect(ref m, ref q, diameter, null))
                            _structure()[fx][fy - 1][fz - 1] |= CellFlags.DiagonalYUp;

                        _setPointIndeces(ref q, fx + 1, fy, fz - 1);
                        // For the +X and +Y neighbours, the down flag is stored in this column's
                        // cell at fz-1, because DiagonalXDown at (fx,fz-1) runs from (fx,fz) down
                        // to (fx+1,fz-1).
                        if (_pointExists(fx + 1, fy, fz - 1) && !_canExistAsTopStructure(fx + 1, fy, fz - 1) && !_hangsOnDiagonal(fx + 1, fy, fz - 1) && !_currentmodelparttree.Intersect(ref m, ref q, diameter, null))
                            _structure()[fx][fy][fz - 1] |= CellFlags.DiagonalXDown;

                        _setPointIndeces(ref q, fx, fy + 1, fz - 1);
                        if (_pointExists(fx, fy + 1, fz - 1) && !_canExistAsTopStructure(fx, fy + 1, fz - 1) && !_hangsOnDiagonal(fx, fy + 1, fz - 1) && !_currentmodelparttree.Intersect(ref m, ref q, diameter, null))
                            _structure()[fx][fy][fz - 1] |= CellFlags.DiagonalYDown;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces fully braced vertical segments with junctions. The Full structure type skips this
    /// method; Heavier runs only the first pass; any other type runs both passes. Columns alternate
    /// in a checkerboard: where fx and fy share parity the scan starts at level 1, otherwise at
    /// level 2, so neighbouring columns place junctions at offset levels.
    /// </summary>
    private void _addJunctions()
    {
        int fx;
        int fy;
        int fz;
        int step = 1;
        int addedEdges = 0;

        if (_settingsx.StructureType == FLargeLatticeStructureType.Full)
            return;

        for (fx = 1; fx < _latticeSizeX; fx++)
        {
            for (fy = 1; fy < _latticeSizeY; fy++)
            {
                // Unfilled columns are skipped.
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                bool isEvenX = (fx & 1) == 0;
                bool isEvenY = (fy & 1) == 0;
                if ((isEvenX && isEvenY) || (!isEvenY && !isEvenX))
                    step = 1;
                else
                    step = 2;

                for (fz = step; fz < _latticeSizeZ - 1; fz++)
                {
                    CellFlags below = _structure()[fx][fy][fz - 1];
                    // The lower point must be on a vertical run, send both up diagonals out of its
                    // cell, and receive the down diagonals from its -X and -Y neighbours, which
                    // arrive from one level higher.
                    if ((below & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp &&
                        (below & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp &&
                        (_structure()[fx - 1][fy][fz - 1] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown &&
                        (_structure()[fx][fy - 1][fz - 1] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown &&
                        (below & CellFlags.VerticalUp) == CellFlags.VerticalUp)
                    {
                        CellFlags above = _structure()[fx][fy][fz];
                        // The cell at fz must also carry VerticalUp and both down flags, its -X
                        // and -Y neighbours at fz must carry up flags, and it must hold no tip
                        // anchor.
                        if ((above & CellFlags.VerticalUp) == CellFlags.VerticalUp &&
                            (above & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown &&
                            (above & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown &&
                            (_structure()[fx - 1][fy][fz] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp &&
                            (_structure()[fx][fy - 1][fz] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp &&
                            (above & CellFlags.TipAnchor) != CellFlags.TipAnchor)
                        {
                            // Both vertical segments, fz-1 to fz and fz to fz+1, are cleared. fz-1
                            // becomes a Node, and fz is marked Junction, which is neither
                            // VerticalUp nor Node, so _pointExists reports no point there. The
                            // extra fz++ makes the next candidate two levels up.
                            _structure()[fx][fy][fz - 1] &= ~CellFlags.VerticalUp;
                            _structure()[fx][fy][fz] &= ~CellFlags.VerticalUp;
                            _structure()[fx][fy][fz - 1] |= CellFlags.Node;
                            _structure()[fx][fy][fz] |= CellFlags.Junction;
                            addedEdges++;
                            fz++;
                        }
                    }
                }
            }
        }

        // Heavier keeps the junctions from the first pass and stops here.
        if (_settingsx.StructureType == FLargeLatticeStructureType.Heavier)
            return;

        for (fx = 1; fx < _latticeSizeX; fx++)
        {
            for (fy = 1; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                bool isEvenX = (fx & 1) == 0;
                bool isEvenY = (fy & 1) == 0;
                if ((isEvenX && isEvenY) || (!isEvenY && !isEvenX))
                    step = 1;
                else
                    step = 2;

                for (fz = step; fz < _latticeSizeZ - 1; fz++)
                {
                    CellFlags current = _structure()[fx][fy][fz];
                    CellFlags previous = _structure()[fx][fy][fz - 1];
                    CellFlags next = _structure()[fx][fy][fz + 1];

                    // This pass targets a point with junctions directly below and above that still
                    // carries all eight diagonal flags in and out of it, and no tip.
                    if ((previous & CellFlags.Junction) == CellFlags.Junction &&
                        (next & CellFlags.Junction) == CellFlags.Junction &&
                        (current & CellFlags.Junction) != CellFlags.Junction &&
                        (current & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp &&
                        (current & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp &&
                        (_structure()[fx - 1][fy][fz] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown &&
                        (_structure()[fx][fy - 1][fz] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown &&
                        (_structure()[fx][fy][fz - 1] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown &&
                        (_structure()[fx][fy][fz - 1] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown &&
                        (_structure()[fx - 1][fy][fz - 1] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp &&
                        (_structure()[fx][fy - 1][fz - 1] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp &&
                        (current & CellFlags.TipAnchor) != CellFlags.TipAnchor)
                    {
                        // All eight flags are cleared, and the point becomes a Junction with its
                        // Node flag removed. fz += 3 plus the loop increment resumes four levels
                        // higher.
                        _structure()[fx][fy][fz] &= ~CellFlags.DiagonalXUp;
                        _structure()[fx - 1][fy][fz] &= ~CellFlags.DiagonalXDown;
                        _structure()[fx][fy][fz] &= ~CellFlags.DiagonalYUp;
                        _structure()[fx][fy - 1][fz] &= ~CellFlags.DiagonalYDown;
                        _structure()[fx][fy][fz - 1] &= ~CellFlags.DiagonalXDown;
                        _structure()[fx][fy][fz - 1] &= ~CellFlags.DiagonalYDown;
                        _structure()[fx - 1][fy][fz - 1] &= ~CellFlags.DiagonalXUp;
                        _structure()[fx][fy - 1][fz - 1] &= ~CellFlags.DiagonalYUp;
                        _structure()[fx][fy][fz] |= CellFlags.Junction;
                        _structure()[fx][fy][fz] &= ~CellFlags.Node;
                        fz += 3;
                    }
                }
            }
        }

        // The logged count covers only the first pass.
        DebugDraw.LogDebugOutput(StringPool.GetString(313620439) + addedEdges.ToString());
    }

    /// <summary>
    /// Walks each filled column from the top level down to 1 and looks only at Node points. A node
    /// with no diagonal running down from it and none rising from it first tries to gain a
    /// descending diagonal in X and in Y. If both fail and it holds no tip, the node is deleted,
    /// and the point below becomes the new Node with its upward segment cleared. The scan continues
    /// downward, so that new Node is checked next, and a bare column end can shrink several levels
    /// in one call.
    /// </summary>
    private void _removeVerticalBeamsNotSupported()
    {
        for (int fx = 0; fx < _latticeSizeX; fx++)
        {
            for (int fy = 0; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                for (int fz = _latticeSizeZ - 1; fz >= 1; fz--)
                {
                    if (!_isNode(fx, fy, fz))
                        continue;

                    bool keep = (_structure()[fx][fy][fz] & CellFlags.TipAnchor) == CellFlags.TipAnchor;
                    bool destroyed = false;
                    if (!_pointIsSupportedByOneBelow(fx, fy, fz))
                    {
                        if (!_hasDiagonalAbove(fx, fy, fz))
                        {
                            // Both directions are attempted; separate variables keep a success in
                            // X from skipping the Y attempt.
                            bool addedX = _tryAddDiagonalBelowX(fx, fy, fz);
                            bool addedY = _tryAddDiagonalBelowY(fx, fy, fz);
                            if (!addedX && !addedY && !keep)
                            {
                                _structure()[fx][fy][fz] = CellFlags.None;
                                _structure()[fx][fy][fz - 1] |= CellFlags.Node;
                                _structure()[fx][fy][fz - 1] &= ~CellFlags.VerticalUp;
                                destroyed = true;
                            }
                        }
                    }
                    // Every surviving node without a tip also tries to gain rising diagonals,
                    // which later passes count through _hasDiagonalAbove.
                    if (!keep && !destroyed)
                    {
                        _tryAddDiagonalAboveX(fx, fy, fz);
                        _tryAddDiagonalAboveY(fx, fy, fz);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Level-major scan from the top. Any non-anchor Node with no diagonal rising from it loses the
    /// diagonals running down from it, is cleared, and hands the Node flag to the point below. The
    /// lower level is visited in a later iteration, so a column keeps shrinking until it reaches a
    /// point that anchors a tip or feeds a diagonal upward. Level 0 is left to
    /// _plaquePlatformOpeningsFromOutside.
    /// </summary>
    private void _removePointsNotSupportedByOneBelow()
    {
        for (int fz = _latticeSizeZ - 1; fz >= 1; fz--)
        {
            for (int fx = 0; fx < _latticeSizeX; fx++)
            {
                for (int fy = 0; fy < _latticeSizeY; fy++)
                {
                    if (_supportLevelsRef()[fx][fy] >= 0 && _isNode(fx, fy, fz) &&
                        (_structure()[fx][fy][fz] & CellFlags.TipAnchor) != CellFlags.TipAnchor && !_hasDiagonalAbove(fx, fy, fz))
                    {
                        _detachDiagonalsX(fx, fy, fz);
                        _detachDiagonalsY(fx, fy, fz);
                        _structure()[fx][fy][fz] = CellFlags.None;
                        _structure()[fx][fy][fz - 1] |= CellFlags.Node;
                        _structure()[fx][fy][fz - 1] &= ~CellFlags.VerticalUp;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cleans level 0 of every column, whether filled or not. A cell with no point and no rising
    /// diagonal is reset to None. A level-0 Node with no rising diagonal and no tip loses its Node
    /// flag, so it gets no foot unless the cell also has VerticalUp.
    /// </summary>
    private void _plaquePlatformOpeningsFromOutside(float level)
    {
        for (int fx = 0; fx < _latticeSizeX; fx++)
        {
            for (int fy = 0; fy < _latticeSizeY; fy++)
            {
                if (!_pointExists(fx, fy, 0) && !_hasDiagonalAbove(fx, fy, 0))
                    _structure()[fx][fy][0] = CellFlags.None;

                if ((_structure()[fx][fy][0] & CellFlags.Node) == CellFlags.Node && !_hasDiagonalAbove(fx, fy, 0) &&
                    (_structure()[fx][fy][0] & CellFlags.TipAnchor) != CellFlags.TipAnchor)
                {
                    _structure()[fx][fy][0] &= ~CellFlags.Node;
                }
            }
        }
    }

    /// <summary>
    /// Clears the two X diagonals that run down from (ix,iy,iz): DiagonalXUp stored at (ix-1,iz-1)
    /// and DiagonalXDown stored at (ix,iz-1). Level 0 has none.
    /// </summary>
    private void _detachDiagonalsX(int ix, int iy, int iz)
    {
        if (iz == 0)
            return;

        if (ix > 0 && (_structure()[ix - 1][iy][iz - 1] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp)
            _structure()[ix - 1][iy][iz - 1] &= ~CellFlags.DiagonalXUp;

        if ((_structure()[ix][iy][iz - 1] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown)
            _structure()[ix][iy][iz - 1] &= ~CellFlags.DiagonalXDown;
    }

    /// <summary>
    /// The Y counterpart of _detachDiagonalsX: it clears DiagonalYUp at (iy-1,iz-1) and
    /// DiagonalYDown at (iy,iz-1).
    /// </summary>
    private void _detachDiagonalsY(int ix, int iy, int iz)
    {
        if (iz == 0)
            return;

        if (iy > 0 && (_structure()[ix][iy - 1][iz - 1] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp)
            _structure()[ix][iy - 1][iz - 1] &= ~CellFlags.DiagonalYUp;

        if ((_structure()[ix][iy][iz - 1] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown)
            _structure()[ix][iy][iz - 1] &= ~CellFlags.DiagonalYDown;
    }

    /// <summary>
    /// Tries to hang (ix,iy,iz) on a Y neighbour one level down. It tries +Y first through
    /// DiagonalYDown stored at (ix,iy,iz-1), then -Y through DiagonalYUp stored at (ix,iy-1,iz-1).
    /// Each needs this column's point at iz-1 and the neighbour's point to exist, no crossing
    /// diagonal in the same cell, and a thick segment that misses the model. It returns true as
    /// soon as one is added.
    /// </summary>
    private bool _tryAddDiagonalBelowY(int ix, int iy, int iz)
    {
        if (iz == 0)
            return false;

        if (iy < _latticeSizeY - 1 && _pointExists(ix, iy, iz - 1))
        {
            if (_pointExists(ix, iy + 1, iz - 1) && (_structure()[ix][iy][iz - 1] & CellFlags.DiagonalYUp) != CellFlags.DiagonalYUp &&
                !_distanceCheck(ix, iy, iz, ix, iy + 1, iz - 1, _settingsx.ColumnThickness))
            {
                _structure()[ix][iy][iz - 1] |= CellFlags.DiagonalYDown;
                return true;
            }
        }

        if (iy > 0 && _pointExists(ix, iy, iz - 1) && _pointExists(ix, iy - 1, iz - 1) &&
            (_structure()[ix][iy - 1][iz - 1] & CellFlags.DiagonalYDown) != CellFlags.DiagonalYDown &&
            !_distanceCheck(ix, iy, iz, ix, iy - 1, iz - 1, _settingsx.ColumnThickness))
        {
            _structure()[ix][iy - 1][iz - 1] |= CellFlags.DiagonalYUp;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The X counterpart of _tryAddDiagonalBelowY, with the same order (+X first, then -X) and the
    /// same crossing test.
    /// </summary>
    private bool _tryAddDiagonalBelowX(int ix, int iy, int iz)
    {
        if (iz == 0)
            return false;

        if (ix < _latticeSizeX - 1 && _pointExists(ix, iy, iz - 1))
        {
            if (_pointExists(ix + 1, iy, iz - 1) && (_structure()[ix][iy][iz - 1] & CellFlags.DiagonalXUp) != CellFlags.DiagonalXUp &&
                !_distanceCheck(ix, iy, iz, ix + 1, iy, iz - 1, _settingsx.ColumnThickness))
            {
                _structure()[ix][iy][iz - 1] |= CellFlags.DiagonalXDown;
                return true;
            }
        }

        if (ix > 0 && _pointExists(ix, iy, iz - 1) && _pointExists(ix - 1, iy, iz - 1) &&
            (_structure()[ix - 1][iy][iz - 1] & CellFlags.DiagonalXDown) != CellFlags.DiagonalXDown &&
            !_distanceCheck(ix, iy, iz, ix - 1, iy, iz - 1, _settingsx.ColumnThickness))
        {
            _structure()[ix - 1][iy][iz - 1] |= CellFlags.DiagonalXUp;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tries to give (ix,iy,iz) a diagonal rising to a neighbour one level up: first to (ix+1,iz+1)
    /// through DiagonalXUp in its own cell, then to (ix-1,iz+1) through DiagonalXDown stored at
    /// (ix-1,iz). The second needs the -X point at iz to exist, since that cell holds the flag. The
    /// top level never gets one.
    /// </summary>
    private bool _tryAddDiagonalAboveX(int ix, int iy, int iz)
    {
        if (iz == _latticeSizeZ - 1)
            return false;

        if (ix < _latticeSizeX - 1)
        {
            if (_pointExists(ix + 1, iy, iz + 1) && (_structure()[ix][iy][iz] & CellFlags.DiagonalXDown) != CellFlags.DiagonalXDown &&
                !_distanceCheck(ix, iy, iz, ix + 1, iy, iz + 1, _settingsx.ColumnThickness))
            {
                _structure()[ix][iy][iz] |= CellFlags.DiagonalXUp;
                return true;
            }
        }

        if (ix > 0 && _pointExists(ix - 1, iy, iz) && _pointExists(ix - 1, iy, iz + 1) &&
            (_structure()[ix - 1][iy][iz] & CellFlags.DiagonalXUp) != CellFlags.DiagonalXUp &&
            !_distanceCheck(ix, iy, iz, ix - 1, iy, iz + 1, _settingsx.ColumnThickness))
        {
            _structure()[ix - 1][iy][iz] |= CellFlags.DiagonalXDown;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The Y counterpart of _tryAddDiagonalAboveX.
    /// </summary>
    private bool _tryAddDiagonalAboveY(int ix, int iy, int iz)
    {
        if (iz == _latticeSizeZ - 1)
            return false;

        if (iy < _latticeSizeY - 1)
        {
            if (_pointExists(ix, iy + 1, iz + 1) && (_structure()[ix][iy][iz] & CellFlags.DiagonalYDown) != CellFlags.DiagonalYDown &&
                !_distanceCheck(ix, iy, iz, ix, iy + 1, iz + 1, _settingsx.ColumnThickness))
            {
                _structure()[ix][iy][iz] |= CellFlags.DiagonalYUp;
                return true;
            }
        }

        if (iy > 0 && _pointExists(ix, iy - 1, iz) && _pointExists(ix, iy - 1, iz + 1) &&
            (_structure()[ix][iy - 1][iz] & CellFlags.DiagonalYUp) != CellFlags.DiagonalYUp &&
            !_distanceCheck(ix, iy, iz, ix, iy - 1, iz + 1, _settingsx.ColumnThickness))
        {
            _structure()[ix][iy - 1][iz] |= CellFlags.DiagonalYDown;
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when a diagonal runs down from (ix,iy,iz) to any neighbour at iz-1. It checks the flags
    /// in this column's cell below and in the -X and -Y neighbours' cells below. Level 0 counts as
    /// supported by the platform. A vertical segment from below does not count here.
    /// </summary>
    private bool _pointIsSupportedByOneBelow(int ix, int iy, int iz)
    {
        if (iz == 0)
            return true;

        bool supportedY = (_structure()[ix][iy][iz - 1] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown;
        if (iy > 0)
            supportedY = supportedY || (_structure()[ix][iy - 1][iz - 1] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp;

        bool supportedX = (_structure()[ix][iy][iz - 1] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown;
        if (ix > 0)
            supportedX = supportedX || (_structure()[ix - 1][iy][iz - 1] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp;

        return supportedY | supportedX;
    }

    /// <summary>
    /// True when any diagonal leaves (ix,iy,iz) upward: either its own up flags, or the down flag
    /// of the -X or -Y neighbour stored at this level.
    /// </summary>
    private bool _hasDiagonalAbove(int ix, int iy, int iz)
    {
        if ((_structure()[ix][iy][iz] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp)
            return true;

        if ((_structure()[ix][iy][iz] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp)
            return true;

        if (ix > 0 && (_structure()[ix - 1][iy][iz] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown)
            return true;

        if (iy > 0 && (_structure()[ix][iy - 1][iz] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown)
            return true;

        return false;
    }

    /// <summary>
    /// A grid point exists when a vertical segment starts there or a Node ends a run there. A cell
    /// with only diagonal or Junction flags has no point.
    /// </summary>
    private bool _pointExists(int ix, int iy, int iz)
    {
        if ((_structure()[ix][iy][iz] & CellFlags.VerticalUp) == CellFlags.VerticalUp)
            return true;

        return (_structure()[ix][iy][iz] & CellFlags.Node) == CellFlags.Node;
    }

    /// <summary>
    /// Level 0 always gets a bottom face. Elsewhere, an existing point needs one only when no
    /// vertical segment arrives from below.
    /// </summary>
    private bool _needsBottomCap(int ix, int iy, int iz)
    {
        if (iz == 0)
            return true;

        if (!_pointExists(ix, iy, iz))
            return false;

        return (_structure()[ix][iy][iz - 1] & CellFlags.VerticalUp) != CellFlags.VerticalUp;
    }

    /// <summary>
    /// A cell produces triangles when it has a point or stores a down diagonal. DiagonalXDown and
    /// DiagonalYDown live in the lower cell even when that cell's own point is absent.
    /// </summary>
    private bool _hasGeometry(int ix, int iy, int iz)
    {
        CellFlags cell = _structure()[ix][iy][iz];
        if ((cell & CellFlags.VerticalUp) != CellFlags.VerticalUp)
        {
            if ((cell & CellFlags.Node) != CellFlags.Node && (cell & CellFlags.DiagonalXDown) != CellFlags.DiagonalXDown)
                return (cell & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown;
        }
        return true;
    }

    private bool _isNode(int ix, int iy, int iz)
    {
        return (_structure()[ix][iy][iz] & CellFlags.Node) == CellFlags.Node;
    }

    /// <summary>
    /// Runs two passes, X then Y. Each pass finds, for every filled column, the highest level from
    /// the top down to 1 whose point has no neighbour along that axis, adds two levels, then fills
    /// a neighbour column from that height. Columns past the middle try +1 first and fall back to
    /// -1; the others try -1 first. For example, with sizeX 40, column 30 isolated at level 12
    /// fills column 31 from level 14, or column 29 if column 31 returns 0.
    /// </summary>
    private void _ensurePointsAreSupported()
    {
        int fx, fy, fz;
        int x, y, z;
        int top;
        bool hasNeighbour;
        int extraLevels = 2;

        // All tops are collected before any filling, so columns filled during a pass are not
        // scanned again in that pass. The Y pass does see columns the X pass filled.
        List<IntVector32> columnTops = new List<IntVector32>();
        for (fx = 0; fx < _latticeSizeX; fx++)
        {
            for (fy = 0; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                top = -1;
                for (fz = _latticeSizeZ - 1; fz >= 1; fz--)
                {
                    if (!_pointExists(fx, fy, fz))
                        continue;

                    // Edge columns look only at their single inner neighbour.
                    if (fx == 0)
                        hasNeighbour = _pointExists(fx + 1, fy, fz);
                    else if (fx == _latticeSizeX - 1)
                        hasNeighbour = _pointExists(fx - 1, fy, fz);
                    else
                        hasNeighbour = _pointExists(fx - 1, fy, fz) || _pointExists(fx + 1, fy, fz);

                    if (!hasNeighbour && fz > top)
                    {
                        top = fz;
                        break;
                    }
                }
                if (top > -1)
                {
                    // The target height is two levels above the isolated point, capped at
                    // _latticeSizeZ.
                    top = Math.Min(_latticeSizeZ, top + extraLevels);
                    columnTops.Add(new IntVector32(fx, fy, top));
                }
            }
        }

        foreach (IntVector32 cell in columnTops)
        {
            x = cell.X;
            y = cell.Y;
            z = cell.Z;
            if (x > _latticeSizeX / 2 && x < _latticeSizeX - 1)
            {
                if (_markPointInLattice(x + 1, y, z, 0.001f, _settingsx.ColumnThickness, false) == 0 && x > 0)
                    _markPointInLattice(x - 1, y, z, 0.001f, _settingsx.ColumnThickness, false);
            }
            else if (x > 0 && _markPointInLattice(x - 1, y, z, 0.001f, _settingsx.ColumnThickness, false) == 0 && x < _latticeSizeX - 1)
            {
                _markPointInLattice(x + 1, y, z, 0.001f, _settingsx.ColumnThickness, false);
            }
        }

        columnTops = new List<IntVector32>();
        for (fx = 0; fx < _latticeSizeX; fx++)
        {
            for (fy = 0; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                top = -1;
                for (fz = _latticeSizeZ - 1; fz >= 1; fz--)
                {
                    if (!_pointExists(fx, fy, fz))
                        continue;

                    if (fy == 0)
                        hasNeighbour = _pointExists(fx, fy + 1, fz);
                    else if (fy == _latticeSizeY - 1)
                        hasNeighbour = _pointExists(fx, fy - 1, fz);
                    else
                        hasNeighbour = _pointExists(fx, fy - 1, fz) || _pointExists(fx, fy + 1, fz);

                    if (!hasNeighbour && fz > top)
                    {
                        top = fz;
                        break;
                    }
                }
                if (top > -1)
                {
                    top = Math.Min(_latticeSizeZ, top + extraLevels);
                    columnTops.Add(new IntVector32(fx, fy, top));
                }
            }
        }

        foreach (IntVector32 cell in columnTops)
        {
            x = cell.X;
            y = cell.Y;
            z = cell.Z;
            if (y > _latticeSizeY / 2 && y < _latticeSizeY - 1)
            {
                if (_markPointInLattice(x, y + 1, z, 0.001f, _settingsx.ColumnThickness, false) == 0 && y > 0)
                    _markPointInLattice(x, y - 1, z, 0.001f, _settingsx.ColumnThickness, false);
            }
            else if (y > 0 && _markPointInLattice(x, y - 1, z, 0.001f, _settingsx.ColumnThickness, false) == 0 && y < _latticeSizeY - 1)
            {
                _markPointInLattice(x, y + 1, z, 0.001f, _settingsx.ColumnThickness, false);
            }
        }
    }

    /// <summary>
    /// Finds the tallest column top. If MaxVerticalUnsupportedHeight does not exceed it, the method
    /// runs passes = tallest / MaxVerticalUnsupportedHeight rounds. In each round, every interior
    /// filled column is checked at level top - pass * limit. A side that is not braced at that
    /// level gets the +1 neighbour column filled from there, or the -1 column when +1 is refused or
    /// returns 0. For example, tallest 25 and limit 10 give 2 passes: a column topping at 25 is
    /// checked at 15 and 5, and one at 11 gives 1, which is skipped.
    /// </summary>
    private void _supportHorizontalBeamsFromBelow(float minGap, float thickness)
    {
        int fx, fy, level, pass;
        int maxHeight = -1;
        int added;

        foreach (int[] row in _supportLevelsRef())
        {
            foreach (int height in row)
                maxHeight = Math.Max(maxHeight, height);
        }

        if (_settingsx.MaxVerticalUnsupportedHeight > maxHeight)
            return;

        int passes = (int)(maxHeight / _settingsx.MaxVerticalUnsupportedHeight);
        Vector32 probe = Vector32.Zero;
        for (pass = 1; pass <= passes; pass++)
        {
            for (fx = 1; fx < _latticeSizeX - 1; fx++)
            {
                for (fy = 1; fy < _latticeSizeY - 1; fy++)
                {
                    if (_supportLevelsRef()[fx][fy] < 0) continue;

                    level = (int)(_supportLevelsRef()[fx][fy] - pass * _settingsx.MaxVerticalUnsupportedHeight);
                    // Levels below 2 are too close to the ground to need this.
                    if (level < 2) continue;

                    int left = _supportLevelsRef()[fx - 1][fy];
                    int right = _supportLevelsRef()[fx + 1][fy];
                    int front = _supportLevelsRef()[fx][fy + 1];
                    int back = _supportLevelsRef()[fx][fy - 1];
                    // A side counts as braced only when both neighbours reach level; !(right <
                    // level) is the same as right >= level.
                    bool bracedX = left >= level && !(right < level);
                    bool bracedY = front >= level && !(back < level);

                    if (!bracedX)
                    {
                        added = 0;
                        _setPointIndeces(ref probe, fx + 1, fy, level);
                        // The contour test runs before filling, so with
                        // PreventGenerationOutsidePlatform no column is started outside the shrunk
                        // dead-zone rectangle.
                        if (_PointCanExistContourTooClose(ref probe))
                            added = _markPointInLattice(fx + 1, fy, level, minGap, thickness, false);

                        if (added == 0)
                        {
                            _setPointIndeces(ref probe, fx - 1, fy, level);
                            if (_PointCanExistContourTooClose(ref probe))
                                _markPointInLattice(fx - 1, fy, level, minGap, thickness, false);
                        }
                    }
                    if (!bracedY)
                    {
                        added = 0;
                        _setPointIndeces(ref probe, fx, fy + 1, level);
                        if (_PointCanExistContourTooClose(ref probe))
                            added = _markPointInLattice(fx, fy + 1, level, minGap, thickness, false);

                        if (added == 0)
                        {
                            _setPointIndeces(ref probe, fx, fy - 1, level);
                            if (_PointCanExistContourTooClose(ref probe))
                                _markPointInLattice(fx, fy - 1, level, minGap, thickness, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills column (ix,iy) from grid level iz down to the platform, split into runs where the ray
    /// passes through the model. It returns 0 when the column already has a support level, or when
    /// an intersection came back with no hits. Otherwise it returns the number of runs _fillColumn
    /// wrote.
    /// </summary>
    private int _markPointInLattice(int ix, int iy, int iz, float minGap, float thickness, bool reserved)
    {
        if (_supportLevelsRef()[ix][iy] >= 0)
            return 0;

        List<ColorValue> hits = new List<ColorValue>();
        List<ColorValue> distinct = new List<ColorValue>();
        List<PointPair3> segments = new List<PointPair3>();
        Vector32 top = _topLeftVertex() + new Vector32(ix * _latticeSpacingXy, iy * _latticeSpacingXy, iz * _latticeSpacingZ);
        // The ray runs straight down from the grid point to Z 0 and is tested with the column
        // thickness, so near misses also count as hits.
        Vector32 bottom = new Vector32(top.ToVector2(), 0f);

        _startTimer(StringPool.GetString(313620390));
        bool intersects = _currentmodelparttree.Intersect(ref top, ref bottom, thickness, hits);
        _stopTimer(StringPool.GetString(313620390));

        if (intersects)
        {
            if (hits.Count == 0)
                return 0;

            // Hits are ordered by distance from the top point and thinned so that no two kept hits
            // lie within minGap of each other in Z.
            hits = hits.OrderBy(h => Math.Abs(h.Distance)).ToList();
            foreach (ColorValue hit in hits)
            {
                bool tooClose = false;
                foreach (ColorValue kept in distinct)
                {
                    if (Math.Abs(kept.Z - hit.Z) < minGap)
                    {
                        tooClose = true;
                        break;
                    }
                }
                if (!tooClose)
                    distinct.Add(hit);
            }

            // A negative distance on the nearest hit moves the start of the first run to that hit
            // and drops it, so the alternation below starts from there.
            if (distinct[0].Distance < 0f)
            {
                top = distinct[0].GetPosition();
                distinct.RemoveAt(0);
            }

            // Hits alternate between ending the current run and starting the next one. If the last
            // run is still open, it continues to the ground. For example, a top at Z 30 with hits
            // at 20 and 12 gives runs 30 to 20 and 12 to 0.
            bool open = true;
            for (int i = 0; i < distinct.Count; i++)
            {
                if (open)
                {
                    segments.Add(new PointPair3(top, distinct[i].GetPosition()));
                    open = false;
                }
                else
                {
                    top = distinct[i].GetPosition();
                    open = true;
                }
            }
            if (open)
                segments.Add(new PointPair3(top, new Vector32(top.ToVector2(), 0f)));
        }
        else
        {
            // With no intersection, a single run goes from the grid point straight to the ground.
            segments.Add(new PointPair3(top, new Vector32(top.ToVector2(), 0f)));
        }

        _startTimer(StringPool.GetString(313620371));
        int filled = _fillColumn(segments, ix, iy, _currentmodelparttree);
        _stopTimer(StringPool.GetString(313620371));
        return filled;
    }

    /// <summary>
    /// Converts each run into flags for column (ix,iy) and stores the highest start level in
    /// _supportedHeights, which also marks the column filled. A run that ends above the ground also
    /// queues a side tip in _supportstoMakebasic at its bottom level.
    /// </summary>
    private int _fillColumn(List<PointPair3> segments, int ix, int iy, VolumeMesher mesher)
    {
        int startLevel;
        int endLevel;
        int fz;
        int filled = 0;
        int topLevel = -1;
        List<ColorValue> hits;
        Vector32 start = Vector32.Zero;
        Vector32 end = Vector32.Zero;
        Vector32 hitPoint, nearest;

        foreach (PointPair3 segment in segments)
        {
            start = segment.first;
            end = segment.second;
            // The start drops one level below the run's top, clamped at 0. For example, with
            // FootHeight 1 and level spacing 2, a start at Z 30 gives (30 - 1) / 2 = 14.5,
            // truncated to 14, so the start level is 13.
            startLevel = ToLevelIndex(ref start) - 1;
            if (startLevel < 0)
                startLevel = 0;

            // For a run ending on the model, the bottom is raised one level, and one more if that
            // grid point would sit closer to the surface than 4 tip-beam diameters plus the tip
            // diameter. A run to Z 0 maps to level 0 and keeps it.
            endLevel = ToLevelIndex(ref end);
            if (endLevel > 0)
            {
                endLevel++;
                if (GetGridPoint(ix, iy, endLevel).Z - end.Z < 4f * _settingsx.TipBeamDiameter + _settingsx.DiameterTop)
                    endLevel++;
            }

            topLevel = Math.Max(topLevel, startLevel);
            // A run whose start and end both map to level 0 becomes a bare foot Node.
            if (endLevel == 0 && startLevel == 0)
            {
                _structure()[ix][iy][0] |= CellFlags.Node;
            }
            else if (endLevel < startLevel)
            {
                for (fz = endLevel; fz < startLevel; fz++)
                    _structure()[ix][iy][fz] |= CellFlags.VerticalUp;

                _structure()[ix][iy][startLevel] |= CellFlags.Node;

                if (endLevel > 0)
                {
                    hits = new List<ColorValue>();
                    Vector32 below = new Vector32(end.ToVector2(), 0f);
                    mesher.Intersect(ref start, ref below, 0f, hits);
                    hits = hits.OrderBy(h => Math.Abs(h.Distance)).ToList();
                    if (hits.Count > 0)
                    {
                        hitPoint = hits[0].GetPosition();
                        nearest = mesher.FindNearestVertex(ref hitPoint);
                        _supportstoMakebasic.Add(new SupportRecord(ix, iy, endLevel, hits[0].GetPosition(), nearest));
                    }
                    else
                    {
                        // If the straight ray misses, the rosette offsets are tried in order. Each
                        // aims ColumnThickness steps sideways and 2 ColumnThickness below the
                        // run's end, and the first hit is used. A stored value with Z under 0.5
                        // gets Z set to 1 and is normalized.
                        foreach (Vector2 offset in rosette)
                        {
                            hits.Clear();
                            Vector32 from = start;
                            Vector32 to = end + new Vector32(offset.X * _settingsx.ColumnThickness, offset.Y * _settingsx.ColumnThickness, -2f * _settingsx.ColumnThickness);
                            if (mesher.Intersect(ref from, ref to, 0f, hits) && hits.Count > 0)
                            {
                                hits = hits.OrderBy(h => Math.Abs(h.Distance)).ToList();
                                hitPoint = hits[0].GetPosition();
                                nearest = mesher.FindNearestVertex(ref hitPoint);
                                if (nearest.Z < 0.5f)
                                {
                                    nearest.Z = 1f;
                                    nearest.Normalize();
                                }
                                _supportstoMakebasic.Add(new SupportRecord(ix, iy, endLevel, hitPoint, nearest));
                                break;
                            }
                        }
                    }
                }
                filled++;
            }
        }

        // topLevel is the largest start level among the runs, or stays -1 when segments is empty.
        _supportLevelsRef()[ix][iy] = (short)topLevel;
        return filled;
    }

    /// <summary>
    /// The first pass places diagonals wherever they miss the model; the second pass thins them
    /// when thinOut is set. Up and down flags follow a checkerboard on column and level parity:
    /// DiagonalXUp only where fx and fz share parity, DiagonalXDown only where they differ, and
    /// likewise in Y. For example, column 2 gets XUp at levels 0, 2, 4 and XDown at 1, 3, 5, so the
    /// diagonals between columns 2 and 3 form a zigzag.
    /// </summary>
    private void _addDiagonals(bool thinOut, int stepX, int stepY)
    {
        int fx, fy, fz;
        bool isEvenX, isEvenY, isEvenZ;
        float thickness;
        int modX = 1;
        int modY = 1;
        Vector32 from = Vector32.Zero;
        Vector32 to = Vector32.Zero;

        thickness = _settingsx.ColumnThickness;
        for (fx = 0; fx < _latticeSizeX; fx++)
        {
            for (fy = 0; fy < _latticeSizeY; fy++)
            {
                // Unfilled columns get no diagonals.
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                isEvenX = (fx & 1) == 0;
                isEvenY = (fy & 1) == 0;
                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    isEvenZ = (fz & 1) == 0;
                    CellFlags cell = _structure()[fx][fy][fz];

                    if ((isEvenX && isEvenZ) || (!isEvenX && !isEvenZ))
                    {
                        // An up diagonal needs a point here and a point at (fx+1,fz+1), either a
                        // Node or the top of a vertical segment from (fx+1,fz). Its thick segment
                        // must also miss the model.
                        if (fx + 1 < _latticeSizeX && fz + 1 < _latticeSizeZ &&
                            ((cell & CellFlags.Node) == CellFlags.Node || (cell & CellFlags.VerticalUp) == CellFlags.VerticalUp) &&
                            ((_structure()[fx + 1][fy][fz + 1] & CellFlags.Node) == CellFlags.Node || (_structure()[fx + 1][fy][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp))
                        {
                            _setPointIndeces(ref from, fx, fy, fz);
                            _setPointIndeces(ref to, fx + 1, fy, fz + 1);
                            if (!_currentmodelparttree.Intersect(ref from, ref to, thickness, null))
                                _structure()[fx][fy][fz] |= CellFlags.DiagonalXUp;
                        }
                    }
                    if ((!isEvenX && isEvenZ) || (isEvenX && !isEvenZ))
                    {
                        // A down diagonal runs from (fx,fz+1) to (fx+1,fz). This column therefore
                        // needs a vertical segment from fz, which supplies the upper end, and the
                        // +X column needs a point at fz.
                        if (fx + 1 < _latticeSizeX && (_structure()[fx][fy][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp &&
                            ((_structure()[fx + 1][fy][fz] & CellFlags.Node) == CellFlags.Node || (_structure()[fx + 1][fy][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp))
                        {
                            _setPointIndeces(ref from, fx, fy, fz + 1);
                            _setPointIndeces(ref to, fx + 1, fy, fz);
                            if (!_currentmodelparttree.Intersect(ref from, ref to, thickness, null))
                                _structure()[fx][fy][fz] |= CellFlags.DiagonalXDown;
                        }
                    }
                    if ((isEvenY && isEvenZ) || (!isEvenY && !isEvenZ))
                    {
                        // The Y up diagonal uses the same end-point rules as the X case, with the
                        // +Y column as target.
                        if (fy + 1 < _latticeSizeY && fz + 1 < _latticeSizeZ &&
                            ((_structure()[fx][fy][fz] & CellFlags.Node) == CellFlags.Node || (_structure()[fx][fy][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp) &&
                            ((_structure()[fx][fy + 1][fz + 1] & CellFlags.Node) == CellFlags.Node || (_structure()[fx][fy + 1][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp))
                        {
                            _setPointIndeces(ref from, fx, fy, fz);
                            _setPointIndeces(ref to, fx, fy + 1, fz + 1);
                            if (!_currentmodelparttree.Intersect(ref from, ref to, thickness, null))
                                _structure()[fx][fy][fz] |= CellFlags.DiagonalYUp;
                        }
                    }
                    if ((!isEvenY && isEvenZ) || (isEvenY && !isEvenZ))
                    {
                        if (fy + 1 < _latticeSizeY && (_structure()[fx][fy][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp &&
                            ((_structure()[fx][fy + 1][fz] & CellFlags.Node) == CellFlags.Node || (_structure()[fx][fy + 1][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp))
                        {
                            _setPointIndeces(ref from, fx, fy, fz + 1);
                            _setPointIndeces(ref to, fx, fy + 1, fz);
                            if (!_currentmodelparttree.Intersect(ref from, ref to, thickness, null))
                                _structure()[fx][fy][fz] |= CellFlags.DiagonalYDown;
                        }
                    }
                }
            }
        }

        for (fx = 0; fx < _latticeSizeX; fx++)
        {
            for (fy = 0; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                isEvenX = (fx & 1) == 0;
                isEvenY = (fy & 1) == 0;
                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    isEvenZ = (fz & 1) == 0;
                    // Without thinOut, modX and modY stay at their initial 1 and nothing is
                    // removed. With it, only columns whose index is a multiple of stepX or stepY
                    // are thinned, and a step of 0 leaves the value at 1.
                    if (thinOut)
                    {
                        if (stepX > 0)
                            modX = fx % stepX;
                        if (stepY > 0)
                            modY = fy % stepY;
                    }

                    // A diagonal is dropped when both neighbouring columns carry the opposite
                    // diagonal at the same level. For example, stepX 3 thins columns 0, 3, 6 and
                    // so on.
                    if ((isEvenX && isEvenZ) || (!isEvenX && !isEvenZ))
                    {
                        if (fx + 1 < _latticeSizeX && fz + 1 < _latticeSizeZ && modX == 0 &&
                            (_structure()[fx][fy][fz] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp &&
                            (_structure()[fx - 1][fy][fz] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown &&
                            (_structure()[fx + 1][fy][fz] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown)
                            _structure()[fx][fy][fz] &= ~CellFlags.DiagonalXUp;
                    }
                    if ((!isEvenX && isEvenZ) || (isEvenX && !isEvenZ))
                    {
                        if (fx + 1 < _latticeSizeX && modX == 0 &&
                            (_structure()[fx][fy][fz] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown &&
                            (_structure()[fx - 1][fy][fz] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp &&
                            (_structure()[fx + 1][fy][fz] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp)
                            _structure()[fx][fy][fz] &= ~CellFlags.DiagonalXDown;
                    }
                    if ((isEvenY && isEvenZ) || (!isEvenY && !isEvenZ))
                    {
                        if (fy + 1 < _latticeSizeY && fz + 1 < _latticeSizeZ && modY == 0 &&
                            (_structure()[fx][fy][fz] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp &&
                            (_structure()[fx][fy - 1][fz] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown &&
                            (_structure()[fx][fy + 1][fz] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown)
                            _structure()[fx][fy][fz] &= ~CellFlags.DiagonalYUp;
                    }
                    if ((!isEvenY && isEvenZ) || (isEvenY && !isEvenZ))
                    {
                        if (fy + 1 < _latticeSizeY && modY == 0 &&
                            (_structure()[fx][fy][fz] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown &&
                            (_structure()[fx][fy - 1][fz] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp &&
                            (_structure()[fx][fy + 1][fz] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp)
                            _structure()[fx][fy][fz] &= ~CellFlags.DiagonalYDown;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Computes the downward-limited tip direction and the tip end TopBeamLength along it. It then
    /// tests the segment from the tip end to the grid point with TipBeamDiameter; true means the
    /// segment hits the model. gridPoint, direction and tipEnd are left filled for the caller.
    /// </summary>
    private bool _tipPathBlocked(SupportPoint point, int ix, int iy, int iz, ref Vector32 gridPoint, ref Vector32 direction, ref Vector32 tipEnd)
    {
        _setPointIndeces(ref gridPoint, ix, iy, iz);
        _limitDirection(ref point.WorldDirection, out direction, false);
        _tipEnd(ref point.WorldPosition, ref direction, out tipEnd);
        return _currentmodelparttree.Intersect(ref tipEnd, ref gridPoint, _settingsx.TipBeamDiameter, null);
    }

    /// <summary>
    /// Returns true when the segment between the two grid points, thickened by thickness,
    /// intersects the model. Callers add a beam only when it returns false.
    /// </summary>
    private bool _distanceCheck(int ix, int iy, int iz, int x, int y, int z, float thickness)
    {
        _setPointIndeces(ref _point0, ix, iy, iz);
        _setPointIndeces(ref _point1, x, y, z);
        return _currentmodelparttree.Intersect(ref _point0, ref _point1, thickness, null);
    }

    /// <summary>
    /// Clamps the slope, then normalizes. With upward set, Z is raised to at least the horizontal
    /// length, so (1,0,0) becomes about (0.707,0,0.707). Otherwise Z is lowered to at most
    /// -horizontal * tan(overhang): with 30 degrees, (1,0,0) gets Z -0.577 and normalizes to about
    /// (0.866,0,-0.5).
    /// </summary>
    private void _limitDirection(ref Vector32 direction, out Vector32 limited, bool upward)
    {
        limited = direction;
        Vector2 horizontal;
        if (upward)
        {
            horizontal = direction.ToVector2();
            float minZ = horizontal.Length();
            if (limited.Z < minZ)
                limited.Z = minZ;
        }
        else
        {
            horizontal = direction.ToVector2();
            float maxZ = -horizontal.Length() * _angleTangent;
            if (limited.Z > maxZ)
                limited.Z = maxZ;
        }
        limited.Normalize();
    }

    /// <summary>
    /// Steps TipContactDepth back along the direction, so the contact lies on the opposite side of
    /// the position from the tip end.
    /// </summary>
    private void _contactPoint(ref Vector32 position, ref Vector32 direction, out Vector32 contact)
    {
        contact = position - direction * _settingsx.TipContactDepth;
    }

    /// <summary>
    /// The tip end lies TopBeamLength along the direction from the position.
    /// </summary>
    private void _tipEnd(ref Vector32 position, ref Vector32 direction, out Vector32 end)
    {
        float length = _settingsx.TopBeamLength;
        end = position + length * direction;
    }

    /// <summary>
    /// Looks for an existing point at level iz among columns ix+from to ix+to-1 and iy+from to
    /// iy+to-1; with 0 and 2, these are the four corners that Build filled for this point. The
    /// candidate's tip path must miss the model. Within each dx the first clear dy wins and the
    /// inner loop breaks, and a later candidate is tried only when it is no farther than the best
    /// so far. The chosen cell gets TipAnchor and a record in _supportstoMake.
    /// </summary>
    private bool _attachToNearbyColumn(SupportPoint point, int ix, int iy, int iz, int from, int to)
    {
        if (iz < 0)
            return false;

        int dx, dy, cx, cy;
        bool found = false;
        int bestX = 0;
        int bestY = 0;
        float bestDistance = float.MaxValue;
        float distance;
        Vector32 gridPoint = Vector32.Zero;
        Vector32 tipEnd = Vector32.Zero;
        Vector32 direction = Vector32.Zero;

        for (dx = from; dx < to; dx++)
        {
            for (dy = from; dy < to; dy++)
            {
                cx = ix + dx;
                cy = iy + dy;
                if (!_pointExists(cx, cy, iz))
                    continue;

                // Squared horizontal distance is enough to compare candidates.
                distance = (GetGridPoint(cx, cy, iz).ToVector2() - point.WorldPosition.ToVector2()).LengthSquared();
                if (!found || !(distance > bestDistance))
                {
                    if (!_tipPathBlocked(point, cx, cy, iz, ref gridPoint, ref direction, ref tipEnd))
                    {
                        bestX = cx;
                        bestY = cy;
                        found = true;
                        bestDistance = distance;
                        break;
                    }
                }
            }
        }

        if (!found)
            return false;

        // The record keeps the raw position and direction; limiting happens when tips are built.
        _supportstoMake.Add(new SupportRecord(bestX, bestY, iz, point.WorldPosition, point.WorldDirection));
        _structure()[bestX][bestY][iz] |= CellFlags.TipAnchor;
        return true;
    }

    /// <summary>
    /// Routes each support point in the order given, which is highest first when called from Build.
    /// Points under Z 0.05 are skipped, and points under _topStructureMaxDistance become platform
    /// tips. The rest try a column one level under their own, then one more level down, and finally
    /// a bridge.
    /// </summary>
    private void _connectSupportPoints(List<SupportPoint> supportPoints)
    {
        Vector32 position;
        int ix, iy, level;
        bool attached;

        foreach (SupportPoint sp in supportPoints)
        {
            if (sp.WorldPosition.Z < 0.05f)
                continue;

            if (sp.WorldPosition.Z < _topStructureMaxDistance)
            {
                _platformTips.Add(new PointPair2(sp.WorldPosition, sp.WorldDirection));
                continue;
            }

            position = sp.WorldPosition;
            ix = ToColumnIndexX(ref position);
            iy = ToColumnIndexY(ref position);
            // The attach level is one below the point's level, clamped at 0, so the tip reaches
            // down to the column.
            level = ToLevelIndex(ref position) - 1;
            if (level < 0)
                level = 0;

            attached = _attachToNearbyColumn(sp, ix, iy, level, 0, 2);
            if (!attached && level > 0)
            {
                level--;
                attached = _attachToNearbyColumn(sp, ix, iy, level, 0, 2);
            }
            if (!attached)
                _addBridgeSupport(sp);
        }
    }

    /// <summary>
    /// Builds a bridge when the point cannot reach a column. The tip must reach its end without
    /// touching the model, and a straight drop from the tip end must land on the model. Otherwise
    /// it returns false and nothing is added to any list.
    /// </summary>
    private bool _addBridgeSupport(SupportPoint point)
    {
        List<ColorValue> hits;
        Vector32 nearest, tipEnd, start, hitPoint, direction;

        _limitDirection(ref point.WorldDirection, out direction, false);
        _tipEnd(ref point.WorldPosition, ref direction, out tipEnd);
        // The blocked-path test starts 0.1 along the raw direction rather than at the surface
        // point itself.
        start = point.WorldPosition + 0.1f * point.WorldDirection;
        if (_currentmodelparttree.Intersect(ref start, ref tipEnd, 0f, null))
            return false;

        Vector32 ground = new Vector32(tipEnd.ToVector2(), 0f);
        hits = new List<ColorValue>();
        if (_currentmodelparttree.Intersect(ref tipEnd, ref ground, 0f, hits))
        {
            if (hits.Count == 0)
                return false;

            hits = hits.OrderBy(h => Math.Abs(h.Distance)).ToList();
            hitPoint = hits[0].GetPosition();
            nearest = _currentmodelparttree.FindNearestVertex(ref hitPoint);
            // PointGroup holds the point, its direction, the landing hit, FindNearestVertex's
            // result for that hit (later used as the landing tip's direction) and the tip end.
            _topStructurePoints.Add(new PointGroup(point.WorldPosition, point.WorldDirection, hits[0].GetPosition(), nearest, tipEnd));
            return true;
        }
        return false;
    }

    private void _prepareLattice()
    {
    }

    /// <summary>
    /// Sizes the grid to the model bounds plus 10.5 spacings on each side in X and Y; in Z it runs
    /// from FootHeight up to the top of the bounds. Counts are floor(extent / spacing) + 1. For
    /// example, X bounds 0 to 20 with spacing 2 give origin -21 and upper 41, so 62 / 2 + 1 = 32
    /// columns.
    /// </summary>
    private void _initializeLattice(BoundingBox3 bounds)
    {
        float margin = 10.5f;
        _latticeSpacingXy = _settingsx.LatticeSpacing;
        _latticeSpacingZ = _settingsx.LatticeSpacing + _settingsx.ExtraVerticalStiffness;
        // The origin's Z is FootHeight rather than the model's minimum Z; ToLevelIndex measures
        // from the same value.
        _topLeftVertex(new Vector32(bounds.GetMin().X - margin * _latticeSpacingXy, bounds.GetMin().Y - margin * _latticeSpacingXy, _settingsx.FootHeight));
        Vector32 upper = bounds.GetMax() + new Vector32(margin * _latticeSpacingXy, margin * _latticeSpacingXy, 0f);
        _latticeSizeX = (int)((upper.X - _topLeftVertex().X) / _latticeSpacingXy) + 1;
        _latticeSizeY = (int)((upper.Y - _topLeftVertex().Y) / _latticeSpacingXy) + 1;
        _latticeSizeZ = (int)((upper.Z - _topLeftVertex().Z) / _latticeSpacingZ) + 1;

        _structure(new CellFlags[_latticeSizeX][][]);
        _supportLevelsRef(new int[_latticeSizeX][]);
        for (int fx = 0; fx < _structure().Length; fx++)
        {
            _structure()[fx] = new CellFlags[_latticeSizeY][];
            _supportLevelsRef()[fx] = new int[_latticeSizeY];
            // Every column starts at -1, the unfilled marker the passes check.
            RandomUtil.FillArray(_supportLevelsRef()[fx], -1);
            for (int fy = 0; fy < _structure()[fx].Length; fy++)
                _structure()[fx][fy] = new CellFlags[_latticeSizeZ];
        }
    }

    /// <summary>
    /// Same mapping as _setPointIndeces, but it returns a new vector.
    /// </summary>
    public Vector32 GetGridPoint(int ix, int iy, int iz)
    {
        Vector32 point = new Vector32()
        {
            X = _topLeftVertex().X + ix * _latticeSpacingXy,
            Y = _topLeftVertex().Y + iy * _latticeSpacingXy,
            Z = _topLeftVertex().Z + iz * _latticeSpacingZ
        };
        return point;
    }

    private void _setPointIndeces(ref Vector32 aPoint, int aX, int aY, int aZ)
    {
        aPoint.X = _topLeftVertex().X + _latticeSpacingXy * aX;
        aPoint.Y = _topLeftVertex().Y + _latticeSpacingXy * aY;
        aPoint.Z = _topLeftVertex().Z + _latticeSpacingZ * aZ;
    }

    /// <summary>
    /// Truncates toward zero and clamps to the range 0 to _latticeSizeX, so a point inside a cell
    /// maps to its lower corner.
    /// </summary>
    public int ToColumnIndexX(ref Vector32 point)
    {
        return MathUtil.Clamp((int)((point.X - _topLeftVertex().X) / _latticeSpacingXy), 0, _latticeSizeX);
    }

    public int ToColumnIndexY(ref Vector32 point)
    {
        return MathUtil.Clamp((int)((point.Y - _topLeftVertex().Y) / _latticeSpacingXy), 0, _latticeSizeY);
    }

    /// <summary>
    /// Levels are measured from FootHeight, which equals the grid origin's Z.
    /// </summary>
    public int ToLevelIndex(ref Vector32 point)
    {
        return MathUtil.Clamp((int)((point.Z - _settingsx.FootHeight) / _latticeSpacingZ), 0, _latticeSizeZ);
    }

    /// <summary>
    /// Rounds each axis to the nearest index, with halves going away from zero and no clamping: 2.5
    /// becomes 3 and -2.5 becomes -3.
    /// </summary>
    public IntVector32 ToGridIndex(ref Vector32 point)
    {
        float x = (point.X - _topLeftVertex().X) / _latticeSpacingXy;
        float y = (point.Y - _topLeftVertex().Y) / _latticeSpacingXy;
        float z = (point.Z - _settingsx.FootHeight) / _latticeSpacingZ;
        return new IntVector32(
            (int)Math.Round((double)x, MidpointRounding.AwayFromZero),
            (int)Math.Round((double)y, MidpointRounding.AwayFromZero),
            (int)Math.Round((double)z, MidpointRounding.AwayFromZero));
    }

    /// <summary>
    /// These unit face and vertex counts of cylinders and profile discs size the tip, bridge and
    /// platform mesh arrays.
    /// </summary>
    private int _cylinderFaceCount()
    {
        return CylinderShape.GetUnitFaceCount();
    }

    private int _cylinderVertexCount()
    {
        return CylinderShape.GetUnitVertexCount();
    }

    private int _profileFaceCount()
    {
        return CanvasSettings.ProfileVertexCount();
    }

    private int _profileVertexCount()
    {
        return CanvasSettings.ProfilePointCount();
    }

    /// <summary>
    /// Adds four child meshes in order: lattice, column and side tips, bridges, platform tips.
    /// Build must already have filled the grid and the record lists.
    /// </summary>
    public void AddMeshes()
    {
        _startTimer(StringPool.GetString(313618530));
        ConnectedMesh lattice = BuildLatticeMesh();
        GetChildren().Add(lattice);
        _stopTimer(StringPool.GetString(313618530));

        _startTimer(StringPool.GetString(313618519));
        ConnectedMesh tips = _buildTipMesh();
        GetChildren().Add(tips);
        _stopTimer(StringPool.GetString(313618519));

        _startTimer(StringPool.GetString(313618500));
        ConnectedMesh bridges = _buildBridgeMesh();
        GetChildren().Add(bridges);
        _stopTimer(StringPool.GetString(313618500));

        _startTimer(StringPool.GetString(313618481));
        ConnectedMesh platformTips = _buildPlatformTipMesh();
        GetChildren().Add(platformTips);
        _stopTimer(StringPool.GetString(313618481));
    }

    /// <summary>
    /// Writes the beam-graph form of the same structure into the caller's lists. Column beams come
    /// first, because braces and tips look up the column beams stored per cell in columns. Joint
    /// diameters are ColumnThickness scaled by 1.3.
    /// </summary>
    public void Generate(SupportLattice2 source, FSupportLargeLatticeSettings settings, StlModel model, List<BeamNode> nodes, List<Beam> beams, List<BeamElement> braces)
    {
        model.FindAttachedByKey(AttachmentKind.None);
        ShapeKind beamShape = ShapeKind.SquareBeam;
        ShapeKind footShape = ShapeKind.SquareBeam;
        float thicknessFactor = 1.3f;
        // columns[x,y] stays null for unfilled columns.
        List<Beam>[,] columns = new List<Beam>[_latticeSizeX, _latticeSizeY];
        _addColumns(nodes, beams, columns, settings, beamShape, footShape, thicknessFactor);
        _addCrossBraces(braces, columns);
        _addColumnTips(columns, nodes, beams, beamShape, thicknessFactor);
        _addSideTips(columns, nodes, beams, beamShape, thicknessFactor);
        _addBridges(nodes, beams, beamShape, thicknessFactor);
        _addPlatformTips(nodes, beams, beamShape, footShape, thicknessFactor);
    }

    /// <summary>
    /// For each filled column, walks its points bottom-up and keeps only run ends: a point with
    /// points directly above and below is skipped unless anchored. Each kept node records whether a
    /// beam starts there (VerticalUp) and whether one ends there (segment from below). A beam joins
    /// consecutive kept nodes when the first starts and the next ends. For example, VerticalUp on 0
    /// to 3 and Node on 4 give a foot at level 0 and a joint at 4 joined by one column beam.
    /// </summary>
    private void _addColumns(List<BeamNode> nodes, List<Beam> beams, List<Beam>[,] columns, FSupportLargeLatticeSettings settings, ShapeKind beamShape, ShapeKind footShape, float factor)
    {
        int fx, fy, fz;
        List<BeamNode> columnNodes = new List<BeamNode>();
        List<bool> startsBeam = new List<bool>();
        List<bool> endsBeam = new List<bool>();

        for (fx = 0; fx < _latticeSizeX; fx++)
        {
            for (fy = 0; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                columns[fx, fy] = new List<Beam>();
                columnNodes.Clear();
                startsBeam.Clear();
                endsBeam.Clear();

                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    if (!_pointExists(fx, fy, fz))
                        continue;

                    if (fz > 0 && fz < _latticeSizeZ - 1 && _pointExists(fx, fy, fz - 1) && _pointExists(fx, fy, fz + 1) &&
                        (_structure()[fx][fy][fz] & CellFlags.TipAnchor) != CellFlags.TipAnchor)
                        continue;

                    bool fromBelow = false;
                    if (fz > 0 && (_structure()[fx][fy][fz - 1] & CellFlags.VerticalUp) == CellFlags.VerticalUp)
                        fromBelow = true;

                    bool upward = false;
                    if ((_structure()[fx][fy][fz] & CellFlags.VerticalUp) == CellFlags.VerticalUp)
                        upward = true;

                    // Level-0 nodes sit half a foot height below the grid origin, that is at 0.5 *
                    // FootHeight above Z 0.
                    float footOffset = 0f;
                    if (fz == 0)
                        footOffset = 0.5f * settings.FootHeight;

                    Vector32 position = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * fy, fz * _latticeSpacingZ - footOffset);
                    if (fz == 0)
                    {
                        // A foot without a vertical segment gets a short beam up to a joint lifted
                        // by the larger of 0.51 * thickness * factor and 0.6 * FootHeight, so the
                        // foot still carries a beam.
                        if (!upward)
                        {
                            float lift = Math.Max(0.51f * settings.ColumnThickness * factor, 0.6f * settings.FootHeight);
                            Vector32 lifted = position + new Vector32(0f, 0f, lift);
                            columnNodes.Add(new BeamNode(footShape, NodeKind.Foot, ref position, settings.DiameterFootBottom, settings.DiameterFootTop, settings.FootHeight));
                            startsBeam.Add(true);
                            endsBeam.Add(false);
                            columnNodes.Add(new BeamNode(NodeKind.Joint, ref lifted, settings.ColumnThickness * factor));
                            startsBeam.Add(false);
                            endsBeam.Add(true);
                        }
                        else
                        {
                            columnNodes.Add(new BeamNode(footShape, NodeKind.Foot, ref position, settings.DiameterFootBottom, settings.DiameterFootTop, settings.FootHeight));
                            startsBeam.Add(upward);
                            endsBeam.Add(fromBelow);
                        }
                    }
                    else if (!upward && !fromBelow)
                    {
                        float lift = 0.5f * settings.ColumnThickness;
                        Vector32 lifted = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * fy, fz * _latticeSpacingZ + lift);
                        columnNodes.Add(new BeamNode(NodeKind.Joint, ref position, settings.ColumnThickness * factor));
                        startsBeam.Add(true);
                        endsBeam.Add(false);
                        columnNodes.Add(new BeamNode(NodeKind.Joint, ref lifted, settings.ColumnThickness * factor));
                        startsBeam.Add(false);
                        endsBeam.Add(true);
                    }
                    else
                    {
                        columnNodes.Add(new BeamNode(NodeKind.Joint, ref position, settings.ColumnThickness * factor));
                        startsBeam.Add(upward);
                        endsBeam.Add(fromBelow);
                    }
                }

                for (int i = 0; i < columnNodes.Count - 1; i++)
                {
                    if (startsBeam[i] && endsBeam[i + 1])
                    {
                        Beam beam = new Beam(beamShape, BeamKind.Column, columnNodes[i], columnNodes[i + 1], settings.ColumnThickness, settings.ColumnThickness);
                        beams.Add(beam);
                        columns[fx, fy].Add(beam);
                    }
                }
                nodes.AddRange(columnNodes);
            }
        }
    }

    /// <summary>
    /// For each anchored record, finds the first column beam spanning the anchor height. It adds a
    /// tip node at the contact point, a joint at the tip end, a tip beam between them tapering from
    /// TipBeamDiameter to ColumnThickness, and a brace from the joint to the column beam's nearest
    /// node. Records whose column has no spanning beam are skipped.
    /// </summary>
    private void _addColumnTips(List<Beam>[,] columns, List<BeamNode> nodes, List<Beam> beams, ShapeKind shape, float factor)
    {
        BeamNode joint, tip, columnNode;
        Beam column, tipBeam, connector;
        Vector32 direction = Vector32.Zero;
        Vector32 contact = Vector32.Zero;
        Vector32 tipEnd = Vector32.Zero;
        Vector32 referencePoint = Vector32.Zero;

        foreach (SupportRecord record in _supportstoMake)
        {
            _limitDirection(ref record.Direction, out direction, false);
            _contactPoint(ref record.Position, ref record.Direction, out contact);
            _tipEnd(ref record.Position, ref direction, out tipEnd);
            _setPointIndeces(ref referencePoint, record.CellX, record.CellY, record.CellZ);

            column = columns[record.CellX, record.CellY].Where(b => b.SpansPosition(referencePoint.Z)).FirstOrDefault();
            if (column != null)
            {
                columnNode = column.GetNearestNode(referencePoint.Z);
                joint = new BeamNode(NodeKind.Joint, ref tipEnd, _settingsx.ColumnThickness * factor);
                tip = new BeamNode(NodeKind.Tip, ref contact, _settingsx.DiameterTop);
                tipBeam = new Beam(shape, BeamKind.Tip, tip, joint, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness);
                connector = new Beam(shape, BeamKind.Brace, joint, columnNode, _settingsx.ColumnThickness, _settingsx.ColumnThickness);
                nodes.Add(joint);
                nodes.Add(tip);
                beams.Add(tipBeam);
                beams.Add(connector);
            }
        }
    }

    /// <summary>
    /// Builds side tips from _supportstoMakebasic the same way, with the direction limited upward.
    /// A record is skipped when its cell has neither a point nor a tip anchor any more, or when a
    /// diagonal already runs down from it.
    /// </summary>
    private void _addSideTips(List<Beam>[,] columns, List<BeamNode> nodes, List<Beam> beams, ShapeKind shape, float factor)
    {
        BeamNode joint, tip, columnNode;
        Beam column, tipBeam, connector;
        Vector32 direction = Vector32.Zero;
        Vector32 contact = Vector32.Zero;
        Vector32 tipEnd = Vector32.Zero;
        Vector32 referencePoint = Vector32.Zero;

        foreach (SupportRecord record in _supportstoMakebasic)
        {
            if (!_pointExists(record.CellX, record.CellY, record.CellZ) &&
                (_structure()[record.CellX][record.CellY][record.CellZ] & CellFlags.TipAnchor) != CellFlags.TipAnchor)
                continue;

            if (_pointIsSupportedByOneBelow(record.CellX, record.CellY, record.CellZ))
                continue;

            _limitDirection(ref record.Direction, out direction, true);
            _contactPoint(ref record.Position, ref record.Direction, out contact);
            _tipEnd(ref record.Position, ref direction, out tipEnd);
            _setPointIndeces(ref referencePoint, record.CellX, record.CellY, record.CellZ);

            column = columns[record.CellX, record.CellY].Where(b => b.SpansPosition(referencePoint.Z)).FirstOrDefault();
            if (column != null)
            {
                columnNode = column.GetNearestNode(referencePoint.Z);
                joint = new BeamNode(NodeKind.Joint, ref tipEnd, _settingsx.ColumnThickness * factor);
                tip = new BeamNode(NodeKind.Tip, ref contact, _settingsx.DiameterTop);
                tipBeam = new Beam(shape, BeamKind.Tip, tip, joint, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness);
                connector = new Beam(shape, BeamKind.Brace, joint, columnNode, _settingsx.ColumnThickness, _settingsx.ColumnThickness);
                nodes.Add(joint);
                nodes.Add(tip);
                beams.Add(tipBeam);
                beams.Add(connector);
            }
        }
    }

    /// <summary>
    /// Turns each diagonal flag into a BeamElement between the two column beams that span the
    /// diagonal's end heights, placed by ratio along each beam. Brace width is 0.8 *
    /// ColumnThickness, and height is 1.5 * width plus ExtraVerticalStiffness. A diagonal is
    /// dropped when either column has no beam at that height.
    /// </summary>
    private void _addCrossBraces(List<BeamElement> braces, List<Beam>[,] columns)
    {
        int fx, fy, fz;
        float width = _settingsx.ColumnThickness * 0.8f;
        float height = width * 1.5f + _settingsx.ExtraVerticalStiffness;

        for (fx = 0; fx < _latticeSizeX; fx++)
        {
            for (fy = 0; fy < _latticeSizeY; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    if ((_structure()[fx][fy][fz] & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp)
                    {
                        Vector32 start = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * fy, _latticeSpacingZ * fz);
                        Vector32 end = _topLeftVertex() + new Vector32(_latticeSpacingXy * (fx + 1), _latticeSpacingXy * fy, _latticeSpacingZ * (fz + 1));
                        // At level 0 the lower end is lifted so that half the brace height stays
                        // above Z 0. For example, height 3 with start Z 1 gives 1 - 1.5 < 0, so
                        // start Z becomes 1.503.
                        if (fz == 0 && start.Z - 0.5f * height < 0f)
                            start.Z = 0.501f * height;

                        Beam first = columns[fx, fy].Where(b => b.SpansPosition(start.Z)).FirstOrDefault();
                        Beam second = columns[fx + 1, fy].Where(b => b.SpansPosition(end.Z)).FirstOrDefault();
                        if (first != null && second != null)
                            braces.Add(new BeamElement(first, first.GetRatioAt(start.Z), second, second.GetRatioAt(end.Z), height, width, ConnectionRole.Default));
                    }
                    if ((_structure()[fx][fy][fz] & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp)
                    {
                        Vector32 start = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * fy, _latticeSpacingZ * fz);
                        Vector32 end = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * (fy + 1), _latticeSpacingZ * (fz + 1));
                        if (fz == 0 && start.Z - 0.5f * height < 0f)
                            start.Z = 0.501f * height;

                        Beam first = columns[fx, fy].Where(b => b.SpansPosition(start.Z)).FirstOrDefault();
                        Beam second = columns[fx, fy + 1].Where(b => b.SpansPosition(end.Z)).FirstOrDefault();
                        if (first != null && second != null)
                            braces.Add(new BeamElement(first, first.GetRatioAt(start.Z), second, second.GetRatioAt(end.Z), height, width, ConnectionRole.Default));
                    }
                    if ((_structure()[fx][fy][fz] & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown)
                    {
                        Vector32 start = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * fy, _latticeSpacingZ * (fz + 1));
                        Vector32 end = _topLeftVertex() + new Vector32(_latticeSpacingXy * (fx + 1), _latticeSpacingXy * fy, _latticeSpacingZ * fz);
                        if (fz == 0 && end.Z - 0.5f * height < 0f)
                            end.Z = 0.501f * height;

                        Beam first = columns[fx, fy].Where(b => b.SpansPosition(start.Z)).FirstOrDefault();
                        Beam second = columns[fx + 1, fy].Where(b => b.SpansPosition(end.Z)).FirstOrDefault();
                        if (first != null && second != null)
                            braces.Add(new BeamElement(first, first.GetRatioAt(start.Z), second, second.GetRatioAt(end.Z), height, width, ConnectionRole.Default));
                    }
                    if ((_structure()[fx][fy][fz] & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown)
                    {
                        Vector32 start = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * fy, _latticeSpacingZ * (fz + 1));
                        Vector32 end = _topLeftVertex() + new Vector32(_latticeSpacingXy * fx, _latticeSpacingXy * (fy + 1), _latticeSpacingZ * fz);
                        if (fz == 0 && end.Z - 0.5f * height < 0f)
                            end.Z = 0.501f * height;

                        Beam first = columns[fx, fy].Where(b => b.SpansPosition(start.Z)).FirstOrDefault();
                        Beam second = columns[fx, fy + 1].Where(b => b.SpansPosition(end.Z)).FirstOrDefault();
                        if (first != null && second != null)
                            braces.Add(new BeamElement(first, first.GetRatioAt(start.Z), second, second.GetRatioAt(end.Z), height, width, ConnectionRole.Default));
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each bridge, adds a start tip at the support point's contact, a middle joint at the
    /// stored tip end, and an end tip on the model below. If the landing lies within directLimit in
    /// Z of the middle joint, one tip beam links them. Otherwise an elbow joint goes TopBeamLength
    /// along the upward-limited landing direction, with a brace from middle to elbow and a tip beam
    /// from landing to elbow. For example, ColumnThickness 1 and TopBeamLength 3 give a directLimit
    /// of 6.
    /// </summary>
    private void _addBridges(List<BeamNode> nodes, List<Beam> beams, ShapeKind shape, float factor)
    {
        float directLimit = (_settingsx.ColumnThickness + _settingsx.TopBeamLength) * 1.5f;
        Vector32 startDirection = Vector32.Zero;
        Vector32 startContact = Vector32.Zero;
        Vector32 startEnd = Vector32.Zero;
        Vector32 endDirection = Vector32.Zero;
        Vector32 endContact = Vector32.Zero;
        Vector32 endEnd = Vector32.Zero;

        foreach (PointGroup group in _topStructurePoints)
        {
            _limitDirection(ref group.PointB, out startDirection, false);
            _contactPoint(ref group.PointA, ref startDirection, out startContact);
            _tipEnd(ref group.PointA, ref startDirection, out startEnd);
            _limitDirection(ref group.PointD, out endDirection, true);
            _contactPoint(ref group.PointC, ref endDirection, out endContact);
            _tipEnd(ref group.PointC, ref endDirection, out endEnd);

            BeamNode startTip = new BeamNode(NodeKind.Tip, ref startContact, _settingsx.DiameterTop);
            BeamNode middle = new BeamNode(NodeKind.Joint, ref group.PointE, _settingsx.ColumnThickness * factor);
            BeamNode endTip = new BeamNode(NodeKind.Tip, ref endContact, _settingsx.DiameterTop);
            nodes.Add(startTip);
            nodes.Add(middle);
            nodes.Add(endTip);
            beams.Add(new Beam(shape, BeamKind.Tip, startTip, middle, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness));

            if (Math.Abs(group.PointC.Z - group.PointE.Z) < directLimit)
            {
                beams.Add(new Beam(shape, BeamKind.Tip, endTip, middle, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness));
            }
            else
            {
                BeamNode elbow = new BeamNode(NodeKind.Joint, ref endEnd, _settingsx.ColumnThickness * factor);
                nodes.Add(elbow);
                beams.Add(new Beam(shape, BeamKind.Brace, middle, elbow, _settingsx.ColumnThickness, _settingsx.ColumnThickness));
                beams.Add(new Beam(shape, BeamKind.Tip, endTip, elbow, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness));
            }
        }
    }

    /// <summary>
    /// Handles three cases by point height. Below halfTop + 0.1 nothing is added. Below
    /// TopBeamLength, one tip beam runs from the contact straight down to a foot under it. Higher
    /// points get a tip beam to a joint at the tip end, raised to at least half a column plus 0.1,
    /// and a column from that joint to a foot. For example, DiameterTop 0.6 and TopBeamLength 3
    /// split the cases at Z 0.4 and 3.
    /// </summary>
    private void _addPlatformTips(List<BeamNode> nodes, List<Beam> beams, ShapeKind shape, ShapeKind footShape, float factor)
    {
        BeamNode tip, joint, foot;
        Beam tipBeam, column;
        float halfColumn = _settingsx.ColumnThickness / 2f;
        float halfTop = _settingsx.DiameterTop / 2f;
        float minHeight = halfTop + 0.1f;
        float maxTipHeight = _settingsx.TopBeamLength;
        Vector32 direction = Vector32.Zero;
        Vector32 contact = Vector32.Zero;
        Vector32 tipEnd = Vector32.Zero;
        Vector32 footPoint = Vector32.Zero;

        foreach (PointPair2 pair in _platformTips)
        {
            _limitDirection(ref pair.End, out direction, false);
            _contactPoint(ref pair.Start, ref direction, out contact);
            _tipEnd(ref pair.Start, ref direction, out tipEnd);

            if (pair.Start.Z < minHeight)
            {
                footPoint.SetXY(contact.ToVector2());
            }
            else if (pair.Start.Z < maxTipHeight && pair.Start.Z >= minHeight)
            {
                footPoint.SetXY(contact.ToVector2());
                // Feet sit at half the foot height, matching the level-0 nodes of the columns.
                footPoint.Z = 0.5f * _settingsx.FootHeight;
                tip = new BeamNode(NodeKind.Tip, ref contact, _settingsx.DiameterTop);
                foot = new BeamNode(footShape, NodeKind.Foot, ref footPoint, _settingsx.DiameterFootBottom, _settingsx.DiameterFootTop, _settingsx.FootHeight);
                tipBeam = new Beam(shape, BeamKind.Tip, tip, foot, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness);
                nodes.Add(tip);
                nodes.Add(foot);
                beams.Add(tipBeam);
            }
            else
            {
                footPoint.SetXY(tipEnd.ToVector2());
                if (tipEnd.Z < halfColumn + 0.1f)
                    tipEnd.Z = halfColumn + 0.1f;

                footPoint.Z = 0.5f * _settingsx.FootHeight;
                tip = new BeamNode(NodeKind.Tip, ref contact, _settingsx.DiameterTop);
                joint = new BeamNode(NodeKind.Joint, ref tipEnd, _settingsx.ColumnThickness * factor);
                foot = new BeamNode(footShape, NodeKind.Foot, ref footPoint, _settingsx.DiameterFootBottom, _settingsx.DiameterFootTop, _settingsx.FootHeight);
                tipBeam = new Beam(shape, BeamKind.Tip, tip, joint, _settingsx.TipBeamDiameter, _settingsx.ColumnThickness);
                column = new Beam(shape, BeamKind.Column, joint, foot, _settingsx.ColumnThickness, _settingsx.ColumnThickness);
                nodes.Add(tip);
                nodes.Add(joint);
                nodes.Add(foot);
                beams.Add(tipBeam);
                beams.Add(column);
            }
        }
    }

    /// <summary>
    /// Makes three passes over the same cells in the same order. The first allocates a prism for
    /// each existing point with a running vertex offset. The second emits triangles that join
    /// prisms by vertical and diagonal quads or close their open faces. The third copies prism
    /// vertices into one array in that order. Because both counts use 12 vertices per prism and 16
    /// at level 0, each prism's Level equals the index of its first copied vertex.
    /// </summary>
    public ConnectedMesh BuildLatticeMesh()
    {
        int fx, fy, fz;
        int baseIndex;
        int prismCount = 0;
        int vertexCount = 0;
        int vertexIndex;
        List<Triangle> triangles;
        PrismMesh2[][][] prisms;
        Vector32[] vertices;
        PrismMesh2 prism;
        CellFlags cell;
        Vector32 origin = _topLeftVertex();

        prisms = new PrismMesh2[_latticeSizeX][][];
        for (fx = 0; fx < prisms.Length; fx++)
        {
            prisms[fx] = new PrismMesh2[_latticeSizeY][];
            for (fy = 0; fy < prisms[fx].Length; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                prisms[fx][fy] = new PrismMesh2[_latticeSizeZ];
                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    if (_pointExists(fx, fy, fz))
                    {
                        // The prism is built in place in its array slot; prismCount and
                        // vertexCount supply its index and first vertex.
                        prisms[fx][fy][fz].BuildGeometry(prismCount, vertexCount, fx, fy, fz, _latticeSpacingXy, _latticeSpacingZ, _settingsx.ColumnThickness, _settingsx.ExtraVerticalStiffness, _settingsx.DiameterFootBottom, _settingsx.DiameterFootTop, ref origin);
                        prismCount++;
                        // Vertex rings are 0 to 3 bottom, 4 to 7 middle, 8 to 11 top, plus 12 to
                        // 15 for the foot's outer ring. This count must match what the last pass
                        // copies.
                        vertexCount += fz == 0 ? 16 : 12;
                    }
                }
            }
        }

        triangles = new List<Triangle>();
        Vector32 right = Vector32.Right;
        Vector32 left = -Vector32.Right;
        Vector32 front = Vector32.Front;
        Vector32 back = -Vector32.Front;
        Vector32 up = Vector32.Up;
        Vector32 down = -Vector32.Up;
        Vector32 normalXpZp = new Vector32(1f, 0f, 1f).Normalized();
        Vector32 normalXnZp = new Vector32(-1f, 0f, 1f).Normalized();
        Vector32 normalXnZn = new Vector32(-1f, 0f, -1f).Normalized();
        Vector32 normalXpZn = new Vector32(1f, 0f, -1f).Normalized();
        Vector32 normalYpZp = new Vector32(0f, 1f, 1f).Normalized();
        Vector32 normalYnZp = new Vector32(0f, -1f, 1f).Normalized();
        Vector32 normalYnZn = new Vector32(0f, -1f, -1f).Normalized();
        Vector32 normalYpZn = new Vector32(0f, 1f, -1f).Normalized();

        for (fx = 0; fx < prisms.Length; fx++)
        {
            for (fy = 0; fy < prisms[fx].Length; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    // A cell with only an up diagonal and no point is skipped; up diagonals are
                    // drawn only from an existing point.
                    if (!_hasGeometry(fx, fy, fz))
                        continue;

                    bool exists = _pointExists(fx, fy, fz);
                    cell = _structure()[fx][fy][fz];
                    baseIndex = prisms[fx][fy][fz].Level;

                    // A down diagonal joins the +X prism at this level to this column's prism one
                    // level up. It is emitted before the point check because this cell's own point
                    // may be absent.
                    if ((cell & CellFlags.DiagonalXDown) == CellFlags.DiagonalXDown)
                    {
                        int lower = prisms[fx + 1][fy][fz].Level;
                        int upper = prisms[fx][fy][fz + 1].Level;
                        AddQuad(triangles, lower + 4, lower + 8, lower + 11, lower + 7, upper + 1, upper + 5, upper + 6, upper + 2, ref back, ref normalXpZp, ref front, ref normalXnZn);
                    }
                    if ((cell & CellFlags.DiagonalYDown) == CellFlags.DiagonalYDown)
                    {
                        int lower = prisms[fx][fy + 1][fz].Level;
                        int upper = prisms[fx][fy][fz + 1].Level;
                        AddQuad(triangles, lower + 5, lower + 9, lower + 8, lower + 4, upper + 2, upper + 6, upper + 7, upper + 3, ref right, ref normalYpZp, ref left, ref normalYnZn);
                    }

                    // Everything below belongs to the prism at this point.
                    if (!exists)
                        continue;

                    // A vertical segment joins this prism's top ring to the next prism's bottom
                    // ring; a Node gets a flat cap instead.
                    if ((cell & CellFlags.VerticalUp) == CellFlags.VerticalUp)
                    {
                        int above = prisms[fx][fy][fz + 1].Level;
                        AddQuad(triangles, baseIndex + 8, baseIndex + 9, baseIndex + 10, baseIndex + 11, above, above + 1, above + 2, above + 3, ref back, ref right, ref front, ref left);
                    }
                    else if ((cell & CellFlags.Node) == CellFlags.Node)
                    {
                        triangles.Add(new Triangle(baseIndex + 8, baseIndex + 9, baseIndex + 10, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 8, baseIndex + 10, baseIndex + 11, up, -1, -1, -1));
                    }

                    // An up diagonal replaces the upper +X face with a quad to the target prism;
                    // without one, that face is closed by two triangles. The Y case below follows
                    // the same pattern.
                    if ((cell & CellFlags.DiagonalXUp) == CellFlags.DiagonalXUp)
                    {
                        int target = prisms[fx + 1][fy][fz + 1].Level;
                        AddQuad(triangles, baseIndex + 5, baseIndex + 6, baseIndex + 10, baseIndex + 9, target, target + 3, target + 7, target + 4, ref normalXpZn, ref front, ref normalXnZp, ref back);
                    }
                    else
                    {
                        triangles.Add(new Triangle(baseIndex + 5, baseIndex + 6, baseIndex + 10, right, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 5, baseIndex + 10, baseIndex + 9, right, -1, -1, -1));
                    }

                    if ((cell & CellFlags.DiagonalYUp) == CellFlags.DiagonalYUp)
                    {
                        int target = prisms[fx][fy + 1][fz + 1].Level;
                        AddQuad(triangles, baseIndex + 7, baseIndex + 11, baseIndex + 10, baseIndex + 6, target, target + 4, target + 5, target + 1, ref left, ref normalYnZp, ref right, ref normalYpZn);
                    }
                    else
                    {
                        triangles.Add(new Triangle(baseIndex + 6, baseIndex + 7, baseIndex + 11, front, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 6, baseIndex + 11, baseIndex + 10, front, -1, -1, -1));
                    }

                    // The upper -X and -Y faces stay open only where the neighbour's down diagonal
                    // lands on them.
                    if (fx == 0 || (_structure()[fx - 1][fy][fz] & CellFlags.DiagonalXDown) != CellFlags.DiagonalXDown)
                    {
                        triangles.Add(new Triangle(baseIndex + 4, baseIndex + 8, baseIndex + 7, left, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 7, baseIndex + 8, baseIndex + 11, left, -1, -1, -1));
                    }
                    if (fy == 0 || (_structure()[fx][fy - 1][fz] & CellFlags.DiagonalYDown) != CellFlags.DiagonalYDown)
                    {
                        triangles.Add(new Triangle(baseIndex + 4, baseIndex + 5, baseIndex + 9, back, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 4, baseIndex + 9, baseIndex + 8, back, -1, -1, -1));
                    }

                    // Level 0 draws the foot: a bottom quad on ring 0 to 3, four sides from it to
                    // the outer ring 12 to 15, and a top annulus from the outer ring in to the
                    // middle ring 4 to 7.
                    if (fz == 0)
                    {
                        triangles.Add(new Triangle(baseIndex, baseIndex + 2, baseIndex + 1, down, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex, baseIndex + 3, baseIndex + 2, down, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex, baseIndex + 13, baseIndex + 12, back, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex, baseIndex + 1, baseIndex + 13, back, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 1, baseIndex + 14, baseIndex + 13, right, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 1, baseIndex + 2, baseIndex + 14, right, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 2, baseIndex + 15, baseIndex + 14, front, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 2, baseIndex + 3, baseIndex + 15, front, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 3, baseIndex + 12, baseIndex + 15, left, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 3, baseIndex, baseIndex + 12, left, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 12, baseIndex + 5, baseIndex + 4, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 12, baseIndex + 13, baseIndex + 5, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 13, baseIndex + 6, baseIndex + 5, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 13, baseIndex + 14, baseIndex + 6, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 14, baseIndex + 7, baseIndex + 6, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 14, baseIndex + 15, baseIndex + 7, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 15, baseIndex + 4, baseIndex + 7, up, -1, -1, -1));
                        triangles.Add(new Triangle(baseIndex + 15, baseIndex + 12, baseIndex + 4, up, -1, -1, -1));
                    }
                    else
                    {
                        // Above level 0, each lower side face is closed unless a diagonal to the
                        // level below meets that side.
                        if (_needsBottomCap(fx, fy, fz))
                        {
                            triangles.Add(new Triangle(baseIndex, baseIndex + 2, baseIndex + 1, down, -1, -1, -1));
                            triangles.Add(new Triangle(baseIndex, baseIndex + 3, baseIndex + 2, down, -1, -1, -1));
                        }
                        if (fz == 0 || fx == _latticeSizeX - 1 || (_structure()[fx][fy][fz - 1] & CellFlags.DiagonalXDown) != CellFlags.DiagonalXDown)
                        {
                            triangles.Add(new Triangle(baseIndex + 1, baseIndex + 2, baseIndex + 6, right, -1, -1, -1));
                            triangles.Add(new Triangle(baseIndex + 1, baseIndex + 6, baseIndex + 5, right, -1, -1, -1));
                        }
                        if (fz == 0 || fy == _latticeSizeY - 1 || (_structure()[fx][fy][fz - 1] & CellFlags.DiagonalYDown) != CellFlags.DiagonalYDown)
                        {
                            triangles.Add(new Triangle(baseIndex + 2, baseIndex + 3, baseIndex + 7, front, -1, -1, -1));
                            triangles.Add(new Triangle(baseIndex + 2, baseIndex + 7, baseIndex + 6, front, -1, -1, -1));
                        }
                        if (fz == 0 || fx == 0 || (_structure()[fx - 1][fy][fz - 1] & CellFlags.DiagonalXUp) != CellFlags.DiagonalXUp)
                        {
                            triangles.Add(new Triangle(baseIndex, baseIndex + 7, baseIndex + 3, left, -1, -1, -1));
                            triangles.Add(new Triangle(baseIndex, baseIndex + 4, baseIndex + 7, left, -1, -1, -1));
                        }
                        if (fz == 0 || fy == 0 || (_structure()[fx][fy - 1][fz - 1] & CellFlags.DiagonalYUp) != CellFlags.DiagonalYUp)
                        {
                            triangles.Add(new Triangle(baseIndex, baseIndex + 1, baseIndex + 5, back, -1, -1, -1));
                            triangles.Add(new Triangle(baseIndex, baseIndex + 5, baseIndex + 4, back, -1, -1, -1));
                        }
                    }
                }
            }
        }

        // vertexCount from the first pass sizes this array exactly, because the loop below uses
        // the same cell order and filter.
        vertices = new Vector32[vertexCount];
        vertexIndex = 0;
        for (fx = 0; fx < prisms.Length; fx++)
        {
            for (fy = 0; fy < prisms[fx].Length; fy++)
            {
                if (_supportLevelsRef()[fx][fy] < 0) continue;

                for (fz = 0; fz < _latticeSizeZ; fz++)
                {
                    if (!_pointExists(fx, fy, fz))
                        continue;

                    prism = prisms[fx][fy][fz];
                    vertices[vertexIndex++] = prism.BottomCorner1;
                    vertices[vertexIndex++] = prism.BottomCorner2;
                    vertices[vertexIndex++] = prism.BottomCorner3;
                    vertices[vertexIndex++] = prism.BottomCorner4;
                    vertices[vertexIndex++] = prism.MidCorner1;
                    vertices[vertexIndex++] = prism.MidCorner2;
                    vertices[vertexIndex++] = prism.MidCorner3;
                    vertices[vertexIndex++] = prism.MidCorner4;
                    vertices[vertexIndex++] = prism.TopCorner1;
                    vertices[vertexIndex++] = prism.TopCorner2;
                    vertices[vertexIndex++] = prism.TopCorner3;
                    vertices[vertexIndex++] = prism.TopCorner4;
                    if (prism.VertexCount == 16)
                    {
                        vertices[vertexIndex++] = prism.OuterCorner1;
                        vertices[vertexIndex++] = prism.OuterCorner2;
                        vertices[vertexIndex++] = prism.OuterCorner3;
                        vertices[vertexIndex++] = prism.OuterCorner4;
                    }
                }
            }
        }

        _startTimer(StringPool.GetString(313618456));
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor);
        mesh.SetTriangles(triangles.ToArray());
        mesh.SetVertices(vertices);
        mesh.BuildCreaseEdges(60, 35, false);
        mesh.RecomputeBounds();
        _stopTimer(StringPool.GetString(313618456));
        return mesh;
    }

    /// <summary>
    /// For each tip, emits a disc at the contact point, a disc at the tip end, a tapered cylinder
    /// between them, and a column-width cylinder from the tip end to the grid point. Arrays are
    /// sized for every record in both lists, with two cylinders and two discs each.
    /// </summary>
    private ConnectedMesh _buildTipMesh()
    {
        _startTimer(StringPool.GetString(313618683));
        int cylinderFaces = _cylinderFaceCount();
        int cylinderVertices = _cylinderVertexCount();
        int profileFaces = _profileFaceCount();
        int profileVertices = _profileVertexCount();
        int recordCount = _supportstoMakebasic.Count + _supportstoMake.Count;
        Vector32[] vertices = new Vector32[recordCount * (2 * cylinderVertices + 2 * profileVertices)];
        Triangle[] triangles = new Triangle[recordCount * (2 * cylinderFaces + 2 * profileFaces)];

        Vector32 direction = Vector32.Zero;
        Vector32 contact = Vector32.Zero;
        Vector32 tipEnd = Vector32.Zero;
        Vector32 gridPoint = Vector32.Zero;
        float halfColumn = _settingsx.ColumnThickness / 2f;
        float halfTop = _settingsx.DiameterTop / 2f;
        float halfTip = _settingsx.TipBeamDiameter / 2f;
        int triangleIndex = 0;
        int vertexIndex = 0;

        foreach (SupportRecord record in _supportstoMake)
        {
            _limitDirection(ref record.Direction, out direction, false);
            _contactPoint(ref record.Position, ref record.Direction, out contact);
            _tipEnd(ref record.Position, ref direction, out tipEnd);
            _setPointIndeces(ref gridPoint, record.CellX, record.CellY, record.CellZ);

            _startTimer(StringPool.GetString(313618654));
            // Disc radii are half the diameters: DiameterTop at the contact and ColumnThickness at
            // the tip end.
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTop);
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref tipEnd, halfColumn);
            _stopTimer(StringPool.GetString(313618654));

            _startTimer(StringPool.GetString(313618631));
            CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTip, halfColumn, ref tipEnd);
            CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref tipEnd, halfColumn, halfColumn, ref gridPoint);
            _stopTimer(StringPool.GetString(313618631));
        }

        foreach (SupportRecord record in _supportstoMakebasic)
        {
            // These are the same filters as in _addSideTips, so the mesh and the beam graph cover
            // the same side-tip records.
            if (!_pointExists(record.CellX, record.CellY, record.CellZ) &&
                (_structure()[record.CellX][record.CellY][record.CellZ] & CellFlags.TipAnchor) != CellFlags.TipAnchor)
                continue;

            if (_pointIsSupportedByOneBelow(record.CellX, record.CellY, record.CellZ))
                continue;

            _setPointIndeces(ref gridPoint, record.CellX, record.CellY, record.CellZ);
            _limitDirection(ref record.Direction, out direction, true);
            _contactPoint(ref record.Position, ref direction, out contact);
            _tipEnd(ref record.Position, ref direction, out tipEnd);

            _startTimer(StringPool.GetString(313618654));
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTop);
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref tipEnd, halfColumn);
            _stopTimer(StringPool.GetString(313618654));

            _startTimer(StringPool.GetString(313618631));
            CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTip, halfColumn, ref tipEnd);
            CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref tipEnd, halfColumn, halfColumn, ref gridPoint);
            _stopTimer(StringPool.GetString(313618631));
        }
        _stopTimer(StringPool.GetString(313618683));

        _startTimer(StringPool.GetString(313618602));
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor);
        mesh.SetTriangles(triangles);
        mesh.SetVertices(vertices);
        _stopTimer(StringPool.GetString(313618602));

        _startTimer(StringPool.GetString(313618585));
        mesh.RecomputeBounds();
        _startTimer(StringPool.GetString(313618585));
        return mesh;
    }

    /// <summary>
    /// Counts faces and vertices first, with the same directLimit test used while emitting: 3 discs
    /// and 2 cylinders for a direct bridge, 4 discs and 3 cylinders with an elbow. The emit loop
    /// must keep to those counts to stay within the arrays.
    /// </summary>
    private ConnectedMesh _buildBridgeMesh()
    {
        _startTimer(StringPool.GetString(313618808));
        int cylinderFaces = _cylinderFaceCount();
        int cylinderVertices = _cylinderVertexCount();
        int profileFaces = _profileFaceCount();
        int profileVertices = _profileVertexCount();
        int triangleCount = 0;
        int vertexCount = 0;
        float directLimit = (_settingsx.ColumnThickness + _settingsx.TopBeamLength) * 1.5f;

        foreach (PointGroup group in _topStructurePoints)
        {
            if (Math.Abs(group.PointC.Z - group.PointE.Z) < directLimit)
            {
                triangleCount += 3 * profileFaces + 2 * cylinderFaces;
                vertexCount += 3 * profileVertices + 2 * cylinderVertices;
            }
            else
            {
                triangleCount += 4 * profileFaces + 3 * cylinderFaces;
                vertexCount += 4 * profileVertices + 3 * cylinderVertices;
            }
        }

        Vector32[] vertices = new Vector32[vertexCount];
        Triangle[] triangles = new Triangle[triangleCount];
        Vector32 startDirection = Vector32.Zero;
        Vector32 startContact = Vector32.Zero;
        Vector32 endDirection = Vector32.Zero;
        Vector32 endContact = Vector32.Zero;
        Vector32 endEnd = Vector32.Zero;
        float halfColumn = _settingsx.ColumnThickness / 2f;
        float halfTop = _settingsx.DiameterTop / 2f;
        float halfTip = _settingsx.TipBeamDiameter / 2f;
        int triangleIndex = 0;
        int vertexIndex = 0;

        foreach (PointGroup group in _topStructurePoints)
        {
            _limitDirection(ref group.PointB, out startDirection, false);
            _contactPoint(ref group.PointA, ref startDirection, out startContact);
            _limitDirection(ref group.PointD, out endDirection, true);
            _contactPoint(ref group.PointC, ref endDirection, out endContact);
            _tipEnd(ref group.PointC, ref endDirection, out endEnd);

            _startTimer(StringPool.GetString(313618654));
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref startContact, halfTop);
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref group.PointE, halfColumn);
            CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref endContact, halfTop);
            _stopTimer(StringPool.GetString(313618654));

            _startTimer(StringPool.GetString(313618631));
            CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref startContact, halfTip, halfColumn, ref group.PointE);
            // A direct bridge runs its landing tip straight to the middle; otherwise the landing
            // tip goes to an elbow disc, and a column-width cylinder joins the elbow to the
            // middle.
            if (Math.Abs(group.PointC.Z - group.PointE.Z) < directLimit)
            {
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref endContact, halfTip, halfColumn, ref group.PointE);
            }
            else
            {
                CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref endEnd, halfColumn);
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref endEnd, halfColumn, halfColumn, ref group.PointE);
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref endContact, halfTip, halfColumn, ref endEnd);
            }
            _stopTimer(StringPool.GetString(313618631));
        }
        _stopTimer(StringPool.GetString(313618808));

        _startTimer(StringPool.GetString(313618602));
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor);
        mesh.SetTriangles(triangles);
        mesh.SetVertices(vertices);
        _stopTimer(StringPool.GetString(313618602));

        _startTimer(StringPool.GetString(313618585));
        mesh.RecomputeBounds();
        _startTimer(StringPool.GetString(313618585));
        return mesh;
    }

    /// <summary>
    /// Counts first, per platform tip: 1 cylinder for the lowest case, 1 disc and 1 cylinder for
    /// the middle case, and 2 discs and 3 cylinders for the highest. The emit loop below must match
    /// these counts.
    /// </summary>
    private ConnectedMesh _buildPlatformTipMesh()
    {
        _startTimer(StringPool.GetString(313618784));
        float halfColumn = _settingsx.ColumnThickness / 2f;
        float halfTop = _settingsx.DiameterTop / 2f;
        float halfTip = _settingsx.TipBeamDiameter / 2f;
        int cylinderFaces = _cylinderFaceCount();
        int cylinderVertices = _cylinderVertexCount();
        int profileFaces = _profileFaceCount();
        int profileVertices = _profileVertexCount();
        int triangleCount = 0;
        int vertexCount = 0;
        float minHeight = halfTop + 0.1f;
        float maxTipHeight = _settingsx.TopBeamLength;

        foreach (PointPair2 pair in _platformTips)
        {
            if (pair.Start.Z < minHeight)
            {
                triangleCount += cylinderFaces;
                vertexCount += cylinderVertices;
            }
            else if (pair.Start.Z < maxTipHeight && pair.Start.Z >= minHeight)
            {
                triangleCount += profileFaces + cylinderFaces;
                vertexCount += profileVertices + cylinderVertices;
            }
            else
            {
                triangleCount += 2 * profileFaces + 3 * cylinderFaces;
                vertexCount += 2 * profileVertices + 3 * cylinderVertices;
            }
        }

        Vector32[] vertices = new Vector32[vertexCount];
        Triangle[] triangles = new Triangle[triangleCount];
        Vector32 direction = Vector32.Zero;
        Vector32 contact = Vector32.Zero;
        Vector32 tipEnd = Vector32.Zero;
        Vector32 footPoint = Vector32.Zero;
        Vector32 footTop = Vector32.Zero;
        int triangleIndex = 0;
        int vertexIndex = 0;

        foreach (PointPair2 pair in _platformTips)
        {
            _limitDirection(ref pair.End, out direction, false);
            _contactPoint(ref pair.Start, ref direction, out contact);
            _tipEnd(ref pair.Start, ref direction, out tipEnd);

            if (pair.Start.Z < minHeight)
            {
                // footPoint's Z is never assigned in this method, so these cylinders end at Z 0.
                footPoint.SetXY(contact.ToVector2());
                _startTimer(StringPool.GetString(313618631));
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfColumn, halfColumn, ref footPoint);
                _stopTimer(StringPool.GetString(313618631));
            }
            else if (pair.Start.Z < maxTipHeight && pair.Start.Z >= minHeight)
            {
                footPoint.SetXY(contact.ToVector2());
                _startTimer(StringPool.GetString(313618654));
                CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTop);
                _stopTimer(StringPool.GetString(313618654));
                _startTimer(StringPool.GetString(313618631));
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTip, halfColumn, ref footPoint);
                _stopTimer(StringPool.GetString(313618631));
            }
            else
            {
                footPoint.SetXY(tipEnd.ToVector2());
                // The joint is raised to at least half a column plus 0.1, as in _addPlatformTips.
                if (tipEnd.Z < halfColumn + 0.1f)
                    tipEnd.Z = halfColumn + 0.1f;

                _startTimer(StringPool.GetString(313618654));
                CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTop);
                CanvasSettings.AppendProfile(triangles, vertices, ref triangleIndex, ref vertexIndex, ref tipEnd, halfColumn);
                _stopTimer(StringPool.GetString(313618654));
                _startTimer(StringPool.GetString(313618631));
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref contact, halfTip, halfColumn, ref tipEnd);
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref tipEnd, halfColumn, halfColumn, ref footPoint);
                footTop.SetXY(footPoint.ToVector2());
                footTop.Z = Math.Min(_settingsx.ColumnThickness, _settingsx.FootHeight);
                // Adds a pad cylinder, with both radius arguments at 3 * ColumnThickness, from Z 0
                // up to the smaller of ColumnThickness and FootHeight.
                CylinderShape.EmitUnitGeometry(triangles, vertices, ref triangleIndex, ref vertexIndex, ref footPoint, _settingsx.ColumnThickness * 3f, _settingsx.ColumnThickness * 3f, ref footTop);
                _stopTimer(StringPool.GetString(313618631));
            }
        }
        _stopTimer(StringPool.GetString(313618784));

        _startTimer(StringPool.GetString(313618602));
        ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor);
        mesh.SetTriangles(triangles);
        mesh.SetVertices(vertices);
        _stopTimer(StringPool.GetString(313618602));

        _startTimer(StringPool.GetString(313618585));
        mesh.RecomputeBounds();
        _startTimer(StringPool.GetString(313618585));
        return mesh;
    }

    /// <summary>
    /// Joins two four-vertex rings, a0 to a3 and b0 to b3, with four side quads of two triangles
    /// each. Side i uses a_i, a_i+1, b_i+1 and b_i with normal i, wrapping from a3 back to a0.
    /// </summary>
    public void AddQuad(List<Triangle> triangles, int a0, int a1, int a2, int a3, int b0, int b1, int b2, int b3, ref Vector32 normal0, ref Vector32 normal1, ref Vector32 normal2, ref Vector32 normal3)
    {
        triangles.Add(new Triangle(a0, a1, b1, normal0, -1, -1, -1));
        triangles.Add(new Triangle(a0, b1, b0, normal0, -1, -1, -1));
        triangles.Add(new Triangle(a1, a2, b2, normal1, -1, -1, -1));
        triangles.Add(new Triangle(a1, b2, b1, normal1, -1, -1, -1));
        triangles.Add(new Triangle(a2, a3, b3, normal2, -1, -1, -1));
        triangles.Add(new Triangle(a2, b3, b2, normal2, -1, -1, -1));
        triangles.Add(new Triangle(a3, a0, b0, normal3, -1, -1, -1));
        triangles.Add(new Triangle(a3, b0, b3, normal3, -1, -1, -1));
    }

    public List<List<Vector2>> GetSupportPaths(float level)
    {
        return new List<List<Vector2>>();
    }

    public void LoadData(byte[] data, int width, int height, float scale)
    {
    }

    public override void ApplySettings(FAttachedObjectSettings settings)
    {
    }
}
