/*
 * Builds and maintains a printable base plate under a model: it picks a 2D outline, offsets it
 * into top, middle and bottom rings, and triangulates a solid or hollow slab with optional grid
 * holes, drainage notches and the model's name as raised text. GenerateSupportMesh is the hub; the
 * constructor and ApplySettings call it and then ApplyDefaultBorder, which configures the child
 * mesh that the mesh step just created. BuildPlateOutline supplies the outline when none is given
 * and may set the rebuild-pending flag. Any failure during triangulation falls back to a plain
 * rectangular slab over the model's clip box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.io;
using MiteZa.objects;

[FileType(FTypes.FSupportBaseplate)]
internal sealed class BasePlateSupport : SceneObject, IPersistable
{
	/// <summary>
	/// Set only from the flag that BuildSupportLoops returns for contour plates; the class itself
	/// never reads it beyond the accessor.
	/// </summary>
	private bool _rebuildPending;

	public BasePlateSupport()
	{
	}

	public BasePlateSupport(string name, StlModel model, FSupportBasePlateSetting setting) : this(name, model, null, setting)
	{
	}

	/// <summary>
	/// Without an outline the plate follows BuildPlateOutline around the model.
	/// </summary>
	public BasePlateSupport(string name, StlModel model, List<Vector2> outline, FSupportBasePlateSetting setting) : base(model, setting, name)
	{
		// Mesh generation must come first because ApplyDefaultBorder configures the children it
		// creates.
		GenerateSupportMesh(outline);
		ApplyDefaultBorder();
	}

	/// <summary>
	/// The class adds no properties of its own, so only the base state and a depth marker of zero
	/// are persisted.
	/// </summary>
	public short PropertyCount => 0;

	public void WriteProperties(DataWriter writer)
	{
		// While the registry is validating, the base state is skipped and only the depth marker is
		// written, matching ReadProperties.
		if (!TypeRegistry.IsValidating)
		{
			base.WriteProperties(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}

	public void ReadProperties(ISettingsReader reader)
	{
		// Mirrors WriteProperties: base state is loaded only outside validation so reads and
		// writes stay aligned.
		if (!TypeRegistry.IsValidating)
		{
			base.LoadState(reader);
		}
		TypeRegistry.LoadDepth(reader);
	}

	public bool IsRebuildPending()
	{
		return _rebuildPending;
	}

	public void SetRebuildPending(bool pending)
	{
		_rebuildPending = pending;
	}

	public BasePlateSupport CloneSupport()
	{
		BasePlateSupport basePlate = (BasePlateSupport)CreateClone();
		return basePlate;
	}

	protected override Part CreateClone()
	{
		BasePlateSupport obj = (BasePlateSupport)base.CreateClone();
		// The copy receives a cloned settings object rather than the one returned by GetSettings,
		// so changing one plate's settings does not go through the other's reference.
		obj.SetSettings(GetSettings().Clone());
		return obj;
	}

	public override void ApplyDefaultBorder()
	{
		// Each child's gumball starts from SetAll(false), then the handle, translation and free
		// scaling are switched back on.
		foreach (FoldableMesh item in GetChildren())
		{
			item.Gumball.SetAll(false);
			item.Gumball.Enabled = true;
			item.Gumball.TranslateEnabled = true;
			item.Gumball.ScaleFree = true;
		}
	}

	public List<Vector2> BuildPlateOutline(FSupportBasePlateSetting setting, BoundingBox3 bb)
	{
		List<Vector2> list = new List<Vector2>();
		float offset = 0f;
		// Contour plates take the first loop from BuildSupportLoops; when it returns no loops the
		// outline stays empty, and the out offset later widens the simplification tolerance.
		if (setting.Type == BasePlateType.Contour_Beta)
		{
			bool startAtLeftMost;
			List<List<Vector2>> list2 = GetModel().BuildSupportLoops(true, false, out startAtLeftMost, out offset, 256);
			if (list2.Count > 0)
			{
				list = list2[0];
			}
			SetRebuildPending(startAtLeftMost);
		}
		else if (setting.Type == BasePlateType.Square)
		{
			list.Add(new Vector2(bb.GetMin().VectorX, bb.GetMin().VectorY));
			list.Add(new Vector2(bb.GetMax().VectorX, bb.GetMin().VectorY));
			list.Add(new Vector2(bb.GetMax().VectorX, bb.GetMax().VectorY));
			list.Add(new Vector2(bb.GetMin().VectorX, bb.GetMax().VectorY));
		}
		else if (setting.Type == BasePlateType.BuildPlate)
		{
			// Subtracting 2*Offset here is matched by the 2*Offset offset GenerateSupportMesh
			// applies to the outline; for example SizeX 200 and Offset 1 give a half-width of 98.
			float num = PrintSession.GetCurrentMachine().SizeX / 2f - 2f * setting.Offset;
			float num2 = PrintSession.GetCurrentMachine().SizeY / 2f - 2f * setting.Offset;
			list.Add(new Vector2(0f - num, 0f - num2));
			list.Add(new Vector2(num, 0f - num2));
			list.Add(new Vector2(num, num2));
			list.Add(new Vector2(0f - num, num2));
		}
		else if (setting.Type == BasePlateType.Circle)
		{
			// Radius is the larger half extent, so a 10 by 6 box gives a 32-point circle of radius
			// 5 that touches the long sides.
			float num3 = Math.Max(bb.GetMax().VectorX - bb.Center().VectorX, bb.GetMax().VectorY - bb.Center().VectorY);
			Vector32 center = bb.Center();
			list = GeometryHelpers.GenerateCirclePoints(center.Xy(), num3, 32, true);
		}
		else if (setting.Type == BasePlateType.OutsideCircle)
		{
			// The XY half diagonal is used as the circle size, so half extents of 3 and 4 produce
			// a circle of 5 through the box corners.
			Vector32 halfDiagonal = bb.GetMax() - bb.Center();
			float diameter = halfDiagonal.Xy().Length();
			Vector32 center = bb.Center();
			list = GeometryHelpers.GenerateCirclePoints(center.Xy(), diameter, 32, true);
		}
		if (setting.ExtraOffset != 0f)
		{
			// An offset result is used only when it has more than three points; a throw or a
			// degenerate result keeps the unoffset outline.
			try
			{
				List<Vector2> list3 = GeometryHelpers.OffsetPolygonOutline(list, setting.ExtraOffset);
				if (list3.Count > 3)
				{
					list = list3;
				}
			}
			catch (Exception)
			{
			}
		}
		// Simplification tolerance is one percent of the larger box side, e.g. 50 by 30 gives 0.5,
		// or twice the contour offset when BuildSupportLoops reported one.
		float num4 = Math.Max(bb.Size().VectorX, bb.Size().VectorY) / 100f;
		if (offset > 0f)
		{
			num4 = 2f * offset;
		}
		list = PolylineTools.SimplifyPolyline(list, num4);
		// Outlines are forced counter-clockwise so later offsets and face builders receive a
		// consistent winding.
		if (!GeometryHelpers.IsCounterClockwise(list))
		{
			list.Reverse();
		}
		return list;
	}

	private BoundingBox3 getBoundingBox()
	{
		BoundingBox3 boundingBox = GetModel().GetClipBox();
		// An existing base plate child would enlarge the model's clip box, so it is taken out, the
		// bounds are recomputed without it, and it is appended back.
		if (GetModel().GetChildren2().Any((SceneObject x) => x is BasePlateSupport))
		{
			List<SceneObject> children = GetModel().GetChildren2();
			BasePlateSupport basePlate = (BasePlateSupport)children.FirstOrDefault((SceneObject x) => x is BasePlateSupport);
			GetModel().GetChildren2().Remove(basePlate);
			GetModel().UpdateBounds();
			boundingBox = GetModel().GetClipBox();
			GetModel().GetChildren2().Add(basePlate);
		}
		return boundingBox;
	}

	private List<List<Vector2>> offsetHoles(List<Vector2> commonPoints, List<Vector2> plate, float holediameter)
	{
		// Hole centres are sampled inside the plate shrunk by 0.6 hole diameters, which keeps
		// holes away from the rim; a shrink that leaves fewer than three points yields no holes.
		List<Vector2> list = GeometryHelpers.OffsetPolygonOutline(plate, (0f - holediameter) * 0.6f);
		List<List<Vector2>> list2 = new List<List<Vector2>>();
		List<List<Vector2>> list3 = new List<List<Vector2>>();
		if (list.Count < 3)
		{
			return list3;
		}
		float x = list.Max((Vector2 p) => p.VectorX);
		float y = list.Max((Vector2 p) => p.VectorY);
		Vector2 point = new Vector2(x, y);
		Vector2 point2 = new Vector2(list.Min((Vector2 p) => p.VectorX), list.Min((Vector2 p) => p.VectorY));
		Vector2 size = point - point2;
		// Grid spacing is a twentieth of the shrunk box or two diameters, whichever is larger; a
		// 100 by 40 box with diameter 3 gives steps of 6 in both axes.
		float stepX = Math.Max(size.VectorX / 20f, holediameter * 2f);
		float stepY = Math.Max(size.VectorY / 20f, holediameter * 2f);
		float left = point2.VectorX;
		while (left < point.VectorX)
		{
			for (float num = point2.VectorY; num < point.VectorY; num += stepY)
			{
				// Candidates are kept unless the centre is classified outside, so centres on the
				// shrunk boundary still pass this first test.
				if (GeometryHelpers.ClassifyPointInPolygon(list, new Vector2(left, num)) != 'o')
				{
					list2.Add(GeometryHelpers.GenerateCirclePoints(new Vector2(left, num), holediameter / 2f, 12, false));
				}
			}
			left += stepX;
		}
		foreach (List<Vector2> item in list2)
		{
			bool flag = true;
			foreach (Vector2 item2 in item)
			{
				// A hole survives only if every one of its 12 vertices is strictly inside the
				// unshrunk plate; a vertex classified as on the boundary also rejects it.
				if (GeometryHelpers.ClassifyPointInPolygon(plate, item2) != 'i')
				{
					flag = false;
				}
			}
			if (flag)
			{
				list3.Add(item);
			}
		}
		return list3;
	}

	public void GenerateSupportMesh(List<Vector2> customPoints)
	{
		List<Triangle2> allTriangles = new List<Triangle2>();
		FSupportBasePlateSetting setting = (FSupportBasePlateSetting)GetSettings();
		BoundingBox3 bb = getBoundingBox();
		Vector32 min = bb.GetMin();
		Vector32 max = bb.GetMax();
		// The slab spans base height to base height plus Height, with a middle level halfway; base
		// 0 and Height 4 give levels 0, 2 and 4.
		float bottomZ = GetModel().GetBaseHeight();
		float middleZ = GetModel().GetBaseHeight() + setting.Height / 2f;
		float topZ = GetModel().GetBaseHeight() + setting.Height;
		float drainageSize = setting.DrainageHoleLength;
		List<Vector2> outline = customPoints ?? BuildPlateOutline(setting, bb);
		// contour is the widest ring and forms the top; middle and bot are inset by one and by
		// nearly two offsets, and the 0.01 keeps bot from coinciding exactly with the original
		// outline.
		List<Vector2> contour = GeometryHelpers.OffsetPolygonOutline(outline, 2f * setting.Offset);
		List<Vector2> middle = GeometryHelpers.OffsetPolygonOutline(contour, 0f - setting.Offset);
		// bot is derived from contour, but hole placement works from it so holes stay inside the
		// innermost ring.
		List<Vector2> bot = GeometryHelpers.OffsetPolygonOutline(contour, (0f - setting.Offset) * 2f + 0.01f);
		List<Vector2> textOutline = GeometryHelpers.OffsetPolygonOutline(contour, -0.5f * setting.Offset);
		List<List<Vector2>> innerCountours = new List<List<Vector2>>();
		if (setting.AddHoles)
		{
			innerCountours = offsetHoles(outline, bot, setting.HoleDiameter);
		}
		try
		{
			List<List<Vector2>> topContours = new List<List<Vector2>> { contour };
			topContours.AddRange(innerCountours);
			List<List<Vector2>> bottomContours = new List<List<Vector2>> { middle };
			bottomContours.AddRange(innerCountours);
			// The solid slab is a bottom face on middle, a top face on contour, and a sloped sheet
			// joining them; holes are passed as extra contours of both caps.
			List<Triangle2> bottomFaces = FaceBuilder.BuildLayerFaces(bottomContours, bottomZ, true, 5000f, null);
			List<Triangle2> topFaces = FaceBuilder.BuildLayerFaces(topContours, topZ, false, 5000f, null);
			List<Triangle2> sideFaces = FaceBuilder.BuildSheetFaces(contour, middle, topZ, bottomZ, true);
			if (setting.Hollow)
			{
				List<List<Vector2>> hollowContours = new List<List<Vector2>> { bot };
				hollowContours.AddRange(innerCountours);
				// Hollow plates replace the top cap with a floor at middle height over bot, plus a
				// flat rim ring at the top and an inner wall falling from middle to bot.
				topFaces = FaceBuilder.BuildLayerFaces(hollowContours, middleZ, false, 5000f, null);
				List<Triangle2> rimFaces = FaceBuilder.BuildSheetFaces(contour.ToList(), middle.ToList(), topZ, topZ, false);
				List<Triangle2> wallFaces = FaceBuilder.BuildSheetFaces(middle.ToList(), bot.ToList(), topZ, middleZ, false);
				if (setting.AddDrainageHoles)
				{
					// Every edge of bot that is longer than twice the drainage length gets a
					// notch; the modulo wraps the last vertex back to the first.
					for (int i = 0; i < bot.Count; i++)
					{
						int next = (i + 1) % bot.Count;
						float edgeLength = (bot[next] - bot[i]).Length();
						Vector32 beamStart = new Vector32(bot[i].VectorX, bot[i].VectorY, middleZ);
						Vector32 beamEnd = new Vector32(bot[next].VectorX, bot[next].VectorY, middleZ);
						// Proximity tolerance for matching triangle vertices is a thousandth of
						// the larger box side, e.g. 0.05 for a 50 by 30 box.
						float tolerance = Math.Max(bb.Size().VectorX, bb.Size().VectorY) / 1000f;
						if (edgeLength > 2f * drainageSize)
						{
							Triangle2 topFace;
							Triangle2 middleFace;
							Triangle2 bottomFace;
							Vector32 apex;
							Vector32 point1;
							Vector32 point2;
							Vector32 point3;
							Vector32 point4;
							Vector32 point5;
							Vector32 point6;
							try
							{
								// The floor triangle on this edge gives apex, its far vertex,
								// which later fans the three replacement floor triangles.
								apex = topFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(beamStart, tolerance) && tri.IsNear(beamEnd, tolerance)).PickVertexAwayFrom(beamStart, beamEnd, tolerance);
								topFace = wallFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(beamStart, tolerance) && tri.IsNear(beamEnd, tolerance));
								Vector32 wallHit = topFace.PickVertexAwayFrom(beamStart, beamEnd, tolerance);
								// The wall triangle on the edge exposes one upper wall vertex;
								// whichever end it is nearer decides whether it becomes point1 or
								// point2, and the neighbouring wall triangle supplies the other.
								if ((wallHit - beamStart).Length() < (wallHit - beamEnd).Length())
								{
									point1 = wallHit;
									point2 = wallFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point1, tolerance) && tri.IsNear(beamEnd, tolerance) && tri.Id != topFace.Id).PickVertexAwayFrom(beamEnd, point1, tolerance);
								}
								else
								{
									point2 = wallHit;
									point1 = wallFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point2, tolerance) && tri.IsNear(beamStart, tolerance) && tri.Id != topFace.Id).PickVertexAwayFrom(beamStart, point2, tolerance);
								}
								// The same pairing walks across the rim to point3 and point4 and
								// then down the outer side to point5 and point6, giving a chain of
								// corners from floor edge to outer base.
								middleFace = rimFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point2, tolerance) && tri.IsNear(point1, tolerance));
								Vector32 rimHit = middleFace.PickVertexAwayFrom(point2, point1, tolerance);
								if ((rimHit - point2).Length() < (rimHit - point1).Length())
								{
									point3 = rimHit;
									point4 = rimFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point3, tolerance) && tri.IsNear(point1, tolerance) && tri.Id != middleFace.Id).PickVertexAwayFrom(point3, point1, tolerance);
								}
								else
								{
									point4 = rimHit;
									point3 = rimFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point4, tolerance) && tri.IsNear(point2, tolerance) && tri.Id != middleFace.Id).PickVertexAwayFrom(point4, point2, tolerance);
								}
								bottomFace = sideFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point3, tolerance) && tri.IsNear(point4, tolerance));
								Vector32 sideHit = bottomFace.PickVertexAwayFrom(point3, point4, tolerance);
								if ((sideHit - point3).Length() < (sideHit - point4).Length())
								{
									point5 = sideHit;
									point6 = sideFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point5, tolerance) && tri.IsNear(point4, tolerance) && tri.Id != bottomFace.Id).PickVertexAwayFrom(point5, point4, tolerance);
								}
								else
								{
									point6 = sideHit;
									point5 = sideFaces.FirstOrDefault((Triangle2 tri) => tri.IsNear(point6, tolerance) && tri.IsNear(point3, tolerance) && tri.Id != bottomFace.Id).PickVertexAwayFrom(point6, point3, tolerance);
								}
							}
							catch (Exception)
							{
								// If any lookup throws, the edge is skipped before anything is
								// removed, so its original faces stay intact.
								continue;
							}
							// The triangles found above are removed so the notch geometry can
							// replace them without overlapping faces.
							topFaces.RemoveAll((Triangle2 tri) => tri.IsNear(beamStart, tolerance) && tri.IsNear(beamEnd, tolerance));
							wallFaces.RemoveAll((Triangle2 tri) => tri.IsNear(beamStart, tolerance) && tri.IsNear(beamEnd, tolerance));
							wallFaces.RemoveAll((Triangle2 tri) => tri.IsNear(point2, tolerance) && tri.IsNear(point1, tolerance));
							sideFaces.RemoveAll((Triangle2 tri) => tri.IsNear(point3, tolerance) && tri.IsNear(point4, tolerance));
							sideFaces.RemoveAll((Triangle2 tri) => tri.IsNear(point6, tolerance) && tri.IsNear(point5, tolerance));
							Vector32 floorDirection = (beamEnd - beamStart).Normalized();
							Vector32 floorCenter = (beamEnd + beamStart) / 2f;
							// a1 and a2 sit on the floor edge, centred, one drainage length apart;
							// b, c and d pairs are placed the same way on the wall, the rim and
							// the outer side.
							Vector32 a1 = floorCenter - floorDirection * 0.5f * drainageSize;
							Vector32 a2 = floorCenter + floorDirection * 0.5f * drainageSize;
							Vector32 wallEndMid = (beamEnd + point2) / 2f;
							Vector32 wallStartMid = (beamStart + point1) / 2f;
							Vector32 wallDirection = (wallStartMid - wallEndMid).Normalized();
							Vector32 wallCenter = (wallStartMid + wallEndMid) / 2f;
							Vector32 b1 = wallCenter - wallDirection * 0.5f * drainageSize;
							Vector32 b2 = wallCenter + wallDirection * 0.5f * drainageSize;
							float outerWeight = 0.8f;
							// c points are weighted 80 percent toward the rim corners and d points
							// 80 percent toward the base corners, splitting the outer side into an
							// upper and a lower band.
							Vector32 rimRight = outerWeight * point4 + (1f - outerWeight) * point6;
							Vector32 rimLeft = outerWeight * point3 + (1f - outerWeight) * point5;
							Vector32 rimDirection = (rimRight - rimLeft).Normalized();
							Vector32 rimCenter = (rimLeft + rimRight) / 2f;
							Vector32 c1 = rimCenter - rimDirection * 0.5f * drainageSize;
							Vector32 c2 = rimCenter + rimDirection * 0.5f * drainageSize;
							float innerWeight = 0.2f;
							Vector32 lowRight = innerWeight * point4 + (1f - innerWeight) * point6;
							Vector32 lowLeft = innerWeight * point3 + (1f - innerWeight) * point5;
							Vector32 lowDirection = (lowLeft - lowRight).Normalized();
							Vector32 lowCenter = (lowLeft + lowRight) / 2f;
							Vector32 d1 = lowCenter - lowDirection * 0.5f * drainageSize;
							Vector32 d2 = lowCenter + lowDirection * 0.5f * drainageSize;
							// The floor and wall faces are rebuilt around the gap, while the
							// notch's own faces go straight into allTriangles.
							topFaces.Add(new Triangle2(apex, beamStart, a1));
							topFaces.Add(new Triangle2(apex, a1, a2));
							topFaces.Add(new Triangle2(apex, a2, beamEnd));
							wallFaces.Add(new Triangle2(a1, beamStart, b2));
							wallFaces.Add(new Triangle2(beamStart, point1, b2));
							wallFaces.Add(new Triangle2(b2, point1, point2));
							wallFaces.Add(new Triangle2(b1, b2, point2));
							wallFaces.Add(new Triangle2(point2, beamEnd, b1));
							wallFaces.Add(new Triangle2(beamEnd, a2, b1));
							allTriangles.Add(new Triangle2(a1, d1, a2));
							allTriangles.Add(new Triangle2(a2, d1, d2));
							allTriangles.Add(new Triangle2(a1, b2, d1));
							allTriangles.Add(new Triangle2(b2, c2, d1));
							allTriangles.Add(new Triangle2(a2, d2, c1));
							allTriangles.Add(new Triangle2(a2, c1, b1));
							allTriangles.Add(new Triangle2(b1, c1, c2));
							allTriangles.Add(new Triangle2(b1, c2, b2));
							allTriangles.Add(new Triangle2(point3, c1, point5));
							allTriangles.Add(new Triangle2(c1, d2, point5));
							allTriangles.Add(new Triangle2(c2, point4, d1));
							allTriangles.Add(new Triangle2(d1, point4, point6));
							allTriangles.Add(new Triangle2(point3, c2, c1));
							allTriangles.Add(new Triangle2(point3, point4, c2));
							allTriangles.Add(new Triangle2(point5, d2, point6));
							allTriangles.Add(new Triangle2(d2, d1, point6));
						}
					}
				}
				allTriangles.AddRange(rimFaces);
				allTriangles.AddRange(wallFaces);
			}
			allTriangles.AddRange(sideFaces);
			allTriangles.AddRange(bottomFaces);
			allTriangles.AddRange(topFaces);
			foreach (List<Vector2> item in innerCountours)
			{
				if (setting.Hollow)
				{
					// Hole walls on hollow plates stop at the middle floor; on solid plates they
					// run the full height.
					List<Triangle2> collection = StripBuilder.BuildStrip(StripBuilder.WithZ(item, middleZ), StripBuilder.WithZ(item, bottomZ), true);
					allTriangles.AddRange(collection);
				}
				else
				{
					List<Triangle2> collection2 = StripBuilder.BuildStrip(StripBuilder.WithZ(item, topZ), StripBuilder.WithZ(item, bottomZ), true);
					allTriangles.AddRange(collection2);
				}
			}
			if (setting.AddText)
			{
				// Text is placed along textOutline, the contour inset by half an offset, not along
				// bot despite the parameter name.
				writeText(allTriangles, textOutline, setting.Height);
			}
		}
		catch (Exception)
		{
			// The fallback discards every triangle gathered so far and builds a plain sloped slab
			// from the clip box with no holes, hollow, drainage or text.
			List<Vector2> list7 = new List<Vector2>();
			list7.Add(new Vector2(min.VectorX, min.VectorY));
			list7.Add(new Vector2(max.VectorX, min.VectorY));
			list7.Add(new Vector2(max.VectorX, max.VectorY));
			list7.Add(new Vector2(min.VectorX, max.VectorY));
			contour = GeometryHelpers.OffsetPolygonOutline(list7, 2f * setting.Offset);
			middle = GeometryHelpers.OffsetPolygonOutline(contour, 0f - setting.Offset);
			List<List<Vector2>> outerContours = new List<List<Vector2>>();
			outerContours.Add(contour);
			List<Triangle2> collection3 = FaceBuilder.BuildLayerFaces(new List<List<Vector2>> { middle }, bottomZ, true, 5000f, null);
			List<Triangle2> collection4 = FaceBuilder.BuildLayerFaces(outerContours, topZ, false, 5000f, null);
			List<Triangle2> collection5 = FaceBuilder.BuildSheetFaces(contour, middle, topZ, bottomZ, true);
			allTriangles = new List<Triangle2>();
			allTriangles.AddRange(collection5);
			allTriangles.AddRange(collection3);
			allTriangles.AddRange(collection4);
		}
		ConnectedMesh mesh = new ConnectedMesh(PrintSession.GetAppSettings().NodeColor, allTriangles);
		// The generated mesh replaces all existing children, so repeated calls do not stack
		// meshes.
		ClearChildren();
		GetChildren().Add(mesh);
	}

	private void writeText(List<Triangle2> allTriangles, List<Vector2> bot, float height)
	{
		string fontName = StringPool.GetString(313757701);
		try
		{
			List<TextOutline> list = new List<TextOutline>();
			// Spaces become hyphens after a pooled substring is removed from the model name.
			string text = GetModel().Name.Replace(StringPool.GetString(313769306), string.Empty).Replace(' ', '-');
			for (int i = 0; i < text.Length; i++)
			{
				// Each character becomes its own outline so the clones can be spaced individually
				// along the path.
				TextOutline textOutline = new TextOutline(text[i].ToString(), fontName, height * 0.4f);
				textOutline.RenderText();
				list.Add(textOutline);
			}
			float num = list.Max((TextOutline x) => x.GetMax().VectorY) - list.Min((TextOutline x) => x.GetMin().VectorY);
			// Glyphs are scaled so the whole string spans two units in Y; a measured span of 1.6
			// gives a scale of 1.25. Invalid glyphs are measured but then dropped.
			float scale = 2f / num;
			List<TextOutline> list2 = new List<TextOutline>();
			foreach (TextOutline item in list)
			{
				if (item.IsValid())
				{
					item.Scale(scale, scale, 1f);
					float num2 = 0.8f * height;
					// The text offset is 0.8 of the plate height, clamped at zero for negative
					// heights.
					item.ApplyOffsets(Math.Max(0f, num2));
					list2.Add(item);
				}
			}
			foreach (TextOutline item2 in TextOutline.DistributeClones(bot, list2))
			{
				allTriangles.AddRange(item2.GetElements());
			}
		}
		catch (Exception ex)
		{
			// A text failure is only logged; the plate keeps all triangles already added.
			DebugDraw.LogDebugOutput(StringPool.GetString(313619726) + ex.Message);
		}
	}

	public override void ApplySettings(FAttachedObjectSettings settings)
	{
		// Settings must be stored before regenerating because GenerateSupportMesh reads them back
		// through GetSettings.
		SetSettings((FSupportBasePlateSetting)settings);
		GenerateSupportMesh(null);
		ApplyDefaultBorder();
		ShowForLayer(0u);
	}

	public override void RelayoutChildren()
	{
		// Nothing is laid out while the session is modified.
		if (!PrintSession.IsModified)
		{
			if (PrintSession.ShouldHideSupports(0f))
			{
				if (GetChildren().Count > 0)
				{
					// With supports hidden, the first child is shrunk to 0.3 scale, and in picking
					// mode the base layout is skipped entirely.
					GetChildren().First().SetScale(0.3f);
				}
				if (PrintSession.PickingMode)
				{
					return;
				}
			}
			else if (GetChildren().Count > 0)
			{
				GetChildren().First().SetScale(1f);
			}
			base.RelayoutChildren();
		}
	}

	public override void Reset()
	{
		// Reset is suppressed while the session is modified or the view's Z size is negative.
		if (!PrintSession.IsModified && !(PrintSession.ViewSize.Z < 0f))
		{
			base.Reset();
		}
	}

	public override void RotateNodes(float dx, float dy, float degree, Vector32 actionCenter)
	{
		// Children rotate only for a pure rotation: a nonzero angle with both dx and dy zero.
		if (!(degree == 0f) && dx == 0f && dy == 0f)
		{
			foreach (FoldableMesh item in GetChildren())
			{
				item.ApplyRotation(dx, dy, degree, actionCenter, false);
			}
		}
	}

	public override void ScaleChildren(float scaleX, float scaleY, float scaleZ)
	{
		if (!(scaleX == 0f) || !(scaleY == 0f))
		{
			foreach (FoldableMesh item in GetChildren())
			{
				item.TranslateBy(scaleX, scaleY, 0f);
			}
		}
	}
}
