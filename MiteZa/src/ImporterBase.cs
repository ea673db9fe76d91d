/*
 * Base for file importers that collect parsed models in importedParts, with each model's flattened
 * triangle vertices at the same index in triangleVertexSets. OnCompleted derives each part's
 * bounds, surface area and volume from those vertices. FinalizeImport makes the parts visible and
 * lays them out, then either binds each onto a matching existing model or scales and places it as
 * a new one. Every change is gathered into commandHistory and recorded as one document action. The
 * two static flags carry the scale dialog's "to all" answers across parts and are reset whenever
 * an importer is constructed.
 */
using System;
using SkiaSharp;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BridgeTypes;
using MiteZa;
using MiteZa.code;
using MiteZa.fobject;
using MiteZa.objects;
using FTools;

internal abstract class ImporterBase : StyledControl
{
	private string sourcePath;

	private string fileName;

	protected bool importFailed = false;

	/// <summary>
	/// Static, so a "No to all" answer also silences the dialog for parts handled by other importer
	/// instances until a constructor resets it.
	/// </summary>
	public static bool scaleDialogSuppressed;

	public static bool autoScaleAccepted;

	/// <summary>
	/// When true, part geometry comes from triangleVertexSets and both OnCompleted and
	/// FinalizeImport take the per-part layout path; otherwise identifiers are reset against
	/// linkedCopies.
	/// </summary>
	public bool hasPartTransforms;

	public bool replaceExisting;

	public bool skipExisting;

	public bool refreshAfterImport;

	public List<MiteZa.objects.StlModel> importedParts = new List<MiteZa.objects.StlModel>();

	public List<MiteZa.objects.StlModel> existingParts = new List<MiteZa.objects.StlModel>();

	public List<MiteZa.fobject.FLinkedCopy> linkedCopies = new List<MiteZa.fobject.FLinkedCopy>();

	public bool allowScaleOnImport = true;

	public bool autoPlaceSingle = true;

	/// <summary>
	/// Three entries per triangle, in the same triangle order as the part's first child, indexed in
	/// parallel with importedParts.
	/// </summary>
	public List<Vector32[]> triangleVertexSets = new List<Vector32[]>();

	public Stopwatch importTimer = new Stopwatch();

	public CompositeNode commandHistory = new CompositeNode();

	public ImporterBase(CompletionCallback callback, ProgressCallback progress, string path)
		: base(callback, progress)
	{
		SetSourcePath(path);
		SetFileName(System.IO.Path.GetFileName(path));
		// IO, access and missing-directory exceptions all map to the same message.
		GetExceptionMessages().Add(typeof(System.IO.IOException), ResourceStrings.ResourceString225());
		GetExceptionMessages().Add(typeof(UnauthorizedAccessException), ResourceStrings.ResourceString225());
		GetExceptionMessages().Add(typeof(System.IO.DirectoryNotFoundException), ResourceStrings.ResourceString225());
		scaleDialogSuppressed = false;
		autoScaleAccepted = false;
	}

	public ImporterBase(CompletionCallback callback, ProgressCallback progress)
		: base(callback, progress)
	{
		scaleDialogSuppressed = false;
		autoScaleAccepted = false;
	}

	public string GetSourcePath()
	{
		return sourcePath;
	}

	public void SetSourcePath(string path)
	{
		sourcePath = path;
	}

	public string GetFileName()
	{
		return fileName;
	}

	public void SetFileName(string name)
	{
		fileName = name;
	}

	public override void Initialize()
	{
		base.Initialize();
		importTimer.Start();
		GetWriter()?.Invoke(ResourceStrings.LocalizedString2142(), 0, 100, null);
	}

	public override void OnCompleted()
	{
		Logger.Write(100, 100, ResourceStrings.ResourceText045());
		// Statistics are computed only on the per-part path; vertex set i belongs to
		// importedParts[i], and parts without children are skipped.
		if (triangleVertexSets != null && triangleVertexSets.Count > 0 && hasPartTransforms)
		{
			for (int i = 0; i < triangleVertexSets.Count; i++)
			{
				if (importedParts[i].GetChildren().Count == 0)
				{
					continue;
				}
				FoldableMesh first = importedParts[i].GetChildren().First();
				// The dirty flags are cleared because volume and area are assigned directly below.
				first.volumeDirty = false;
				first.areaDirty = false;
				// Starting at the opposite extremes lets the first vertex set both corners.
				Vector32 min = new Vector32(float.MaxValue);
				Vector32 max = new Vector32(float.MinValue);
				Triangle[] triangles = first.triangles;
				int triangleCount = triangleVertexSets[i].Length / 3;
				float area = 0f;
				float volume = 0f;
				for (int j = 0; j < triangleCount; j++)
				{
					Vector32 v0 = triangleVertexSets[i][j * 3];
					Vector32 v1 = triangleVertexSets[i][j * 3 + 1];
					Vector32 v2 = triangleVertexSets[i][j * 3 + 2];
					// Triangle j's stored normal is paired with the j-th vertex triple, so both
					// arrays must share triangle order.
					Vector32 normal = triangles[j].Normal;
					Vector32.ComponentMax(ref v0, ref max, out max);
					Vector32.ComponentMin(ref v0, ref min, out min);
					Vector32.ComponentMax(ref v1, ref max, out max);
					Vector32.ComponentMin(ref v1, ref min, out min);
					Vector32.ComponentMax(ref v2, ref max, out max);
					Vector32.ComponentMin(ref v2, ref min, out min);
					Vector32 edge1 = v1 - v0;
					Vector32 edge2 = v2 - v0;
					Vector32.Cross(ref edge1, ref edge2, out Vector32 cross);
					// The cross product's length is twice the triangle's area; for
					// (0,0,0),(1,0,0),(0,1,0) the cross is (0,0,1), of length 1, for an area of
					// 0.5.
					float doubleArea = cross.Length();
					// The normal dotted with a vertex is the plane's signed offset, and summing
					// doubleArea*height/6 over a closed mesh with outward unit normals gives its
					// volume; for a unit cube at the origin only the three faces at 1 have height
					// 1, each with doubleArea 2, so 6/6 = 1.
					float height = normal.X * v0.X + normal.Y * v0.Y + normal.Z * v0.Z;
					// Triangles whose area or offset is NaN are left out of both sums.
					if (!float.IsNaN(doubleArea) && !float.IsNaN(height))
					{
						area += doubleArea;
						volume += doubleArea * height;
					}
				}
				volume /= 6f;
				first.SetVolume(volume);
				first.SetSurfaceArea(area / 2f);
				importedParts[i].SetPlacement(max - min);
				first.SetBounds(new BoundingBox3(min, max));
				importedParts[i].SetBoundingBox(new BoundingBox3(min, max));
				importedParts[i].SetClipBox(new BoundingBox3(min, max));
				// The vertex array goes to the first child only after its bounds and statistics
				// are set.
				first.BeginVertexUpdate(triangleVertexSets[i]);
			}
		}
		this.Style?.Invoke(false, this, errorMessage);
	}

	public void FinalizeImport()
	{
		FoldableMesh mesh = default(FoldableMesh);
		for (int i = 0; i < importedParts.Count; i++)
		{
			MiteZa.objects.StlModel stl = importedParts[i];
			stl.IsVisible = true;
			foreach (SceneObject item in stl.GetChildren2())
			{
				item.IsVisible = true;
			}
			if (hasPartTransforms && triangleVertexSets != null)
			{
				// A part without triangles only adds a line to headerLines and is skipped, so it
				// is neither bounded, placed nor recorded.
				if (triangleVertexSets[i].Length == 0)
				{
					headerLines.Add(stl.Name + StringPool.GetString(313569165));
					continue;
				}
				// Headless sessions apply the layout synchronously; interactive ones use
				// RunLayoutAsync, which is why ReplaceMatchingPart waits while the part is busy.
				if (AppBootstrap.Headless)
				{
					stl.ApplyLayout(triangleVertexSets[i]);
				}
				else
				{
					stl.RunLayoutAsync(triangleVertexSets[i]);
				}
			}
			else
			{
				importedParts[i].ResetIdentifiers(linkedCopies);
				if (stl.GetMode() == ObjectKind.NotLinked)
				{
					stl.StartLayout(true);
				}
			}
			// Missing bounds are rebuilt here because scaling and placement below read them.
			if (stl.GetBoundingBox() == null)
			{
				stl.UpdateBounds();
			}
			foreach (FoldableMesh child in stl.GetChildren())
			{
				mesh = child;
				if (mesh.GetBounds() == null)
				{
					mesh.RecomputeBounds();
				}
			}
			// Replacing binds onto an existing model; skipExisting drops the part before
			// RecordAddition, so it never enters the history.
			if (replaceExisting)
			{
				ReplaceMatchingPart(stl);
			}
			else
			{
				if (skipExisting)
				{
					continue;
				}
				if (!existingParts.Contains(stl))
				{
					// True means the part was fit to the build volume, and automatic placement
					// then runs only for a single imported part that was not fit; inch conversion
					// returns false, so such a part is still placed.
					bool flag = ApplyScaleOnImport(stl);
					if (autoPlaceSingle && importedParts.Count == 1 && !flag)
					{
						List<QuadNode> list = new List<QuadNode>();
						// Footprints of models that are visible and not linked are passed to
						// the placer as occupied areas.
						foreach (MiteZa.objects.StlModel model in PrintSession.Models.Where((MiteZa.objects.StlModel m) => m.IsVisible && m.GetMode() == ObjectKind.NotLinked))
						{
							list.Add(new QuadNode(model.GetClipBox().GetMin().Xy(), model.GetClipBox()
								.GetMax()
								.Xy()));
						}
						PlaceImportedPart(stl, PrintSession.GetAppSettings().ImportPlacement, list);
					}
				}
				RecordAddition(stl);
			}
		}
		// Linked copies get fresh ids and their own history entries after all parts are handled.
		foreach (MiteZa.fobject.FLinkedCopy copy in linkedCopies)
		{
			copy.IsVisible = true;
			copy.AssignNewId();
			commandHistory.Add(new LinkedCopyItem2(copy));
		}
		// Everything is recorded once as a single non-merged action, and nothing is recorded when
		// no entry was added.
		if (commandHistory.HasChildren())
		{
			PrintSession.ActiveDocument.RecordAction(commandHistory, merge: false);
			// The imported parts become the selection only when the setting asks for it, nothing
			// was replaced and the session is not headless; otherwise the selection is cleared.
			if (PrintSession.GetAppSettings().SelectImportedObject && !replaceExisting && !AppBootstrap.Headless)
			{
				ToolbarCommands.ResetObjects.ResetObjects(importedParts);
			}
			else
			{
				ToolbarCommands.DeselectAll.ClearSelection(recordLinkChanged: true);
			}
			if (refreshAfterImport)
			{
				BuildOverlayRenderer.PauseRendering();
			}
		}
		importTimer.Stop();
	}

	/// <summary>
	/// Returns a comparer only for tolerances in (0, 0.1]; 0.05 yields PointComparer(0.05), while
	/// 0, negative values, 0.2 or missing settings yield null.
	/// </summary>
	public static IEqualityComparer<Vector32> CreateVertexComparer()
	{
		if (PrintSession.GetAppSettings() == null)
		{
			return null;
		}
		if (PrintSession.GetAppSettings().VertexIndexingTolerance <= 0f)
		{
			return null;
		}
		if (PrintSession.GetAppSettings().VertexIndexingTolerance > 0.1f)
		{
			return null;
		}
		return new PointComparer(PrintSession.GetAppSettings().VertexIndexingTolerance);
	}

	/// <summary>
	/// Returns true only when an oversized part was fit with FitToViewport; every other outcome
	/// returns false, inch conversion included. Nothing happens when the setting or
	/// allowScaleOnImport forbids it, the dialog was suppressed, the part is linked, or the session
	/// is headless.
	/// </summary>
	public bool ApplyScaleOnImport(MiteZa.objects.StlModel part)
	{
		if (!PrintSession.GetAppSettings().ScaleOnImport)
		{
			return false;
		}
		if (!allowScaleOnImport)
		{
			return false;
		}
		if (scaleDialogSuppressed)
		{
			return false;
		}
		if (part.GetMode() != ObjectKind.NotLinked)
		{
			return false;
		}
		if (AppBootstrap.Headless)
		{
			return false;
		}
		Vector32 buildSize = BuildPlatformTools.GetBuildBox(null, null).Size();
		Vector32 partSize = part.GetChildren().First().GetBounds().Size();
		float minimumSize = 5.5f;
		// Exceeding the build box on any single axis counts as oversized; the auto-scale setting
		// or an earlier "Yes to all" fits the part without asking.
		if (partSize.X > buildSize.X || partSize.Y > buildSize.Y || partSize.Z > buildSize.Z)
		{
			if (PrintSession.GetAppSettings().AutoScaleOnImport || autoScaleAccepted)
			{
				part.FitToViewport(1f, true, 1, false);
				return true;
			}
			SupportModePanel dialog = new SupportModePanel(ResourceStrings.ResourceText171(), ResourceStrings.ResourceString313707760() + StringPool.GetString(313760844) + part.Name + StringPool.GetString(313757229));
			dialog.Update();
			SupportModeKind answer = dialog.GetMode();
			// None, No and No to all decline, with No to all also suppressing the dialog for the
			// rest; Yes to all sets autoScaleAccepted so later oversized parts fit silently. Any
			// other answer falls through to false.
			if (answer == SupportModeKind.None || answer == SupportModeKind.No || answer == SupportModeKind.NoToAll)
			{
				if (answer == SupportModeKind.NoToAll)
				{
					scaleDialogSuppressed = true;
				}
				return false;
			}
			if (answer == SupportModeKind.YesToAll || answer == SupportModeKind.Yes)
			{
				if (answer == SupportModeKind.YesToAll)
				{
					autoScaleAccepted = true;
				}
				part.FitToViewport(1f, true, 1, false);
				return true;
			}
		}
		else if (partSize.X < minimumSize && partSize.Y < minimumSize && partSize.Z < minimumSize)
		{
			// A part under 5.5 on all three axes is offered conversion from inches, and only a
			// confirmed prompt changes it.
			if (!AppBootstrap.GetLogger().Confirm(ResourceStrings.GetString088(), ResourceStrings.GetString087()))
			{
				return false;
			}
			Vector32 center = part.GetBoundingBox().Center();
			float bottom = part.GetBoundingBox().GetMin().Z;
			float inch = 25.4f;
			// scaledBottom is the bottom's Z under the same 25.4 scale matrix built around center;
			// with bottom 0 and center Z 1 it is 1 + 25.4 * (0 - 1) = -24.4.
			float scaledBottom = Vector32.Transform(new Vector32(0f, 0f, bottom), Matrix42.CreateScale(inch, inch, inch, center)).Z;
			part.TransformChildren(inch, inch, inch, center);
			part.ScaleChildren(0f - center.X, 0f - center.Y, 0f - scaledBottom);
		}
		return false;
	}

	/// <summary>
	/// Moves the part by the placement mode and returns its XY footprint as it was before the move.
	/// Returns null for a model with no children or no child bounds. occupied holds the footprints
	/// the nesting modes avoid.
	/// </summary>
	public static QuadNode PlaceImportedPart(Part part, MiteZa.code.ImportPartPlacement placement, List<QuadNode> occupied)
	{
		MiteZa.objects.StlModel stl = part as MiteZa.objects.StlModel;
		Vector32 offset = Vector32.Zero;
		BoundingBox3 box = null;
		if (stl != null)
		{
			if (part.GetChildren() == null || part.GetChildren().Count < 1)
			{
				return null;
			}
			if (part.GetChildren().First().GetBounds() == null)
			{
				return null;
			}
			// The clip box is preferred; otherwise the first child's bounds are cloned before
			// transforming, so the child's own bounds stay unchanged.
			box = stl.GetClipBox();
			if (box == null)
			{
				box = stl.GetChildren().First().GetBounds().Clone();
				box.Transform(stl.GetChildren().First().GetDisplayedTransform(false));
			}
		}
		else if (part is FLinkedCopy linkedCopy)
		{
			box = linkedCopy.CreateOutline(true).Clone();
		}
		QuadNode footprint = new QuadNode(box.GetMin().Xy(), box.GetMax().Xy());
		// toOrigin centers the footprint on the XY origin and brings the lowest Z to 0; the box
		// (10,20,5)-(30,40,15) gives (-20,-30,-5).
		Vector32 toOrigin = new Vector32(0f - footprint.Center.X, 0f - footprint.Center.Y, 0f - box.GetMin().Z);
		switch (placement)
		{
		case ImportPartPlacement.Center:
		case ImportPartPlacement.None:
			offset = ((placement == ImportPartPlacement.Center) ? toOrigin : Vector32.Zero);
			break;
		// Auto-arrange modes pick a nesting origin corner, with Center as the fallback, and add
		// the placer's position to toOrigin, so the part is centered first and then shifted.
		default:
		{
			QuadNode deadZone = BuildPlatformTools.GetDeadZoneRect(null, null);
			MiteZa.fsettings.NestOrigin origin = MiteZa.fsettings.NestOrigin.Center;
			switch (placement)
			{
			case ImportPartPlacement.AutoArrangeBottomLeft:
				origin = MiteZa.fsettings.NestOrigin.LeftBottom;
				break;
			case ImportPartPlacement.AutoArrangeBottomRight:
				origin = MiteZa.fsettings.NestOrigin.BottomRight;
				break;
			case ImportPartPlacement.AutoArrangeTopRight:
				origin = MiteZa.fsettings.NestOrigin.RightTop;
				break;
			case ImportPartPlacement.AutoArrangeTopLeft:
				origin = MiteZa.fsettings.NestOrigin.TopLeft;
				break;
			}
			NestPlacer placer = new NestPlacer(footprint, occupied, deadZone, origin, 3f);
			Vector2 position = placer.PlaceNext();
			offset = toOrigin + new Vector32(position.X, position.Y, 0f);
			break;
		}
		}
		// A zero offset, as with None, leaves the part untouched.
		if (offset.Length() > 0f)
		{
			if (part is MiteZa.objects.StlModel movedStl)
			{
				foreach (FoldableMesh item in movedStl.GetChildren())
				{
					item.Translate(offset);
				}
				movedStl.ApplyTransform(Matrix42.CreateTranslation(offset));
			}
			else if (part is FLinkedCopy movedCopy)
			{
				movedCopy.ScaleChildren(offset.X, offset.Y, offset.Z);
			}
		}
		return footprint;
	}

	public virtual void RecordAddition(MiteZa.objects.StlModel part)
	{
		commandHistory.Add(new SelectedStlItem(part));
	}

	public virtual void ReplaceMatchingPart(MiteZa.objects.StlModel part)
	{
		// Exactly one selected id targets that model whatever its name; otherwise the first model
		// with the same name is used.
		List<Guid> selectedIds = ToolbarCommands.ReplaceFile.SelectedIds;
		MiteZa.objects.StlModel existing = null;
		existing = ((selectedIds.Count == 1) ? PrintSession.Models.FirstOrDefault((MiteZa.objects.StlModel c) => c.Id == selectedIds[0]) : PrintSession.Models.FirstOrDefault((MiteZa.objects.StlModel c) => c.Name.Equals(part.Name)));
		if (existing != null)
		{
			// The names can differ only in the selected-id case, and the existing model is renamed
			// only after confirmation.
			if ((!part.Name.Equals(existing.Name)) && AppBootstrap.GetLogger().Confirm(ResourceStrings.ResourceString313696489() + StringPool.GetString(313760844) + part.Name + StringPool.GetString(313757229), ResourceStrings.ResourceString313696502()))
			{
				existing.Name = part.Name;
			}
			// Polls every 100 ms for as long as the new part reports itself busy.
			while (part.GetIsBusy())
			{
				System.Threading.Thread.Sleep(100);
				DebugDraw.LogDebugOutput(StringPool.GetString(313567336));
				Logger.Write(100, 100, ResourceStrings.LocalizedString185());
			}
			// When both have a single child, the new child takes the existing child's displayed
			// transform so it keeps that position.
			if (existing.GetChildren().Count == 1 && part.GetChildren().Count == 1)
			{
				part.GetChildren()[0].ApplyTransformState(existing.GetChildren()[0].GetDisplayedTransform(false));
			}
			ItemBinding2 binding = new ItemBinding2(existing, part.GetChildren());
			commandHistory.Add(binding);
		}
		else
		{
			AppBootstrap.GetLogger().ShowNotice(ResourceStrings.ResourceString313696449() + StringPool.GetString(313760844) + part.Name + StringPool.GetString(313757229));
		}
	}

	/// <summary>
	/// Drops the triangles listed in indices from the mesh and from the aligned vertex array of
	/// three entries per triangle. Indices must be distinct and in range, because the output sizes
	/// come from indices.Count. With 4 triangles and indices [1], triangles 0, 2 and 3 remain and
	/// 12 vertices become 9. An empty list returns the input array and leaves the mesh unchanged.
	/// </summary>
	public static Vector32[] RemoveTriangles(List<int> indices, ConnectedMesh mesh, Vector32[] vertices)
	{
		if (indices.Count == 0)
		{
			return vertices;
		}
		Triangle[] array = mesh.GetTriangles();
		Vector32[] array2 = new Vector32[vertices.Length - indices.Count * 3];
		Triangle[] array3 = new Triangle[array.Length - indices.Count];
		bool[] array4 = new bool[mesh.GetTriangles().Length];
		foreach (int item in indices)
		{
			array4[item] = true;
		}
		int num = 0;
		for (int i = 0; i < array.Length; i++)
		{
			if (array4[i])
			{
				continue;
			}
			array3[num] = array[i];
			for (int j = 0; j < 3; j++)
			{
				array2[num * 3 + j] = vertices[i * 3 + j];
			}
			num++;
		}
		mesh.SetTriangles(array3);
		return array2;
	}
}
