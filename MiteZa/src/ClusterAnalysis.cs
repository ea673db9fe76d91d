/*
 * Groups 3D points into k-means clusters and picks the number of clusters by itself. The public
 * Cluster first calls FindBestClusterCount. That method runs a full k-means for each candidate
 * count and scores each run by the mean silhouette over all points. Cluster then runs k-means
 * again with the winning count. Seeds come from the shared static random, so this final run can
 * differ from the run that was scored. The result pairs the final centroids with one label per
 * point, and each label is an index into that centroid list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ClusterAnalysis
{
    private static Random random = new Random();

    private static int FindBestClusterCount(List<Vector32> points, double tolerance)
    {
        // With fewer than 3 points no scoring is done and a single cluster is reported.
        if (points.Count < 3)
        {
            return 1;
        }
        float bestScore = float.MinValue;
        int bestCount = 2;
        // Candidates run from 2 to min(n, max(5, n / 8)). For example, 100 points try 2..12, 10
        // points try 2..5 and 3 points try 2..3.
        int maxCount = Math.Min(points.Count, Math.Max(5, points.Count / 8));
        float[] scores = new float[(maxCount + 1)];
        int i;
        float total;
        for (i = bestCount; i <= maxCount; i++)
        {
            Tuple<List<Vector32>, int[]> result = ClusterAnalysis.Cluster(points, i, tolerance);
            int[] labels = result.Item2;

            total = 0f;
            for (int index = 0; index < points.Count; index++)
            {
                total += ClusterAnalysis.Silhouette(index, points, labels, i);
            }

            scores[i] = total / points.Count;
            // Comparing the raw sum picks the same count as comparing the average, because every
            // candidate divides by the same point count. On a tie the smaller count is kept.
            if (total > bestScore)
            {
                bestScore = total;
                bestCount = i;
            }
        }
        return bestCount;
    }

    /// <summary>
    /// Computes the silhouette of one point. a is its mean distance to the other members of its
    /// cluster, and b is the smallest mean distance to any other non-empty cluster. The score is (b
    /// - a) / max(a, b); for example, a = 1 and b = 3 give 2/3.
    /// </summary>
    private static float Silhouette(int index, List<Vector32> points, int[] labels, int clusterCount)
    {
        Vector32 point = points[index];
        int label = labels[index];
        // A point alone in its cluster scores 0, which also keeps the later division by dem from
        // dividing by zero.
        if ((from i in labels
             where i == label
             select i).Count() == 1)
        {
            return 0f;
        }

        int dem = 0;
        float sum_a = 0f;
        for (int i = 0; i < points.Count; i++)
        {
            if (i != index && labels[i] == label)
            {
                sum_a += (point - points[i]).Length();
                dem++;
            }
        }
        float ownDistance = sum_a / dem;
        float nearestDistance = float.MaxValue;
        for (int j = 0; j < clusterCount; j++)
        {
            if (j != label)
            {
                float otherSum = 0f;
                int count = 0;
                for (int k = 0; k < points.Count; k++)
                {
                    if (labels[k] == j)
                    {
                        otherSum += (point - points[k]).Length();
                        count++;
                    }
                }
                if (count > 0)
                {
                    nearestDistance = Math.Min(nearestDistance, otherSum / count);
                }
            }
        }
        float score = (nearestDistance - ownDistance) / Math.Max(ownDistance, nearestDistance);
        return score;
    }

    public static Tuple<List<Vector32>, int[]> Cluster(List<Vector32> points, double tolerance)
    {
        int k = ClusterAnalysis.FindBestClusterCount(points, tolerance);
        return ClusterAnalysis.Cluster(points, k, tolerance);
    }

    /// <summary>
    /// The seeds are the first clusterCount points of a random shuffle, so they are distinct list
    /// entries. The loop alternates nearest-centroid assignment with a mean update. It ends only
    /// when no centroid moves by more than tolerance in one iteration.
    /// </summary>
    private static Tuple<List<Vector32>, int[]> Cluster(List<Vector32> points, int clusterCount, double tolerance)
    {
        Vector32[] centroids = (from point in points
                                orderby (ClusterAnalysis.random.Next())
                                select point).Take(clusterCount).ToArray();
        Vector32[] sums = new Vector32[clusterCount];
        int[] counts = new int[clusterCount];
        int[] labels = new int[points.Count];
        for (int iteration = 0; ; iteration++)
        {
            DebugDraw.LogDebugOutput(StringPool.GetString(313717367) + iteration);
            for (int i = 0; i < clusterCount; i++)
            {
                sums[i] = Vector32.Zero;
                counts[i] = 0;
            }
            for (int j = 0; j < points.Count; j++)
            {
                Vector32 vec = points[j];
                int nearest = -1;
                double nearestDistance = double.MaxValue;
                for (int k = 0; k < centroids.Length; k++)
                {
                    Vector32 vec2 = centroids[k];
                    // The assignment step uses LengthSquared while the convergence test uses Length.
                    double distance = (vec2 - vec).LengthSquared();
                    if (distance < nearestDistance)
                    {
                        nearest = k;
                        nearestDistance = distance;
                        // The label is rewritten at each closer centroid, so after the inner loop
                        // it holds the nearest one. On equal distances the lower index wins.
                        labels[j] = nearest;
                    }
                }
                counts[nearest]++;
                sums[nearest] += vec;
            }
            // Sums become means here; a group with no members keeps its previous centroid.
            for (int l = 0; l < clusterCount; l++)
            {
                if (counts[l] == 0)
                {
                    sums[l] = centroids[l];
                    continue;
                }
                sums[l] /= counts[l];
            }
            bool converged = true;
            for (int m = 0; m < clusterCount; m++)
            {
                if ((sums[m] - centroids[m]).Length() > tolerance)
                {
                    converged = false;
                }
            }
            if (converged)
            {
                break;
            }
            // Centroids are updated only after the convergence check. The returned centroids are
            // therefore the ones the final labels were computed against.
            for (int n = 0; n < clusterCount; n++)
            {
                centroids[n].VectorX = sums[n].VectorX;
                centroids[n].VectorY = sums[n].VectorY;
                centroids[n].Z = sums[n].Z;
            }
        }
        return new Tuple<List<Vector32>, int[]>(centroids.ToList(), labels);
    }
}
