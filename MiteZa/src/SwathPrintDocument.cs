using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

/// <summary>
/// Export that slices the layers for a circular inkjet printhead and writes one file per layer.
/// </summary>
internal sealed class SwathPrintDocument : ExportBase
{
#pragma warning disable CA1051 // Do not declare visible instance fields
	/// <summary>
	/// This is the number of jets on the printhead.
	/// </summary>
	public int NozzleCount = 2560;
	/// <summary>
	/// We need radius of the circular printhead
	/// </summary>
	public float InnerRadiusMm = 10f;
	/// <summary>
	/// Width covered by one nozzle of the swath.
	/// </summary>
	public float SwathWidthMm = 0.0254f;
	/// <summary>
	/// Spacing between the nozzles of the swath.
	/// </summary>
	public float SwathSpacingMm = 0.0254f;
	/// <summary>
	/// If true, it saves PNG else Bitmap.
	/// </summary>
	public bool OutputPng = true;
#pragma warning restore CA1051 // Do not declare visible instance fields

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="outputName">Name of the output file.</param>
	/// <param name="machine">Machine configuration.</param>
	/// <param name="profile">Print profile configuration.</param>
	/// <param name="thumbnail">Thumbnail of the print.</param>
	/// <param name="sliceCount">Number of slices.</param>
	/// <param name="pixelSize">Pixel size.</param>
	public SwathPrintDocument(string outputName, Machine machine, PrintProfile profile, SKBitmap thumbnail, int sliceCount, float pixelSize)
		: base(machine, outputName)
	{
		SetIsPrepared(true);
		SliceCount = sliceCount;
		// Width per nozzle is the swath width divided by the nozzle count; for example 65.024 mm
		// over 2560 nozzles gives 0.0254 mm.
		SwathWidthMm = machine.SwathWidth / machine.SwathNozzleCount;
		// Nozzles are assumed to touch, so spacing equals nozzle width.
		SwathSpacingMm = SwathWidthMm;
		NozzleCount = machine.SwathNozzleCount;
		InnerRadiusMm = machine.InkjetCircularInnerRadiusMm;
		OutputPng = machine.InkjetCircularOutputPng;
	}

	/// <summary>
	/// Emergency constructor.
	/// </summary>
	public SwathPrintDocument(string outputName) : base(outputName)
	{
		SetIsPrepared(true);
	}

	/// <summary>
	/// This method returns the output folder.
	/// </summary>
	/// <returns>Output folder.</returns>
	public override string GetOutputFolder()
	{
		return FilePath;
	}

	/// <summary>
	/// Slices all layers, optionally in parallel, and writes them to files if requested.
	/// </summary>
	/// <param name="tasks">Timed tasks.</param>
	/// <param name="reporters">Progress reporters.</param>
	/// <param name="writeFiles">Write the layer files and release the layer data afterwards.</param>
	/// <param name="cancellationDelegate">Cancel previous action.</param>
	public override void RunSlicing(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool writeFiles, Func<bool> cancellationDelegate)
	{
		var parallelTasks = true;
		if (writeFiles)
		{
			// Writing files from a document that is not prepared runs sequentially.
			if (!GetIsPrepared())
				parallelTasks = false;
		}

		if (!PrintSession.GetAppSettings().CPUSlicingMultiThreaded)
			parallelTasks = false;

		ParallelHelper.ParallelForCancellable(parallelTasks, true, ResourceStrings.LocalizedString1542(), cancellationDelegate, 0, Slices.Count, (index, state) =>
		{
			SliceCache slice = (SliceCache)Slices[index];
			slice.BuildSegments(this);
			// When files are written, each slice is disposed right after its file so that layer
			// data is not held for every layer at once.
			if (writeFiles)
			{
				WritePageFile(index);
				slice.Dispose();
			}
		});
	}

	/// <summary>
	/// Adds the given layers as slices.
	/// </summary>
	/// <param name="layers">Layers to add.</param>
	public override void AppendPages(List<Layer> layers)
	{
		foreach (Layer layer in layers)
		{
			// The zero-based slice number is the current count, so numbers stay unique when layers
			// are appended in order.
			SliceCache slice = new SliceCache(Slices.Count, layer.ZMm, layer.TMm, null);
			slice.AssignParts(layer.GetParts());
			Slices.Add(slice);
		}
	}

	/// <summary>
	/// Writes the layer with the given index into its file.
	/// </summary>
	/// <param name="a">Index.</param>
	protected override void WritePageFile(int a)
	{
		// The slice is looked up by layer number instead of list index, so the call still works
		// after the slices are reordered; an unknown number writes nothing.
		Layer layer = Slices.Where(s => s.LayerNrZeroBased == a).FirstOrDefault();
		if (layer == null)
		{
			return;
		}
		SliceCache slice = (SliceCache)layer;
		// The file name is built only once and then reused on later writes.
		if (slice.Filename == null)
		{
			slice.Filename = slice.ExpandPlaceholders(GetSliceFileName(), this);
		}
		// FileMode.Create overwrites an existing file of the same name.
		using (FileStream stream = new FileStream(FilePath + FileSystemUtils.GetDirectorySeparator() + slice.Filename, FileMode.Create))
		{
			slice.SaveSlices(stream, this);
		}
	}

	/// <summary>
	/// Sorts the slices by file name and recalculates their heights and numbers.
	/// </summary>
	/// <param name="cancellationDelegate">Cancel previous action.</param>
	public override void SortPages(Func<bool> cancellationDelegate)
	{
		base.SortPages(cancellationDelegate);
		if (Slices.Count > 0)
		{
			// Natural ordering puts a file named with 10 after one named with 9, so imported
			// layers keep their numeric order.
			Slices = Slices.OrderBy(s => s.Filename, new NaturalStringComparer<string>(true)).ToList();
			for (int i = 0; i < Slices.Count; i++)
			{
				// Z is the middle of each layer; with 0.05 mm layers, layer 0 sits at 0.025 mm and
				// layer 1 at 0.075 mm.
				float thickness = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
				Slices[i].TMm = thickness;
				Slices[i].ZMm = 0.5f * thickness + i * thickness;
				Slices[i].LayerNrOneBased = i + 1;
				Slices[i].LayerNrZeroBased = i;
			}
		}
	}

	/// <summary>
	/// Imports a layer file if its extension is handled.
	/// </summary>
	/// <param name="stream">Stream to read from.</param>
	/// <param name="fileName">File name.</param>
	/// <returns>True if the file was imported.</returns>
	public override bool ImportPage(Stream stream, string fileName)
	{
		if (FileSystemUtils.GetNormalizedExtension(fileName).Equals(StringPool.GetString(313731050)))
		{
			// Imported slices start with number, height and thickness zero; SortPages assigns them
			// afterwards.
			SliceCache slice = new SliceCache(0, 0f, 0f, fileName);
			slice.LoadSegments(stream, this);
			Slices.Add(slice);
			return true;
		}
		return false;
	}

	public override void BeginPass(uint a)
	{
		SetIsBusy(true);
	}

	public override bool CanSkipPass(uint a)
	{
		return false;
	}

	public override void OnPageProgress(uint a, Vector2 d)
	{
	}

	public override void EndPass()
	{
		SetIsBusy(false);
	}

	public override void ReportPageStored(int a)
	{
	}

	public override SliceStatistics CreateContext()
	{
		return new SliceStatistics();
	}

	/// <summary>
	/// Updates the overlay of the currently shown slice.
	/// </summary>
	public override void RefreshCurrentPage()
	{
		if (PrintSession.IsSliceActive && PrintSession.LowerSliceIndex >= 0)
		{
			// The index is checked against SliceCount, not Slices.Count, before the slice is read.
			if (PrintSession.LowerSliceIndex < SliceCount)
			{
				SliceCache slice = (SliceCache)Slices[PrintSession.LowerSliceIndex];
				slice.UpdateOverlay(this);
			}
		}
	}
}
