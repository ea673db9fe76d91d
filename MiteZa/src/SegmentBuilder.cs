/*
 * Pairs points into segments by nearest neighbour, then repeatedly merges the resulting groups
 * until one is left and returns its pairs. The merge order is picked at random, so the output can
 * differ between calls on the same input.
 */
using System.Linq;

internal sealed class SegmentBuilder
{
	public static System.Collections.Generic.List<PointPair3> BuildSegments(System.Collections.Generic.List<Vector32> points)
	{
		System.Collections.Generic.List<PointPair3> list = new System.Collections.Generic.List<PointPair3>();
		System.Collections.Generic.List<PointCloud> list2 = new System.Collections.Generic.List<PointCloud>();
		// Duplicates are removed first so a point cannot be paired with a copy of itself at
		// distance zero.
		points = points.Distinct().ToList();
		// Each pass removes two points, so with an odd count one point stays unpaired and is left
		// out of the output.
		while (points.Count > 1)
		{
			Vector32 item = points[0];
			points.RemoveAt(0);
			float num = float.MaxValue;
			int index = 0;
			int num2 = 0;
			foreach (Vector32 item2 in points)
			{
				float num3 = (item2 - item).Length();
				if (num3 < num)
				{
					num = num3;
					index = num2;
				}
				num2++;
			}
			PointCloud cloud = new PointCloud();
			cloud.Points.Add(new PointPair3(item, points[index]));
			points.RemoveAt(index);
			list2.Add(cloud);
		}
		// Fewer than two distinct points leave no groups, and the method then returns an empty
		// list.
		while (list2.Count > 1)
		{
			int index2 = RandomUtil.RandomBetween(0, list2.Count - 1);
			PointCloud item3 = list2[index2];
			list2.RemoveAt(index2);
			float num4 = float.MaxValue;
			int index3 = 0;
			int num5 = 0;
			foreach (PointCloud item4 in list2)
			{
				float num6 = item3.MinDistanceTo(item4);
				if (num6 < num4)
				{
					index3 = num5;
					num4 = num6;
				}
				num5++;
			}
			// The nearest group is taken out of the list here, so the output holds only what item3
			// carries after MergeClosestPair.
			PointCloud item5 = list2[index3];
			list2.RemoveAt(index3);
			item3.MergeClosestPair(item5);
			list2.Add(item3);
		}
		foreach (PointCloud item6 in list2)
		{
			list.AddRange(item6.Points);
		}
		return list;
	}
}
