/*
 * Builds a convex hull of 2D points in a Graham-scan style. GetStartPoint picks the lowest point,
 * and the remaining points are sorted by their side relative to it. A stack pass then drops the
 * top vertex whenever the next point lies right of the last hull edge. A private routine draws a
 * marked point, numbered points and a closed outline with DebugDraw.
 */
using Axtra3D.BaseNum;
using Axtra3D.Runtime.Graphics;
using Axtra3D.Tools2D;
using System;
using System.Collections.Generic;
using System.Linq;

sealed class ConvexHullBuilder
{

    /// <summary>
    /// 凸包计算
    /// </summary>
    /// <param name="list">所有点的顺序列表</param>
    /// <returns>得到凸包顺序完全一样的列表</returns>
    public static List<Vector2> ComputeConvexHull(List<Vector2> list)
    {
        // Three points come back unchanged, as the same list object, with no duplicate removal or
        // reordering.
        if (list.Count == 3) return list;
        // Distinct drops repeated points and ToList makes a new list, so the removals below leave
        // the caller's list untouched.
        list = list.Distinct().ToList();
        Vector2 p1 = GetStartPoint(list);
        list.Remove(p1);
        // Sorts by which side of the edge from p1 through a the point b lies on, as
        // GeometryHelpers.IsLeftOfEdge reports it.
        list.Sort((a, b) => 
        {
            return GeometryHelpers.IsLeftOfEdge(p1, a, b) ? -1 : 1;
        });
        // Used as a stack of hull vertices, seeded with the start point and the first sorted
        // point.
        List<Vector2> dists = new List<Vector2>();
        dists.Add(p1);
        dists.Add(list[0]);
        list.RemoveAt(0);
        for (int i = 0; i < list.Count; i++)
        {
            if (GeometryHelpers.IsRightOfEdge(dists[dists.Count - 2], dists[dists.Count - 1], list[i]))
            {
                dists.RemoveAt(dists.Count - 1);
                // Decrementing i retries the same candidate against the new top edge after the
                // pop.
                i--;
            }
            else dists.Add(list[i]);
        }
        return dists;
    }

    /// <summary>
    /// 获取起始点（Y最小，Y相同时取X最大）
    /// </summary>
    /// <param name="list">所有点的列表</param>
    /// <returns>起始点</returns>
    private static Vector2 GetStartPoint(List<Vector2> list)
    {
        Vector2 start = new Vector2(float.MaxValue);
        foreach (Vector2 item in list)
        {
            if (item.Y < start.Y || (item.Y == start.Y && item.X > start.X))
            {
                start = item;
            }
        }
        return start;
    }

    /// <summary>
    /// 变形轮廓变换测试
    /// </summary>
    /// <param name="a">轮廓点排序列表(一级轮廓形状)</param>
    /// <param name="b">验证点排序列表（二级轮廓形状）</param>
    private static void ContourTransShowTest(List<Vector2> a, List<Vector2> b,Vector2 pointNow)
    {
        DebugDraw.FlushAll();
        DebugDraw.AddPoint(new Vector32(pointNow.X, pointNow.Y, 0.5f), false, new SkiaSharp.SKColor?(SkiaSharp.SKColors.Red), 10f, ("p"));
        int viz=1;
        foreach (var item in a)
        {
            DebugDraw.AddPoint(new Vector32(item.X, item.Y, 0.5f), true, new SkiaSharp.SKColor?(SkiaSharp.SKColors.DeepSkyBlue), 10f, ((viz++).ToString()));
        }
        for (int i = 0; i < b.Count; i++)
        {
            var item = b[i];
            // The index wraps to 0 after the last point, so the drawn outline closes.
            var item2 = b[(i + 1) == b.Count ? 0 : i + 1];
            DebugDraw.AddLine(new Vector32(item.X, item.Y, 0.5f), new Vector32(item2.X, item2.Y, 0.5f));
        }
    }
}
