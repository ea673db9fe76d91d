/*
 * Finds the 4-connected groups of nonzero pixels in each slice and compares each group with the
 * previous slice. ExecuteCore walks the slices. By default it runs them in parallel, and each
 * iteration renders its own previous slice; otherwise it runs them in order and carries the
 * previous slice's pixels in blackMask. For each slice it calls AnalyzeSlice, which runs
 * LabelComponents and stores the results in shared per-slice arrays under a lock. Groups with no
 * nonzero pixel in the previous slice become red islands. After all slices, groups above 95% of
 * the largest one become orange large areas. The filled DisplaySettings is then attached to the
 * renderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

sealed class ComponentLabeler : StyledControl, IReportSession {
  /// <summary>
  /// Cast from the PrintJob in the constructor, so any other job type fails with an
  /// InvalidCastException.
  /// </summary>
  readonly SliceRendererBase ptools;
  /// <summary>
  /// One list of components per slice, stored at that slice's index; slices that are never analyzed
  /// keep an empty list.
  /// </summary>
  List<List<RangeTracker>> deflects;
  /// <summary>
  /// Largest component Count per slice, or 0 for a slice with no components.
  /// </summary>
  int[] maxdefject;
  /// <summary>
  /// Sum of the component Count values per slice.
  /// </summary>
  int[] objectsCount;
  /// <summary>
  /// Sequential path only: pixels of the slice before the one being analyzed.
  /// </summary>
  byte[] blackMask;
  DisplaySettings defectPoints;

  bool UseMultithreading = true;

  public ComponentLabeler(ProgressCallback progres, CompletionCallback drendera, PrintJob pOriginal) : base(drendera, progres) {
    ptools = (SliceRendererBase)pOriginal;
  }

  protected override void ExecuteCore() {//RunInBackground
    defectPoints = new DisplaySettings(ptools.SliceCount);
    deflects = Enumerable.Range(0, ptools.SliceCount).Select(_ => new List<RangeTracker>()).ToList();
    objectsCount = new int[ptools.SliceCount];
    maxdefject = new int[ptools.SliceCount];


    if (UseMultithreading) {
      var counter = 0;

      // Starts at slice 1 because slice 0 has no previous slice; each iteration renders slice a-1
      // itself, so iterations share no mask state.
      Parallel.For(1, ptools.SliceCount, a => {
        if (stopped) { return; }

        var prevImage = ptools.RenderSlicePixels(a - 1);

        AnalyzeSlice(a, prevImage);

        // The counter is shared across threads, so it is incremented atomically before it is
        // reported as progress.
        Interlocked.Add(ref counter, 1);
        GetWriter()(StringPool.GetString(313723585) + counter.ToString() + StringPool.GetString(313761022) + ptools.SliceCount.ToString(), counter, ptools.SliceCount, string.Empty);
      });

      // Returns before settingsHolder is assigned, so a stopped run leaves no partial results on
      // the renderer.
      if (IsBusy()) {
        Style(true, null, null); return;
      }
    } else {
      for (int i = 0; i < ptools.SliceCount; i++) {
        if (IsBusy()) {
          Style(true, null, null); return;
        }
        GetWriter()(StringPool.GetString(313723585) + i.ToString() + StringPool.GetString(313761022) + ptools.SliceCount.ToString(), i, ptools.SliceCount, string.Empty);
        if (i == 0) {
          //run the first iteration
          blackMask = ptools.RenderSlicePixels(i);
        } else {
          AnalyzeSlice(i, blackMask);
        }

      }
    }
    defectPoints.SetLargeAreaIds(maxdefject);
    defectPoints.SetIslandIds(objectsCount);

    // Max throws on an empty array, so at least one slice is required. Example: a largest
    // component of 200 gives maxbb = 190, and only components with Count above 190 are marked;
    // with 10, integer division gives 9.
    int maxDefectCount = maxdefject.Max();
    int maxbb = (95 * maxDefectCount) / 100;

    // Each list in deflects is stored at the index of its slice, so i is the slice number in
    // both paths.
    for (int i = 0; i < deflects.Count; i++) {
      foreach (var item in deflects[i]) {
        if (item.Count > maxbb) {
          defectPoints.GetLargeAreas().Add(new ScatterPlot(i, SKColors.Orange, item));
        }
      }
    }

    ptools.settingsHolder = defectPoints;
    running = false;
    Style(stopped, ptools, null);
  }
  private void AnalyzeSlice(int i, byte[] blackMask) {
    var cd1 = ptools.RenderSlicePixels(i);
    var analisResult = LabelComponents(ptools.GetSliceSize(), cd1, blackMask).Item2;

    var lockerFrame = PrintSession.SyncLock;
    // The islands list is shared across parallel iterations, so adds to it are serialized; the
    // arrays are written only at index i.
    lock (lockerFrame) {
      foreach (var item in analisResult.Where(x => !x.HasValues)) {
        defectPoints.GetIslands().Add(new ScatterPlot(i, SKColors.Red, item));
      }
      deflects[i] = analisResult;

      if (analisResult.Count > 0) {
        maxdefject[i] = analisResult.Max(a => a.Count);
        objectsCount[i] = analisResult.Sum(a => a.Count);
      }

    }

    // In the sequential path this slice becomes the mask for the next one, so slices must be
    // processed in increasing order.
    if (UseMultithreading == false) {
      this.blackMask = cd1;
    }


  }
  /// <summary>
  /// Start is used as the row width and End as the row count, so a pixel at column c and row r is
  /// at index r*Start+c. Labels: -1 is background, -2 is queued, and positive values are component
  /// numbers.
  /// </summary>
  static Tuple<int[], List<RangeTracker>> LabelComponents(IntRange pParam, byte[] hPngCur, byte[] hPngPrev) {
    PixelRunCodec.CountNonZero(hPngCur);
    int[] labels = new int[hPngCur.Length];
    List<RangeTracker> analisResult = new List<RangeTracker>();

    var folowLabel = 0;
    //find blobs
    for (var y = 0; y < pParam.Start; y++) {
      for (var x = 0; x < pParam.End; x++) {
        var ndx = x * pParam.Start + y;

        // Only unvisited pixels start a fill, so each component is flood-filled exactly once.
        if (labels[ndx] == 0) {
          if (hPngCur[ndx] == 0) {
            labels[ndx] = -1;
          } else {
            //search consectiv white pixels
            var pixStack = new Queue<SKPointI>();
            folowLabel++;
            var blobParams = new RangeTracker();
            pixStack.Enqueue(new SKPointI(y, x));
            while (pixStack.Count > 0) {
              var cur = pixStack.Dequeue();
              var curNdx = pParam.Start * cur.Y + cur.X;
              if (hPngCur[curNdx] != 0) {
                labels[curNdx] = folowLabel;
                blobParams.Include(cur.X, cur.Y);
                // A component counts as supported once any of its pixels is nonzero in the
                // previous slice's mask; the check stops after the first hit.
                if (blobParams.HasValues == false) {
                  if (hPngPrev[curNdx] > 0) {
                    blobParams.HasValues = true;
                  }

                }

                var leftPixel = curNdx - 1;
                var rigthPixel = curNdx + 1;
                var topPixel = curNdx - pParam.Start;
                var downPixel = curNdx + pParam.Start;

                // Neighbours are marked -2 when queued so that no pixel is enqueued twice. The
                // bounds checks on X keep the fill from wrapping to the adjacent row.
                if (cur.X > 0 && hPngCur[leftPixel] != 0 && labels[leftPixel] == 0) { pixStack.Enqueue(new SKPointI(cur.X - 1, cur.Y)); labels[leftPixel] = -2; }

                if (cur.X < pParam.Start - 1 && hPngCur[rigthPixel] != 0 && labels[rigthPixel] == 0) { pixStack.Enqueue(new SKPointI(cur.X + 1, cur.Y)); labels[rigthPixel] = -2; }

                if (cur.Y > 0 && hPngCur[topPixel] != 0 && labels[topPixel] == 0) { pixStack.Enqueue(new SKPointI(cur.X, cur.Y - 1)); labels[topPixel] = -2; }

                if (cur.Y < pParam.End - 1 && hPngCur[downPixel] != 0 && labels[downPixel] == 0) { pixStack.Enqueue(new SKPointI(cur.X, cur.Y + 1)); labels[downPixel] = -2; }
              }
            }
            analisResult.Add(blobParams);
          }
        }// foreach pixel
      }
    }

    return new Tuple<int[], List<RangeTracker>>(labels, analisResult);
  }

}
