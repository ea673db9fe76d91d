/*
 * Reduces a binary image, where any non-zero byte counts as set, to lines one pixel wide, then
 * walks those lines into lists of pixel indices. ThinImage repeatedly removes boundary pixels in
 * two alternating sub-passes until nothing changes. ExtractContours marks end points and junctions
 * through FindKeyPoints and HasThreeOrMoreArcs, then traces each branch between them through
 * GetNeighbourIndices. Pixels are addressed as width * y + x, and both public methods change the
 * array passed in. Because tracing takes one neighbour per step, ExtractContours gives single
 * branches only on lines one pixel wide, such as ThinImage produces.
 */
using System;
using System.Collections.Generic;

internal static class SkeletonThinner
{
	/// <summary>
	/// Algorithm for zhang's thin
	/// </summary>
	public static byte[] ThinImage(byte[] image, int width, int height)
	{
		// Only slots 2 to 9 are read: they hold the eight neighbours clockwise from north (2
		// north, 3 north-east, 4 east, 5 south-east, 6 south, 7 south-west, 8 west, 9 north-west).
		int[] neighbours = new int[10];
		int changed = 1;
		int k;
		byte[] marked = new byte[image.Length];
		int index;
		int i;
		int x;
		int y;
		int count;
		int transitions;
		// Caps the number of two-sub-pass rounds, so an image that keeps changing still returns
		// after 1000 rounds.
		int maxIterations = 1000;
		int iteration = 0;
		while (changed > 0 && iteration < maxIterations)
		{
			changed = 0;
			// Only interior pixels are examined, so the outer border is never thinned and
			// neighbour reads stay inside the array. Pixels are only marked during the scan and
			// deleted after it, so every decision in a sub-pass sees the same image.
			for (x = 1; x < width - 1; x++)
			{
				for (y = 1; y < height - 1; y++)
				{
					index = width * y + x;
					if (image[index] != 0)
					{
						neighbours[2] = image[index - width];
						neighbours[3] = image[index - width + 1];
						neighbours[4] = image[index + 1];
						neighbours[5] = image[index + width + 1];
						neighbours[6] = image[index + width];
						neighbours[7] = image[index + width - 1];
						neighbours[8] = image[index - 1];
						neighbours[9] = image[index - width - 1];
						count = 0;
						transitions = 0;
						// count is the number of set neighbours, and transitions counts
						// unset-to-set steps around the ring, including the wrap from slot 9 back
						// to slot 2. Example: with only north and south set, count is 2 and
						// transitions is 2 (south-east to south, north-west to north), so the
						// pixel is kept as a bridge.
						for (k = 2; k < neighbours.Length; k++)
						{
							if (neighbours[k] > 0)
							{
								count++;
							}
							if (k < neighbours.Length - 1)
							{
								if (neighbours[k] == 0 && neighbours[k + 1] > 0)
								{
									transitions++;
								}
							}
							else if (k == neighbours.Length - 1 && neighbours[k] == 0 && neighbours[2] > 0)
							{
								transitions++;
							}
						}

						// A pixel is removed when it has 2 to 6 set neighbours, exactly one run of
						// set neighbours, at least one of north, east and south empty, and at
						// least one of east, south and west empty; this takes pixels off the south
						// and east boundaries.
						bool c1 = count >= 2 && count <= 6;
						bool c2 = transitions == 1;
						bool c3 = (neighbours[2] * neighbours[4] * neighbours[6]) == 0;
						bool c4 = (neighbours[4] * neighbours[6] * neighbours[8]) == 0;
						if (c1 && c2 && c3 && c4)
						{
							marked[index] = byte.MaxValue;
							changed++;
						}
					}
				}
			}
			// Holds the first sub-pass count, because changed is reset for the second sub-pass.
			int firstChanged = changed;
			for (i = 0; i < image.Length; i++)
			{
				if (marked[i] > 0)
				{
					image[i] = 0;
				}
			}
			Array.Clear(marked, 0, marked.Length);
			changed = 0;

			for (x = 1; x < width - 1; x++)
			{
				for (y = 1; y < height - 1; y++)
				{
					index = width * y + x;
					if (image[index] != 0)
					{
						neighbours[2] = image[index - width];
						neighbours[3] = image[index - width + 1];
						neighbours[4] = image[index + 1];
						neighbours[5] = image[index + width + 1];
						neighbours[6] = image[index + width];
						neighbours[7] = image[index + width - 1];
						neighbours[8] = image[index - 1];
						neighbours[9] = image[index - width - 1];
						count = 0;
						transitions = 0;
						for (k = 2; k < neighbours.Length; k++)
						{
							if (neighbours[k] > 0)
							{
								count++;
							}
							if (k < neighbours.Length - 1)
							{
								if (neighbours[k] == 0 && neighbours[k + 1] > 0)
								{
									transitions++;
								}
							}
							else if (k == neighbours.Length - 1 && neighbours[k] == 0 && neighbours[2] > 0)
							{
								transitions++;
							}
						}

						// These mirror the first sub-pass: at least one of north, east and west
						// must be empty, and at least one of north, south and west, so this pass
						// takes pixels off the north and west boundaries.
						bool c1 = count >= 2 && count <= 6;
						bool c2 = transitions == 1;
						bool c3 = (neighbours[2] * neighbours[4] * neighbours[8]) == 0;
						bool c4 = (neighbours[2] * neighbours[6] * neighbours[8]) == 0;
						if (c1 && c2 && c3 && c4)
						{
							marked[index] = byte.MaxValue;
							changed++;
						}
					}
				}
			}
			// Rounds continue while either sub-pass removed a pixel. When neither did, nothing is
			// marked, so the second deletion is skipped.
			changed += firstChanged;
			if (changed == 0)
			{
				break;
			}
			for (i = 0; i < image.Length; i++)
			{
				if (marked[i] > 0)
				{
					image[i] = 0;
				}
			}
			Array.Clear(marked, 0, marked.Length);
			iteration++;
		}
		// The same array that was passed in, now thinned in place.
		return image;
	}

	/// <summary>
	/// Looks at a binary image and generates a vectorized structural representation of its topology
	/// As well as converting the binary image into a "skeleton" representing the topolgy of the binary image
	/// </summary>
	/// <remarks>
	/// The binary values are assumed to be either 0 pixels or > 0 pixels
	/// </remarks>
	/// <param name="image">
	/// Input and output binary image. Input image will be destroyed
	/// </param>
	/// <param name="width">
	/// image width
	/// </param>
	/// <param name="height">
	/// image height
	/// </param>
	public static List<List<int>> ExtractContours(byte[] image, int width, int height)
	{
		List<int> pending;
		byte[] pointTypes;
		int i;
		bool[] visited;
		int start;
		List<int> path;
		int[] neighbourIndices;
		int previous;
		int current;
		bool continueTracing;
		List<List<int>> contours = new List<List<int>>();
		pointTypes = new byte[image.Length];
		visited = new bool[image.Length];
		pending = new List<int>();
		bool reachedKeyPoint;
		int pixelCount;
		int lastPixel;
		// Marks end points (type 1) and junctions (type 2) in pointTypes and queues them in
		// pending; pixelCount and lastPixel come from the same interior scan.
		FindKeyPoints(image, width, height, pending, pointTypes, out pixelCount, out lastPixel);
		// A skeleton with no key point, such as a closed ring, still gets one start: the last
		// interior set pixel the scan reached.
		if (pending.Count == 0)
		{
			if (pixelCount > 0)
			{
				pending.Add(lastPixel);
			}
		}

		neighbourIndices = new int[8];
		// pending is used as a stack, so the last queued key point is traced first. visited lasts
		// across all starts, so a plain pixel is stepped onto at most once. Key points pass the
		// pointTypes != 0 checks, so several branches can end at the same junction.
		while (pending.Count > 0)
		{
			start = pending[pending.Count - 1];
			pending.RemoveAt(pending.Count - 1);
			Array.Clear(neighbourIndices, 0, neighbourIndices.Length);
			visited[start] = true;
			// Each set neighbour of the start begins its own branch.
			foreach (int next in GetSetNeighbours(image, width, start))
			{
				if (!visited[next] || pointTypes[next] != 0)
				{
					visited[next] = true;
					path = new List<int> { start, next };
					previous = start;
					current = next;
					continueTracing = true;
					while (continueTracing)
					{
						continueTracing = false;
						GetNeighbourIndices(current, width, neighbourIndices);
						reachedKeyPoint = false;
						// Ends the branch as soon as a key point other than the start or the pixel
						// just left is adjacent. Every such key point is appended, so a branch can
						// end with more than one key pixel.
						foreach (int neighbour in neighbourIndices)
						{
							if (pointTypes[neighbour] > 0 && neighbour != previous && neighbour != start)
							{
								path.Add(neighbour);
								visited[neighbour] = true;
								reachedKeyPoint = true;
							}
						}
						if (reachedKeyPoint)
						{
							break;
						}
						// Otherwise the trace steps to the first set neighbour that is unvisited
						// or a key point. GetNeighbourIndices lists north, east, west and south
						// before the diagonals, so straight steps win over diagonal ones. If no
						// neighbour qualifies, the branch ends.
						foreach (int neighbour in neighbourIndices)
						{
							if (neighbour != previous && image[neighbour] != 0)
							{
								if (!visited[neighbour] || pointTypes[neighbour] != 0)
								{
									path.Add(neighbour);
									continueTracing = true;
									visited[neighbour] = true;
									previous = current;
									current = neighbour;
									break;
								}
							}
						}
					}
					if (path.Count > 1)
					{
						// Plain pixels on traced branches are drawn as 128, so the image returned
						// in place shows which pixels were traced.
						foreach (int pixel in path)
						{
							if (pointTypes[pixel] == 0)
							{
								image[pixel] = 128;
							}
						}
						contours.Add(path);
					}
				}
			}
		}
		// Key points are painted after all tracing, 255 for end points and 64 for junctions, so
		// branch drawing cannot overwrite them.
		for (i = 0; i < image.Length; i++)
		{
			if (pointTypes[i] == 1)
			{
				image[i] = 255;
			}
			if (pointTypes[i] == 2)
			{
				image[i] = 64;
			}
		}
		return contours;
	}

	/// <summary>
	/// Scans interior pixels column by column and classifies each set pixel. Exactly one set
	/// neighbour makes an end point (type 1). Otherwise, three or more set north, east, south and
	/// west neighbours, or three or more separate runs of set neighbours, make a junction (type 2).
	/// Example: set neighbours north, east and south give three edge neighbours, so the pixel is a
	/// junction. lastPixel ends as the set pixel with the largest x, then the largest y.
	/// </summary>
	private static void FindKeyPoints(byte[] image, int width, int height, List<int> keyPoints, byte[] pointTypes, out int pixelCount, out int lastPixel)
	{
		int[] neighbours = new int[8];
		pixelCount = 0;
		lastPixel = 0;

		for (int x = 1; x < width - 1; x++)
		{
			for (int y = 1; y < height - 1; y++)
			{
				int index = width * y + x;
				if (image[index] != 0)
				{
					lastPixel = index;
					pixelCount = pixelCount + 1;


					byte neighbourCount = 0;
					byte edgeNeighbourCount = 0;
					// The ring runs clockwise from north, which HasThreeOrMoreArcs needs in order
					// to find runs.
					neighbours[0] = image[index - width];
					neighbours[1] = image[index - width + 1];
					neighbours[2] = image[index + 1];
					neighbours[3] = image[index + width + 1];
					neighbours[4] = image[index + width];
					neighbours[5] = image[index + width - 1];
					neighbours[6] = image[index - 1];
					neighbours[7] = image[index - width - 1];

					for (int k = 0; k < neighbours.Length; k++)
					{
						if (neighbours[k] > 0)
						{
							neighbourCount++;
						}
					}
					if (neighbours[0] > 0)
					{
						edgeNeighbourCount++;
					}
					if (neighbours[2] > 0)
					{
						edgeNeighbourCount++;
					}
					if (neighbours[4] > 0)
					{
						edgeNeighbourCount++;
					}
					if (neighbours[6] > 0)
					{
						edgeNeighbourCount++;
					}
					bool isJunction = false;
					// It is called only with at least one set neighbour, so HasThreeOrMoreArcs
					// always finds a set slot to start from.
					if (neighbourCount > 0)
					{
						isJunction = HasThreeOrMoreArcs(neighbours);
					}
					if (neighbourCount == 1)
					{
						keyPoints.Add(index);
						pointTypes[index] = 1;
					}
					else if (edgeNeighbourCount >= 3 | isJunction)
					{
						pointTypes[index] = 2;
						keyPoints.Add(index);
					}
				}
			}
		}
	}
	/// <summary>
	/// Fills result with the neighbour indices in the order north, east, west, south, north-east,
	/// north-west, south-east, south-west, with no range check, so index must not lie on the image
	/// border.
	/// </summary>
	private static void GetNeighbourIndices(int index, int width, int[] result)
	{
		int[] indices = result;
		indices[0] = index - width;
		indices[1] = index + 1;
		indices[2] = index - 1;
		indices[3] = index + width;
		indices[4] = index - width + 1;
		indices[5] = index - width - 1;
		indices[6] = index + width + 1;
		indices[7] = index + width - 1;
	}
	/// <summary>
	/// Returns the set neighbours in GetNeighbourIndices order, allocating a new list and index
	/// buffer on each call.
	/// </summary>
	private static List<int> GetSetNeighbours(byte[] image, int width, int index)
	{
		List<int> result = new List<int>(8);
		int[] indices = new int[8];
		GetNeighbourIndices(index, width, indices);
		foreach (int neighbour in indices)
		{
			if (image[neighbour] > 0)
			{
				result.Add(neighbour);
			}
		}
		return result;
	}
	/// <summary>
	/// Counts separate runs of set cells in a clockwise ring. The count starts at the first set
	/// slot and walks Length + 1 steps, so the walk ends back on that slot and closes the last run;
	/// each set cell reached after a gap adds one. Example: set slots 0, 3 and 6 add arcs at 3, at
	/// 6 and on the return to 0, giving 3 and true. The ring must contain a set slot.
	/// </summary>
	public static bool HasThreeOrMoreArcs(int[] neighbours)
	{
		int i;
		int start = -1;
		for (i = 0; i <= neighbours.Length; i++)
		{
			if (neighbours[i] > 0)
			{
				start = i;
				break;
			}
		}
		int gapLength;
		int arcCount = 0;
		int step;
		int lastSet = -1;
		gapLength = 0;
		for (step = 0; step <= neighbours.Length; step++)
		{
			int position = start % neighbours.Length;
			start++;
			if (neighbours[position] == 0)
			{
				gapLength++;
			}
			else
			{
				if (lastSet > -1 && gapLength > 0)
				{
					arcCount++;
				}
				gapLength = 0;
				lastSet = position;
			}
		}
		return arcCount >= 3;
	}
}
