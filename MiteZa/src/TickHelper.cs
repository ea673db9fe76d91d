/*
 * Builds evenly spaced layer ticks along a length and finds the Z extent of models for them.
 * CreateTicks makes CountTicks LayerInfo entries, each centred half a step into its slot.
 * GetMaxExtent takes the highest clip-box top among visible models and falls back to the current
 * machine's SizeZ when the session has no models or markers or the result is not positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal static class TickHelper
{
	public static int CountTicks(float step, float length)
	{
		// Rounds length/step to the nearest whole count: length 10 and step 3 give floor(11.5/3) =
		// 3, and CreateTicks then places ticks at 1.5, 4.5 and 7.5.
		return (int)Math.Floor(((double)length + 0.5 * (double)step) / (double)step);
	}

	public static int LastTickIndex(float length, float step)
	{
		int index = CountTicks(step, length) - 1;
		if (index < 0)
		{
			index = 0;
		}
		return index;
	}

	public static float GetMaxExtent(List<StlModel> models)
	{
		float maxZ = float.MinValue;
		if (PrintSession.Models.Count == 0 && PrintSession.Markers.Count == 0)
		{
			maxZ = PrintSession.GetCurrentMachine().SizeZ;
		}
		else
		{
			foreach (StlModel item in models.Where((StlModel post) => post.IsVisible))
			{
				if (item.GetClipBox() == null)
				{
					item.UpdateBounds();
				}
				Vector32 corner = item.GetClipBox().GetMax();
				if (corner.Z > maxZ)
				{
					maxZ = corner.Z;
				}
			}
		}
		if (maxZ <= 0f)
		{
			maxZ = PrintSession.GetCurrentMachine().SizeZ;
		}
		return maxZ;
	}

	public static float GetMinExtent(List<StlModel> models)
	{
		float minZ = float.MaxValue;
		foreach (StlModel item in models)
		{
			minZ = Math.Min(minZ, item.GetBoundingBox().GetMin().Z);
		}
		// An empty list leaves minZ at float.MaxValue, which is reported as 0.
		if (minZ.Equals(float.MaxValue))
		{
			return 0f;
		}
		return minZ;
	}

	public static float GetExtent(StlModel model)
	{
		List<StlModel> list = new List<StlModel>();
		list.Add(model);
		return GetMaxExtent(list);
	}

	public static List<LayerInfo> CreateTicks(float length, float step)
	{
		int count = CountTicks(step, length);
		List<LayerInfo> list = new List<LayerInfo>();
		float halfStep = 0.5f * step;
		for (int i = 0; i < count; i++)
		{
			LayerInfo item = new LayerInfo(step, i * step + halfStep, i);
			list.Add(item);
		}
		return list;
	}
}
