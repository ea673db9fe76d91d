/*
 * Keeps triangle meshes in flat per-vertex arrays that are uploaded to GPU buffers and drawn. It
 * also applies a per-pixel mask to sliced image bytes, gathers polygons into selections, and
 * places a node near a chosen origin while avoiding overlap with other nodes. In MeshRenderer,
 * adding or removing triangles rebuilds all three arrays from the triangle list and then calls
 * RequestUpdate; UpdateBuffers re-uploads the arrays, and Draw draws ItemCount vertices.
 * ResetState must create the vertex array and buffers before either of those uses the handles.
 * LightMaskFilter loads its mask only in the constructor, and NestPlacer fixes its origin point in
 * the constructor before PlaceNext searches from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using SkiaSharp;
using System.Xml.Serialization;

/// <summary>
/// Keeps three parallel arrays with three slots per triangle. Only slots below ItemCount are drawn,
/// and the arrays are rebuilt in full from _triangles after each add or remove.
/// </summary>
internal sealed class MeshRenderer : RenderItem
{
	/// <summary>
	/// Vertex positions already shifted along each triangle's normal by _normalOffset; uploaded as
	/// attribute 0.
	/// </summary>
	private Vector32[] _points;
	private Vector32[] _normals;
	/// <summary>
	/// Per-vertex colour as returned by SkiaHelpers.ToHsv for the triangle colour; uploaded as
	/// attribute 2.
	/// </summary>
	private Vector32[] _colors;
	/// <summary>
	/// Source for every rebuild: triangle i fills slots 3i to 3i+2 of each array.
	/// </summary>
	private List<Triangle2> _triangles;
	/// <summary>
	/// Distance each triangle is pushed along its normal on rebuild; zero leaves vertices in place.
	/// </summary>
	private float _normalOffset;
	/// <summary>
	/// Passed to ExportData on every Draw.
	/// </summary>
	private bool _exportOption;
	#region Constructors and Access Function
	public MeshRenderer(int capacity, float normalOffset, string name, bool exportOption = false)
		: base(name, 3)
	{
		// The array length is kept in CurrentVersion, so a capacity of 100 triangles gives 300
		// slots.
		CurrentVersion = capacity * 3;
		_points = new Vector32[CurrentVersion];
		_normals = new Vector32[CurrentVersion];
		_colors = new Vector32[CurrentVersion];
		_triangles = new List<Triangle2>(capacity);
		_normalOffset = normalOffset;
		_exportOption = exportOption;
	}
	public int TriangleCount()
	{
		return _triangles.Count;
	}
	public List<Triangle2> GetTriangles()
	{
		return _triangles;
	}
	#endregion
	#region Methods
	/// <summary>
	/// Zeroes every slot and empties the list, so ItemCount and _triangles.Count are both back at
	/// 0; it does not call RequestUpdate.
	/// </summary>
	public void Clear()
	{
		ItemCount = 0;
		for (int i = 0; i < _points.Length; i++)
			_points[i] = Vector32.Zero;
		for (int i = 0; i < _normals.Length; i++)
			_normals[i] = Vector32.Zero;
		for (int i = 0; i < _colors.Length; i++)
			_colors[i] = Vector32.Zero;
		_triangles.Clear();
	}
	/// <summary>
	/// EnsureCapacity must run first because the direct writes index up to ItemCount+2. The final
	/// contents come from RebuildBuffers, which rewrites every slot from _triangles with the normal
	/// offset and sets ItemCount to three per triangle.
	/// </summary>
	public void AddTriangle(Triangle2 triangle)
	{
		EnsureCapacity(1);
		_points[ItemCount] = triangle.VertexA;
		_colors[ItemCount] = SkiaHelpers.ToHsv(triangle.GetColor());
		ItemCount++;
		_points[ItemCount] = triangle.VertexB;
		_colors[ItemCount] = SkiaHelpers.ToHsv(triangle.GetColor());
		ItemCount++;
		_points[ItemCount] = triangle.VertexC;
		_colors[ItemCount] = SkiaHelpers.ToHsv(triangle.GetColor());
		ItemCount++;
		_triangles.Add(triangle);
		RebuildBuffers();
	}
	/// <summary>
	/// ComputeNormal is called after the vertices are set and before RebuildBuffers reads
	/// GetNormal.
	/// </summary>
	public void AddTriangle(Vector32 v1, Vector32 v2, Vector32 v3, SKColor color)
	{
		var triangle = new Triangle2();
		triangle.VertexA = v1;
		triangle.VertexB = v2;
		triangle.VertexC = v3;
		triangle.SetColor(color);
		triangle.ComputeNormal();
		AddTriangle(triangle);
	}
	/// <summary>
	/// Grows once for the whole batch. An empty list leaves the arrays alone but still rebuilds and
	/// requests an update.
	/// </summary>
	public void AddTriangles(List<Triangle2> triangles)
	{
		EnsureCapacity(triangles.Count);
		foreach (var triangle in triangles)
		{
			_points[ItemCount] = triangle.VertexA;
			_colors[ItemCount] = SkiaHelpers.ToHsv(triangle.GetColor());
			ItemCount++;
			_points[ItemCount] = triangle.VertexB;
			_colors[ItemCount] = SkiaHelpers.ToHsv(triangle.GetColor());
			ItemCount++;
			_points[ItemCount] = triangle.VertexC;
			_colors[ItemCount] = SkiaHelpers.ToHsv(triangle.GetColor());
			ItemCount++;
		}
		_triangles.AddRange(triangles);
		RebuildBuffers();
	}
	/// <summary>
	/// List.Remove drops only the first match, and a triangle that is not in the list changes
	/// nothing. Slots past the new ItemCount keep old data but are not drawn.
	/// </summary>
	public void RemoveTriangle(Triangle2 triangle)
	{
		_triangles.Remove(triangle);
		RebuildBuffers();
	}
	/// <summary>
	/// With normal (0,0,1) and offset 0.5, every vertex moves by (0,0,0.5), while the stored normal
	/// stays unscaled.
	/// </summary>
	private void RebuildBuffers()
	{
		var v = Vector32.Zero;
		for (int i = 0; i < _triangles.Count; i++)
		{
			v = _triangles[i].GetNormal() * _normalOffset;
			_points[i * 3] = _triangles[i].VertexA + v;
			_points[i * 3 + 1] = _triangles[i].VertexB + v;
			_points[i * 3 + 2] = _triangles[i].VertexC + v;
			_normals[i * 3] = _triangles[i].GetNormal();
			_normals[i * 3 + 1] = _triangles[i].GetNormal();
			_normals[i * 3 + 2] = _triangles[i].GetNormal();
			_colors[i * 3] = SkiaHelpers.ToHsv(_triangles[i].GetColor());
			_colors[i * 3 + 1] = SkiaHelpers.ToHsv(_triangles[i].GetColor());
			_colors[i * 3 + 2] = SkiaHelpers.ToHsv(_triangles[i].GetColor());
		}
		ItemCount = 3 * _triangles.Count;
		RequestUpdate();
	}
	/// <summary>
	/// With 300 slots and ItemCount 300, adding one triangle needs 303 slots, so the arrays grow to
	/// 9303. When the need fits, nothing changes. The old arrays are copied in full and ItemCount
	/// is kept.
	/// </summary>
	private void EnsureCapacity(int pNum)
	{
		int sizeNeeded = pNum * 3 + ItemCount;
		if (sizeNeeded <= _points.Length)
			return;
		sizeNeeded += 9000;//increase by some size
		CurrentVersion = sizeNeeded;
		int newSize = ItemCount;
		var newPoints = new Vector32[CurrentVersion];
		var newNormals = new Vector32[CurrentVersion];
		var newColors = new Vector32[CurrentVersion];
		System.Array.Copy(_points, newPoints, _points.Length);
		System.Array.Copy(_normals, newNormals, _normals.Length);
		System.Array.Copy(_colors, newColors, _colors.Length);
		_normals = newNormals;
		_points = newPoints;
		_colors = newColors;
		ItemCount = newSize;
		DebugDraw.LogDebugOutput("New Size for Triangle Object -> " + CurrentVersion);
		RequestUpdate();
	}
	#endregion
	#region RenderStuff
	/// <summary>
	/// Binds positions, normals and colours to attributes 0, 1 and 2, each as three floats. Both
	/// bindings are cleared at the end, so later GL calls cannot alter this layout.
	/// </summary>
	public override void ResetState()
	{
		AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
		AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
		BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
		RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
		OutlineHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
		AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(_points.Length * Vector32.SizeInBytes), _points, BufferUsageHint.StreamDraw);
		AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
		AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
		AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(_normals.Length * Vector32.SizeInBytes), _normals, BufferUsageHint.StreamDraw);
		AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, true, Vector32.SizeInBytes, 0);
		AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, OutlineHandle);
		AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(_colors.Length * Vector32.SizeInBytes), _colors, BufferUsageHint.StaticDraw);
		AppBootstrap.GetDeviceService().GlVertexAttribPointer(2, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
		AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(2);
		AppBootstrap.GetDeviceService().GlBindVertexArray(0);
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
	}
	/// <summary>
	/// Uploads the whole array lengths rather than ItemCount, so the GPU buffer size follows any
	/// growth made by EnsureCapacity.
	/// </summary>
	protected override void UpdateBuffers()
	{
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
		AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(_points.Length * Vector32.SizeInBytes), _points, BufferUsageHint.StreamDraw);
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
		AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(_normals.Length * Vector32.SizeInBytes), _normals, BufferUsageHint.StreamDraw);
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, OutlineHandle);
		AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(_colors.Length * Vector32.SizeInBytes), _colors, BufferUsageHint.StaticDraw);
		AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
	}
	/// <summary>
	/// Does nothing when TryUpdate returns false. Otherwise it exports the matrix, draws ItemCount
	/// vertices as triangles and resets the program.
	/// </summary>
	public void Draw(Matrix42 matrix)
	{
		if (!TryUpdate())
			return;
		ServiceLocator.GetSettingsManager().ExportData(matrix, _exportOption);
		AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
		AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
		ServiceLocator.GetSettingsManager().ResetProgram();
	}
	/// <summary>
	/// Same draw, but with the preview manager's selection set for the mesh overlay, and the vertex
	/// array is unbound afterwards.
	/// </summary>
	public override void Reset()
	{
		ServiceLocator.GetPreviewManager().UpdateSelection(Mode, OverlayMode.Mesh, this);
		AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
		AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
		AppBootstrap.GetDeviceService().GlBindVertexArray(0);
		ServiceLocator.GetPreviewManager().ResetProgram();
	}
	#endregion
}

/// <summary>
/// Scales slice pixels by a mask image matched to the machine's pixel size. Without a matching
/// mask, both write methods return with data unchanged.
/// </summary>
internal sealed class LightMaskFilter : ByteWriterBase
{
	/// <summary>
	/// Indexed at i + width*j. It stays null when the mask is off, the file is absent or the image
	/// size differs.
	/// </summary>
	byte[] _mask;
	int _width, _height;

	public LightMaskFilter(MiteZa.fsettings.Machine pMachine) : base(ResourceStrings.ResourceText028(), true)
	{
		_width = pMachine.PixelsX;
		_height = pMachine.PixelsY;
		// Masking Check
		if (!pMachine.LightMaskActivated)
			return;
		if (!System.IO.File.Exists(pMachine.LightMaskCustomPath))
			return;
		// Width and height must both equal the machine's pixel counts, otherwise _mask stays null.
		using (SKBitmap bitmap = SKBitmap.Decode(pMachine.LightMaskCustomPath))
		{
			{
				if (bitmap.Width != _width)
					return;
				if (bitmap.Height != _height)
					return;
			}
			{
				// Flip flags come from PrintSession.GetCurrentMachine(), not from pMachine.
				if (PrintSession.GetCurrentMachine().FlipX)
					SkiaHelpers.FlipHorizontal(bitmap); // flip
				if (PrintSession.GetCurrentMachine().FlipY)
					SkiaHelpers.FlipVertical(bitmap);
			}
			_mask = SkiaHelpers.GetPixelBytes(bitmap, true);
		}
	}

	/// <summary>
	/// A pixel at 255 takes the mask value, a partial pixel is scaled by it, and 0 stays 0. For
	/// example, data 128 with mask 200 gives 128/255*200 ≈ 100.4, truncated to 100.
	/// </summary>
	public override void WriteBytes(byte[] data, int slice)
	{
		if (_mask == null)
			return;
		if (_mask.Length != data.Length)
			return;
		var sw = StartTimer();
		for (int i = 0; i < _width; i++)
			for (int j = 0; j < _height; j++)
			{
				int index = i + _width * j;
				if (data[index] == 255)
					data[index] = _mask[index];
				else if (data[index] > 0 && data[index] < 255)
					data[index] = (byte)((data[index] / 255f) * _mask[index]);
			}
		StopTimer(sw);
	}

	/// <summary>
	/// Handles a single row: data holds width bytes and slice is the row number. With width 4 and
	/// slice 2, data[0..3] use mask bytes 8..11.
	/// </summary>
	public override void WriteBytesRange(byte[] data, int slice, int rr)
	{
		if (_mask == null)
			return;
		// _mask.Length / _height is the row width, so only one full row is accepted.
		if ((_mask.Length / _height) != data.Length)
			return;
		var sw = StartTimer();

		int j = slice;//j doesnt change cause i change the matrix for every row.
		for (int i = 0; i < _width; i++)
		{
			int index = i + _width * j;
			if (data[i] == 255)
				data[i] = _mask[index];
			else if (data[i] > 0 && data[i] < 255)
				data[i] = (byte)((data[i] / 255f) * _mask[index]);
		}

		StopTimer(sw);
	}
}

/// <summary>
/// Group of polygons; items are compared with Polygon's == operator.
/// </summary>
public sealed class ItemSelection
{
	public List<Polygon> Items = new List<Polygon>();
	public ItemSelection()
	{
	}

	/// <summary>
	/// Nested scan, so the cost grows with the product of both counts. It returns true on the first
	/// common item and false when either list is empty.
	/// </summary>
	public bool SharesItemWith(ItemSelection polygon)
	{
		foreach (var tri in Items)
			foreach (var tri2 in polygon.Items)
				if (tri == tri2)
					return true;
		return false;
	}

	/// <summary>
	/// Passes each item of the other selection to CoreExtensions.AddIfMissing along with this
	/// selection's list.
	/// </summary>
	public void RemoveItems(ItemSelection polygon)
	{
		foreach (var tri2 in polygon.Items)
			CoreExtensions.AddIfMissing(Items, tri2);
	}

	/// <summary>
	/// True for two or more items, false for none or one.
	/// </summary>
	public bool HasMultipleItems()
	{
		if (Items.Count > 1)
			return true;
		return false;
	}
}

/// <summary>
/// Places main near a target point taken from anchor, sliding it against the other nodes when it
/// would overlap them.
/// </summary>
internal sealed class NestPlacer
{
	public QuadNode main;
	/// <summary>
	/// The empty node passed in. Its center or one of its corners supplies originPoint, and
	/// ContainsBounds(anchor) splits the candidates in PlaceNext.
	/// </summary>
	public QuadNode anchor;
	public List<QuadNode> others;
	public Vector2 originPoint;
	public MiteZa.fsettings.NestOrigin origin;
	/// <summary>
	/// Margin passed to main.Expand at the start of every PlaceNext call.
	/// </summary>
	public float spacing;

	
	/// <summary>
	/// Corners map as 0 LeftBottom, 1 BottomRight, 2 RightTop and 3 TopLeft. An origin that matches
	/// none of these leaves originPoint at its default.
	/// </summary>
	public NestPlacer(QuadNode main, List<QuadNode> others, QuadNode empty, MiteZa.fsettings.NestOrigin pSplitOrigin, float offset)
	{
		this.others = others;
		this.main = main;
		this.main.MoveCenterTo(Vector2.Zero); // 0 0 0 is the start for a reason
		this.anchor = empty;
		spacing = offset;
		origin = pSplitOrigin;
		if (pSplitOrigin == MiteZa.fsettings.NestOrigin.Center)
			this.originPoint = empty.Center;
		else if (pSplitOrigin == MiteZa.fsettings.NestOrigin.LeftBottom)
			this.originPoint = empty.Corners[0];
		else if (pSplitOrigin == MiteZa.fsettings.NestOrigin.BottomRight)
			this.originPoint = empty.Corners[1];
		else if (pSplitOrigin == MiteZa.fsettings.NestOrigin.RightTop)
			this.originPoint = empty.Corners[2];
		else if (pSplitOrigin == MiteZa.fsettings.NestOrigin.TopLeft)
			this.originPoint = empty.Corners[3];
	}

	/// <summary>
	/// Uses the same origin-to-index mapping as the constructor and returns Vector2.Zero when
	/// origin matches none.
	/// </summary>
	public Vector2 ComputeOriginPoint()
	{
		Vector2 mainOrigin = Vector2.Zero;

		if (origin == MiteZa.fsettings.NestOrigin.Center)
			mainOrigin = main.MoveCenterTo(originPoint);
		else if (origin == MiteZa.fsettings.NestOrigin.LeftBottom)
			mainOrigin = main.GetChildCenter(originPoint, 0);
		else if (origin == MiteZa.fsettings.NestOrigin.BottomRight)
			mainOrigin = main.GetChildCenter(originPoint, 1);
		else if (origin == MiteZa.fsettings.NestOrigin.RightTop)
			mainOrigin = main.GetChildCenter(originPoint, 2);
		else if (origin == MiteZa.fsettings.NestOrigin.TopLeft)
			mainOrigin = main.GetChildCenter(originPoint, 3);

		return mainOrigin;
	}
	
	/// <summary>
	/// When nothing overlaps main at the origin result, that point is returned. Otherwise each
	/// corner and edge midpoint of each other node is tried against each corner index of main, and
	/// overlap-free candidates are ranked by distance from originPoint.
	/// </summary>
	public Vector2 PlaceNext()
	{
		main.Expand(spacing);
		Vector2 mainOrigin = ComputeOriginPoint();

		if (others.Count == 0) // if only one of the new parts just do this
			return mainOrigin;

		// Any overlap within the 0.001 margin starts the search.
		if (others.Where(a => a.IntersectsWithMargin(main, 0.001f)).Count() > 0) // when the main fits to one other try to angle it to others
		{
			Vector2 newpoint = mainOrigin;
			int i;
			float resultDistance = float.MaxValue;
			Vector2 resultVc = new Vector2(float.MaxValue);
			bool hasResult = false;

			float resultDistanceX = float.MaxValue;
			Vector2 resultVcX = new Vector2(float.MaxValue);
			bool hasResultX = false;

			foreach (var otherset in others)// check which point is the smallest change in the cnc coordinates
			{
				List<Vector2> toCheck = new List<Vector2>();
				toCheck.AddRange(otherset.Corners);
				toCheck.AddRange(otherset.EdgeMidpoints);
				foreach (var p in toCheck)
					for (i = 0; i < main.Corners.Count; i++)
					{
						// main.Center is read right after this call, so each candidate is the
						// position main holds after GetChildCenter(p, i).
						main.GetChildCenter(p, i);// new instance to test
						var x = others.Where(a => a.IntersectsWithMargin(main, 0.001f)).Count();
						if (x == 0)
						{
							// Candidates where main.ContainsBounds(anchor) holds are preferred;
							// the others are kept only as a fallback.
							if (main.ContainsBounds(anchor))
							{
								var diffp = originPoint - main.Center;
								float dst = diffp.Length();//distance to main point
								// Strict < keeps the first candidate on a tie. For example, from
								// originPoint (0,0), centers (3,4) and (6,8) give distances 5 and
								// 10, so (3,4) wins.
								if (dst < resultDistance)
								{
									resultDistance = dst;
									hasResult = true;
									resultVc = main.Center;
								}
							}
							else
							{
								var diffp = originPoint - main.Center;
								float dst = diffp.Length();//distance to main point
								if (dst < resultDistanceX)
								{
									resultDistanceX = dst;
									hasResultX = true;
									resultVcX = main.Center;
								}
							}
						}
					}
			}
			// If no candidate was free of overlap, newpoint stays mainOrigin.
			if (hasResult)
			{
				newpoint = new Vector2(resultVc.X, resultVc.Y);
			}
			else if (hasResultX)
			{
				newpoint = new Vector2(resultVcX.X, resultVcX.Y);
			}
			// Recentres main at zero before translating it by newpoint, so its final position is
			// set from newpoint rather than from the last candidate tried.
			main.MoveCenterTo(Vector2.Zero);
			main.Translate(newpoint);
			return newpoint;
		}
		return mainOrigin;// else return the same point
	}
}
