/*
 * Picks an orientation for each selected model and applies it. ExecuteCore builds a list of trial
 * angle pairs and evaluates every rotation in parallel. Each evaluation produces a RenderState
 * holding the rotated bounding box and a score for the chosen optimization goal. When at least one
 * candidate fits the build volume, only fitting candidates are kept, and the best one for the goal
 * is taken. The LargestFlatSurface goal skips the sweep and gets a single candidate from
 * FindLargestFlatSurface, while MinimizeIslandCount scores each rotation through AnalyseIslands.
 * The winning rotation is written to the model, which is centred over its old XY centre, pushed
 * back inside the platform and lifted so its lowest point sits at the configured height.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class AutoOrientator : BackgroundJobBase, IReportSession, IDisposable
{
  private AutoOrientateOptimization optimization;
  private int stepCount;
  /// <summary>
  /// Degrees, compared against the angle between a face normal and straight down (0,0,-1); a face
  /// counts as facing down when that angle is at most this value.
  /// </summary>
  private double overhangAngle;
  /// <summary>
  /// Height added after the lowest rotated point is moved to Z = 0, so the model rests this far
  /// above the platform.
  /// </summary>
  private float baseHeight;
  /// <summary>
  /// Full size of the build box. It is used for the strict fit test on every candidate and, halved,
  /// as the ±X and ±Y platform limits when the result is placed.
  /// </summary>
  private Vector32 buildVolume;
  private List<StlModel> models;

  public AutoOrientator(ProgressCallback callback, ExportContext context, Machine machine, OrientOptions options)
    : base(context, callback)
  {
    this.optimization = options.OptimizeOrientationFor;
    this.stepCount = options.AmountOfCalculations;
    this.baseHeight = options.MoveToHeightAbovePlatform;
    this.overhangAngle = options.CriticalBuildAngle;
    this.models = options.selectedObjects;
    this.buildVolume = BuildPlatformTools.GetBuildBox(null, null).Size();
  }

  protected override void ExecuteCore()
  {
    // Integer division, so a stepCount of 7 gives 51 rather than 51.43, and a stepCount of 0
    // throws DivideByZeroException before any model is processed.
    float step = 360 / this.stepCount;
    double degreesPerRadian = 57.29577951308232;
    foreach (StlModel model in this.models)
    {
      // First throws if the model has no FoldableMesh child; only the first one is oriented, and
      // the result is applied to the whole model.
      FoldableMesh solid = model.GetChildren().First<FoldableMesh>();
      // Runs before any evaluation, ahead of the Neighbors lookups that the flood fills in
      // AnalyseIslands depend on.
      solid.ConnectNeighbors();
      float[] faceAreas = new float[solid.GetTriangles().Length];
      // Per-face areas are only needed for the Surface score, so they are not computed for the
      // other goals.
      if (this.optimization == AutoOrientateOptimization.Surface)
      {
        for (int index = 0; index < solid.GetTriangles().Length; ++index)
          faceAreas[index] = solid.GetFaceAreaSum(index);
      }
      List<RenderState> candidates = new List<RenderState>();
      List<Vector2> directions = new List<Vector2>();
      // The seven axis-aligned poses are always tried. The grid below skips every pair where both
      // angles are multiples of 90, so none of these is added twice. With stepCount 12 the step is
      // 30, giving 144 grid pairs minus the 16 all-multiple-of-90 pairs, so 128 plus 7 makes 135
      // directions.
      directions.Add(new Vector2(0f, 0f));
      directions.Add(new Vector2(90f, 0f));
      directions.Add(new Vector2(180f, 0f));
      directions.Add(new Vector2(270f, 0f));
      directions.Add(new Vector2(0f, 90f));
      directions.Add(new Vector2(0f, 180f));
      directions.Add(new Vector2(0f, 270f));
      for (float angleX = 0f; angleX < 360f; angleX += step)
      {
        for (float angleY = 0f; angleY < 360f; angleY += step)
        {
          if (angleX % 90f != 0f || angleY % 90f != 0f)
            directions.Add(new Vector2(angleX, angleY));
        }
      }
      Logger.Write(0, directions.Count, ResourceStrings.GetText143(), model);
      if (this.optimization == AutoOrientateOptimization.LargestFlatSurface)
      {
        RenderState flatState = this.FindLargestFlatSurface(solid, model);
        candidates.Add(flatState);
      }
      else
      {
        int completed = 0;
        int total = directions.Count;
        // Only the scale part of the displayed transform is applied before each trial rotation, so
        // bounding boxes are measured at the model's displayed size but in its unrotated pose.
        Matrix42 baseRotation = Matrix42.CreateScale(solid.GetDisplayedTransform(false).ExtractScale());
        Action<int, ParallelLoopState> evaluateRotation = (index, loopState) =>
        {
          // A cleared running flag ends the sweep early; candidates gathered so far are then not
          // used, because placement below also requires running.
          if (!this.running)
          {
            loopState?.Break();
            return;
          }
          Vector2 angles = directions[index];
          // The X angle feeds CreateRotationY and the Y angle feeds CreateRotationX; the angles are kept in Scale and
          // Offset so the chosen candidate records which rotation it came from.
          Matrix42 rotation = Matrix42.CreateRotationY(angles.X * MathUtil.DegToRad) * Matrix42.CreateRotationX(angles.Y * MathUtil.DegToRad);
          Matrix42 inverse = Matrix42.Invert(rotation);
          RenderState state = new RenderState();
          state.Transform = rotation;
          state.Scale = angles.X;
          state.Offset = angles.Y;
          // Each parallel body fills its own vertex array, so rotated positions are not shared
          // between threads.
          Vector32[] vertices = new Vector32[solid.GetVertices().Length];
          for (int vertex = 0; vertex < solid.GetVertices().Length; ++vertex)
          {
            vertices[vertex] = Vector32.Transform(solid.GetVertices()[vertex], baseRotation * rotation);
            state.minCorner = Vector32.ComponentMin(vertices[vertex], state.minCorner);
            state.maxCorner = Vector32.ComponentMax(vertices[vertex], state.maxCorner);
          }
          state.Size = state.maxCorner - state.minCorner;
          // The fit test is strict in all three axes; a part exactly as wide as the build box is
          // marked unusable.
          if (state.Size.X < this.buildVolume.X && state.Size.Y < this.buildVolume.Y && state.Size.Z < this.buildVolume.Z)
            state.IsEnabled = true;
          // BuildHeight holds the rotated Z extent, which is the build height the Speed goal minimises.
          state.BuildHeight = state.Size.Z;
          // Height holds the XY footprint area, for example 10 by 20 gives 200; MaximumObjects
          // picks the smallest one.
          state.Height = state.Size.X * state.Size.Y;
          if (this.optimization == AutoOrientateOptimization.Surface)
          {
            for (int face = 0; face < solid.GetTriangles().Length; ++face)
            {
              Vector32 normal;
              Vector32.TransformNormalInverse(ref solid.GetTriangles()[face].Normal, ref inverse, out normal);
              // For example, with an overhang angle of 45, a normal Z of -0.8 gives acos(0.8) ≈
              // 36.9°, which counts, while a vertical wall at 90° does not. Width sums the areas
              // of faces that pass, and the default branch below keeps the smallest sum.
              if (MathUtil.AcosRad(-normal.Z) * degreesPerRadian <= this.overhangAngle)
                state.Width += faceAreas[face];
            }
          }
          else if (this.optimization == AutoOrientateOptimization.MinimizeIslandCount)
          {
            // Normals are rotated with the same inverse used for the other goals, so
            // AnalyseIslands sees the part exactly as this candidate would be printed.
            Vector32[] normals = new Vector32[solid.CountTriangles()];
            for (int face = 0; face < normals.Length; ++face)
              Vector32.TransformNormalInverse(ref solid.GetTriangles()[face].Normal, ref inverse, out normals[face]);
            this.AnalyseIslands(solid, vertices, normals, state);
          }
          else if (this.optimization == AutoOrientateOptimization.MinimizeUnsupportedVolume)
          {
            for (int face = 0; face < solid.GetTriangles().Length; ++face)
            {
              Vector32 normal;
              Vector32.TransformNormalInverse(ref solid.GetTriangles()[face].Normal, ref inverse, out normal);
              // Written as a negated comparison, so a NaN normal Z also counts as downward-facing.
              if (!(normal.Z >= 0f))
              {
                Vector32 first = vertices[solid.GetTriangles()[face].Vertices[0]];
                Vector32 second = vertices[solid.GetTriangles()[face].Vertices[1]];
                Vector32 third = vertices[solid.GetTriangles()[face].Vertices[2]];
                // Height of the face centroid above the rotated part's lowest point. For example,
                // a centroid at Z 10 over a minimum of 2 with area 3 adds 8 × 3 = 24 to the
                // unsupported volume.
                float height = 0.3333333f * (first.Z + second.Z + third.Z) - state.minCorner.Z;
                state.UnsupportedVolume += height * solid.GetTriangles()[face].ComputeArea(ref first, ref second, ref third);
              }
            }
          }
          // The list is not thread-safe and the bodies run concurrently, so adds are serialised;
          // candidate order is therefore not the order of the directions.
          lock (PrintSession.SyncLock)
            candidates.Add(state);
          // The counter is raised atomically, so the progress total reaches directions.Count even
          // when bodies finish out of order.
          Interlocked.Add(ref completed, 1);
          Logger.Write(completed, total, ResourceStrings.GetText143(), model);
        };
        ParallelHelper.ParallelFor(true, 0, total, evaluateRotation);
      }
      if (!this.stopped && this.running)
      {
        List<RenderState> usable = candidates.Where<RenderState>(candidate => candidate.IsEnabled).ToList<RenderState>();
        // When no rotation fits the build volume, a warning naming the model is recorded and the
        // choice falls back to all candidates.
        if (usable.Count > 0)
          candidates = usable;
        else
          this.headerLines.Add(ResourceStrings.ResourceString313696277() + StringPool.GetString(313760777) + model.Name);
        RenderState best = null;
        if (this.optimization == AutoOrientateOptimization.MaximumObjects)
          best = candidates.OrderBy<RenderState, float>(candidate => candidate.Height).First<RenderState>();
        else if (this.optimization == AutoOrientateOptimization.Speed)
          best = candidates.OrderBy<RenderState, float>(candidate => candidate.BuildHeight).First<RenderState>();
        else if (this.optimization == AutoOrientateOptimization.MinimizeUnsupportedVolume)
          best = candidates.OrderBy<RenderState, float>(candidate => candidate.UnsupportedVolume).First<RenderState>();
        else if (this.optimization == AutoOrientateOptimization.LargestFlatSurface)
          best = candidates.First<RenderState>();
        else if (this.optimization == AutoOrientateOptimization.MinimizeIslandCount)
          best = candidates.OrderBy<RenderState, int>(candidate => candidate.Weights.Count + candidate.Indices.Count).ThenBy<RenderState, float>(candidate => candidate.Tolerance).First<RenderState>();
        else
          best = candidates.OrderBy<RenderState, float>(candidate => candidate.Width).First<RenderState>();
        PrintSession.IsOrthographic = true;
        Vector32 center = model.GetBoundingBox().Center();
        Matrix42 inverseDisplayed = solid.GetDisplayedTransform(false).Inverted();
        // Undoes the displayed transform, then reapplies its scale and the chosen rotation; this
        // is the same scale-then-rotate product that the candidate's bounding box was measured
        // with.
        Matrix42 transform = inverseDisplayed * Matrix42.CreateScale(solid.GetDisplayedTransform(false).ExtractScale()) * best.Transform;
        Vector32 middle = (best.maxCorner + best.minCorner) / 2f;
        // Moves the rotated box's XY middle onto the model's previous bounding-box centre.
        Vector2 shift = center.Xy() - middle.Xy();
        Vector2 upper = best.maxCorner.Xy() + shift;
        Vector2 lower = best.minCorner.Xy() + shift;
        float correctionX = 0f;
        // The platform is treated as centred on the origin. For example, with a width of 200 and
        // upper.X at 110, the correction is -10. If the box is wider than the platform, the
        // lower-edge check runs second and its value wins.
        if (upper.X > this.buildVolume.X / 2f)
          correctionX = this.buildVolume.X / 2f - upper.X;
        if (lower.X < -this.buildVolume.X / 2f)
          correctionX = -this.buildVolume.X / 2f - lower.X;
        float correctionY = 0f;
        if (upper.Y > this.buildVolume.Y / 2f)
          correctionY = this.buildVolume.Y / 2f - upper.Y;
        if (lower.Y < -this.buildVolume.Y / 2f)
          correctionY = -this.buildVolume.Y / 2f - lower.Y;
        model.SetTransformForAll(transform);
        // The three amounts are the corrected XY shift and the Z lift that puts the lowest rotated
        // point at baseHeight.
        model.ScaleChildren(shift.X + correctionX, shift.Y + correctionY, -best.minCorner.Z + this.baseHeight);
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
      }
    }
    this.running = false;
    // Called once, after every model has been handled or skipped, with running already cleared.
    this.resultCallback?.Invoke(false, null);
  }

  /// <summary>
  /// Groups edge-connected triangles whose normals match a seed's normal within 0.001 per
  /// component. The patch with the largest total area is then rotated so its normal points to
  /// (0,0,-1) about the model's bounding-box centre. The triangle neighbour links must already be
  /// set.
  /// </summary>
  public RenderState FindLargestConnectedPatch(FoldableMesh mesh, StlModel model)
  {
    PolylineNode best = null;
    Matrix42 displayRotation = Matrix42.CreateScale(mesh.GetDisplayedTransform(false).ExtractScale());
    int triangleCount = mesh.CountTriangles();
    bool[] visited = new bool[triangleCount];
    int visitedCount = 0;
    Queue<int> queue = new Queue<int>();
    int progressStep = triangleCount / 100;
    int progress = 0;
    Stopwatch stopwatch = new Stopwatch();
    stopwatch.Start();
    float[] areas = new float[triangleCount];
    for (int index = 0; index < triangleCount; ++index)
      areas[index] = mesh.GetTriangles()[index].ComputeAreaMagnitude(mesh.GetVertices());
    stopwatch.Stop();
    DebugDraw.LogDebugOutput(StringPool.GetString(313769119) + stopwatch.Elapsed.ToString());
    while (visitedCount < visited.Length)
    {
      int seed = -1;
      // The scan keeps the last unvisited index, so seeds are taken from the highest index
      // downwards.
      for (int index = 0; index < visited.Length; ++index)
      {
        if (!visited[index])
          seed = index;
      }
      if (seed == -1)
        break;
      queue.Enqueue(seed);
      ++visitedCount;
      visited[seed] = true;
      Vector32 normal = mesh.GetTriangles()[seed].Normal;
      float area = areas[seed];
      // Progress steps by one percent of the triangle count, and only at each new seed, not at
      // each filled triangle.
      if (progress * progressStep < visitedCount)
      {
        ++progress;
        Logger.Write(progress, 100, ResourceStrings.GetText143(), model);
      }
      while (queue.Count > 0)
      {
        int current = queue.Dequeue();
        for (int edge = 0; edge < 3; ++edge)
        {
          int neighbour = mesh.GetTriangles()[current].Neighbors[edge];
          if (neighbour != -1 && !visited[neighbour])
          {
            // Neighbours are compared with the seed's normal, not the current triangle's, so a
            // gently curving surface cannot drift into one patch.
            Vector32 difference = mesh.GetTriangles()[neighbour].Normal - normal;
            if (Math.Abs(difference.X) < 0.001f && Math.Abs(difference.Y) < 0.001f && Math.Abs(difference.Z) < 0.001f)
            {
              queue.Enqueue(neighbour);
              ++visitedCount;
              visited[neighbour] = true;
              area += areas[neighbour];
            }
          }
        }
      }
      if (best == null)
      {
        best = new PolylineNode()
        {
          Link = seed,
          Anchor = normal,
          Thickness = area
        };
      }
      else if (area > best.Thickness)
      {
        best.Link = seed;
        best.Thickness = area;
        best.Anchor = normal;
      }
      if (this.stopped)
        break;
    }
    RenderState state = new RenderState();
    state.IsEnabled = true;
    state.Transform = Matrix42.CreateRotationBetween(best.Anchor, new Vector32(0f, 0f, -1f), model.GetBoundingBox().Center());
    for (int index = 0; index < mesh.GetVertices().Length; ++index)
    {
      Vector32 vertex = Vector32.Transform(mesh.GetVertices()[index], displayRotation * state.Transform);
      state.minCorner = Vector32.ComponentMin(vertex, state.minCorner);
      state.maxCorner = Vector32.ComponentMax(vertex, state.maxCorner);
    }
    return state;
  }

  /// <summary>
  /// Sorts face normals into a 10×10×10 grid spanning [-1,1] per axis and takes the cell with the
  /// most area. Within that cell, faces are grouped by nearly equal normals, and the group with the
  /// most area is rotated to face (0,0,-1). The result is always marked as fitting and carries no
  /// score.
  /// </summary>
  public RenderState FindLargestFlatSurface(FoldableMesh mesh, StlModel model)
  {
    Matrix42 displayRotation = Matrix42.CreateScale(mesh.GetDisplayedTransform(false).ExtractScale());
    int count = mesh.CountTriangles();
    int progressStep = count / 100;
    int progress = 0;
    float[] areas = new float[count];
    for (int index = 0; index < count; ++index)
      areas[index] = mesh.GetTriangles()[index].ComputeAreaMagnitude(mesh.GetVertices());
    int bins = 10;
    float binSize = 2f / bins;
    float binScale = 1f / binSize;
    float[,,] binAreas = new float[bins, bins, bins];
    List<int>[,,] binFaces = new List<int>[bins, bins, bins];
    for (int x = 0; x < bins; ++x)
    {
      for (int y = 0; y < bins; ++y)
      {
        for (int z = 0; z < bins; ++z)
          binFaces[x, y, z] = new List<int>();
      }
    }
    for (int index = 0; index < count; ++index)
    {
      Vector32 normal = mesh.GetTriangles()[index].Normal;
      // Faces with a NaN normal component are left out of every cell and of the progress count.
      if (!float.IsNaN(normal.Z) && !float.IsNaN(normal.X) && !float.IsNaN(normal.Y))
      {
        // binScale is 5. For example, normal (0,0,-1) maps to cell (5,5,0), and a component of
        // exactly 1 gives 10, which is clamped to 9.
        int x = Math.Min((int) ((normal.X + 1f) * binScale), bins - 1);
        int y = Math.Min((int) ((normal.Y + 1f) * binScale), bins - 1);
        int z = Math.Min((int) ((normal.Z + 1f) * binScale), bins - 1);
        binAreas[x, y, z] += areas[index];
        binFaces[x, y, z].Add(index);
        if (progress * progressStep < index)
        {
          ++progress;
          Logger.Write(progress, 100, ResourceStrings.GetText143(), model);
        }
      }
    }
    List<int> bestFaces = null;
    float bestArea = -1f;
    for (int x = 0; x < bins; ++x)
    {
      for (int y = 0; y < bins; ++y)
      {
        for (int z = 0; z < bins; ++z)
        {
          if (binAreas[x, y, z] > bestArea)
          {
            bestArea = binAreas[x, y, z];
            bestFaces = binFaces[x, y, z];
          }
        }
      }
    }
    List<PolylineNode> groups = new List<PolylineNode>();
    foreach (int face in bestFaces)
    {
      bool merged = false;
      Vector32 normal = mesh.GetTriangles()[face].Normal;
      // The loop does not stop at the first match, so a face within 0.0001 of several anchors adds
      // its area to each of them. Link ends up as the largest face in the group.
      foreach (PolylineNode group in groups)
      {
        Vector32 difference = group.Anchor - normal;
        if (Math.Abs(difference.X) < 0.0001f && Math.Abs(difference.Y) < 0.0001f && Math.Abs(difference.Z) < 0.0001f)
        {
          group.Thickness += areas[face];
          ++group.Rank;
          merged = true;
          if (areas[face] > areas[group.Link])
            group.Link = face;
        }
      }
      if (!merged)
        groups.Add(new PolylineNode()
        {
          Thickness = areas[face],
          Anchor = normal,
          Link = face,
          Rank = 1
        });
    }
    // OrderByDescending is stable, so ordering by Rank first means groups tied on area are
    // resolved in favour of the one with more faces.
    groups = groups.OrderByDescending<PolylineNode, int>(group => group.Rank).ToList<PolylineNode>();
    RenderState state = new RenderState();
    PolylineNode largest = groups.OrderByDescending<PolylineNode, float>(group => group.Thickness).FirstOrDefault<PolylineNode>();
    state.IsEnabled = true;
    state.Transform = Matrix42.CreateRotationBetween(largest.Anchor, new Vector32(0f, 0f, -1f), model.GetBoundingBox().Center());
    for (int index = 0; index < mesh.GetVertices().Length; ++index)
    {
      Vector32 vertex = Vector32.Transform(mesh.GetVertices()[index], displayRotation * state.Transform);
      state.minCorner = Vector32.ComponentMin(vertex, state.minCorner);
      state.maxCorner = Vector32.ComponentMax(vertex, state.maxCorner);
    }
    return state;
  }

  /// <summary>
  /// Finds support islands for one rotation. Starting at each fold candidate vertex, downward faces
  /// within the overhang angle are flood filled. Marks are shared across vertices, so a face joins
  /// at most one island; 1 means claimed and 2 means rejected.
  /// </summary>
  private void AnalyseIslands(FoldableMesh mesh, Vector32[] vertices, Vector32[] normals, RenderState state)
  {
    List<VertexRecord> segments = mesh.FindFoldCandidates(vertices, normals, null, false);
    List<float> islandAreas = new List<float>();
    List<int> floatingVertices = new List<int>();
    List<int>[] vertexFaces = mesh.GetVertexTriangles();
    byte[] marks = new byte[mesh.CountTriangles()];
    foreach (VertexRecord segment in segments)
    {
      Queue<int> queue = new Queue<int>();
      float area = 0f;
      int touching = 0;
      foreach (int face in vertexFaces[segment.Id])
      {
        bool facesDown = MathUtil.AcosRad(-normals[face].Z) * MathUtil.RadToDeg <= this.overhangAngle;
        if (marks[face] == 0)
        {
          if (facesDown)
          {
            marks[face] = 1;
            area += mesh.GetFaceArea(face);
            queue.Enqueue(face);
          }
          else
            marks[face] = 2;
        }
        else if (facesDown)
          ++touching;
      }
      while (queue.Count > 0)
      {
        int current = queue.Dequeue();
        for (int edge = 0; edge < 3; ++edge)
        {
          int neighbour = mesh.GetTriangles()[current].Neighbors[edge];
          if (neighbour != -1 && marks[neighbour] == 0)
          {
            if (MathUtil.AcosRad(-normals[neighbour].Z) * MathUtil.RadToDeg <= this.overhangAngle)
            {
              marks[neighbour] = 1;
              area += mesh.GetFaceArea(neighbour);
              queue.Enqueue(neighbour);
            }
            else
              marks[neighbour] = 2;
          }
        }
      }
      // A vertex with no new island area and no contact with any earlier island counts as floating
      // and is checked again below.
      if (area > 0f)
        islandAreas.Add(area);
      else if (touching == 0)
        floatingVertices.Add(segment.Id);
    }
    state.Indices = new List<int>();
    if (floatingVertices.Count > 0)
    {
      // The second pass clears the marks once and uses the looser test normal.Z < 0, so any
      // downward face counts regardless of the overhang angle. Vertices reaching some area are
      // stored in Indices.
      Array.Clear(marks, 0, marks.Length);
      foreach (int vertex in floatingVertices)
      {
        Queue<int> queue = new Queue<int>();
        float area = 0f;
        foreach (int face in vertexFaces[vertex])
        {
          if (marks[face] == 0)
          {
            if (normals[face].Z < 0f)
            {
              marks[face] = 1;
              area += mesh.GetFaceArea(face);
              queue.Enqueue(face);
            }
            else
              marks[face] = 2;
          }
        }
        while (queue.Count > 0)
        {
          int current = queue.Dequeue();
          for (int edge = 0; edge < 3; ++edge)
          {
            int neighbour = mesh.GetTriangles()[current].Neighbors[edge];
            if (neighbour != -1 && marks[neighbour] == 0)
            {
              if (normals[neighbour].Z < 0f)
              {
                marks[neighbour] = 1;
                area += mesh.GetFaceArea(neighbour);
                queue.Enqueue(neighbour);
              }
              else
                marks[neighbour] = 2;
            }
          }
        }
        if (area > 0f)
          state.Indices.Add(vertex);
      }
    }
    state.Segments = segments;
    state.Weights = islandAreas;
    // Weights lists each island's area, and Tolerance is their total, which breaks ties between
    // rotations with the same island count.
    state.Tolerance = islandAreas.Sum();
  }
}
