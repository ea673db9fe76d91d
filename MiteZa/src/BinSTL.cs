/*
 * Reads and rewrites a big-endian binary printer file, and exports slices as SVG.
 * CbddlpDecoder.WriteBody pulls the header from a stream into raw byte blocks and typed fields,
 * decodes two fixed-size thumbnails into bitmaps, and then applies the geometry values.
 * WriteTrailer keeps an 11-byte trailer. WriteHeader and WriteFooter later emit those same fields
 * and bytes, so the reading methods must run first; otherwise BinaryWriter.Write is handed null
 * arrays and rejects them with ArgumentNullException. LoadSlices numbers new slices by the current
 * count of the shared Slices list, and WriteLayer appends to the same list. SvgExportJob turns
 * layers into slices and, in Run, hands them with the app's SVG settings to SvgExporter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MiteZa.fsettings;
using SkiaSharp;

/// <summary>
/// Binary printer file. Every multi-byte number is big-endian, and the field order in WriteHeader
/// must mirror the read order in WriteBody exactly.
/// </summary>
internal sealed partial class CbddlpDecoder : FileExporter
{
	/// <summary>
	/// Raw first 4 bytes of the stream. Like every byte-array field here, it stays null until
	/// WriteBody fills it.
	/// </summary>
	private byte[] magic;

	private byte[] version;

	private byte[] headerBlock1;

	private byte[] headerBlock2;

	private byte[] headerBlock3;

	private byte[] headerBlock4;

	private byte[] headerBlock5;

	private byte[] headerBlock6;

	/// <summary>
	/// ThumbnailWidth, ThumbnailHeight and ThumbnailDepth are only round-tripped as big-endian
	/// 16-bit values; nothing in this class uses them otherwise.
	/// </summary>
	public ushort ThumbnailWidth;

	public ushort ThumbnailHeight;

	public ushort ThumbnailDepth;

	/// <summary>
	/// Kept in encoded form so WriteHeader can write it back byte for byte; the decoded bitmap goes
	/// to GetBitmaps instead.
	/// </summary>
	private byte[] smallThumbnail;

	/// <summary>
	/// The two bytes that follow the small thumbnail, kept exactly as read.
	/// </summary>
	private byte[] smallThumbnailEnd;

	private byte[] largeThumbnail;

	private byte[] largeThumbnailEnd;

	/// <summary>
	/// Read as a signed 32-bit value and passed as the last argument to SetSliceGeometry.
	/// </summary>
	public int GeometryValue;

	/// <summary>
	/// Passed to SetSliceGeometry together with LayerSettleTime; both are unsigned 16-bit, so their
	/// range is 0 to 65535.
	/// </summary>
	public ushort BottomLayerCount;

	public ushort LayerSettleTime;

	public byte ResinType;

	public byte ProjectorType;

	/// <summary>
	/// GeometryA and GeometryB are the first two arguments of SetSliceGeometry.
	/// </summary>
	public float GeometryA;

	public float GeometryB;

	public float BottomLiftHeight;

	/// <summary>
	/// Drives WriteLayer: each layer gets this thickness and a Z at its midpoint, so a value of
	/// zero puts every layer at Z 0.
	/// </summary>
	public float LayerHeight;

	public float LiftSpeed;

	public byte Antialiasing;

	public float RetractHeight;

	public float RetractSpeed;

	public float BottomLiftSpeed;

	public float BottomRetractSpeed;

	public float BottomLightPwm;

	public float LightPwm;

	public float BottomLightOffDelay;

	public float LightOffDelay;

	/// <summary>
	/// Unsigned 32-bit value, stored and written back without being interpreted here.
	/// </summary>
	public uint PrintTime;

	public float ExtraFloat1;

	public float ExtraFloat2;

	public float MachineX;

	public float MachineY;

	public float MachineZ;

	public float ShiftX;

	public float ShiftY;

	public float ScalingX;

	public float ExtraFloat3;

	public float ExtraFloat4;

	public float ExtraFloat5;

	public float ExtraFloat6;

	public float ExtraFloat7;

	public float ExtraFloat8;

	public float ExtraFloat9;

	public float ExtraFloat10;

	public ushort ExtraShort1;

	public ushort ExtraShort2;

	public byte ExtraByte1;

	public uint ExtraUInt1;

	public float ExtraFloat11;

	public float ExtraFloat12;

	public float ExtraFloat13;

	/// <summary>
	/// Holds exactly 8 bytes after WriteBody, or fewer if the stream ended early, because
	/// BinaryReader.ReadBytes returns only what is left.
	/// </summary>
	public byte[] ExtraBytes;

	public uint ExtraUInt2;

	public byte ExtraByte2;

	public ushort ExtraShort3;

	/// <summary>
	/// Null until WriteTrailer has run, so WriteFooter must be called after it.
	/// </summary>
	public byte[] Trailer;

	/// <summary>
	/// Builds a new two-byte array on every call, so a caller can change it without affecting other
	/// callers.
	/// </summary>
	public static byte[] NewLineBytes()
	{
		return new byte[2] { 13, 10 };
	}

	/// <summary>
	/// Turns each input Layer into a CompressedLayer that carries its ZMm, TMm and exposure values
	/// plus the current print profile, and appends it to Slices.
	/// </summary>
	public override void LoadSlices(List<Layer> lines)
	{
		foreach (Layer line in lines)
		{
			// The layer index is the current slice count, so layers are numbered in list order
			// after any slices already present.
			CompressedLayer layer = new CompressedLayer(Slices.Count, line.ZMm, line.TMm, (int)line.ExposureTimeMs, PrintSession.GetCurrentPrintProfile());
			// Parts are assigned before the slice joins the list, so the list only ever gains
			// layers whose parts are already set.
			layer.AssignParts(line.GetParts());
			Slices.Add(layer);
		}
	}

	/// <summary>
	/// Writes back the raw header blocks and thumbnail bytes kept from reading, so these bytes must
	/// have been read before writing.
	/// </summary>
	protected override void WriteHeader(Stream stream)
	{
		// Opaque blocks are written unchanged. Their lengths (4, 8, 32, 24, 24, 32, 32, 32) total
		// 188 bytes before the thumbnail dimensions.
		BinaryWriter binaryWriter = new BinaryWriter(stream, Encoding.ASCII);
		binaryWriter.Write(magic);
		binaryWriter.Write(version);
		binaryWriter.Write(headerBlock1);
		binaryWriter.Write(headerBlock2);
		binaryWriter.Write(headerBlock3);
		binaryWriter.Write(headerBlock4);
		binaryWriter.Write(headerBlock5);
		binaryWriter.Write(headerBlock6);
		// The dimensions sit between the opaque blocks and the thumbnails, at byte offsets 188 to
		// 193.
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, ThumbnailWidth);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, ThumbnailHeight);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, ThumbnailDepth);
		// Thumbnails are written from the stored encoded bytes, not re-encoded from the bitmaps,
		// so changes made to GetBitmaps are not saved.
		binaryWriter.Write(smallThumbnail);
		binaryWriter.Write(smallThumbnailEnd);
		binaryWriter.Write(largeThumbnail);
		binaryWriter.Write(largeThumbnailEnd);
		// From here on, the typed fields must match WriteBody one for one in both order and width.
		// Swapping a float for a ushort, for example, would shift every later field by two bytes.
		BinaryExtensions.WriteInt32BigEndian(binaryWriter, GeometryValue);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, BottomLayerCount);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, LayerSettleTime);
		binaryWriter.Write(ResinType);
		binaryWriter.Write(ProjectorType);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, GeometryA);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, GeometryB);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, BottomLiftHeight);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, LayerHeight);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, LiftSpeed);
		binaryWriter.Write(Antialiasing);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, RetractHeight);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, RetractSpeed);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, BottomLiftSpeed);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, BottomRetractSpeed);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, BottomLightPwm);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, LightPwm);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, BottomLightOffDelay);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, LightOffDelay);
		BinaryExtensions.WriteUInt32BigEndian(binaryWriter, PrintTime);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat1);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat2);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, MachineX);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, MachineY);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, MachineZ);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ShiftX);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ShiftY);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ScalingX);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat3);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat4);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat5);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat6);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat7);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat8);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat9);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat10);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, ExtraShort1);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, ExtraShort2);
		binaryWriter.Write(ExtraByte1);
		BinaryExtensions.WriteUInt32BigEndian(binaryWriter, ExtraUInt1);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat11);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat12);
		BinaryExtensions.WriteSingleBigEndian(binaryWriter, ExtraFloat13);
		binaryWriter.Write(ExtraBytes);
		BinaryExtensions.WriteUInt32BigEndian(binaryWriter, ExtraUInt2);
		binaryWriter.Write(ExtraByte2);
		BinaryExtensions.WriteUInt16BigEndian(binaryWriter, ExtraShort3);
	}

	/// <summary>
	/// The trailer comes from WriteTrailer and is written back unchanged.
	/// </summary>
	protected override void WriteFooter(Stream stream)
	{
		// The writer is not disposed, so the caller's stream is left open.
		BinaryWriter binaryWriter = new BinaryWriter(stream);
		binaryWriter.Write(Trailer);
	}

	/// <summary>
	/// Reads the header in the same order WriteHeader writes it; reordering either method breaks
	/// the other.
	/// </summary>
	protected override void WriteBody(Stream stream)
	{
		BinaryReader binaryReader = new BinaryReader(stream);
		// When the stream ends early, each ReadBytes call returns fewer bytes than asked instead
		// of throwing, so a short file gives truncated blocks rather than an error here.
		magic = binaryReader.ReadBytes(4);
		version = binaryReader.ReadBytes(8);
		headerBlock1 = binaryReader.ReadBytes(32);
		headerBlock2 = binaryReader.ReadBytes(24);
		headerBlock3 = binaryReader.ReadBytes(24);
		headerBlock4 = binaryReader.ReadBytes(32);
		headerBlock5 = binaryReader.ReadBytes(32);
		headerBlock6 = binaryReader.ReadBytes(32);
		// After these three dimension reads, the position is byte 194.
		ThumbnailWidth = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		ThumbnailHeight = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		ThumbnailDepth = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		// Thumbnail sizes are fixed at 2 bytes per pixel: 116*116*2 = 26912 and 290*290*2 =
		// 168200. The stored dimension fields are not used to size them.
		smallThumbnail = binaryReader.ReadBytes(26912);
		// After both thumbnails and their 2-byte ends, the position is 195310: 194 + 26912 + 2 +
		// 168200 + 2.
		smallThumbnailEnd = binaryReader.ReadBytes(2);
		largeThumbnail = binaryReader.ReadBytes(168200);
		largeThumbnailEnd = binaryReader.ReadBytes(2);
		// The small thumbnail is added first and the large one second, so GetBitmaps index 0 is
		// the small one.
		SKBitmap item = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsBigEndian(116, 116, smallThumbnail), 116, 116, SKColorType.Bgra8888);
		GetBitmaps().Add(item);
		SKBitmap item2 = SkiaHelpers.CreateBitmapFromBytes(PixelRunCodec.ExpandRgb555RunsBigEndian(290, 290, largeThumbnail), 290, 290, SKColorType.Bgra8888);
		GetBitmaps().Add(item2);
		// The typed fields from here to ExtraShort3 span 167 bytes, so a complete header ends at
		// byte 195477.
		GeometryValue = BinaryExtensions.ReadInt32BigEndian(binaryReader);
		BottomLayerCount = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		LayerSettleTime = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		// Unlike ReadBytes, ReadByte throws EndOfStreamException once the stream is exhausted.
		ResinType = binaryReader.ReadByte();
		ProjectorType = binaryReader.ReadByte();
		GeometryA = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		GeometryB = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		BottomLiftHeight = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		LayerHeight = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		LiftSpeed = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		Antialiasing = binaryReader.ReadByte();
		RetractHeight = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		RetractSpeed = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		BottomLiftSpeed = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		BottomRetractSpeed = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		BottomLightPwm = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		LightPwm = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		BottomLightOffDelay = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		LightOffDelay = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		PrintTime = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
		ExtraFloat1 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat2 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		MachineX = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		MachineY = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		MachineZ = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ShiftX = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ShiftY = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ScalingX = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat3 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat4 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat5 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat6 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat7 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat8 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat9 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat10 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraShort1 = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		ExtraShort2 = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		ExtraByte1 = binaryReader.ReadByte();
		ExtraUInt1 = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
		ExtraFloat11 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat12 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		ExtraFloat13 = BinaryExtensions.ReadSingleBigEndian(binaryReader);
		// The eight bytes are kept raw and written back unchanged.
		ExtraBytes = binaryReader.ReadBytes(8);
		ExtraUInt2 = BinaryExtensions.ReadUInt32BigEndian(binaryReader);
		ExtraByte2 = binaryReader.ReadByte();
		ExtraShort3 = BinaryExtensions.ReadUInt16BigEndian(binaryReader);
		// Applies the values read above to the slice setup, so this call must stay after the last
		// field is read.
		SetSliceGeometry(GeometryA, GeometryB, BottomLayerCount, LayerSettleTime, GeometryValue);
	}

	/// <summary>
	/// The height argument serves as both the layer index and the multiplier for Z. The new layer
	/// writes itself to the stream before it is added to Slices, so a write that throws leaves the
	/// list unchanged.
	/// </summary>
	protected override void WriteLayer(Stream stream, int height)
	{
		// Z is the middle of the layer. For example, index 2 with LayerHeight 0.05 gives 0.025 +
		// 0.1 = 0.125.
		CompressedLayer lineObj = new CompressedLayer(height, 0.5f * LayerHeight + height * LayerHeight, LayerHeight);
		lineObj.WriteTo(stream, this);
		Slices.Add(lineObj);
	}

	/// <summary>
	/// Reads a fixed 11-byte trailer that WriteFooter writes back unchanged.
	/// </summary>
	protected override void WriteTrailer(Stream stream)
	{
		BinaryReader binaryReader = new BinaryReader(stream);
		// The 11 bytes are taken from the stream's current position, and fewer come back if the
		// stream ends sooner.
		Trailer = binaryReader.ReadBytes(11);
	}
}

/// <summary>
/// Exports the slices as SVG through SvgExporter. ProcessLayer and WriteOutput do nothing here.
/// </summary>
internal sealed class SvgExportJob : ExportBase
{
	/// <summary>
	/// Marks the job as prepared and records the slice count; name and machine go to the base
	/// constructor.
	/// </summary>
	public SvgExportJob(string name, Machine machine, PrintProfile prof, SKBitmap bmp, int sliceCount, float quality)
		: base(machine, name)
	{
		SetIsPrepared(true);
		SliceCount = sliceCount;
	}

	/// <summary>
	/// The name-only constructor leaves the job unprepared.
	/// </summary>
	public SvgExportJob(string name)
		: base(name)
	{
		SetIsPrepared(false);
	}

	public override string GetFormatName()
	{
		return FilePath;
	}

	public override void LoadSlices(List<Layer> lines)
	{
		foreach (Layer item in lines)
		{
			// The slice index is the current count, so numbering continues after any existing
			// slices. The last argument is null here rather than a print profile.
			LayerStream layer = new LayerStream(Slices.Count, item.ZMm, item.TMm, null);
			layer.AssignParts(item.GetParts());
			Slices.Add(layer);
		}
	}

	/// <summary>
	/// With no slices nothing happens, and Finish is not called.
	/// </summary>
	public override void Run(Func<bool> isCancelled)
	{
		if (Slices.Count != 0)
		{
			// The output folder is prepared before the path is built and the exporter is started.
			PrepareOutputFolder();
			// The same settings object feeds both the path choice and the exporter flags below.
			FExportSvgSettings exportSvgSettings = PrintSession.GetAppSettings().ExportSvgSettings;
			string text = FilePath;
			// When layers are joined, the output is one file named from the first slice. Otherwise
			// the path is the folder with a trailing separator, and each layer file goes inside
			// it.
			text = ((!exportSvgSettings.JoinAllSVGLayersInOneFile) ? (text + FileSystemUtils.GetDirectorySeparator()) : (FilePath + FileSystemUtils.GetDirectorySeparator() + Slices[0].ExpandPlaceholders(GetSliceFileName(), this) + StringPool.GetString(313769240)));
			// The exporter gets the join flag unchanged but the negations of LayerAsSvgPolygons
			// and SizeInMm. Finish runs as soon as SetActive(true) returns.
			new SvgExporter(null, null, text, Slices, exportSvgSettings.JoinAllSVGLayersInOneFile, !exportSvgSettings.LayerAsSvgPolygons, !exportSvgSettings.SizeInMm, false, exportSvgSettings).SetActive(true);
			Finish();
		}
	}

	protected override void ProcessLayer(int num)
	{
	}

	/// <summary>
	/// Always returns false, so this job never claims an input stream.
	/// </summary>
	public override bool IsFileHandled(Stream stream, string curPath)
	{
		return false;
	}

	public override void WriteOutput(List<TimedTask> allMeshes, List<ProgressReporterBase> allRafts, bool noTextureExport, Func<bool> isCancelled)
	{
	}
}
