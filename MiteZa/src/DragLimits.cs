/*
 * Renders the scene into an offscreen framebuffer with PrintSession.PickingMode on, reads the
 * colour attachment back into one uint ID per pixel, and answers point, circle and rectangle
 * lookups from that array. Reinitialize, directly or through EnsureSize, must run first to create
 * the GL objects and arrays. MarkDirty flags the copy as stale, and RefreshIfDirty re-renders only
 * when it is flagged. Each render restarts the static counter used by WriteSeedState at a random
 * value and increments Selected, so seeds written before a render differ from those written after
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;

internal sealed class DragLimits : IDisposable
{
	/// <summary>
	/// Row-major, indexed y * Width + x; row 0 is the bottom row, as glReadPixels returns it.
	/// </summary>
	private uint[] pickIds;

	/// <summary>
	/// Staging bytes, four per pixel, for the RGBA8 readback; they are read into only when
	/// UseIntegerIds is false.
	/// </summary>
	private byte[] pixelBytes;

	public int Width;

	public int Height;

	private bool dirty;

	/// <summary>
	/// A value of -1 means no GL objects exist yet, which Dispose checks.
	/// </summary>
	private int framebufferId = -1;

	private int depthRenderbufferId = -1;

	private int colorRenderbufferId = -1;

	/// <summary>
	/// Both Reinitialize and Render read this, so the attachment format and the readback format
	/// match only if it stays unchanged between those calls.
	/// </summary>
	public static bool UseIntegerIds = false;

	public static uint SnapshotVersion = 11u;

	private static uint nextId = 1000u;

	public static uint Selected = 1u;

	/// <summary>
	/// Gives the pickable the current counter as flags and Selected as mask, then advances the
	/// counter by its GetId value; counter 1000 and GetId 5 give flags 1000, and the next caller
	/// starts at 1005.
	/// </summary>
	public static void WriteSeedState(IPickable pickable)
	{
		pickable.SetFlags(nextId);
		nextId += (uint)pickable.GetId();
		pickable.SetMask(Selected);
	}

	public static uint GetSeed()
	{
		return nextId;
	}

	/// <summary>
	/// Called at the start of every Render, so the counter restarts somewhere between 1000 and
	/// 1000000 and Selected changes each pass.
	/// </summary>
	private static void ResetIds()
	{
		nextId = (uint)RandomUtil.RandomBetween(1000, 1000000);
		Selected++;
	}

	public void Reinitialize(int width, int height)
	{
		// The current binding is saved because generating and binding the new framebuffer replaces
		// it; it is restored at the end.
		int num = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.FramebufferBinding);
		// Frees the GL objects of any previous size before new ones are generated.
		Dispose();
		Width = width;
		Height = height;
		pickIds = new uint[Width * Height];
		pixelBytes = new byte[Width * Height * 4];
		AppBootstrap.GetDeviceService().GlGenFramebuffers(1, out framebufferId);
		AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, framebufferId);
		AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out colorRenderbufferId);
		AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, colorRenderbufferId);
		if (UseIntegerIds)
		{
			AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.R32ui, Width, Height);
		}
		else
		{
			AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Rgba8, Width, Height);
		}
		AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, colorRenderbufferId);
		AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out depthRenderbufferId);
		AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, depthRenderbufferId);
		AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Depth24Stencil8, Width, Height);
		AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthStencilAttachment, RenderbufferTarget.Renderbuffer, depthRenderbufferId);
		AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
		AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, num);
		// The new storage holds no IDs yet, so the next RefreshIfDirty has to render.
		MarkDirty();
	}

	public uint GetPixel(int x, int y)
	{
		// Out-of-range coordinates return uint.MaxValue instead of throwing; in RGBA8 mode the
		// white clear colour also packs to 0xFFFFFFFF.
		if (x >= Width || y >= Height || y < 0 || x < 0)
		{
			return uint.MaxValue;
		}
		// With Width 640, pixel (10, 2) is at 2*640+10 = 1290.
		int num = y * Width + x;
		return pickIds[num];
	}

	/// <summary>
	/// Scans the square from (x-radius, y-radius) up to but excluding (x+radius, y+radius), skips
	/// pixels off the buffer, and keeps those strictly inside the circle; repeated IDs stay, one
	/// entry per pixel. For radius 2 at (5,5), (3,5) has squared distance 4, which is not below 4,
	/// so it is dropped, while (6,6) has 2 and is kept. Radius 0 gives an empty list.
	/// </summary>
	public List<uint> GatherPixelsInRadius(int x, int y, int radius, TrackedObjects tracked, bool skipTracked)
	{
		int num = 2 * radius;
		int num2 = 2 * radius;
		int num3 = x - radius;
		int num4 = y - radius;
		int num5 = radius * radius;
		List<uint> list = new List<uint>();
		for (int i = num3; i < num3 + num; i++)
		{
			for (int j = num4; j < num4 + num2; j++)
			{
				if (i < 0 || j < 0 || i > Width - 1 || j > Height - 1)
				{
					continue;
				}
				int num6 = j * Width + i;
				uint num7 = pickIds[num6];
				if ((skipTracked && tracked != null && tracked.IsFlagSet(num7)) || (i - x) * (i - x) + (j - y) * (j - y) >= num5)
				{
					continue;
				}
				list.Add(num7);
				if (tracked != null)
				{
					// Every ID that is returned is also passed to tracked when tracked is given.
					tracked.TrackObject(num7);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// A negative size moves the offset back and flips the sign, so offsetX 100 with sizeX -30
	/// becomes 70 and 30. The rectangle is then clipped to the buffer, and the distinct IDs inside
	/// it are returned. An offset at or past Width or Height leaves no columns or rows, giving an
	/// empty set.
	/// </summary>
	public HashSet<uint> GetPixelsInRegion(int offsetX, int offsetY, int sizeX, int sizeY)
	{
		if (sizeY < 0)
		{
			offsetY += sizeY;
			sizeY *= -1;
		}
		if (sizeX < 0)
		{
			offsetX += sizeX;
			sizeX *= -1;
		}
		if (offsetX < 0)
		{
			offsetX = 0;
		}
		if (offsetY < 0)
		{
			offsetY = 0;
		}
		if (offsetX + sizeX > Width)
		{
			sizeX = Width - offsetX;
		}
		if (offsetY + sizeY > Height)
		{
			sizeY = Height - offsetY;
		}
		int num = Width;
		HashSet<uint> hashSet = new HashSet<uint>();
		for (int i = offsetX; i < offsetX + sizeX; i++)
		{
			for (int j = offsetY; j < offsetY + sizeY; j++)
			{
				int num2 = j * num + i;
				hashSet.Add(pickIds[num2]);
			}
		}
		return hashSet;
	}

	/// <summary>
	/// Cheap to call every frame, because the GL objects are rebuilt only when the size changes.
	/// </summary>
	public void EnsureSize(int width, int height)
	{
		if (Width != width || Height != height)
		{
			Reinitialize(width, height);
		}
	}

	/// <summary>
	/// Resets the IDs first, then saves the framebuffer binding and PickingMode and restores both
	/// after readback. Selections, markers, item lists and helper tips are cleared before the
	/// selection set draws at Width×Height.
	/// </summary>
	private void Render()
	{
		ResetIds();
		AppBootstrap.GetMainForm().Viewport.FlushEngine();
		int num = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.FramebufferBinding);
		bool num2 = PrintSession.PickingMode;
		PrintSession.PickingMode = true;
		AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, framebufferId);
		if (UseIntegerIds)
		{
			AppBootstrap.GetDeviceService().GlClearColor(1f, 1f, 1f, 1f);
		}
		else
		{
			AppBootstrap.GetDeviceService().GlClearColor(1f, 1f, 1f, 1f);
		}
		// With the white clear colour, empty pixels in RGBA8 mode read back as 0xFFFFFFFF.
		AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit | ClearBufferMask.StencilBufferBit);
		// Multisampling, blending, dithering and sRGB conversion can alter written colours, and
		// any altered byte changes the packed ID.
		GlHelper.DisableMultisample();
		AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
		AppBootstrap.GetDeviceService().GlDisable(EnableCap.Dither);
		if (!AppBootstrap.IsCrossPlatform)
		{
			AppBootstrap.GetDeviceService().GlDisable(EnableCap.FramebufferSrgb);
		}
		PrintSession.EnableSliceMarkers();
		PrintSession.ResetAllItemStates();
		PrintSession.DisableSliceMarkers();
		PrintSession.ResetMarkers();
		if (PrintSession.History.GetSelectedCount() > 0)
		{
			PrintSession.History.ClearSelection();
		}
		if (AppBootstrap.GetMainForm().Viewport.SelectedTriangles.GetItemCount() > 0)
		{
			AppBootstrap.GetMainForm().Viewport.SelectedTriangles.Reset();
		}
		if (AppBootstrap.GetMainForm().Viewport.items.GetCount() > 0)
		{
			AppBootstrap.GetMainForm().Viewport.items.Clear();
		}
		if (AppBootstrap.GetMainForm().Viewport.HelperTips.Count > 0)
		{
			AppBootstrap.GetMainForm().Viewport.HelperTips.ForEach(tip => tip.Reset());
		}
		AppBootstrap.GetMainForm().Viewport.SelectionSet().Render(Width, Height, AppBootstrap.GetMainForm().Viewport.GetZoom(), true);
		AppBootstrap.GetDeviceService().GlReadBuffer(ReadBufferMode.ColorAttachment0);
		if (UseIntegerIds)
		{
			AppBootstrap.GetDeviceService().GlReadPixels(0, 0, Width, Height, PixelFormat.RedInteger, PixelType.UnsignedInt, pickIds);
		}
		else
		{
			AppBootstrap.GetDeviceService().GlReadPixels(0, 0, Width, Height, PixelFormat.Rgba, PixelType.UnsignedByte, pixelBytes);
			for (int i = 0; i < pickIds.Length; i++)
			{
				// Packs the bytes little-endian from R to A, so bytes 0x10, 0x20, 0x30, 0xFF give
				// 0xFF302010.
				pickIds[i] = (uint)(pixelBytes[i * 4] | (pixelBytes[i * 4 + 1] << 8) | (pixelBytes[i * 4 + 2] << 16) | (pixelBytes[i * 4 + 3] << 24));
			}
		}
		AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, num);
		PrintSession.PickingMode = num2;
		// Multisampling is turned back on only when the antialiasing setting is not off.
		if (PrintSession.GetAppSettings().AntiAliasingInterface != MiteZa.fsettings.AntiAliasing.off)
		{
			GlHelper.EnableMultisample();
		}
		dirty = false;
	}

	public void MarkDirty()
	{
		dirty = true;
	}

	public void RefreshIfDirty()
	{
		if (dirty)
		{
			Render();
			dirty = false;
		}
	}

	public void Save()
	{
		SaveToDesktop();
	}

	/// <summary>
	/// Builds BGRA pixels from the FourByteValue fields of each ID's bytes with alpha forced to
	/// 255. It flips the bitmap, since GL rows start at the bottom, and encodes it as a PNG into a
	/// desktop file; the stream is closed even if encoding throws.
	/// </summary>
	public void SaveToDesktop()
	{
		byte[] array = new byte[pickIds.Length * 4];
		for (int i = 0; i < pickIds.Length; i++)
		{
			FourByteValue value = new FourByteValue(BitConverter.GetBytes(pickIds[i]));
			array[i * 4] = value.third;
			array[i * 4 + 1] = value.second;
			array[i * 4 + 2] = value.first;
			array[i * 4 + 3] = byte.MaxValue;
		}
		SKBitmap sKBitmap = SkiaHelpers.CreateBitmapFromBytes(array, Width, Height, SKColorType.Bgra8888);
		SkiaHelpers.FlipVertical(sKBitmap);
		FileStream fileStream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313616243), FileMode.Create);
		try
		{
			sKBitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(fileStream);
		}
		finally
		{
			((IDisposable)fileStream)?.Dispose();
		}
	}

	/// <summary>
	/// Deletes the framebuffer and both renderbuffers once a framebuffer has been created; the
	/// arrays are left to garbage collection.
	/// </summary>
	public void Dispose()
	{
		if (framebufferId != -1)
		{
			AppBootstrap.GetDeviceService().GlDeleteFramebuffer(framebufferId);
			AppBootstrap.GetDeviceService().GlDeleteRenderbuffer(depthRenderbufferId);
			AppBootstrap.GetDeviceService().GlDeleteRenderbuffer(colorRenderbufferId);
		}
	}
}
