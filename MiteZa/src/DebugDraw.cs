/*
 * Collects debug geometry (line segments, colored points, triangles and text labels) in shared
 * static buffers and a position-keyed label map, and draws all of it with identity transforms. It
 * also keeps an in-memory log, writes log and exception files, and reads GL framebuffer contents
 * back into image files. Callers add geometry during a frame and DrawAll renders it unless the
 * print preview is dirty. The Flush methods empty the buffers only while a debugger is attached,
 * so without one the buffers keep whatever was added. ReleaseAll calls Apply on each of the three
 * buffers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SkiaSharp;

internal static class DebugDraw
{
	/// <summary>
	/// Receives every segment from AddLine, AddBox, AddPolygon and the other segment helpers.
	/// DrawAll draws it with a red color argument and width 3.
	/// </summary>
	public static LineVertexBuffer Primitives = new LineVertexBuffer(10000, StringPool.GetString(313761437));
	public static MeshRenderer Lines = new MeshRenderer(10000, 0.001f, StringPool.GetString(313761419), false);
	public static ColoredMesh Shapes = new ColoredMesh(1000000, StringPool.GetString(313761653));
	/// <summary>
	/// Keyed by world position. RegisterText uses Dictionary.Add, so registering a second label at
	/// the same position before ClearTextures throws ArgumentException.
	/// </summary>
	private static Dictionary<Vector32, BaseGlTexture> Labels = new Dictionary<Vector32, BaseGlTexture>();

	public static List<string> LogEntries = new List<string>();
	public static bool IsEnabled = false;

	/// <summary>
	/// Only AddColoredLine takes this lock; the other Add methods write to the buffers without it.
	/// </summary>
	private static object SyncRoot = new object();

	public static Stopwatch FrameTimer = new Stopwatch();
	private static Dictionary<string, Stopwatch> Timers = new Dictionary<string, Stopwatch>();

	public static void LogMessage(string n)
	{
		// Wraps the message with the current UI culture name between pooled strings, then hands it
		// to LogDebugOutput.
		string cul = StringPool.GetString(313761632) + Thread.CurrentThread.CurrentUICulture.Name + StringPool.GetString(313761600) + n + StringPool.GetString(313761593);
		LogDebugOutput(cul);
	}
	public static void AttachCheck()
	{
		_ = Debugger.IsAttached;
	}
	public static void AddPrimitive(DimensionLine a)
	{
		Primitives.AddSegment(a);
	}
	public static void AddLine(Vector32 a, Vector32 b)
	{
		Primitives.AddSegment(a, b);
	}
	public static void AddColoredLine(Vector32 a, Vector32 b, SKColor c)
	{
		lock (SyncRoot)
		{
			Primitives.AddSegment(a, b, c);
		}
	}
	/// <summary>
	/// Adds the rectangle's four edges (bottom, top, left, right) as segments at depth z.
	/// </summary>
	public static void AddBox(SKRect a, float z)
	{
		Primitives.AddSegment(new Vector32(a.Left, a.Bottom, z), new Vector32(a.Right, a.Bottom, z));
		Primitives.AddSegment(new Vector32(a.Left, a.Top, z), new Vector32(a.Right, a.Top, z));
		Primitives.AddSegment(new Vector32(a.Left, a.Bottom, z), new Vector32(a.Left, a.Top, z));
		Primitives.AddSegment(new Vector32(a.Right, a.Bottom, z), new Vector32(a.Right, a.Top, z));
	}
	/// <summary>
	/// X and Y are one corner and Width and Height extend from it. For example, X=1, Y=2, W=3, H=4
	/// gives edges between (1,2) and (4,6).
	/// </summary>
	public static void AddBox(RegionFilter a, float z)
	{
		Primitives.AddSegment(new Vector32(a.X, a.Y, z), new Vector32(a.X + a.Width, a.Y, z));
		Primitives.AddSegment(new Vector32(a.X, a.Y + a.Height, z), new Vector32(a.X + a.Width, a.Y + a.Height, z));
		Primitives.AddSegment(new Vector32(a.X, a.Y, z), new Vector32(a.X, a.Y + a.Height, z));
		Primitives.AddSegment(new Vector32(a.X + a.Width, a.Y, z), new Vector32(a.X + a.Width, a.Y + a.Height, z));
	}
	public static void AddPrimitives(List<DimensionLine> a)
	{
		Primitives.AddSegments(a);
	}
	/// <summary>
	/// Appends the 12 edges of the axis-aligned box with opposite corners a and b to d without
	/// drawing them. The groups are four edges along X, then four along Z, then four along Y. The
	/// caller passes d to AddPrimitives to show them.
	/// </summary>
	public static void AddCubeWireframe(Vector32 a, Vector32 b, SKColor c, List<DimensionLine> d)
	{
		d.Add(new DimensionLine(new Vector32(a.VectorX, a.VectorY, a.Z), new Vector32(b.VectorX, a.VectorY, a.Z), c));
		d.Add(new DimensionLine(new Vector32(a.VectorX, a.VectorY, b.Z), new Vector32(b.VectorX, a.VectorY, b.Z), c));
		d.Add(new DimensionLine(new Vector32(a.VectorX, b.VectorY, a.Z), new Vector32(b.VectorX, b.VectorY, a.Z), c));
		d.Add(new DimensionLine(new Vector32(a.VectorX, b.VectorY, b.Z), new Vector32(b.VectorX, b.VectorY, b.Z), c));

		d.Add(new DimensionLine(new Vector32(a.VectorX, a.VectorY, a.Z), new Vector32(a.VectorX, a.VectorY, b.Z), c));
		d.Add(new DimensionLine(new Vector32(b.VectorX, a.VectorY, a.Z), new Vector32(b.VectorX, a.VectorY, b.Z), c));
		d.Add(new DimensionLine(new Vector32(b.VectorX, b.VectorY, a.Z), new Vector32(b.VectorX, b.VectorY, b.Z), c));
		d.Add(new DimensionLine(new Vector32(a.VectorX, b.VectorY, a.Z), new Vector32(a.VectorX, b.VectorY, b.Z), c));

		d.Add(new DimensionLine(new Vector32(a.VectorX, a.VectorY, a.Z), new Vector32(a.VectorX, b.VectorY, a.Z), c));
		d.Add(new DimensionLine(new Vector32(a.VectorX, a.VectorY, b.Z), new Vector32(a.VectorX, b.VectorY, b.Z), c));
		d.Add(new DimensionLine(new Vector32(b.VectorX, a.VectorY, a.Z), new Vector32(b.VectorX, b.VectorY, a.Z), c));
		d.Add(new DimensionLine(new Vector32(b.VectorX, a.VectorY, b.Z), new Vector32(b.VectorX, b.VectorY, b.Z), c));
	}
	public static void AddPolygon(List<Vector32> a, SKColor b, bool c = false)
	{
		// With n points an open outline draws n-1 segments and a closed one draws n, where the
		// last index wraps to 0. For 4 points, open draws 0-1, 1-2 and 2-3, and closed adds 3-0.
		// An empty list draws nothing; a single point drawn closed gives one zero-length segment.
		int to = a.Count - 1;
		if (c)
			to = a.Count;
		for (int i = 0; i < to; i++)
		{
			int ti = i + 1;
			if (i == a.Count - 1)
				ti = 0;
			AddPrimitive(new DimensionLine(new Vector32((float)a[i].VectorX, (float)a[i].VectorY, (float)a[i].Z), new Vector32((float)a[ti].VectorX, (float)a[ti].VectorY, (float)a[ti].Z), b));
		}
	}
	public static void AddPolygon(List<Vector2D> a, float b, SKColor c, bool d = false)
	{
		// Same open/closed rule as the 3D overload, but every vertex is placed at depth b.
		int to = a.Count - 1;
		if (d)
			to = a.Count;
		for (int i = 0; i < to; i++)
		{
			int ti = i + 1;
			if (i == a.Count - 1)
				ti = 0;
			AddPrimitive(new DimensionLine(new Vector32((float)a[i].VectorX, (float)a[i].VectorY, b), new Vector32((float)a[ti].VectorX, (float)a[ti].VectorY, b), c));
		}
	}
	/// <summary>
	/// Always closed; each vertex is shifted by (x, y) and placed at depth b.
	/// </summary>
	public static void AddPolygon(List<Vector2> a, float b, SKColor c, float x, float y)
	{
		for (int i = 0; i < a.Count; i++)
		{
			int ti = i + 1;
			if (i == a.Count - 1)
				ti = 0;
			AddPrimitive(new DimensionLine(new Vector32((float)a[i].VectorX + x, (float)a[i].VectorY + y, b), new Vector32((float)a[ti].VectorX + x, (float)a[ti].VectorY + y, b), c));
		}
	}
	public static void AddPoint(Vector32 a, bool b, SKColor? c = null, float d = 0f, string desc = null)
	{
		// A null color falls back to black before the point goes into Shapes.
		if (c == null)
			c = SKColors.Black;
		Shapes.Add(a, c.Value);
	}
	public static void AddTriangle(Vector32 a, Vector32 b, Vector32 c, SKColor o)
	{
		Lines.AddTriangle(a, b, c, o);
	}
	public static void AddItems(List<Triangle2> a)
	{
		Lines.AddTriangles(a);
	}
	public static void AddEntityById(FoldableMesh a, int b, Guid c)
	{
		// Builds a face from the mesh using b and c, then queues it in Lines like any other
		// triangle.
		var gt = a.BuildFace(b, c);
		Lines.AddTriangle(gt);
	}
	public static void AddItem(Triangle2 a)
	{
		Lines.AddTriangle(a);
	}
	public static void RegisterText(string a, string b, Vector32 c, SKColor d)
	{
		// Renders text a at size 10 on a transparent background in color d, with the font chosen
		// for that text. The bitmap is disposed once the texture has been built from it.
		using (var v = SkiaHelpers.RenderTextBitmap(a, UiTheme.GetFont(a), 10f, SKColors.Transparent, d, 0f, true))
			Labels.Add(c, new BaseGlTexture(v, b));
	}
	public static void FlushPrimitives()
	{
		// Like the other Flush methods and ClearTextures, this does nothing unless a debugger is
		// attached.
		if (!Debugger.IsAttached)
			return;
		Primitives.Clear();
	}
	public static void FlushShapes()
	{
		if (!Debugger.IsAttached)
			return;
		Shapes.ClearBuffers();
	}
	public static void FlushLines()
	{
		if (!Debugger.IsAttached)
			return;
		Lines.Clear();
	}
	public static void ClearTextures()
	{
		if (!Debugger.IsAttached)
			return;
		// Each label texture is applied before the map is emptied, so every texture is handled
		// before its entry is dropped.
		foreach (var v in Labels)
			v.Value.Apply();

		Labels.Clear();
	}
	public static void FlushAll()
	{
		if (!Debugger.IsAttached)
			return;
		FlushLines();
		FlushShapes();
		FlushPrimitives();
	}
	public static void ReleaseAll()
	{
		Primitives.Apply();
		Shapes.Apply();
		Lines.Apply();
	}
	public static void DrawAll()
	{
		// Nothing is drawn while the preview is dirty. Otherwise the order is segments, then
		// points at size 13, then triangles, then labels on top.
		if (PrintSession.GetIsPreviewDirty())
			return;

		Primitives.DrawLines(Matrix42.Identity, SkiaHelpers.ToHsla(SKColors.Red), 3f);
		Shapes.DrawTransformed(Matrix42.Identity, 13f);
		Lines.Draw(Matrix42.Identity);
		foreach (var v in Labels)
			DrawLabel(v.Key, v.Value);
	}
	private static void DrawLabel(Vector32 a, BaseGlTexture b)
	{
		float s;
		Vector32 d;
		// The label scale depends on the view mode. Perspective divides the distance from SliceTop
		// to the origin by 70, orthographic divides it by 130, and any other mode uses
		// SliceHeight×25. For example, perspective with SliceTop 140 units away gives s=2.
		if (PrintSession.SupportMode == ViewMode2.Perspective)
		{
			d = Vector32.Zero - PrintSession.SliceTop;
			s = d.Length() / 70f;
		}
		else if (PrintSession.SupportMode == ViewMode2.Orthographic)
		{
			d = Vector32.Zero - PrintSession.SliceTop;
			s = d.Length() / 130f;
		}
		else
		{
			s = PrintSession.SliceHeight * 25f;
		}
		// This is the horizontal scale: s times the texture's aspect ratio. For s=2 and a 64×16
		// texture it is 8, so the quad keeps the text's proportions.
		float rot = s * b.GetWidth() / b.GetHeight();
		float r = 0;
		// Angle between screen-up and SliceTop in the plane, negated when SliceTop's X is negative
		// so the turn is signed by side.
		float dir = MathUtil.AngleBetweenRad(-Vector2.UnitUp, PrintSession.SliceTop.ToVector2());
		if (PrintSession.SliceTop.VectorX < 0)
			dir *= -1;
		// In multiplication order the matrix scales the quad, stands it up with 90° about X, adds
		// a turn of r (0 here, so none), turns it by dir about Z, and moves it to the label
		// position.
		var mat = Matrix42.CreateScale(rot, s, 1f) * Matrix42.CreateRotationX(90 * MathUtil.DegToRad) * Matrix42.CreateRotationX(r * MathUtil.DegToRad) * Matrix42.CreateRotationZ(dir) * Matrix42.CreateTranslation(a.VectorX, a.VectorY, a.Z);
		// The texture must be bound while the shared plane renderer draws and unbound afterwards.
		b.Bind(true);
		AppBootstrap.GetMainForm().Viewport.planeRenderer.Draw(mat);
		b.Unbind();
	}
	public static void Log(string a)
	{
		Log(a, StringPool.GetString(313761585));
	}
	public static void Log(string log, string src)
	{
		// Null or empty messages and messages containing any of three pooled substrings are
		// dropped.
		if (string.IsNullOrEmpty(log))
			return;
		if (log.Contains(StringPool.GetString(313761564)))
			return;
		if (log.Contains(StringPool.GetString(313761732)))
			return;
		if (log.Contains(StringPool.GetString(313759808)))
			return;

		// Once the list holds more than 2000 entries it is emptied entirely, so it peaks at 2001
		// entries.
		if (LogEntries.Count > 2000)
			LogEntries.Clear();

		string now = DateTime.Now.ToLongTimeString();
		// Each entry combines the local long time string, the source and the message between
		// pooled separators.
		string str = StringPool.GetString(313759784) + now + StringPool.GetString(313757252) + src + StringPool.GetString(313759776) + log;
		LogEntries.Add(str);
	}
	public static void LogCurrentState(string b)
	{
		ErrorCode reason = AppBootstrap.GetDeviceService().GlGetError();
		// Logs only when GL reports an error, using the error name as the message and b as the
		// source.
		if (reason == ErrorCode.NoError)
			return;

		Log(reason.ToString(), b);
	}
	public static void LogTypeOf(object a)
	{
		var pt = a.GetType();
		LogDebugOutput(StringPool.GetString(313759769) + pt.Name);
	}
	public static void LogTypeOf2(object a)
	{
		var pt = a.GetType();
		LogDebugOutput(StringPool.GetString(313759749) + pt.Name);
	}
	public static void LogDebugOutput(string a)
	{
		_ = Debugger.IsAttached;
	}
	public static void LogElapsed(string a, Stopwatch b)
	{
		_ = Debugger.IsAttached;
	}
	public static void RestartTimer()
	{
		if (!Debugger.IsAttached)
			return;
		FrameTimer.Restart();
	}
	public static void StopTimer(string a)
	{
		if (!Debugger.IsAttached)
			return;
		FrameTimer.Stop();
	}

	public static void LogThreadInfo(string in_s)
	{
		if (Debugger.IsAttached)
		{
			_ = Thread.CurrentThread.Name;
			_ = Thread.CurrentThread.ManagedThreadId.ToString();
		}
	}
	public static void LogException(Exception t)
	{
		// The current tick count goes into the file name so each dump gets its own file. Any write
		// failure is swallowed.
		long time = DateTime.Now.Ticks;
		string str = AppBootstrap.GetAppDataFolder() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313759982) + time.ToString() + StringPool.GetString(313759967);
		try
		{
			File.WriteAllText(str, t.ToString());
		}
		catch (Exception)
		{

		}
	}
	public static void SetFlagStub(string a, bool b)
	{

	}
	public static void TraceNoOp(string log)
	{

	}
	public static void ReadGlState()
	{
		// Creates a 300×200 framebuffer with an RGBA16F color renderbuffer and a depth24/stencil8
		// renderbuffer, and leaves that framebuffer bound. Only the renderbuffer binding is reset
		// to 0 at the end.
		int fbo_id = 0;
		int color_rb_id = 0;
		int depth_rb_id = 0;
		int w = 300;
		int h = 200;

		AppBootstrap.GetDeviceService().GlGenFramebuffers(1, out fbo_id);
		AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, fbo_id);

		AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out color_rb_id);
		AppBootstrap.GetDeviceService().BindRenderbuffer(RenderbufferTarget.Renderbuffer, color_rb_id);
		AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Rgba16f, w, h);

		AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, color_rb_id);

		AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out depth_rb_id);
		AppBootstrap.GetDeviceService().BindRenderbuffer(RenderbufferTarget.Renderbuffer, depth_rb_id);
		AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Depth24Stencil8, w, h);

		AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthStencilAttachment, RenderbufferTarget.Renderbuffer, depth_rb_id);

		ValidateState(fbo_id);
		AppBootstrap.GetDeviceService().BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
	}
	public static void ValidateState(int a)
	{

	}
	public static void SaveAlphaMask(int a, int b, string fn)
	{
		// Reads a×b stencil bytes from the origin of the bound framebuffer. Any nonzero value
		// becomes 255, giving a black/white mask.
		byte[] data = new byte[a * b];
		AppBootstrap.GetDeviceService().ReadPixels<byte>(0, 0, a, b, PixelFormat.StencilIndex, PixelType.UnsignedByte, data);

		for (int i = 0; i < data.Length; i++)
			if (data[i] != 0)
				data[i] = 255;

		using (var img = SkiaHelpers.CreateBitmapFromBytes(data, a, b, SKColorType.Gray8))
		{
			// GL rows start at the bottom, so the image is flipped before saving; the other save
			// methods do the same.
			SkiaHelpers.FlipVertical(img);
			SkiaHelpers.SaveToFile(img, StringPool.GetString(313759954) + fn);
		}
	}
	public static void SaveFloatDepth(int a, int b, float c, float d, string fn)
	{
		// Depth values are read as floats and scaled by 255 with truncation; for example 0.5
		// becomes 127.
		float[] data = new float[a * b];
		AppBootstrap.GetDeviceService().GlReadBuffer(ReadBufferMode.None);
		AppBootstrap.GetDeviceService().ReadPixels<float>(0, 0, a, b, PixelFormat.DepthComponent, PixelType.Float, data);

		byte[] ssao_data = new byte[a * b];
		for (int i = 0; i < data.Length; i++)
			ssao_data[i] = (byte)(data[i] * 255);

		using (var img = SkiaHelpers.CreateBitmapFromBytes(ssao_data, a, b, SKColorType.Gray8))
		{
			SkiaHelpers.FlipVertical(img);
			SkiaHelpers.SaveToFile(img, StringPool.GetString(313759954) + fn);
		}

		// A second image marks every nonzero byte as 255. Depths below 1/255 truncate to 0 and
		// stay black. It is saved under fn with one pooled substring replaced.
		byte[] ssao_data_i = new byte[a * b];
		for (int i = 0; i < ssao_data.Length; i++)
			if (ssao_data[i] != 0)
				ssao_data_i[i] = 255;

		using (var img = SkiaHelpers.CreateBitmapFromBytes(ssao_data_i, a, b, SKColorType.Gray8))
		{
			SkiaHelpers.FlipVertical(img);
			SkiaHelpers.SaveToFile(img, StringPool.GetString(313759954) + fn.Replace(StringPool.GetString(313759914), StringPool.GetString(313759905)));
		}

	}

	public static void SaveScreenshot(int a, int b, string fn)
	{
		// Four bytes per pixel, read as BGRA from color attachment 0 and encoded as PNG at quality
		// 100. FileMode.Create overwrites an existing file.
		byte[] data = new byte[a * b * 4];
		AppBootstrap.GetDeviceService().GlReadBuffer(ReadBufferMode.ColorAttachment0);
		AppBootstrap.GetDeviceService().ReadPixels<byte>(0, 0, a, b, PixelFormat.Bgra, PixelType.UnsignedByte, data);

		using (var img = SkiaHelpers.CreateBitmapFromBytes(data, a, b, SKColorType.Bgra8888))
		{
			SkiaHelpers.FlipVertical(img);
			using (var fs = new FileStream(StringPool.GetString(313759954) + fn, FileMode.Create))
				img.Encode(SKEncodedImageFormat.Png, 100).SaveTo(fs);
		}
	}
	public static void AppendLog(string txt, string src)
	{
		// Each line is prefixed with the Unix time. The file name is the formatted current date
		// plus src, so entries from one source with the same formatted date share a file.
		long time = UnixTimeConverter.UnixTimeNow();
		string sft = time.ToString();
		string full_folder_path = AppBootstrap.GetLogFilePath();
		try
		{
			if (!Directory.Exists(full_folder_path))
				Directory.CreateDirectory(full_folder_path);
			// The folder path is concatenated directly with the file name, so it must end in a
			// separator for the file to land inside it. Any failure, including directory creation,
			// is swallowed.
			File.AppendAllText(full_folder_path + DateTime.Now.ToString(StringPool.GetString(313759889)) + src, sft + StringPool.GetString(313760777) + txt + Environment.NewLine);
		}
		catch (Exception)
		{

		}
	}
}
