/*
 * Builds a signed distance field on a regular 3D grid around a triangle mesh, then answers point
 * samples and segment queries against it. Compute fills the grid in four steps that must run in
 * order: AllocateGrid sizes the grid and seeds Field, ComputeDistances writes unsigned distances
 * near each triangle in parallel, ScanSigns counts where triangles cross each grid row running
 * along X, and ApplySigns turns a running sum of those counts into negated (inside) values. Field
 * and crossingCounts are shared with the two worker classes, which guard their writes with striped
 * locks keyed by the half of the grid a node lies in. SampleField, Intersect, BuildContours and
 * FindNearestVertex read the finished Field by trilinear interpolation inside one cell, and
 * IsCancelled is polled throughout so a long build can stop early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;

public sealed class VolumeMesher {
    /// <summary>
    /// Edge length of one cubic cell in mesh units; every node position is Origin plus an index
    /// times this value.
    /// </summary>
    public float CellSize;
    /// <summary>
    /// Length of a cell's space diagonal, sqrt(3) times CellSize.
    /// </summary>
    private float cellDiagonal;
    /// <summary>
    /// Width of the margin band, CellSize times marginCells; ComputeDistances doubles it as the
    /// plane-distance cutoff for its workers.
    /// </summary>
    private float marginDistance;
    /// <summary>
    /// Number of extra cells padded on each side of the mesh bounds, set by AllocateGrid from
    /// Offset.
    /// </summary>
    private int marginCells;
    public bool IsBoundsValid;
    private FoldableMesh mesh;
    private bool option;
    private Vector32 auxPointA;
    private Vector32 auxPointB;
    /// <summary>
    /// Grid node (0,0,0) in world space; Corner is the opposite node, Origin plus the full extent.
    /// </summary>
    public Vector32 Origin;
    public Vector32 Corner;
    /// <summary>
    /// Node counts per axis, one more than the cell count, so valid cell indices run from 0 to
    /// Count minus 2.
    /// </summary>
    public int CountX;
    public int CountY;
    public int CountZ;
    /// <summary>
    /// Sum of the three node counts times CellSize; it exceeds any node-to-node distance in the
    /// grid and serves as the seed and the untouched-node sentinel.
    /// </summary>
    public float FieldRange;
    /// <summary>
    /// Equals 2 / CellSize; InterpolateField uses it to map a point within a cell onto -1..1 per
    /// axis.
    /// </summary>
    private float inverseHalfCell;
    /// <summary>
    /// Per-node signed crossing counts written by ScanSigns and summed along X by ApplySigns;
    /// indexed [x][y][z] like Field.
    /// </summary>
    private short[][][] crossingCounts;
    /// <summary>
    /// Node values indexed [x][y][z]: squared distances during the parallel pass, then distances,
    /// negated for nodes ApplySigns finds inside.
    /// </summary>
    public float[][][] Field;
    /// <summary>
    /// Polled by each stage and by the workers; once set, Compute returns before the next stage and
    /// Field is left partly built.
    /// </summary>
    public bool IsCancelled;
    /// <summary>
    /// Only its magnitude is read, by AllocateGrid, to choose how many margin cells pad the grid.
    /// </summary>
    public float Offset;
    public bool Smooth;
    public bool Closed;
    /// <summary>
    /// World-space vertex positions, indexed by the vertex indices stored in the mesh triangles.
    /// </summary>
    private Vector32[] vertices;
    /// <summary>
    /// One normal per triangle, read by DistanceWorker at the triangle's index to cull nodes by
    /// their distance to the triangle's plane.
    /// </summary>
    private Vector32[] faceNormals;
    public bool IsReady;
    private long distanceElapsedMs;
    private long signElapsedMs;
    private long fillElapsedMs;
    /// <summary>
    /// Either array left null is taken from the mesh. cellDiagonal and inverseHalfCell are derived
    /// once here from cellSize and are not updated if CellSize is assigned later.
    /// </summary>
    public VolumeMesher(FoldableMesh sourceMesh, float cellSize, bool option, float offset = 0.0f, bool smooth = false, bool closed = true, Vector32[] sourceVertices = null, Vector32[] sourceNormals = null) {
        CellSize = cellSize;
        cellDiagonal = (float) Math.Sqrt(3.0) * CellSize;
        inverseHalfCell = 2f / CellSize;
        this.option = option;
        mesh = sourceMesh;
        marginCells = 1;
        Offset = offset;
        Smooth = smooth;
        Closed = closed;
        if (sourceVertices != null) {
            vertices = sourceVertices;
        } else {
            vertices = sourceMesh.GetTransformedVertices();
        }
        if (sourceNormals != null) {
            faceNormals = sourceNormals;
        } else {
            faceNormals = sourceMesh.GetDisplayVertices();
        }
    }
    /// <summary>
    /// Releases both grids; queries that read Field afterwards need a new Compute first.
    /// </summary>
    public void ClearField() {
        Field = null;
        crossingCounts = null;
    }
    /// <summary>
    /// Runs the four build steps, reporting 10, 30, 40 and 50 out of 100 and recording per-step
    /// times. ApplySigns negates values, so it must follow the square roots in ComputeDistances,
    /// and it reads the counts that only ScanSigns writes; a cancellation returns between steps and
    /// skips the rest.
    /// </summary>
    public void Compute(ProgressCallback progress) {
        var watch = new Stopwatch();
        AllocateGrid();
        if (progress != null) {
            progress(ResourceStrings.GetText224(), 10, 100, string.Empty);
        }
        if (IsCancelled) {
            return;
        }
        // Allocation is not timed; only the three later steps feed TotalElapsedMs.
        watch.Restart();
        ComputeDistances();
        if (progress != null) {
            progress(ResourceStrings.GetText224(), 30, 100, string.Empty);
        }
        watch.Stop();
        distanceElapsedMs = watch.ElapsedMilliseconds;
        if (IsCancelled) {
            return;
        }
        watch.Restart();
        ScanSigns();
        if (progress != null) {
            progress(ResourceStrings.GetText224(), 40, 100, string.Empty);
        }
        watch.Stop();
        signElapsedMs = watch.ElapsedMilliseconds;
        if (IsCancelled) {
            return;
        }
        watch.Restart();
        ApplySigns();
        if (progress != null) {
            progress(ResourceStrings.GetText224(), 50, 100, string.Empty);
        }
        watch.Stop();
        fillElapsedMs = watch.ElapsedMilliseconds;
    }
    /// <summary>
    /// Sum of the three timed stages in milliseconds; a cancelled run leaves the skipped stages at
    /// their previous values.
    /// </summary>
    public long TotalElapsedMs() {
        return distanceElapsedMs + signElapsedMs + fillElapsedMs;
    }
    /// <summary>
    /// Sizes and centers the grid on the mesh bounds, then allocates Field and crossingCounts with
    /// matching shapes.
    /// </summary>
    private void AllocateGrid() {
        int i;
        BoundingBox3 bounds = mesh.ComputeTransformedBounds(default(Matrix42?));
        // Cell count per axis is floor(size / CellSize) + 1, so the cells always cover the bounds;
        // size 10 and CellSize 1 give 11.
        int sizeX = (int) (bounds.Size().VectorX / CellSize) + 1;
        int sizeY = (int) (bounds.Size().VectorY / CellSize) + 1;
        int sizeZ = (int) (bounds.Size().Z / CellSize) + 1;
        int j;
        // When size / CellSize falls just short of a whole number through rounding, one more cell
        // is added: size 2.9995 and CellSize 1 give 3 cells, 3 - 2.9995 = 0.0005 is under the
        // tolerance, so 4.
        float tolerance = 0.001f;
        if (Math.Abs(sizeX * CellSize - bounds.Size().VectorX) < tolerance) {
            sizeX++;
        }
        if (Math.Abs(sizeY * CellSize - bounds.Size().VectorY) < tolerance) {
            sizeY++;
        }
        if (Math.Abs(sizeZ * CellSize - bounds.Size().Z) < tolerance) {
            sizeZ++;
        }
        // One margin cell by default; with an offset, enough cells to cover it plus one, e.g.
        // Offset 2.5 and CellSize 1 give 3 cells on each side.
        marginCells = 1;
        if (Offset != 0f) {
            marginCells = (int) (Math.Abs(Offset) / CellSize) + 1;
        }
        sizeX += 2 * marginCells;
        sizeY += 2 * marginCells;
        sizeZ += 2 * marginCells;
        marginDistance = CellSize * marginCells;
        var extent = new Vector32(sizeX * CellSize, sizeY * CellSize, sizeZ * CellSize);
        // The extent is centered on the bounds' center, so the padding splits evenly between both
        // sides of each axis.
        Origin = bounds.Center() - (0.5f * extent);
        Corner = Origin + extent;
        // Nodes sit at cell corners, hence one more node than cells per axis.
        CountX = sizeX + 1;
        CountY = sizeY + 1;
        CountZ = sizeZ + 1;
        // The sum of the three side lengths is at least the length of the grid diagonal, so this
        // bound is larger than any distance the field can hold.
        FieldRange = (CountX + CountY + CountZ) * CellSize;
        Field = new float[CountX][][];
        crossingCounts = new short[CountX][][];
        for (i = 0; i < Field.Length; i++) {
            Field[i] = new float[CountY][];
            crossingCounts[i] = new short[CountY][];
            for (j = 0; j < Field[i].Length; j++) {
                Field[i][j] = new float[CountZ];
                crossingCounts[i][j] = new short[CountZ];
            }
        }
        // ComputeDistances later treats any node still equal to (CountX + CountY + CountZ) *
        // CellSize, the FieldRange passed here, as untouched.
        RandomUtil.FillArray(Field, FieldRange);
    }
    /// <summary>
    /// Writes, for each node near a triangle, the distance to the nearest such triangle. Triangles
    /// go out in batches of 1000 to parallel workers that store squared distances; a final serial
    /// pass takes square roots.
    /// </summary>
    private void ComputeDistances() {
        var worker = new DistanceWorker();
        worker.Owner = this;
        int i;
        int x;
        int y;
        int z;
        int slot;
        float value;
        double cellSize = CellSize;
        float inverseCell = (float) (1d / cellSize);
        // Half counts split the grid into eight octants, each with its own lock, so workers
        // writing different octants do not block each other.
        worker.HalfCountX = CountX / 2;
        worker.HalfCountY = CountY / 2;
        worker.HalfCountZ = CountZ / 2;
        worker.Locks = new object[8];
        for (slot = 0; slot < 8; slot++) {
            worker.Locks[slot] = new object();
        }
        // Vertex positions converted to grid units, so each triangle's node range is found by
        // truncating these coordinates.
        worker.Normals = new Vector32[vertices.Length];
        for (i = 0; i < vertices.Length; i++) {
            worker.Normals[i] = inverseCell * (vertices[i] - Origin);
        }
        worker.BatchSize = 1000;
        // One extra batch covers the remainder: 2500 triangles give 3 batches, the last holding
        // 500; 2000 also give 3, and the third returns at once.
        int batchCount = mesh.GetTriangles().Length / worker.BatchSize + 1;
        worker.CellStep = CellSize;
        worker.MarginCells = marginCells;
        // Nodes farther than twice the margin width from a triangle's plane are skipped for that
        // triangle.
        worker.MaxDistance = marginDistance * 2f;
        worker.Min = Origin;
        worker.TotalCells = mesh.GetTriangles().Length;
        worker.Vertices = vertices;
        worker.Gradients = faceNormals;
        ParallelHelper.ParallelFor(true, 0, batchCount, worker.ProcessBatch);
        // Same value as FieldRange; nodes still holding it were never reached by a triangle and
        // keep it, all others hold squared distances.
        float emptyValue = (CountX + CountY + CountZ) * CellSize;
        value = 0f;
        for (x = 0; x < CountX; x++) {
            for (y = 0; y < CountY; y++) {
                for (z = 0; z < CountZ; z++) {
                    value = Field[x][y][z];
                    if (value != emptyValue) {
                        Field[x][y][z] = (float) Math.Sqrt(value);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rasterizes every triangle along X rows in parallel, recording at each crossed (y,z) row the
    /// X node where the triangle crosses, with +1 or -1.
    /// </summary>
    private void ScanSigns() {
        var worker = new SignScanWorker();
        worker.Owner = this;
        worker.MinX = Origin.VectorX;
        worker.MinY = Origin.VectorY;
        worker.MinZ = Origin.Z;
        // Converts world coordinates to fractional node indices, in double for the rasterization.
        worker.InvCell = 1d / CellSize;
        // Four lock regions by y and z halves; ScanRow picks the lock by the (y,z) it writes, so
        // every write to a given node shares one lock.
        worker.HalfCountY = CountY / 2;
        worker.HalfCountZ = CountZ / 2;
        worker.Locks = new object[8];
        for (int i = 0; i < 8; i++) {
            worker.Locks[i] = new object();
        }
        Parallel.For(0, mesh.GetTriangles().Length, worker.ScanRow);
    }
    /// <summary>
    /// Runs a prefix sum of crossingCounts along X for each (y,z) row and negates every node where
    /// the sum is positive. Example: counts 0,+1,0,0,-1,0 along a row give sums 0,1,1,1,0,0, so
    /// nodes 1 through 3 become negative, that is, inside.
    /// </summary>
    private void ApplySigns() {
        for (int z = 0; z < CountZ; z++) {
            for (int y = 0; y < CountY; y++) {
                // Reset per row, so a count never carries from one row into the next.
                short crossings = 0;
                for (int x = 0; x < CountX; x++) {
                    if (IsCancelled) {
                        return;
                    }
                    crossings += crossingCounts[x][y][z];
                    if (crossings > 0) {
                        Field[x][y][z] = -Field[x][y][z];
                    }
                }
            }
        }
    }
    /// <summary>
    /// Squared distance from point to triangle ABC by barycentric projection. The Gram determinant
    /// of edges A-C and B-C is clamped to 1e-30 so a degenerate triangle does not divide by zero.
    /// If all three weights are non-negative the projection lies inside and its distance is
    /// returned; otherwise the two edges meeting at A (if weightA is positive), else at B (if
    /// weightB is), else at C are tested and the smaller squared distance wins. The aux parameters
    /// are not read.
    /// </summary>
    private float PointTriangleDistanceSquared(ref Vector32 point, ref Vector32 vertexA, ref Vector32 vertexB, ref Vector32 vertexC, ref Vector32 auxA, ref Vector32 auxB) {
        float edge0X = vertexA.VectorX - vertexC.VectorX;
        float edge0Y = vertexA.VectorY - vertexC.VectorY;
        float edge0Z = vertexA.Z - vertexC.Z;
        float edge1X = vertexB.VectorX - vertexC.VectorX;
        float edge1Y = vertexB.VectorY - vertexC.VectorY;
        float edge1Z = vertexB.Z - vertexC.Z;
        float relativeX = point.VectorX - vertexC.VectorX;
        float relativeY = point.VectorY - vertexC.VectorY;
        float relativeZ = point.Z - vertexC.Z;
        float edge0Sq = edge0X * edge0X + edge0Y * edge0Y + edge0Z * edge0Z;
        float edge1Sq = edge1X * edge1X + edge1Y * edge1Y + edge1Z * edge1Z;
        float edgeDot = edge0X * edge1X + edge0Y * edge1Y + edge0Z * edge1Z;
        float inverseDet = 1f / Math.Max(edge0Sq * edge1Sq - edgeDot * edgeDot, 1E-30f);
        float dot0 = edge0X * relativeX + edge0Y * relativeY + edge0Z * relativeZ;
        float dot1 = edge1X * relativeX + edge1Y * relativeY + edge1Z * relativeZ;
        float weightA = inverseDet * (edge1Sq * dot0 - edgeDot * dot1);
        float weightB = inverseDet * (edge0Sq * dot1 - edgeDot * dot0);
        // Weights for A and B come from solving the 2x2 system; C gets the remainder, so the three
        // always sum to 1.
        float weightC = 1f - weightA - weightB;
        if (weightA >= 0f && weightB >= 0f && weightC >= 0f) {
            float projectedX = weightA * vertexA.VectorX + weightB * vertexB.VectorX + weightC * vertexC.VectorX;
            float projectedY = weightA * vertexA.VectorY + weightB * vertexB.VectorY + weightC * vertexC.VectorY;
            float projectedZ = weightA * vertexA.Z + weightB * vertexB.Z + weightC * vertexC.Z;
            return (projectedX - point.VectorX) * (projectedX - point.VectorX) + ((projectedY - point.VectorY) * (projectedY - point.VectorY)) + ((projectedZ - point.Z) * (projectedZ - point.Z));
        }
        float first;
        float second;
        first = 0f;
        second = 0f;
        if (weightA > 0f) {
            PointSegmentDistanceSquared(ref point, ref vertexA, ref vertexB, ref first);
            PointSegmentDistanceSquared(ref point, ref vertexA, ref vertexC, ref second);
            if (first < second) {
                return first;
            } else {
                return second;
            }
        } else if (weightB > 0f) {
            PointSegmentDistanceSquared(ref point, ref vertexA, ref vertexB, ref first);
            PointSegmentDistanceSquared(ref point, ref vertexB, ref vertexC, ref second);
            if (first < second) {
                return first;
            } else {
                return second;
            }
        } else {
            PointSegmentDistanceSquared(ref point, ref vertexA, ref vertexC, ref first);
            PointSegmentDistanceSquared(ref point, ref vertexB, ref vertexC, ref second);
            if (first < second) {
                return first;
            } else {
                return second;
            }
        }
    }
    /// <summary>
    /// Exact squared distance from point to the triangle vertexA + s*edge0 + t*edge1, with toVertex
    /// = vertexA - point and the three Gram entries precomputed per triangle by DistanceWorker. s
    /// and t start as unnormalized plane-projection coordinates; their signs and their sum against
    /// det choose the region of the plane holding the projection, and each branch clamps them to
    /// the closest point on the triangle. Example: A=(0,0,0), edges (1,0,0) and (0,1,0), point
    /// (0.25,0.25,1): det=1, s=t=0.25, interior branch, delta (0,0,-1), result 1.
    /// </summary>
    private float TriangleDistanceSquared(ref Vector32 point, ref Vector32 toVertex, ref Vector32 edge0, ref Vector32 edge1, float edge0Sq, float edgeDot, float edge1Sq) {
        float baryT;
        float baryS;
        float dot0 = toVertex.VectorX * edge0.VectorX + toVertex.VectorY * edge0.VectorY + toVertex.Z * edge0.Z;
        float dot1 = toVertex.VectorX * edge1.VectorX + toVertex.VectorY * edge1.VectorY + toVertex.Z * edge1.Z;
        float numer;
        float denom;
        float tmp1;
        float tmp0;
        // Clamped at zero since rounding can make the determinant of a near-degenerate triangle
        // slightly negative.
        float det = Math.Max(edge0Sq * edge1Sq - edgeDot * edgeDot, 0f);
        baryS = edgeDot * dot1 - edge1Sq * dot0;
        baryT = (edgeDot * dot0) - (edge0Sq * dot1);
        // s+t<=det puts the projection on vertexA's side of the opposite edge; the branches below
        // handle the region beyond vertexA, beyond the edge along edge1, beyond the edge along
        // edge0, and the interior.
        if (baryS + baryT <= det) {
            if (baryS < 0f) {
                if (baryT < 0f) {
                    if (dot0 < 0f) {
                        baryT = 0f;
                        if (-dot0 >= edge0Sq) {
                            baryS = 1f;
                        } else {
                            baryS = -dot0 / edge0Sq;
                        }
                    } else {
                        baryS = 0f;
                        if (dot1 >= 0f) {
                            baryT = 0f;
                        } else if (-dot1 >= edge1Sq) {
                            baryT = 1f;
                        } else {
                            baryT = -dot1 / edge1Sq;
                        }
                    }
                } else {
                    baryS = 0f;
                    if (dot1 >= 0f) {
                        baryT = 0f;
                    } else if (-dot1 >= edge1Sq) {
                        baryT = 1f;
                    } else {
                        baryT = -dot1 / edge1Sq;
                    }
                }
            } else if (baryT < 0f) {
                baryT = 0f;
                if (dot0 >= 0f) {
                    baryS = 0f;
                } else if (-dot0 >= edge0Sq) {
                    baryS = 1f;
                } else {
                    baryS = -dot0 / edge0Sq;
                }
            } else {
                // Interior: dividing by det turns s and t into true barycentric coordinates.
                baryS /= det;
                baryT /= det;
            }
        } else if (baryS < 0f) {
            tmp0 = edgeDot + dot0;
            tmp1 = edge1Sq + dot1;
            if (tmp1 > tmp0) {
                numer = tmp1 - tmp0;
                // denom is the squared length of edge1 - edge0, the far edge; numer over denom,
                // clamped to 0..1, is the position along it.
                denom = edge0Sq - (2f * edgeDot) + edge1Sq;
                if (numer >= denom) {
                    baryS = 1f;
                    baryT = 0f;
                } else {
                    baryS = numer / denom;
                    baryT = 1f - baryS;
                }
            } else {
                baryS = 0f;
                if (tmp1 <= 0f) {
                    baryT = 1f;
                } else if (dot1 >= 0f) {
                    baryT = 0f;
                } else {
                    baryT = -dot1 / edge1Sq;
                }
            }
        } else if (baryT < 0f) {
            tmp0 = edgeDot + dot1;
            tmp1 = edge0Sq + dot0;
            if (tmp1 > tmp0) {
                numer = tmp1 - tmp0;
                denom = edge0Sq - (2f * edgeDot) + edge1Sq;
                if (numer >= denom) {
                    baryT = 1f;
                    baryS = 0f;
                } else {
                    baryT = numer / denom;
                    baryS = 1f - baryT;
                }
            } else {
                baryT = 0f;
                if (tmp1 <= 0f) {
                    baryS = 1f;
                } else if (dot0 >= 0f) {
                    baryS = 0f;
                } else {
                    baryS = -dot0 / edge0Sq;
                }
            }
        } else {
            numer = (edge1Sq + dot1) - edgeDot - dot0;
            if (numer <= 0f) {
                baryS = 0f;
                baryT = 1f;
            } else {
                denom = edge0Sq - (2f * edgeDot) + edge1Sq;
                if (numer >= denom) {
                    baryS = 1f;
                    baryT = 0f;
                } else {
                    baryS = numer / denom;
                    baryT = 1f - baryS;
                }
            }
        }
        // Closest point minus the query point: toVertex already holds vertexA - point, so adding
        // s*edge0 + t*edge1 gives that offset.
        float deltaX = toVertex.VectorX + (baryS * edge0.VectorX) + (baryT * edge1.VectorX);
        float deltaY = toVertex.VectorY + (baryS * edge0.VectorY) + (baryT * edge1.VectorY);
        float deltaZ = toVertex.Z + (baryS * edge0.Z) + (baryT * edge1.Z);
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }
    /// <summary>
    /// Squared distance from point to segment start-end, written to result. The parameter is
    /// measured from end: t=0 is end, t=1 is start, the closest point is t*start + (1-t)*end, and
    /// values outside 0..1 snap to the nearer endpoint. Example: start (0,0,0), end (2,0,0), point
    /// (0.5,1,0): t = 1.5*2/4 = 0.75, closest (0.5,0,0), result 1.
    /// </summary>
    private void PointSegmentDistanceSquared(ref Vector32 point, ref Vector32 start, ref Vector32 end, ref float result) {
        float deltaX;
        float deltaY;
        float deltaZ;
        float parameter;
        float segmentX;
        float segmentY;
        float segmentZ;
        float toPointX = end.VectorX - point.VectorX;
        float toPointY = end.VectorY - point.VectorY;
        float toPointZ = end.Z - point.Z;
        segmentX = end.VectorX - start.VectorX;
        segmentY = end.VectorY - start.VectorY;
        segmentZ = end.Z - start.Z;
        parameter = ((segmentX * toPointX) + (segmentY * toPointY) + (segmentZ * toPointZ)) / ((segmentX * segmentX) + (segmentY * segmentY) + (segmentZ * segmentZ));
        deltaX = 0f;
        deltaY = 0f;
        deltaZ = 0f;
        if (parameter < 0f) {
            deltaX = point.VectorX - end.VectorX;
            deltaY = point.VectorY - end.VectorY;
            deltaZ = point.Z - end.Z;
            result = (deltaX * deltaX) + (deltaY * deltaY) + (deltaZ * deltaZ);
        } else if (parameter > 1f) {
            deltaX = point.VectorX - start.VectorX;
            deltaY = point.VectorY - start.VectorY;
            deltaZ = point.Z - start.Z;
            result = (deltaX * deltaX) + (deltaY * deltaY) + (deltaZ * deltaZ);
        } else {
            float closestX = parameter * start.VectorX + (1f - parameter) * end.VectorX;
            float closestY = parameter * start.VectorY + (1f - parameter) * end.VectorY;
            float closestZ = parameter * start.Z + (1f - parameter) * end.Z;
            deltaX = point.VectorX - closestX;
            deltaY = point.VectorY - closestY;
            deltaZ = point.Z - closestZ;
            result = (deltaX * deltaX) + (deltaY * deltaY) + (deltaZ * deltaZ);
        }
    }
    /// <summary>
    /// Sign of y0*x1 - x0*y1 for vectors (x0,y0) and (x1,y1), the negative of the usual 2D cross
    /// product, with ties broken by comparing y and then x. Swapping the two vectors flips the
    /// result, and 0 comes back only when the vectors are identical, so a point lying exactly on an
    /// edge still gets a definite side.
    /// </summary>
    private static int Orientation(double x0, double y0, double x1, double y1, out double cross) {
        cross = y0 * x1 - x0 * y1;
        if (cross > 0d) {
            return 1;
        }
        if (cross < 0d) {
            return -1;
        }
        if (y1 > y0) {
            return 1;
        }
        if (y1 < y0) {
            return -1;
        }
        if (x0 > x1) {
            return 1;
        }
        if (x0 < x1) {
            return -1;
        }
        return 0;
    }
    /// <summary>
    /// Tests whether (pointX, pointY) lies inside a 2D triangle after shifting it so the point is
    /// at the origin. Each weight is the cross value for the edge opposite that vertex, so after
    /// dividing by their sum they are barycentric coordinates. Example: point (0,0) with vertices
    /// (1,0), (0,1), (-1,-1) gives -1 three times, sum -3, each weight 1/3.
    /// </summary>
    private static bool PointInTriangle(double pointX, double pointY, double x0, double y0, double x1, double y1, double x2, double y2, out double weight0, out double weight1, out double weight2) {
        weight2 = 0d;
        weight1 = 0d;
        weight0 = 0d;
        x0 = x0 - pointX;
        x1 = x1 - pointX;
        x2 = x2 - pointX;
        y0 = y0 - pointY;
        y1 = y1 - pointY;
        y2 = y2 - pointY;
        // Classification of the three determinants
        int sign = Orientation(x1, y1, x2, y2, out weight0);
        // Zero happens only when vertices 1 and 2 coincide, a degenerate triangle that contains
        // nothing.
        if (sign == 0) {
            return false;
        }
        // The point lies inside the triangle when all three determinants have the same sign.
        if (Orientation(x2, y2, x0, y0, out weight1) != sign) {
            return false;
        }
        if (Orientation(x0, y0, x1, y1, out weight2) != sign) {
            return false;
        }
        double sum = weight0 + weight1 + weight2;
        // All three cross values can be zero while their tie-broken signs agree, as for a triangle
        // projecting onto a line through the point; that case throws instead of dividing by zero.
        if (sum == 0d) {
            throw new Exception("The three values sum to zero");
        }
        weight0 = weight0 / sum;
        weight1 = weight1 / sum;
        weight2 = weight2 / sum;
        return true;
    }
    /// <summary>
    /// Trilinear interpolation within cell (x,y,z) whose minimum corner is cellOrigin, minus
    /// offset. local runs from -1 at the minimum corner to +1 at the maximum, so each factor (1 ±
    /// local)/2 is a linear weight and the three halvings are gathered into 0.125. Example: at the
    /// cell center local is 0, every factor is 1, and the result is the mean of the eight nodes
    /// minus offset. Points outside the cell extrapolate linearly.
    /// </summary>
    private float InterpolateField(ref Vector32 point, int x, int y, int z, ref Vector32 cellOrigin, float offset) {
        float[][][] field = Field;
        Vector32 local = ((point - cellOrigin) * inverseHalfCell) - Vector32.One;
        float sum = 0f;
        float lowX = 1f - local.VectorX;
        float highX = 1f + local.VectorX;
        float lowY = 1f - local.VectorY;
        float highY = 1f + local.VectorY;
        float lowZ = 1f - local.Z;
        float highZ = 1f + local.Z;
        sum += lowX * lowY * lowZ * field[x][y][z];
        sum += highX * lowY * lowZ * field[x + 1][y][z];
        sum += highX * highY * lowZ * field[x + 1][y + 1][z];
        sum += lowX * highY * lowZ * field[x][y + 1][z];
        sum += lowX * lowY * highZ * field[x][y][z + 1];
        sum += highX * lowY * highZ * field[x + 1][y][z + 1];
        sum += highX * highY * highZ * field[x + 1][y + 1][z + 1];
        sum += lowX * highY * highZ * field[x][y + 1][z + 1];
        return 0.125f * sum - offset;
    }
    /// <summary>
    /// Packs the eight corner positions and node values of cell (x,y,z) for
    /// MarchingCubesMesher.PolygonizeCell; returns null when any index equals its node count.
    /// </summary>
    private SupportBuffers BuildCell(int x, int y, int z) {
        if (x == CountX) {
            return null;
        }
        if (y == CountY) {
            return null;
        }
        if (z == CountZ) {
            return null;
        }
        var cell = new SupportBuffers();
        double minX = Origin.VectorX + (CellSize * x);
        double minY = Origin.VectorY + (CellSize * y);
        double minZ = Origin.Z + (CellSize * z);
        double maxX = Origin.VectorX + (CellSize * (x + 1));
        double maxY = Origin.VectorY + (CellSize * (y + 1));
        double maxZ = Origin.Z + (CellSize * (z + 1));
        // Corners 0 to 3 run around the minY face (min corner, +X, +X+Z, +Z) and 4 to 7 repeat
        // that order on the maxY face; weights[i] is the Field value at slots[i].
        cell.slots[0].VectorX = minX;
        cell.slots[0].VectorY = minY;
        cell.slots[0].Z = minZ;
        cell.slots[1].VectorX = maxX;
        cell.slots[1].VectorY = minY;
        cell.slots[1].Z = minZ;
        cell.slots[2].VectorX = maxX;
        cell.slots[2].VectorY = minY;
        cell.slots[2].Z = maxZ;
        cell.slots[3].VectorX = minX;
        cell.slots[3].VectorY = minY;
        cell.slots[3].Z = maxZ;
        cell.slots[4].VectorX = minX;
        cell.slots[4].VectorY = maxY;
        cell.slots[4].Z = minZ;
        cell.slots[5].VectorX = maxX;
        cell.slots[5].VectorY = maxY;
        cell.slots[5].Z = minZ;
        cell.slots[6].VectorX = maxX;
        cell.slots[6].VectorY = maxY;
        cell.slots[6].Z = maxZ;
        cell.slots[7].VectorX = minX;
        cell.slots[7].VectorY = maxY;
        cell.slots[7].Z = maxZ;
        cell.weights[0] = Field[x][y][z];
        cell.weights[1] = Field[x + 1][y][z];
        cell.weights[2] = Field[x + 1][y][z + 1];
        cell.weights[3] = Field[x][y][z + 1];
        cell.weights[4] = Field[x][y + 1][z];
        cell.weights[5] = Field[x + 1][y + 1][z];
        cell.weights[6] = Field[x + 1][y + 1][z + 1];
        cell.weights[7] = Field[x][y + 1][z + 1];
        return cell;
    }
    /// <summary>
    /// Slab test of a ray against an axis-aligned box, giving entry and exit parameters near and
    /// far in the units ray.Evaluate takes. Returns false when the box lies wholly behind the ray
    /// start (far &lt; 0) or the three slab intervals do not overlap (near &gt; far).
    /// </summary>
    private bool IntersectBox(ref ValueRange ray, ref Vector32 boxMin, ref Vector32 boxMax, out float near, out float far) {
        float minTX = (boxMin.VectorX - ray.origin.VectorX) * ray.inverseStep.VectorX;
        float maxTX = (boxMax.VectorX - ray.origin.VectorX) * ray.inverseStep.VectorX;
        float minTY = (boxMin.VectorY - ray.origin.VectorY) * ray.inverseStep.VectorY;
        float maxTY = (boxMax.VectorY - ray.origin.VectorY) * ray.inverseStep.VectorY;
        float minTZ = (boxMin.Z - ray.origin.Z) * ray.inverseStep.Z;
        float maxTZ = (boxMax.Z - ray.origin.Z) * ray.inverseStep.Z;
        // A NaN product, such as zero times an infinite inverse component, is replaced by
        // float.MinValue so the Min and Max below stay defined.
        if (float.IsNaN(minTX)) {
            minTX = float.MinValue;
        }
        if (float.IsNaN(maxTX)) {
            maxTX = float.MinValue;
        }
        if (float.IsNaN(minTY)) {
            minTY = float.MinValue;
        }
        if (float.IsNaN(maxTY)) {
            maxTY = float.MinValue;
        }
        if (float.IsNaN(minTZ)) {
            minTZ = float.MinValue;
        }
        if (float.IsNaN(maxTZ)) {
            maxTZ = float.MinValue;
        }
        near = Math.Max(Math.Max(Math.Min(minTX, maxTX), Math.Min(minTY, maxTY)), Math.Min(minTZ, maxTZ));
        far = Math.Min(Math.Min(Math.Max(minTX, maxTX), Math.Max(minTY, maxTY)), Math.Max(minTZ, maxTZ));
        if (far < 0f) {
            return false;
        }
        if (near > far) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Debug view: marks Origin and Corner, then draws every node whose value lies within half of
    /// FieldRange of zero, red for negative, yellow for zero and green for positive.
    /// </summary>
    private void DrawField() {
        DebugDraw.FlushAll();
        DebugDraw.AddPoint(Origin, false, new SKColor?(SKColors.Pink), 20f, null);
        DebugDraw.AddPoint(Corner, false, new SKColor?(SKColors.Pink), 20f, null);
        int x;
        int z;
        int y;
        int column;
        int row;
        float value;
        int depth;
        // Only magnitudes below FieldRange count, so untouched nodes holding the seed do not
        // flatten the color scale.
        float maxMagnitude = float.MinValue;
        for (x = 0; x < Field.Length; x++) {
            for (row = 0; row < Field[x].Length; row++) {
                for (depth = 0; depth < Field[x][row].Length; depth++) {
                    if (Math.Abs(Field[x][row][depth]) < FieldRange) {
                        maxMagnitude = Math.Max(Math.Abs(Field[x][row][depth]), maxMagnitude);
                    }
                }
            }
        }
        for (z = 0; z < CountZ; z++) {
            for (y = 0; y < CountY; y++) {
                for (column = 0; column < CountX; column++) {
                    Vector32 position = new Vector32(column * CellSize, y * CellSize, z * CellSize) + Origin;
                    value = Field[column][y][z];
                    if (value < (0.5f * FieldRange) && value > (-0.5f * FieldRange)) {
                        if (value < 0f) {
                            // Shade falls from 255 at zero to 65 at maxMagnitude (255 - 190), so
                            // nodes nearer the surface are brighter.
                            var red = (byte) (255f - (Math.Abs(value) / maxMagnitude * 190f));
                            DebugDraw.AddPoint(position, false, new SKColor?(new SKColor(red, 0, 0)), 13f, null);
                        } else if (value == 0f) {
                            DebugDraw.AddPoint(position, false, new SKColor?(SKColors.Yellow), 13f, null);
                        } else {
                            var green = (byte) (255f - (value / maxMagnitude * 190f));
                            DebugDraw.AddPoint(position, false, new SKColor?(new SKColor(0, green, 0)), 13f, null);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Marks where the field crosses zero on a grid edge starting at position and running one cell
    /// along the chosen axis, by linear interpolation. Example: valueA -1 and valueB 3 give 1/4 of
    /// CellSize from position. Math.Sign gives 0 for zero, so a zero paired with a positive value
    /// still counts as a crossing.
    /// </summary>
    private void DrawCrossing(ref float valueA, ref float valueB, ref Vector32 position, bool alongX, bool alongY, bool alongZ) {
        if (Math.Sign(valueA) == Math.Sign(valueB)) {
            return;
        }
        float distance = (Math.Abs(valueA) / (Math.Abs(valueA) + Math.Abs(valueB))) * CellSize;
        Vector32 point = position;
        if (alongX) {
            point.VectorX += distance;
        } else if (alongY) {
            point.VectorY += distance;
        } else {
            point.Z += distance;
        }
        DebugDraw.AddPoint(point, false, new SKColor?(SKColors.Black), 13f, null);
    }
    /// <summary>
    /// Labels the eight nodes of cell (cellX, cellY, cellZ) with their Field values in scientific
    /// notation; the indices must leave room for the +1 neighbors.
    /// </summary>
    private void DrawCellValues(Vector32 min, Vector32 max, SKColor color, float scale, int cellX, int cellY, int cellZ) {
        new BoundingBox(min, max).Scale = scale;
        for (int x = cellX; x <= cellX + 1; x++) {
            for (int y = cellY; y <= cellY + 1; y++) {
                for (int z = cellZ; z <= cellZ + 1; z++) {
                    Vector32 position = new Vector32(x * CellSize, y * CellSize, z * CellSize) + Origin;
                    string label = Field[x][y][z].ToString("0.0000E00");
                    DebugDraw.AddPoint(position, true, new SKColor?(SKColors.Black), 5f, label);
                }
            }
        }
    }
    /// <summary>
    /// Polygonizes the cell containing point at iso-level 0 and returns the normal of the generated
    /// triangle whose closest point lies nearest to point, or Vector32.Zero when the cell yields no
    /// triangles. Indices are clamped to 0..Count-2, so a point outside the grid uses the nearest
    /// border cell and BuildCell's +1 neighbors stay in range.
    /// </summary>
    public Vector32 FindNearestVertex(ref Vector32 point) {
        int cellX;
        int cellY;
        Vector32 gridPosition = (point - Origin) / CellSize;
        int clampedX = MathUtil.Clamp((int) Math.Floor(gridPosition.VectorX), 0, CountX - 2);
        int clampedY = MathUtil.Clamp((int) Math.Floor(gridPosition.VectorY), 0, CountY - 2);
        int clampedZ = MathUtil.Clamp((int) Math.Floor(gridPosition.Z), 0, CountZ - 2);
        cellX = clampedX;
        cellY = clampedY;
        int cellZ = clampedZ;
        Vector32 result;
        float bestDistance;
        float distance;
        SupportBuffers cell = BuildCell(cellX, cellY, cellZ);
        var mesher = new MarchingCubesMesher(this, 0f, true);
        System.Collections.Generic.List<Triangle2> triangles = mesher.PolygonizeCell(cell);
        result = Vector32.Zero;
        bestDistance = float.MaxValue;
        foreach (Triangle2 triangle in triangles) {
            triangle.ComputeNormal();
            distance = (Intersections.ClosestPointOnTriangle(triangle.VertexA, triangle.VertexB, triangle.fix, triangle.GetNormal(), point) - point).LengthSquared();
            if (distance < bestDistance) {
                result = triangle.GetNormal();
                bestDistance = distance;
            }
        }
        return result;
    }
    /// <summary>
    /// Walks the segment from start to end through the grid and reports whether any crossed cell
    /// has a negative interpolated value, after subtracting offset, at the segment's entry or exit
    /// point. When hits is given, each cell where the sign changes adds the interpolated zero
    /// point, with W carrying its distance along the clipped segment, positive when entering the
    /// negative region and negative when leaving it.
    /// </summary>
    public bool Intersect(ref Vector32 start, ref Vector32 end, float offset, System.Collections.Generic.List<ColorValue> hits) {
        float startValue;
        float endValue;
        Vector32 endCell;
        float step;
        int z;
        int y;
        int x;
        float length;
        Vector32 clippedStart;
        int maxX;
        int maxY;
        int maxZ;
        float enter;
        Vector32 clippedEnd;
        int minX;
        int minY;
        int minZ;
        float exit;
        float inverseSum;
        Vector32 gridOrigin;
        Vector32 cellMin;
        float boxEnter;
        float boxExit;
        bool hit;
        Vector32 enterPoint;
        Vector32 exitPoint;
        int direction;
        ValueRange ray = new ValueRange(start, end - start);
        Vector32 delta = end - start;
        length = delta.Length();
        boxEnter = 0f;
        boxExit = 0f;
        // Segments that miss the grid box entirely return false at once.
        if (!IntersectBox(ref ray, ref Origin, ref Corner, out boxEnter, out boxExit)) {
            return false;
        }
        clippedStart = start;
        clippedEnd = end;
        // Clipped ends are pulled 0.0001 of the step inside the box so their cell coordinates do
        // not land exactly on the outer face.
        if (boxEnter > 0f) {
            clippedStart = ray.Evaluate(boxEnter) + ray.step * 0.0001f;
        }
        if (length > boxExit) {
            clippedEnd = ray.Evaluate(boxExit) - ray.step * 0.0001f;
        }
        delta = clippedEnd - clippedStart;
        length = delta.Length();
        // Cell range covering the clipped segment in grid units, floored and ceiled outward and
        // clamped to valid node indices.
        Vector32 startCell = (clippedStart - Origin) / CellSize;
        endCell = (clippedEnd - Origin) / CellSize;
        minX = MathUtil.Clamp((int) Math.Floor(Math.Min(startCell.VectorX, endCell.VectorX)), 0, CountX - 1);
        maxX = MathUtil.Clamp((int) Math.Ceiling(Math.Max(startCell.VectorX, endCell.VectorX)), 0, CountX - 1);
        minY = MathUtil.Clamp((int) Math.Floor(Math.Min(startCell.VectorY, endCell.VectorY)), 0, CountY - 1);
        maxY = MathUtil.Clamp((int) Math.Ceiling(Math.Max(startCell.VectorY, endCell.VectorY)), 0, CountY - 1);
        minZ = MathUtil.Clamp((int) Math.Floor(Math.Min(startCell.Z, endCell.Z)), 0, CountZ - 1);
        maxZ = MathUtil.Clamp((int) Math.Ceiling(Math.Max(startCell.Z, endCell.Z)), 0, CountZ - 1);
        // The loops below run from min up to but excluding max, so a range collapsed onto one node
        // is widened by one, upward unless it already sits at the last node.
        if (minX == maxX) {
            if (maxX < CountX - 1) {
                maxX++;
            } else {
                minX--;
            }
        }
        if (minY == maxY) {
            if (maxY < CountY - 1) {
                maxY++;
            } else {
                minY--;
            }
        }
        if (minZ == maxZ) {
            if (maxZ < CountZ - 1) {
                maxZ++;
            } else {
                minZ--;
            }
        }
        step = CellSize;
        gridOrigin = Origin;
        enter = 0f;
        exit = 0f;
        float hitDistance;
        Vector32 cellMax;
        ColorValue hitValue;
        ValueRange segment = new ValueRange(clippedStart, clippedEnd - clippedStart);
        hit = false;
        cellMin = Vector32.Zero;
        cellMax = Vector32.Zero;
        enterPoint = Vector32.Zero;
        exitPoint = Vector32.Zero;
        // Every cell in the range is tried; IntersectBox rejects the cells the segment does not
        // touch.
        for (z = minZ; z < maxZ; z++) {
            for (y = minY; y < maxY; y++) {
                for (x = minX; x < maxX; x++) {
                    cellMin.VectorX = x * step + gridOrigin.VectorX;
                    cellMin.VectorY = y * step + gridOrigin.VectorY;
                    cellMin.Z = z * step + gridOrigin.Z;
                    cellMax.VectorX = cellMin.VectorX + step;
                    cellMax.VectorY = cellMin.VectorY + step;
                    cellMax.Z = cellMin.Z + step;
                    if (IntersectBox(ref segment, ref cellMin, ref cellMax, out enter, out exit)) {
                        // Cells entered beyond the segment's end are skipped, and enter and exit
                        // are clamped into 0..length so both samples stay on the segment.
                        if (enter >= length) {
                            continue;
                        }
                        if (length < exit) {
                            exit = length;
                        }
                        if (enter < 0f) {
                            enter = 0f;
                        }
                        enterPoint = segment.Evaluate(enter);
                        exitPoint = segment.Evaluate(exit);
                        startValue = InterpolateField(ref enterPoint, x, y, z, ref cellMin, offset);
                        endValue = InterpolateField(ref exitPoint, x, y, z, ref cellMin, offset);
                        // Either end being negative means the segment reaches inside in this cell,
                        // which sets the return value even without a sign change.
                        if (startValue < 0f || endValue < 0f) {
                            hit = true;
                            if (hits != null) {
                                if (startValue >= 0f && endValue < 0f || endValue >= 0f && startValue < 0f) {
                                    direction = 1;
                                    if (endValue >= 0f && startValue < 0f) {
                                        direction = -1;
                                    }
                                    startValue = Math.Abs(startValue);
                                    endValue = Math.Abs(endValue);
                                    // Zero point by linear interpolation between the two samples:
                                    // with startValue -1, endValue 3, enter 0 and exit 4,
                                    // inverseSum is 0.25 and hitDistance = 1*0.25*4 + 3*0.25*0 =
                                    // 1, where the line from -1 to 3 reaches zero.
                                    inverseSum = 1f / (startValue + endValue);
                                    hitDistance = startValue * inverseSum * exit + endValue * inverseSum * enter;
                                    hitValue = new ColorValue(startValue * inverseSum * exitPoint + endValue * inverseSum * enterPoint, direction * hitDistance);
                                    hits.Add(hitValue);
                                }
                            }
                        }
                    }
                }
            }
        }
        return hit;
    }
    /// <summary>
    /// Turns the crossings of one segment into spans inside the surface, appended to segments as
    /// point pairs. Hits are sorted by their distance |W| along the segment and then alternately
    /// close and open spans, starting in the inside state; a span still open at the end is closed
    /// at its start's XY with Z set to 0. skipLeading drops the first closing span while segments
    /// is still empty.
    /// </summary>
    public void BuildContours(ref Vector32 start, ref Vector32 end, float offset, System.Collections.Generic.List<ColorValue> hits, System.Collections.Generic.List<PointPair3> segments, bool skipLeading, float tolerance) {
        if (!Intersect(ref start, ref end, offset, hits)) {
            return;
        }
        if (hits.Count == 0) {
            return;
        }
        IOrderedEnumerable<ColorValue> ordered = System.Linq.Enumerable.OrderBy(hits, hit => {
            var current = hit;
            float distance = Math.Abs(current.W);
            return distance;
        });
        // Reassigning the parameter leaves the caller's list holding the hits in cell-scan order;
        // only this local copy is sorted.
        hits = System.Linq.Enumerable.ToList(ordered);
        int index;
        Vector32 segmentStart = start;
        // A leaving hit first (negative W) starts the first span at that point instead of at
        // start, and is consumed.
        if (hits[0].W < 0f) {
            segmentStart = hits[0].GetXyz();
            hits.RemoveAt(0);
        }
        bool inside = true;
        Vector32 reference = segmentStart;
        index = 0;
        while (index < hits.Count) {
            // Hits whose Z lies within the tolerance of the reference are skipped as
            // duplicates from neighboring cells.
            if (!(Math.Abs(hits[index].Z - reference.Z) < tolerance)) {
                if (inside) {
                    inside = false;
                    if (!skipLeading || segments.Count != 0) {
                        segments.Add(new PointPair3(segmentStart, hits[index].GetXyz()));
                    }
                } else {
                    segmentStart = hits[index].GetXyz();
                    inside = true;
                }
                reference = hits[index].GetXyz();
            }
            index++;
        }
        // Still inside when the last counted hit opened a span, or when no hit was counted at all.
        if (inside) {
            segments.Add(new PointPair3(segmentStart, new Vector32(segmentStart.Xy(), 0f)));
        }
    }
    /// <summary>
    /// Field value at point by trilinear interpolation in its cell, with offset 0. Cell indices are
    /// clamped to 0..Count-2, so a point outside the grid is linearly extrapolated from the nearest
    /// border cell.
    /// </summary>
    public float SampleField(ref Vector32 point) {
        int cellX;
        int cellY;
        int cellZ;
        Vector32 gridPosition = (point - Origin) / CellSize;
        int clampedX = MathUtil.Clamp((int) Math.Floor(gridPosition.VectorX), 0, CountX - 2);
        int clampedY = MathUtil.Clamp((int) Math.Floor(gridPosition.VectorY), 0, CountY - 2);
        int clampedZ = MathUtil.Clamp((int) Math.Floor(gridPosition.Z), 0, CountZ - 2);
        cellX = clampedX;
        cellY = clampedY;
        cellZ = clampedZ;
        Vector32 cellOrigin = new Vector32(cellX * CellSize, cellY * CellSize, cellZ * CellSize) + Origin;
        float value = InterpolateField(ref point, cellX, cellY, cellZ, ref cellOrigin, 0f);
        return value;
    }
    /// <summary>
    /// Moves only Origin; Field keeps its values, so later samples and queries see the whole field
    /// shifted by offset.
    /// </summary>
    public void Translate(ref Vector32 offset) {
        Origin += offset;
    }
    public void TranslateXYZ(float x, float y, float z) {
        Origin.VectorX += x;
        Origin.VectorY += y;
        Origin.Z += z;
    }
    /// <summary>
    /// Per-triangle worker for ScanSigns; the grid minimum and inverse cell size turn world
    /// coordinates into fractional node indices.
    /// </summary>
    private sealed class SignScanWorker {
        public VolumeMesher Owner;
        public double MinX;
        public double InvCell;
        public double MinY;
        public double MinZ;
        public int HalfCountY;
        public int HalfCountZ;
        public object[] Locks;
        /// <summary>
        /// Projects one triangle onto the (y,z) node plane, finds every integer node inside it, and
        /// adds +1 or -1 to crossingCounts at the X node at or just past the crossing.
        /// </summary>
        internal void ScanRow(int triangleIndex) {
            short sign;
            // Cancellation is checked only on every 100th triangle.
            if (triangleIndex % 100 == 0 && Owner.IsCancelled) {
                return;
            }
            Vector32[] corners = Owner.mesh.GetFaceVertices(triangleIndex);
            Vector32 normal = Owner.mesh.GetTransformedVertex(triangleIndex);
            // The sign comes from the X component of the vector GetTransformedVertex returns for
            // this triangle: +1 unless that component is positive.
            sign = 1;
            if (normal.VectorX > 0f) {
                sign = -1;
            }
            int z;
            int y;
            object lockObject;
            double y0;
            double z0;
            double y1;
            double z1;
            double y2;
            double z2;
            int cellX;
            bool lockTaken;
            int lockIndex;
            double x0;
            double x1;
            double x2;
            int minY;
            int maxY;
            int maxZ;
            double weight0;
            double weight1;
            double weight2;
            Point3D point0 = new Point3D(corners[0].VectorX, corners[0].VectorY, corners[0].Z);
            Point3D point1 = new Point3D(corners[1].VectorX, corners[1].VectorY, corners[1].Z);
            Point3D point2 = new Point3D(corners[2].VectorX, corners[2].VectorY, corners[2].Z);
            x0 = (point0[0] - MinX) * InvCell;
            y0 = (point0[1] - MinY) * InvCell;
            z0 = (point0[2] - MinZ) * InvCell;
            x1 = (point1[0] - MinX) * InvCell;
            y1 = (point1[1] - MinY) * InvCell;
            z1 = (point1[2] - MinZ) * InvCell;
            x2 = (point2[0] - MinX) * InvCell;
            y2 = (point2[1] - MinY) * InvCell;
            z2 = (point2[2] - MinZ) * InvCell;
            // Only nodes with integer y and z inside the triangle's projected bounds are tested:
            // the ceiling of the minimum to the floor of the maximum, clamped to the grid.
            minY = MathUtil.Clamp((int) Math.Ceiling(MathUtil.Min3(y0, y1, y2)), 0, Owner.CountY - 1);
            maxY = MathUtil.Clamp((int) Math.Floor(MathUtil.Max3(y0, y1, y2)), 0, Owner.CountY - 1);
            int minZ = MathUtil.Clamp((int) Math.Ceiling(MathUtil.Min3(z0, z1, z2)), 0, Owner.CountZ - 1);
            maxZ = MathUtil.Clamp((int) Math.Floor(MathUtil.Max3(z0, z1, z2)), 0, Owner.CountZ - 1);
            for (z = minZ; z <= maxZ; z++) {
                for (y = minY; y <= maxY; y++) {
                    lockIndex = (y >= HalfCountY ? 1 : 0) | (z < HalfCountZ ? 0 : 2);
                    // The crossing's X is rounded up, so the count lands on the first node at or
                    // beyond the surface along +X.
                    if (VolumeMesher.PointInTriangle(y, z, y0, z0, y1, z1, y2, z2, out weight0, out weight1, out weight2)) {
                        cellX = (int) Math.Ceiling(weight0 * x0 + weight1 * x1 + weight2 * x2);
                        // Crossings before the grid start are folded into node 0, so the whole row
                        // starts with that count.
                        if (cellX < 0) {
                            lockObject = Locks[lockIndex];
                            lockTaken = false;
                            try {
                                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                Owner.crossingCounts[0][y][z] += sign;
                            } finally {
                                if (lockTaken) {
                                    System.Threading.Monitor.Exit(lockObject);
                                }
                            }
                        } else if (cellX < Owner.CountX) {
                            lockObject = Locks[lockIndex];
                            lockTaken = false;
                            try {
                                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                                Owner.crossingCounts[cellX][y][z] += sign;
                            } finally {
                                if (lockTaken) {
                                    System.Threading.Monitor.Exit(lockObject);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Per-batch worker for ComputeDistances; Normals holds vertex positions in grid units and
    /// Gradients one normal per triangle.
    /// </summary>
    private sealed class DistanceWorker {
        public int BatchSize;
        public int TotalCells;
        public VolumeMesher Owner;
        public Vector32[] Vertices;
        public Vector32[] Gradients;
        public Vector32[] Normals;
        public int MarginCells;
        public float CellStep;
        public Vector32 Min;
        public int HalfCountY;
        public int HalfCountZ;
        public float MaxDistance;
        public int HalfCountX;
        public object[] Locks;
        /// <summary>
        /// Handles triangles from batch*BatchSize to the next batch, stopping at TotalCells or on
        /// cancellation. For each triangle it visits every node in its grid-unit bounding box grown
        /// by MarginCells and keeps the smaller squared distance in Field.
        /// </summary>
        internal void ProcessBatch(int batch, ParallelLoopState state) {
            for (int offset = 0; offset < BatchSize; offset++) {
                int triangleIndex = batch * BatchSize + offset;
                if (triangleIndex >= TotalCells) {
                    return;
                }
                if (Owner.IsCancelled) {
                    return;
                }
                float current;
                float planeDistance;
                float distance;
                Vector32 gridPoint;
                Vector32 toVertex;
                int indexA = Owner.mesh.GetTriangles()[triangleIndex].Vertices.First;
                int indexB = Owner.mesh.GetTriangles()[triangleIndex].Vertices.Second;
                int indexC = Owner.mesh.GetTriangles()[triangleIndex].Vertices.Third;
                Vector32 vertexA = Vertices[indexA];
                Vector32 vertexB = Vertices[indexB];
                Vector32 vertexC = Vertices[indexC];
                Vector32 faceNormal = Gradients[triangleIndex];
                Vector32 gridA = Normals[indexA];
                Vector32 gridB = Normals[indexB];
                Vector32 gridC = Normals[indexC];
                float edge0Sq;
                float edgeDot;
                float edge1Sq;
                int minX;
                int maxX;
                int minY;
                int maxY;
                int minZ;
                int maxZ;
                int lockIndex;
                int lockSlot;
                Vector32 edge0 = vertexB - vertexA;
                Vector32 edge1 = vertexC - vertexA;
                edge0Sq = Vector32.Dot(ref edge0, ref edge0);
                edgeDot = Vector32.Dot(ref edge0, ref edge1);
                edge1Sq = Vector32.Dot(ref edge1, ref edge1);
                // Truncation floors non-negative grid coordinates; the +1 on each upper bound
                // makes up for truncating the maximum downward.
                minX = MathUtil.Clamp((int) MathUtil.Min3(gridA.VectorX, gridB.VectorX, gridC.VectorX) - MarginCells, 0, Owner.CountX - 1);
                maxX = MathUtil.Clamp((int) MathUtil.Max3(gridA.VectorX, gridB.VectorX, gridC.VectorX) + MarginCells + 1, 0, Owner.CountX - 1);
                minY = MathUtil.Clamp((int) MathUtil.Min3(gridA.VectorY, gridB.VectorY, gridC.VectorY) - MarginCells, 0, Owner.CountY - 1);
                maxY = MathUtil.Clamp((int) MathUtil.Max3(gridA.VectorY, gridB.VectorY, gridC.VectorY) + MarginCells + 1, 0, Owner.CountY - 1);
                minZ = MathUtil.Clamp((int) MathUtil.Min3(gridA.Z, gridB.Z, gridC.Z) - MarginCells, 0, Owner.CountZ - 1);
                maxZ = MathUtil.Clamp((int) MathUtil.Max3(gridA.Z, gridB.Z, gridC.Z) + MarginCells + 1, 0, Owner.CountZ - 1);
                gridPoint = Vector32.Zero;
                toVertex = Vector32.Zero;
                for (int z = minZ; z <= maxZ; z++) {
                    gridPoint.Z = (z * CellStep) + Min.Z;
                    toVertex.Z = vertexA.Z - gridPoint.Z;
                    for (int y = minY; y <= maxY; y++) {
                        lockIndex = (y >= HalfCountY ? 1 : 0) | (z < HalfCountZ ? 0 : 2);
                        gridPoint.VectorY = (y * CellStep) + Min.VectorY;
                        toVertex.VectorY = vertexA.VectorY - gridPoint.VectorY;
                        for (int x = minX; x <= maxX; x++) {
                            current = Owner.Field[x][y][z];
                            gridPoint.VectorX = (x * CellStep) + Min.VectorX;
                            toVertex.VectorX = vertexA.VectorX - gridPoint.VectorX;
                            // Distance from the node to the triangle's plane along faceNormal;
                            // with a unit faceNormal it never exceeds the distance to the
                            // triangle, so it is a cheap lower bound.
                            planeDistance = Math.Abs(toVertex.VectorX * faceNormal.VectorX + toVertex.VectorY * faceNormal.VectorY + toVertex.Z * faceNormal.Z);
                            // Skip when that lower bound cannot improve the stored squared value,
                            // or when the node lies farther from the plane than MaxDistance.
                            if (!(planeDistance * planeDistance >= current) && !(planeDistance > MaxDistance)) {
                                distance = Owner.TriangleDistanceSquared(ref gridPoint, ref toVertex, ref edge0, ref edge1, edge0Sq, edgeDot, edge1Sq);
                                if (distance < current) {
                                    // Eight lock slots, one per grid octant by x, y and z halves,
                                    // so only workers writing the same octant contend.
                                    lockSlot = lockIndex | (x < HalfCountX ? 0 : 4);
                                    lock (Locks[lockSlot]) {
                                        // Checked again under the lock because another worker may
                                        // have stored a smaller value since the unlocked read.
                                        if (distance < Owner.Field[x][y][z]) {
                                            Owner.Field[x][y][z] = distance;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
