/*
 * Shifts each polygon vertex of a layer by offsets read from two correction profiles, one for X
 * and one for Y. The profiles are parsed once in the constructor, and ApplyFlip applies them to
 * every vertex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MiteZa.fsettings;

internal sealed class CorrectionLayer : BaseStep
{
	private bool correctionEnabled;

	private List<Vector2d> correctionX;

	private List<Vector2d> correctionY;

	public CorrectionLayer(Machine machine)
		: base(ResourceStrings.ResourceText057())
	{
		// All three conditions must hold. If any fails, correctionEnabled stays false and both
		// lists stay null, so ApplyFlip returns before it would read them.
		if (machine.SlaCoordinateCorrection && machine.SectionSlaCoordinateCorrection && machine.Type == MachineType.SLA)
		{
			correctionEnabled = true;
			correctionX = ParseCorrections(machine.SlaCoordinateCorrectionX);
			correctionY = ParseCorrections(machine.SlaCoordinateCorrectionY);
		}
	}

	public override void ApplyFlip(Layer layer)
	{
		int num = 0;
		List<Polygon> polygons = layer.GetParts();
		_ = layer.LayerNrZeroBased;
		if (!correctionEnabled)
		{
			return;
		}
		Stopwatch stopwatch = StartTimer();
		foreach (Polygon item in polygons)
		{
			num = 0;
			while (num < item.Vertices.Count)
			{
				// The X offset depends only on the vertex's X coordinate and the Y offset only on
				// its Y coordinate. The sum is written back into the polygon's vertex list.
				double num2 = GeometryHelpers.InterpolateProfile(correctionX, item.Vertices[num].VectorX);
				double num3 = GeometryHelpers.InterpolateProfile(correctionY, item.Vertices[num].VectorY);
				item.Vertices[num] += new Vector2d(num2, num3);
				num++;
			}
		}
		StopTimer(stopwatch);
	}

	/// <summary>
	/// Null or empty input gives an empty list. Each line needs at least two space-separated tokens
	/// once the regex has stripped it. Extra tokens are ignored, and a line whose first two tokens
	/// don't both parse is skipped. Points are sorted by their first value.
	/// </summary>
	public static List<Vector2d> ParseCorrections(string corData)
	{
		List<Vector2d> list = new List<Vector2d>();
		if (string.IsNullOrEmpty(corData))
		{
			return list;
		}
		StringReader stringReader = new StringReader(corData);
		try
		{
			string text;
			while ((text = stringReader.ReadLine()) != null)
			{
				string text2 = Regex.Replace(text, StringPool.GetString(313769055), string.Empty);
				string[] array = text2.Split(' ');
				if (array.Length <= 1)
				{
					continue;
				}
				double result = 0.0;
				double result2 = 0.0;
				if (double.TryParse(array[0], out result) && double.TryParse(array[1], out result2))
				{
					list.Add(new Vector2d(result, result2));
				}
			}
		}
		finally
		{
			stringReader.Dispose();
		}
		return list.OrderBy(c => c.VectorX).ToList();
	}
}
