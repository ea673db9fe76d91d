using System;
using System.Collections.Generic;

internal sealed class SupportLine {
	public Guid Id;

	public Vector64 Start;

	public Vector64 End;

	public double SegmentLength;

	public List<ScanlineData> Segments;

	public SupportLine(Guid id, Vector64 start, Vector64 end, double segmentLength, double width, double stagger, int colorindex) {
		Id = id;
		Start = start;
		End = end;
		SegmentLength = segmentLength;
		Segments = new List<ScanlineData>();
		// The bound adds one step past End.X: start 0, end 10, length 5 gives x 0, 5, 10.
		for (double x = start.X; x < end.X + segmentLength; x += segmentLength) {
			double y = start.Y;
			// Odd-indexed segments start stagger higher in Y.
			if (stagger != 0.0 && Segments.Count % 2 != 0) {
				y += stagger;
			}
			Segments.Add(new ScanlineData(x, y, end.Y, width, colorindex));
		}
	}
}
