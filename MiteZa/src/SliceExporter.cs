/*
 * Maps layers to per-layer PNG handlers and passes them to and from files in the folder at
 * FilePath. The constructor picks the image bit depth from the machine's slice format. LoadSlices
 * wraps each layer in a handler and adds it to the shared Slices list. ProcessLayer finds a
 * handler by its zero-based layer number and gives it a newly created file stream. IsFileHandled
 * adds a handler for each matching file. A layer must be in Slices before ProcessLayer can write
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

internal class SliceExporter : SliceRendererBase
{
	private int sliceFormat;

	private bool monoScreenXDir;

	public SliceExporter(string path, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile, SKBitmap bitmap, int antiAlias, float scale)
		: base(machine, profile, path)
	{
		SetIsPrepared(true);
		SliceCount = antiAlias;
		SetMonoScreenXDir(false);
		// Png8 gives depth 8 and Png24 gives 24. The mono X-direction variant gives 24 and also
		// sets the flag. Any other format falls back to 32.
		if (machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Png8)
		{
			SetSliceFormat(8);
		}
		else if (machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Png24)
		{
			SetSliceFormat(24);
		}
		else if (machine.SliceFormatId == MiteZa.fsettings.SliceFormat.Png24_MonoScreenXDir)
		{
			SetSliceFormat(24);
			SetMonoScreenXDir(true);
		}
		else
		{
			SetSliceFormat(32);
		}
	}

	public SliceExporter(string path)
		: base(path)
	{
		SetIsPrepared(true);
	}

	public int GetSliceFormat()
	{
		return sliceFormat;
	}

	public void SetSliceFormat(int format)
	{
		sliceFormat = format;
	}

	public bool IsMonoScreenXDir()
	{
		return monoScreenXDir;
	}

	public void SetMonoScreenXDir(bool value)
	{
		monoScreenXDir = value;
	}

	public override string GetFormatName()
	{
		return FilePath;
	}

	public override void LoadSlices(List<Layer> layers)
	{
		foreach (Layer item in layers)
		{
			// Slices.Count, read before the add, becomes the handler's index, so handlers are
			// numbered 0, 1, 2 in load order.
			PngImageHandler handler = new PngImageHandler(Slices.Count, item.ZMm, item.TMm, null);
			handler.AssignParts(item.GetParts());
			Slices.Add(handler);
		}
	}

	protected override void ProcessLayer(int layerIndex)
	{
		// When no slice has this layer number, no file is written. When several match, the first
		// one is used.
		Layer layer = Slices.Where((Layer c) => c.LayerNrZeroBased == layerIndex).FirstOrDefault();
		if (layer != null)
		{
			PngImageHandler handler = (PngImageHandler)layer;
			// The file name is built once from the slice name template and kept for later calls.
			if (handler.Filename == null)
			{
				handler.Filename = handler.ExpandPlaceholders(GetSliceFileName(), this);
			}
			using FileStream stream = new FileStream(FilePath + FileSystemUtils.GetDirectorySeparator() + handler.Filename, FileMode.Create);
			handler.ReadFrom(stream, this);
		}
	}

	public override bool IsFileHandled(Stream stream, string fileName)
	{
		// Accepts only files with the pooled extension whose lowercased name does not contain the
		// pooled marker. Each accepted handler starts at index 0 with zero heights.
		if (FileSystemUtils.GetNormalizedExtension(fileName).Equals(StringPool.GetString(313754229)) && !fileName.ToLower().Contains(StringPool.GetString(313564333)))
		{
			PngImageHandler handler = new PngImageHandler(0, 0f, 0f, fileName);
			handler.WriteTo(stream, this);
			Slices.Add(handler);
			return true;
		}
		return false;
	}
}
