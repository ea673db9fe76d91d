/*
 * Base for a layer that rasterizes its polygons into a byte sink and keeps encoded bytes in a
 * single array plus a list of buffers. Subclasses supply the stream format and the layer encoding.
 * BuildLayer optionally compensates the polygons for DLPSLA machines and rasterizes them; for
 * Inkjet machines it splits out holes into a second rasterizer. It then stitches the result into
 * the sink and updates the usage figures that ExpandPlaceholders substitutes into text.
 * GetEstimatedSize and Dispose both act on the two byte stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using MiteZa.fsettings;

public abstract class SliceDataBase : Layer
{
	/// <summary>
	/// Counted by GetEstimatedSize and set to null by Dispose.
	/// </summary>
	private byte[] sliceData;

	/// <summary>
	/// The largest stitcher BlockCount seen over every BuildLayer call on this instance; it is only
	/// ever raised.
	/// </summary>
	public int peakUsage;

	public int remainingArea;

	public int totalArea;

	/// <summary>
	/// Starts as an empty list, but SetLayerBuffers and Dispose can make it null, so readers of
	/// GetLayerBuffers must allow for null.
	/// </summary>
	private List<byte[]> layerBuffers = new List<byte[]>();

	public abstract void WriteTo(System.IO.Stream stream, SliceRendererBase renderer);

	public abstract void ReadFrom(System.IO.Stream stream, SliceRendererBase renderer);

	public abstract byte[] EncodeLayer(SliceRendererBase renderer, byte[] data);

	public abstract void DecodeLayer(byte[] data, SliceRendererBase renderer);

	public SliceDataBase(int layerNr, float zMm, float tMm, string name = null)
		: base(layerNr, zMm, tMm, name)
	{
	}

	public byte[] GetSliceData()
	{
		return sliceData;
	}

	public void SetSliceData(byte[] data)
	{
		sliceData = data;
	}

	public List<byte[]> GetLayerBuffers()
	{
		return layerBuffers;
	}

	public void SetLayerBuffers(List<byte[]> buffers)
	{
		layerBuffers = buffers;
	}

	/// <summary>
	/// The grid is sized from the slice size as Start by End and tagged with the zero-based layer
	/// number; subclasses can override this to supply another sink.
	/// </summary>
	protected virtual ByteSink CreateLayerSlice(SliceRendererBase renderer, SlotPool pool)
	{
		int layerNr = LayerNrZeroBased;
		return new ByteGrid(layerNr, renderer.GetSliceSize().Start, renderer.GetSliceSize().End, pool);
	}

	public virtual Tuple<Vector2, IntRange> GetSlicePlacement(SliceRendererBase renderer)
	{
		Vector2 imageSize = renderer.GetImageSize();
		return new Tuple<Vector2, IntRange>(imageSize, renderer.GetSliceSize());
	}

	/// <summary>
	/// On other machine types every polygon goes into the one rasterizer, and LinkEdges receives
	/// null for the second rasterizer and its buffer.
	/// </summary>
	public virtual ByteSink BuildLayer(SlotPool pool, List<Polygon> polygons, SliceRendererBase renderer, AntiAliasingSamples samples, List<ByteWriterBase> writers)
	{
		ScanlineRasterizer rasterizer = new ScanlineRasterizer(new LineDrawer(), samples);
		// Covers the whole slice, from (0, 0) to Start by End, before any polygon is stroked.
		rasterizer.DrawRectangle(0.0, 0.0, renderer.GetSliceSize().Start, renderer.GetSliceSize().End);
		List<Polygon> list = polygons;
		if (PrintSession.GetCurrentMachine().Type == MachineType.DLPSLA)
		{
			list = ApplyCompensation(list);
		}
		foreach (Polygon item in list)
		{
			if (PrintSession.GetCurrentMachine().Type == MachineType.Inkjet)
			{
				// For Inkjet machines, holes are left out of the main pass and drawn by the second
				// rasterizer below.
				if (item.IsHole)
				{
					continue;
				}
			}
			rasterizer.StrokePolyline(item.Vertices, renderer.GetImageSize(), renderer.GetSliceSize());
		}
		SurfaceStitcher stitcher = new SurfaceStitcher();
		LzEncodeBuffer encodeBuffer = new LzEncodeBuffer();
		ByteSink sink = CreateLayerSlice(renderer, pool);
		// The writers and the layer cursor are given to the sink before LinkEdges writes into it.
		sink.Entries(writers);
		sink.Cursor(LayerNrZeroBased);
		ScanlineRasterizer supportRasterizer = null;
		LzEncodeBuffer supportBuffer = null;
		if (PrintSession.GetCurrentMachine().Type == MachineType.Inkjet)
		{
			supportRasterizer = new ScanlineRasterizer(new LineDrawer(), samples);
			supportRasterizer.DrawRectangle(0.0, 0.0, renderer.GetSliceSize().Start, renderer.GetSliceSize().End);
			supportBuffer = new LzEncodeBuffer();
			foreach (Polygon item2 in list)
			{
				if (item2.IsHole)
				{
					supportRasterizer.StrokePolyline(item2.Vertices, renderer.GetImageSize(), renderer.GetSliceSize());
				}
			}
		}
		stitcher.LinkEdges(sink, rasterizer, encodeBuffer, supportRasterizer, supportBuffer, LayerNrZeroBased);
		sink.Finish();
		rasterizer.Reset();
		// Example: a slice of 1920 by 1080 gives totalArea 2073600. If BlockCount is 500 and the
		// previous peak was 300, the peak becomes 500 and remainingArea becomes 2073100. A later
		// layer with fewer blocks keeps the peak at 500.
		totalArea = renderer.GetSliceSize().Start * renderer.GetSliceSize().End;
		if (stitcher.BlockCount > peakUsage)
		{
			peakUsage = stitcher.BlockCount;
		}
		remainingArea = totalArea - peakUsage;
		return sink;
	}

	/// <summary>
	/// Looks up two machine custom values by variable name. A print profile entry whose
	/// PVCustomValueId matches the machine value's VId wins; otherwise the machine value itself is
	/// used. If the first machine value is missing, the polygons come back unchanged.
	/// </summary>
	private List<Polygon> ApplyCompensation(List<Polygon> polygons)
	{
		MachineCustomValues machineValue = PrintSession.GetCurrentMachine().customvalues.FirstOrDefault((MachineCustomValues w) => w.VVariableName.Trim().Equals(StringPool.GetString(313730998)));
		if (machineValue == null)
		{
			return polygons;
		}
		float value = 0f;
		PrintProfileCustomValues profileValue = PrintSession.GetCurrentPrintProfile().customvalues.FirstOrDefault((PrintProfileCustomValues k) => k.PVCustomValueId.Equals(machineValue.VId));
		if (profileValue == null)
		{
			machineValue.GetFloatValue(out value);
		}
		else
		{
			profileValue.GetFloatValue(out value);
		}
		// The second value starts as a copy of the first, so without a second entry both offsets
		// use the same amount; for example, 0.05 applies to both groups.
		float value2 = value;
		MachineCustomValues supportValue = PrintSession.GetCurrentMachine().customvalues.FirstOrDefault((MachineCustomValues custom) => custom.VVariableName.Trim().Equals(StringPool.GetString(313730979)));
		if (supportValue != null)
		{
			PrintProfileCustomValues printProfileCustomValues = PrintSession.GetCurrentPrintProfile().customvalues.FirstOrDefault((PrintProfileCustomValues profileCustom) => profileCustom.PVCustomValueId.Equals(supportValue.VId));
			if (printProfileCustomValues == null)
			{
				supportValue.GetFloatValue(out value2);
			}
			else
			{
				printProfileCustomValues.GetFloatValue(out value2);
			}
		}
		// If both values are zero, the input list is returned untouched.
		if (value != 0f || value2 != 0f)
		{
			CompensatedOffset modelOffset = new CompensatedOffset(value);
			List<Polygon> list = new List<Polygon>();
			foreach (Polygon item in from polygon in polygons
				where polygon.IsNotHole()
				select polygon)
			{
				list.Add(item.CloneWithOffset(item.Id, Vector2d.Zero));
			}
			EmptyStream modelLayer = new EmptyStream(LayerNrOneBased, ZMm, TMm);
			modelLayer.SetParts(list);
			modelOffset.ApplyFlip(modelLayer);
			// Polygons for which IsNotHole is false get the second amount, and only when the
			// profile does not set SLASkipSupports.
			CompensatedOffset supportOffset = new CompensatedOffset(value2);
			List<Polygon> list2 = new List<Polygon>();
			foreach (Polygon item2 in from polygon in polygons
				where !polygon.IsNotHole()
				select polygon)
			{
				list2.Add(item2.CloneWithOffset(item2.Id, Vector2d.Zero));
			}
			EmptyStream supportLayer = new EmptyStream(LayerNrOneBased, ZMm, TMm);
			supportLayer.SetParts(list2);
			if (!PrintSession.GetCurrentPrintProfile().SLASkipSupports)
			{
				supportOffset.ApplyFlip(supportLayer);
			}
			// The second group is appended after the first, and the union runs over the combined
			// list, which then replaces the input.
			modelLayer.GetParts().AddRange(supportLayer.GetParts());
			new SupportUnionOperation(PrintSession.GetAppSettings().SupportUnionType).ApplyFlip(modelLayer);
			polygons = modelLayer.GetParts();
		}
		return polygons;
	}

	/// <summary>
	/// The job must be a SliceRendererBase, or the cast throws. Only the X component of the pixel
	/// pitch is substituted, followed by the peak and remaining figures from the last BuildLayer
	/// call.
	/// </summary>
	public override string ExpandPlaceholders(string text, PrintJob job)
	{
		Vector2 pixelPitch = ((SliceRendererBase)job).GetPixelPitchMicrons();
		string @new = text.Replace(StringPool.GetString(313730692), pixelPitch.X.ToString(StringPool.GetString(313730929)));
		text = @new.Replace(StringPool.GetString(313730948), peakUsage.ToString());
		text = text.Replace(StringPool.GetString(313729132), remainingArea.ToString());
		return base.ExpandPlaceholders(text, job);
	}

	/// <summary>
	/// Both stores are checked for null, so this also works after Dispose, when it returns 0.
	/// Example: slice data of 1000 bytes plus buffers of 200, null and 300 bytes gives 1500.
	/// </summary>
	public override long GetEstimatedSize()
	{
		long num = 0L;
		if (GetSliceData() != null)
		{
			num += GetSliceData().Length;
		}
		if (GetLayerBuffers() != null)
		{
			foreach (byte[] item in GetLayerBuffers())
			{
				if (item != null)
				{
					num += item.Length;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Only drops the two byte stores.
	/// </summary>
	public override void Dispose()
	{
		SetSliceData(null);
		SetLayerBuffers(null);
	}
}
