/*
 * Holds the lists that a plane-splitting pass fills, and paints some of them for inspection.
 * RenderSupportLines draws each EdgeLink in Segments as a red dimension line, colours the
 * triangles in HighlightedPaths green and colours those in FlaggedPaths pale violet red. The other
 * lists, the bounds and the counters are only stored here.
 */
using System.Collections.Generic;
using MiteZa;
using SkiaSharp;

internal sealed class LayerPreviewBuilder2
{
	public string Label = string.Empty;

	public bool IsRendered;

	public List<ConnectedMesh> Points = new List<ConnectedMesh>();

	public ConnectedMesh CurrentLayer;

	public List<EdgeLink> Segments = new List<EdgeLink>();

	public List<Triangle2> HighlightedPaths = new List<Triangle2>();

	public List<Triangle2> FlaggedPaths = new List<Triangle2>();

	/// <summary>
	/// The half below the plane (PlaneSplitter); drawn in the flagged colour.
	/// </summary>
	public List<Triangle2> LowerTriangles => FlaggedPaths;

	public List<Triangle2> PendingPaths = new List<Triangle2>();

	public Vector32 MinBounds;

	public Vector32 MaxBounds;

	/// <summary>
	/// SplitCount returns a reference to this field, so incrementing SplitCount changes CounterA.
	/// </summary>
	public int CounterA;

	/// <summary>
	/// Triangles cut across two edges (PlaneSplitter).
	/// </summary>
	public ref int SplitCount => ref CounterA;

	public int CounterB;

	public void RenderSupportLines()
	{
		DebugDraw.FlushAll();
		foreach (EdgeLink item in Segments)
		{
			new DimensionLine(CoreExtensions.ToFloat(item.StartPoint), CoreExtensions.ToFloat(item.EndPoint), SKColors.Red, null, 4f, false, false);
		}
		foreach (Triangle2 item2 in HighlightedPaths)
		{
			item2.SetColor(SKColors.Green);
		}
		// Flagged triangles are coloured last, so a triangle that is in both lists ends up pale
		// violet red.
		foreach (Triangle2 item3 in FlaggedPaths)
		{
			item3.SetColor(SKColors.PaleVioletRed);
		}
	}
}
