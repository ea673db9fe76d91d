/*
 * Represents a loaded mesh model in the print scene. It holds two lists: its own meshes
 * (GetChildren, from the base) and a separate list of attached scene objects (GetChildren2).
 * Moves, rotations, scaling, drawing, resets and id lookups go to both lists. A spatial tree over
 * the first mesh's triangles is built either on the caller's thread or on a background task;
 * layoutLock and a generation counter make sure only the newest build is stored, and ray queries
 * wait for it. Support helpers lift downward-facing vertices and keep a cache so the change can be
 * undone. The model's footprint is rendered top-down and traced into outline polygons, and a
 * bounding rectangle is used whenever that rendering is empty or throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using MiteZa.fobject;
using MiteZa.fsettings;
using MiteZa.io;

namespace MiteZa.objects
{
	/// <summary>
	/// Ties this class to the FStl file type through the FileType attribute.
	/// </summary>
	[FileType(FTypes.FStl)]
	public class StlModel : Part, IPersistable, ProfileSource
	{
		/// <summary>
		/// Z level that ApplyHeightOffset and RecenterView bring the bottom of the bounding box to;
		/// it is the first of this class's persisted values.
		/// </summary>
		private float baseHeight;

		/// <summary>
		/// CheckGroundCollision and the support section of AppendReport only act when this is
		/// ObjectKind.Model; every constructor sets Model.
		/// </summary>
		private ObjectKind mode;

		/// <summary>
		/// Attached scene objects, kept apart from the base mesh list. The parameterless
		/// constructor leaves this null, and most methods iterate it without a null check.
		/// </summary>
		private List<SceneObject> childObjects;

		/// <summary>
		/// First box from CombineBounds in UpdateBounds; used for height placement, fitting,
		/// bounding-box drawing and variables.
		/// </summary>
		private BoundingBox3 boundingBox;

		/// <summary>
		/// Second box from CombineBounds; ClampToBounds, the XY part of RecenterView and footprint
		/// rendering with useClipBox read it.
		/// </summary>
		private BoundingBox3 clipBox;

		private bool showObjectNames;

		/// <summary>
		/// Persisted last by WriteProperties; CreateClone gives each clone its own copy, and
		/// RemoveUnused and ClearChildren dispose it.
		/// </summary>
		public ModelDataSet supportModel;

		/// <summary>
		/// Spatial tree from BuildOctree; it is written only under layoutLock and only when its
		/// build generation is still current, and it stays null until the first build stores one.
		/// </summary>
		private OctreeNode octree;

		/// <summary>
		/// Set while vertex welding runs; CheckGroundCollision returns early while it or isLocked
		/// is true.
		/// </summary>
		private bool isBusy;

		private bool isLocked;

		/// <summary>
		/// Created once by InitializeSupportRenderer; supplies the mesh texture in RelayoutChildren
		/// and the counts in AppendReport.
		/// </summary>
		public SliceLayerCache supportRenderer;

		/// <summary>
		/// Translated along with the model by ScaleChildren and ResizeChildren; Rotate,
		/// TransformChildren, SetTransformForAll and ClearPendingMove set it to null.
		/// </summary>
		public VolumeMesher pendingMove;

		/// <summary>
		/// When true and collision detection is enabled in settings, RelayoutChildren draws each
		/// mesh in the collision color and then restores its color.
		/// </summary>
		public bool isCollisionActive;

		/// <summary>
		/// Each StartLayout cancels and disposes the previous source and makes a new one, so only
		/// the newest build has a live token.
		/// </summary>
		private CancellationTokenSource layoutCancellation;

		/// <summary>
		/// Incremented by each StartLayout; a finished build is stored only if the number it
		/// captured still matches. Example: builds 3 and 4 both start; build 3 finishes after 4
		/// began, sees 4 here, and its tree is dropped.
		/// </summary>
		private int layoutGeneration;

		/// <summary>
		/// Footprint outlines from ComputeSupportPathsAsync that CheckGroundCollision draws; null
		/// until the first computation completes.
		/// </summary>
		public List<PolygonNode> supportPaths;

		/// <summary>
		/// True while ComputeSupportPathsAsync is running; CheckGroundCollision draws nothing
		/// during that time.
		/// </summary>
		public bool isComputingSupports;

		/// <summary>
		/// Latest background build, which GetLayoutResult waits on. It starts as a completed task
		/// so the first wait returns at once; clones set it to null, which the null-conditional
		/// Wait tolerates.
		/// </summary>
		private Task layoutTask = Task.CompletedTask;

		/// <summary>
		/// Guards layoutGeneration, layoutCancellation and octree between the caller and background
		/// builds.
		/// </summary>
		private readonly object layoutLock = new object();

		/// <summary>
		/// Starts with an empty attached list in Model mode; the names flag is copied from app
		/// settings only when settings exist.
		/// </summary>
		public StlModel(string name) : base(name)
		{
			SetChildren2(new List<SceneObject>());
			SetMode(ObjectKind.Model);
			if (PrintSession.GetAppSettings() != null)
			{
				SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
			}
		}

		/// <summary>
		/// Like the name-only constructor, but it reads settings without a null check and adds the
		/// given meshes to the base mesh list.
		/// </summary>
		public StlModel(string name, List<ConnectedMesh> meshes) : base(name)
		{
			SetChildren2(new List<SceneObject>());
			SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
			SetMode(ObjectKind.Model);
			GetChildren().AddRange(meshes);
		}

		/// <summary>
		/// Same as the list constructor, for a single mesh.
		/// </summary>
		public StlModel(string name, ConnectedMesh mesh) : base(name)
		{
			SetChildren2(new List<SceneObject>());
			SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
			SetMode(ObjectKind.Model);
			GetChildren().Add(mesh);
		}

		/// <summary>
		/// Leaves the attached list null and the names flag false; ReadProperties or the caller
		/// must assign the list before any method that iterates GetChildren2 runs.
		/// </summary>
		public StlModel()
		{
			SetMode(ObjectKind.Model);
			SetBaseHeight(0f);
		}

		public float GetBaseHeight()
		{
			return baseHeight;
		}

		public void SetBaseHeight(float value)
		{
			baseHeight = value;
		}

		public ObjectKind GetMode()
		{
			return mode;
		}

		public void SetMode(ObjectKind value)
		{
			mode = value;
		}

		public List<SceneObject> GetChildren2()
		{
			return childObjects;
		}

		public void SetChildren2(List<SceneObject> value)
		{
			childObjects = value;
		}

		public BoundingBox3 GetBoundingBox()
		{
			return boundingBox;
		}

		public void SetBoundingBox(BoundingBox3 value)
		{
			boundingBox = value;
		}

		public BoundingBox3 GetClipBox()
		{
			return clipBox;
		}

		public void SetClipBox(BoundingBox3 value)
		{
			clipBox = value;
		}

		public bool GetShowObjectNames()
		{
			return showObjectNames;
		}

		public void SetShowObjectNames(bool value)
		{
			showObjectNames = value;
		}

		/// <summary>
		/// Count of values written after the base's, passed to ApplyDepth; it matches the seven
		/// writes in WriteProperties, so a new property means changing this count and both read and
		/// write methods together.
		/// </summary>
		public override short PropertyCount
		{
			get
			{
				return 7;
			}
		}

		/// <summary>
		/// Writes the base properties unless TypeRegistry is validating. It then writes this
		/// class's values in a fixed order: height, mode, attached list, both boxes, names flag and
		/// support model.
		/// </summary>
		public override void WriteProperties(DataWriter writer)
		{
			if (!TypeRegistry.IsValidating)
			{
				base.WriteProperties(writer);
			}
			TypeRegistry.ApplyDepth(writer, PropertyCount);
			writer.Write(GetBaseHeight());
			// Mode is stored as its integer value and cast back by ReadProperties.
			writer.Write((int)GetMode());
			writer.Write<SceneObject>(GetChildren2());
			writer.Write(GetBoundingBox());
			writer.Write(GetClipBox());
			writer.Write(GetShowObjectNames());
			writer.Write<ModelDataSet>(supportModel);
		}

		/// <summary>
		/// Reads the values in exactly the order WriteProperties writes them. The validation check
		/// on the base call must match the writer's, or every later value would be read from the
		/// wrong position.
		/// </summary>
		public override void ReadProperties(ISettingsReader reader)
		{
			if (!TypeRegistry.IsValidating)
			{
				base.ReadProperties(reader);
			}
			TypeRegistry.LoadDepth(reader);
			SetBaseHeight(reader.GetFloat());
			SetMode((ObjectKind)reader.GetInt());
			SetChildren2(reader.GetObjectList<SceneObject>());
			SetBoundingBox(reader.GetVector());
			SetClipBox(reader.GetVector());
			SetShowObjectNames(reader.GetBool());
			supportModel = reader.GetObject<ModelDataSet>();
		}

		public bool GetIsBusy()
		{
			return isBusy;
		}

		public void SetIsBusy(bool value)
		{
			isBusy = value;
		}

		public bool GetIsLocked()
		{
			return isLocked;
		}

		public void SetIsLocked(bool value)
		{
			isLocked = value;
		}

		/// <summary>
		/// CombineBounds returns a pair: the first item becomes the bounding box and the second the
		/// clip box. Flagging the first mesh makes the next CheckGroundCollision, through
		/// ScheduleSupportTask, recompute the ground outlines.
		/// </summary>
		public virtual void UpdateBounds()
		{
			Tuple<BoundingBox3, BoundingBox3> bounds = AppBootstrap.GetLicenseService().CombineBounds(this);
			SetBoundingBox(bounds.Item1);
			SetClipBox(bounds.Item2);

			if (GetChildren().Count > 0)
			{
				GetChildren().First().translationDirty = true;
			}
		}

		/// <summary>
		/// Transforms only the two cached boxes in place; the meshes themselves are left unchanged.
		/// </summary>
		public virtual void ApplyTransform(Matrix42 matrix)
		{
			GetBoundingBox().Transform(matrix);
			GetClipBox().Transform(matrix);
		}

		/// <summary>
		/// Creates the cache the first time, then refreshes it from this model on every call.
		/// </summary>
		public virtual void InitializeSupportRenderer()
		{
			if (supportRenderer == null)
			{
				supportRenderer = new SliceLayerCache(this);
			}
			supportRenderer.Refresh(this);
		}

		public StlModel Clone3()
		{
			return (StlModel)CreateClone();
		}

		/// <summary>
		/// Starts from the base clone and then clears every field that must not be shared: the
		/// tree, the layout task, its cancellation and generation, the pending move and the support
		/// model. The clone therefore builds its own tree on first use. Both boxes are copied so
		/// moving the clone leaves the original's boxes alone.
		/// </summary>
		protected override Part CreateClone()
		{
			StlModel clone = (StlModel)base.CreateClone();
			clone.SetMode(GetMode());
			clone.SetShowObjectNames(GetShowObjectNames());
			clone.SetChildren2(new List<SceneObject>());
			clone.supportModel = null;
			clone.octree = null;
			clone.layoutGeneration = 0;
			clone.layoutTask = null;
			clone.layoutCancellation = null;
			clone.pendingMove = null;
			clone.SetBaseHeight(GetBaseHeight());
			clone.SetBoundingBox(GetBoundingBox().Clone());
			clone.SetClipBox(GetClipBox().Clone());
			// Each attached object is duplicated and re-parented to the clone, so the two models
			// never share attached objects.
			foreach (SceneObject child in GetChildren2())
			{
				SceneObject copy = child.Duplicate();
				copy.SetParent(clone);
				clone.GetChildren2().Add(copy);
			}
			if (supportModel != null)
			{
				clone.supportModel = supportModel.Clone(clone);
			}
			if (supportRenderer != null)
			{
				clone.supportRenderer = supportRenderer.CloneForModel(clone);
			}
			return clone;
		}

		/// <summary>
		/// Adds the memory of the own meshes to that of the attached objects.
		/// </summary>
		public override long GetMemoryUsage()
		{
			long total = 0L;
			foreach (FoldableMesh mesh in GetChildren())
			{
				total += mesh.GetMemoryUsage();
			}
			foreach (SceneObject child in GetChildren2())
			{
				total += child.GetMemoryUsage();
			}
			return total;
		}

		/// <summary>
		/// Sets gumball flags on own meshes (first two true, last two false) and lets each attached
		/// object apply its own default.
		/// </summary>
		public override void ApplyDefaultBorder()
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.gumballFlags = new GumballFlags(true, true, false, false);
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.ApplyDefaultBorder();
			}
		}

		/// <summary>
		/// Searches only attached objects: a StructureModel answers for itself, and any other
		/// object is checked mesh by mesh with HasFlag. The model's own meshes are not searched.
		/// </summary>
		public bool ContainsId(uint id)
		{
			foreach (SceneObject child in GetChildren2())
			{
				StructureModel structure = child as StructureModel;
				if (structure != null)
				{
					if (structure.ContainsId(id))
					{
						return true;
					}
				}
				else
				{
					foreach (FoldableMesh mesh in child.GetChildren())
					{
						if (mesh.HasFlag(id))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first mesh of any attached object whose HasFlag matches, with no
		/// StructureModel case; returns null when nothing matches.
		/// </summary>
		public FoldableMesh FindPartById(uint id)
		{
			foreach (SceneObject child in GetChildren2())
			{
				foreach (FoldableMesh mesh in child.GetChildren())
				{
					if (mesh.HasFlag(id))
					{
						return mesh;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Matches meshes by GetId3 equality and returns the attached object that owns the match;
		/// returns null for a null target or when nothing matches.
		/// </summary>
		public SceneObject FindParentOf(FoldableMesh target)
		{
			if (target == null)
			{
				return null;
			}
			foreach (SceneObject child in GetChildren2())
			{
				foreach (FoldableMesh mesh in child.GetChildren())
				{
					if (mesh.GetId3().Equals(target.GetId3()))
					{
						return child;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first StructureModel whose GetSettings equals key; other object types are
		/// skipped.
		/// </summary>
		public StructureModel FindAttachedByKey(AttachmentKind key)
		{
			foreach (SceneObject child in GetChildren2())
			{
				StructureModel structure = child as StructureModel;
				if (structure == null)
				{
					continue;
				}
				if (structure.GetSettings() == key)
				{
					return structure;
				}
			}
			return null;
		}

		/// <summary>
		/// Reuses the Default structure if one exists. Otherwise, with a composite the new
		/// structure is added only through an ElementBinding recorded in it; without one it goes
		/// straight into the attached list.
		/// </summary>
		public StructureModel GetOrCreateAttached(CompositeNode composite)
		{
			StructureModel structure = FindAttachedByKey(AttachmentKind.Default);
			if (structure != null)
			{
				return structure;
			}
			structure = new StructureModel(this, new FAttachedObjectSettings(), AttachmentKind.Default, ResourceStrings.LocalizedString3002());
			if (composite != null)
			{
				composite.Add(new ElementBinding(this, structure));
			}
			else
			{
				GetChildren2().Add(structure);
			}
			return structure;
		}

		/// <summary>
		/// Reduces FindNearestCandidate to its hit point, or null when there is no hit.
		/// </summary>
		public Vector32? FindNearestPoint(ValueRange ray)
		{
			RayTriangle? hit = FindNearestCandidate(ray);
			if (hit != null)
			{
				return new Vector32?(hit.Value.GetHitPoint());
			}
			return null;
		}

		/// <summary>
		/// Queries the tree, built on demand by GetLayoutResult, against the first mesh. It keeps
		/// the hit whose evaluated point is closest to the ray origin. Example: hits at distances 5
		/// and 2 give the second. Returns null when the query gives null or an empty list.
		/// </summary>
		public RayTriangle? FindNearestCandidate(ValueRange ray)
		{
			float nearest = float.MaxValue;
			RayTriangle best = default;
			List<RayTriangle> hits = GetLayoutResult().CastRayFiltered(ray, GetChildren().First());
			if (hits == null)
			{
				return null;
			}
			if (hits.Count == 0)
			{
				return null;
			}
			foreach (RayTriangle hit in hits)
			{
				float distance = (ray.Evaluate(hit.GetHitDistance()) - ray.origin).Length();
				if (distance < nearest)
				{
					nearest = distance;
					best = hit;
				}
			}
			return new RayTriangle?(best);
		}

		/// <summary>
		/// Returns false as soon as an own mesh is not transformed. With includeChildren it also
		/// returns false when an attached object reports not ready.
		/// </summary>
		public bool AllPartsComplete(bool includeChildren)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				if (!mesh.IsTransformed())
				{
					return false;
				}
			}
			if (includeChildren)
			{
				foreach (SceneObject child in GetChildren2())
				{
					if (!child.AllChildrenReady())
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns an empty string when everything is complete. Otherwise it rebuilds the attached
		/// list and returns a formatted summary with removed objects, removed meshes, the name and
		/// the elapsed milliseconds. This also happens when only own meshes are incomplete, and own
		/// meshes are never changed here.
		/// </summary>
		public string RunCleanupWithReport()
		{
			if (!AllPartsComplete(true))
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				int removedMeshes = 0;
				int removedObjects = 0;
				List<SceneObject> kept = new List<SceneObject>();
				List<FoldableMesh> validMeshes;
				foreach (SceneObject child in GetChildren2())
				{
					if (child.AllChildrenReady())
					{
						kept.Add(child);
					}
					else
					{
						validMeshes = new List<FoldableMesh>();
						foreach (FoldableMesh mesh in child.GetChildren())
						{
							if (mesh.IsTransformed())
							{
								validMeshes.Add(mesh);
							}
						}
						// An object survives only if strictly more than half of its meshes are
						// transformed, using integer division. Example: 5 meshes with 3 valid
						// gives 3 > 2, so it is kept and 2 meshes are counted as removed; with 2
						// valid it is dropped.
						if (validMeshes.Count > child.GetChildren().Count / 2)
						{
							removedMeshes += child.GetChildren().Count - validMeshes.Count;
							child.SetChildren(validMeshes);
							kept.Add(child);
						}
						else
						{
							removedObjects++;
						}
					}
				}
				// Ready objects and survivors keep their original relative order.
				SetChildren2(kept);
				stopwatch.Stop();
				return string.Format(StringPool.GetString(313621090), new object[]
				{
					removedObjects,
					removedMeshes,
					Name,
					stopwatch.ElapsedMilliseconds
				});
			}
			return string.Empty;
		}

		/// <summary>
		/// Blocks until any background build finishes, then builds on this thread if no tree has
		/// been stored yet.
		/// </summary>
		public OctreeNode GetLayoutResult()
		{
			layoutTask?.Wait();
			if (octree == null)
			{
				StartLayout(false);
			}
			return octree;
		}

		/// <summary>
		/// Under the lock it bumps the generation and replaces the cancellation source. The async
		/// path stores its tree only if the generation is unchanged and its token was not
		/// cancelled, and it ignores cancellation exceptions. The synchronous path checks only the
		/// generation.
		/// </summary>
		public void StartLayout(bool runAsync)
		{
			int generation;
			CancellationToken cancellationToken;
			lock (layoutLock)
			{
				generation = ++layoutGeneration;
				DebugDraw.LogDebugOutput(StringPool.GetString(313621218) + runAsync.ToString() + StringPool.GetString(313621179) + layoutGeneration.ToString());
				// The old source is cancelled before it is disposed, so a build still holding its
				// token sees the request and stops at its next check.
				layoutCancellation?.Cancel();
				layoutCancellation?.Dispose();
				layoutCancellation = new CancellationTokenSource();
				cancellationToken = layoutCancellation.Token;
			}
			if (runAsync)
			{
				layoutTask = Task.Run(delegate()
				{
					try
					{
						OctreeNode tree = BuildOctree(cancellationToken);
						lock (layoutLock)
						{
							if (generation == layoutGeneration && !cancellationToken.IsCancellationRequested)
							{
								octree = tree;
								DebugDraw.LogDebugOutput(StringPool.GetString(313620871) + generation.ToString());
							}
						}
					}
					catch (OperationCanceledException)
					{
					}
				});
				return;
			}
			// Synchronous builds use a default token and so cannot be cancelled.
			OctreeNode result = BuildOctree(default(CancellationToken));
			lock (layoutLock)
			{
				if (generation == layoutGeneration)
				{
					octree = result;
				}
			}
		}

		/// <summary>
		/// Pads the first mesh's bounds to form the root cell: the minimum corner is lowered by a
		/// 0.11 vector and the maximum raised by a 0.15 vector. All triangle indices 0..n-1 go into
		/// the root, and Subdivide then splits it using per-face bounds, starting at depth 0.
		/// Returns null only when cancellation is seen.
		/// </summary>
		private OctreeNode BuildOctree(CancellationToken cancellationToken)
		{
			FoldableMesh mesh = GetChildren().First();
			AxisAlignedBox range = new AxisAlignedBox(mesh.GetBounds().GetMin() - new Vector32(0.11f), mesh.GetBounds().GetMax() + new Vector32(0.15f));
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			VertexBounds[] faceBounds = mesh.ComputeFaceBounds();
			List<int> faces = new List<int>(mesh.GetTriangles().Length);
			for (int i = 0; i < mesh.GetTriangles().Length; i++)
			{
				faces.Add(i);
			}
			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}
			OctreeNode tree = new OctreeNode(range, faces);
			tree.Subdivide(faceBounds, 0, cancellationToken);
			return tree;
		}

		/// <summary>
		/// Async void, so callers cannot await it. Does nothing without meshes. Otherwise, on a
		/// pool thread it welds the given vertices into the first mesh (cast to ConnectedMesh),
		/// builds crease edges, clears the busy and updating flags, and rebuilds the tree
		/// synchronously. Once that finishes, it updates model counts and publishes a
		/// SelectionArgs.
		/// </summary>
		public async void RunLayoutAsync(Vector32[] vertices)
		{
			if (GetChildren().Count == 0)
			{
				return;
			}
			await Task.Run(delegate()
			{
				SetIsBusy(true);
				ConnectedMesh mesh = (ConnectedMesh)GetChildren().First();
				mesh.SetUpdating(true);
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				stopwatch.Restart();
				mesh.WeldVertices(vertices, 30, 30, false, ImporterBase.CreateVertexComparer());
				stopwatch.Stop();
				stopwatch.Restart();
				mesh.BuildCreaseEdges(60, 35, false);
				stopwatch.Stop();
				SetIsBusy(false);
				mesh.SetUpdating(false);
				StartLayout(false);
			});
			PrintSession.UpdateModelCounts();
			MessageBus.GetInstance().Publish(new SelectionArgs(this));
		}

		/// <summary>
		/// Same weld, crease and rebuild sequence as RunLayoutAsync, but on the caller's thread and
		/// without publishing anything.
		/// </summary>
		public void ApplyLayout(Vector32[] vertices)
		{
			SetIsBusy(true);
			ConnectedMesh mesh = (ConnectedMesh)GetChildren().First();
			mesh.SetUpdating(true);
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			stopwatch.Restart();
			mesh.WeldVertices(vertices, 30, 30, false, ImporterBase.CreateVertexComparer());
			stopwatch.Stop();
			stopwatch.Restart();
			mesh.BuildCreaseEdges(60, 35, false);
			stopwatch.Stop();
			SetIsBusy(false);
			mesh.SetUpdating(false);
			if (GetChildren().Count > 0)
			{
				StartLayout(false);
			}
		}

		/// <summary>
		/// Draws the model for one frame. It returns early when hidden, and draws only the bounding
		/// box while dragging (when no attached object is stale) or while the viewport animates, if
		/// the matching settings are on.
		/// </summary>
		public override void RelayoutChildren()
		{
			if (!IsVisible)
			{
				return;
			}
			// The drag shortcut applies only if no attached object is stale; a stale one forces a
			// full draw.
			if (PrintSession.GetAppSettings().BoundingBoxDuringDrag && PrintSession.History.IsInteracting && GetChildren2().Count((SceneObject child) => child.GetIsStale()) == 0)
			{
				ApplyHighlight();
				return;
			}
			// Ground outlines are drawn before the mesh, and even when the animation shortcut
			// below returns early.
			CheckGroundCollision();
			if (PrintSession.GetAppSettings().BoundingBoxDuringRotatePanZoom && AppBootstrap.GetMainForm() != null && AppBootstrap.GetMainForm().Viewport.IsAnimating())
			{
				ApplyHighlight();
				return;
			}
			// In support-edit mode attached objects are drawn first and the meshes after them at
			// half scale; otherwise meshes use scale 1 and attached objects follow after the loop.
			if (PrintSession.SliceMode == RenderPass.SupportEdit)
			{
				DrawChildren();
			}
			foreach (FoldableMesh mesh in GetChildren())
			{
				if (PrintSession.SliceMode == RenderPass.SupportEdit)
				{
					mesh.SetScale(0.5f);
				}
				else
				{
					mesh.SetScale(1f);
				}
				// The previous color is saved so the collision color lasts only for this mesh's
				// draw.
				SKColor previousColor = SKColor.Empty;
				if (isCollisionActive && PrintSession.GetAppSettings().CollisionDetection)
				{
					previousColor = mesh.GetColor();
					mesh.SetColorClamped(PrintSession.GetAppSettings().CollisionColor);
				}
				// The critical-area option is set to 1 around each mesh draw when enabled and
				// always reset to 0 afterwards, so it never carries over to other drawing.
				if (PrintSession.GetAppSettings().DrawCriticalArea)
				{
					ToolbarCommands.CriticalArea.SetOption(1);
				}
				// The mesh is skipped only in support-edit layer preview with no custom tool
				// active.
				if (PrintSession.SliceMode != RenderPass.SupportEdit || !PrintSession.IsLayerPreview || PrintSession.IsCustomToolActive())
				{
					BaseGlTexture texture = supportRenderer?.GetTextureHandle();
					// An image editor snapshot, when present, replaces the support renderer's
					// texture.
					if (ImageEditorPage.CurrentSnapshot != null)
					{
						texture = ImageEditorPage.CurrentSnapshot;
					}
					mesh.Draw(GetBoundingBox(), supportRenderer?.GetTextureParams(), texture);
				}
				ToolbarCommands.CriticalArea.SetOption(0);
				if (isCollisionActive && PrintSession.GetAppSettings().CollisionDetection)
				{
					mesh.SetColorClamped(previousColor);
				}
			}
			if (PrintSession.SliceMode != RenderPass.SupportEdit)
			{
				if (PrintSession.GetAppSettings().DrawCriticalArea)
				{
					ToolbarCommands.CriticalArea.SetOption(1);
				}
				DrawChildren();
				ToolbarCommands.CriticalArea.SetOption(0);
			}
			// The support cache renders only when not in layer preview, picking or an interaction.
			if (!PrintSession.IsLayerPreview && !PrintSession.PickingMode && !PrintSession.History.IsInteracting)
			{
				supportRenderer?.Render(this);
			}
		}

		/// <summary>
		/// Returns early while a non-interactive custom tool is active or the preview is dirty;
		/// otherwise each attached object draws itself.
		/// </summary>
		public void DrawChildren()
		{
			if (PrintSession.IsCustomToolActive() && !PrintSession.ActiveTool.GetIsInteractive())
			{
				return;
			}
			if (PrintSession.GetIsPreviewDirty())
			{
				return;
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.RelayoutChildren();
			}
		}

		/// <summary>
		/// Always draws the box in dark gray. For a stale model during a move, it also transforms
		/// the box by the current orientation, draws it in black and applies the inverse, because
		/// Transform changes the box in place.
		/// </summary>
		public void ApplyHighlight()
		{
			GetBoundingBox().Draw(SKColors.DarkGray);
			if (!PrintSession.History.IsInteracting)
			{
				return;
			}
			if (!GetIsStale())
			{
				return;
			}
			if (PrintSession.History.IsMoving())
			{
				GetBoundingBox().Transform(PrintSession.History.Orientation);
				GetBoundingBox().Draw(SKColors.Black);
				GetBoundingBox().Transform(PrintSession.History.Orientation.Invert());
			}
		}

		/// <summary>
		/// Own meshes are reset except in support-edit mode; attached objects are reset unless a
		/// non-interactive custom tool is active.
		/// </summary>
		public override void Reset()
		{
			if (!IsVisible)
			{
				return;
			}
			if (PrintSession.SliceMode != RenderPass.SupportEdit)
			{
				GetChildren().ForEach(delegate (FoldableMesh mesh)
				{
					mesh.Reset();
				});
			}
			if (PrintSession.IsCustomToolActive() && !PrintSession.ActiveTool.GetIsInteractive())
			{
				return;
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.Reset();
			}
		}

		/// <summary>
		/// Gives the model a new Id and repoints linked copies that referenced the old one. It then
		/// clears the stale flag and gives every own mesh, every attached object and each of their
		/// meshes a fresh id with its fold state reset.
		/// </summary>
		public void ResetIdentifiers(List<FLinkedCopy> linkedCopies)
		{
			Guid originalId = Id;
			Id = Guid.NewGuid();
			if (linkedCopies != null)
			{
				foreach (FLinkedCopy item in linkedCopies.Where(delegate (FLinkedCopy copy)
				{
					return copy.GetOriginalId().Equals(originalId);
				}))
				{
					item.SetOriginalId(Id);
				}
			}
			SetIsStale(false);
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.ResetFoldState();
				mesh.SetId(Guid.NewGuid());
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.Id = Guid.NewGuid();
				child.SetIsStale(false);
				foreach (FoldableMesh mesh in child.GetChildren())
				{
					mesh.ResetFoldState();
					mesh.SetId(Guid.NewGuid());
				}
			}
		}

		/// <summary>
		/// With keepPassive false every attached object is affected; otherwise passive ones stay.
		/// With collect, each affected object becomes a PartChange in a returned composite and the
		/// list is left as is.
		/// </summary>
		public CompositeNode SplitChildren(bool collect, bool keepPassive)
		{
			if (collect)
			{
				CompositeNode composite = new CompositeNode();
				foreach (SceneObject child in GetChildren2())
				{
					if (!IsPassiveChild(child) || !keepPassive)
					{
						composite.Add(new PartChange(this, child));
					}
				}
				return composite;
			}
			// Iterates a copy because removing from a List during its own foreach throws.
			foreach (SceneObject child in GetChildren2().ToList<SceneObject>())
			{
				if (!IsPassiveChild(child) || !keepPassive)
				{
					GetChildren2().Remove(child);
				}
			}
			return null;
		}

		/// <summary>
		/// Drainage holes, exempt groups, flattened infill, infill items and objects whose name
		/// begins with a localized prefix plus a pooled suffix count as passive.
		/// </summary>
		public bool IsPassiveChild(SceneObject child)
		{
			if (child is DrainageHoleObject)
			{
				return true;
			}
			if (child is ExemptGroup)
			{
				return true;
			}
			if (child.Name.StartsWith(ResourceStrings.GetString012() + StringPool.GetString(313760837)))
			{
				return true;
			}
			if (child is FlattenedInfill)
			{
				return true;
			}
			if (child is InfillItem)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Releases attached objects first, then the support cache and support model, then the
		/// base.
		/// </summary>
		public override void RemoveUnused()
		{
			foreach (SceneObject child in GetChildren2())
			{
				child.RemoveUnused();
			}
			supportRenderer?.Dispose();
			supportModel?.Dispose();
			base.RemoveUnused();
		}

		/// <summary>
		/// Queues every mesh, attached and own, to GlHelper, disposes the support objects and
		/// empties only the own mesh list; the attached list stays.
		/// </summary>
		public override void ClearChildren()
		{
			foreach (SceneObject child in GetChildren2())
			{
				foreach (FoldableMesh mesh in child.GetChildren())
				{
					GlHelper.Enqueue(mesh);
				}
			}
			foreach (FoldableMesh mesh in GetChildren())
			{
				GlHelper.Enqueue(mesh);
			}
			supportRenderer?.Dispose();
			supportModel?.Dispose();
			GetChildren().Clear();
		}

		/// <summary>
		/// True once the model's meshes are released (ClearChildren empties the list; a model
		/// built without meshes has none): nothing is left to show or check.
		/// </summary>
		public bool IsDisposed()
		{
			return GetChildren() == null || GetChildren().Count == 0;
		}

		/// <summary>
		/// Calls Refold on every own mesh and every mesh of each attached object.
		/// </summary>
		public void ClearCaches()
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.Refold();
			}
			foreach (SceneObject child in GetChildren2())
			{
				foreach (FoldableMesh mesh in child.GetChildren())
				{
					mesh.Refold();
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any attached object is not a DrainageHoleObject; returns false
		/// when the list is empty or holds only drainage holes. RecenterView uses this to keep Z
		/// unchanged.
		/// </summary>
		public bool AllChildrenAreGroups()
		{
			foreach (SceneObject child in GetChildren2())
			{
				if (!(child is DrainageHoleObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves each own mesh by the offset (x, y, z) through TranslateBy, passes the same values
		/// to attached objects and moves the pending move along. MoveBy, ApplyHeightOffset,
		/// ClampToBounds, FitToViewport and RecenterView pass offsets here.
		/// </summary>
		public override void ScaleChildren(float x, float y, float z)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.TranslateBy(x, y, z);
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.ScaleChildren(x, y, z);
			}
			pendingMove?.TranslateXYZ(x, y, z);
		}

		/// <summary>
		/// Moves the model by (x, y, z) times step.
		/// </summary>
		public void MoveBy(float x, float y, float z, float step)
		{
			// Example: (1, 0, -2) with step 0.5 moves by (0.5, 0, -1).
			ScaleChildren(x * step, y * step, z * step);
		}

		/// <summary>
		/// Same translation of own meshes and the pending move as ScaleChildren, but it forwards
		/// ResizeChildren to attached objects.
		/// </summary>
		public override void ResizeChildren(float x, float y, float z)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.TranslateBy(x, y, z);
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.ResizeChildren(x, y, z);
			}
			pendingMove?.TranslateXYZ(x, y, z);
		}

		/// <summary>
		/// Example: base height 2, offset 1 and bounding-box bottom 5 move by 2 + 1 - 5 = -2,
		/// putting the bottom at 3. This relies on the box being current from UpdateBounds.
		/// </summary>
		public void ApplyHeightOffset(float offset)
		{
			ScaleChildren(0f, 0f, GetBaseHeight() + offset - GetBoundingBox().GetMin().Z);
		}

		/// <summary>
		/// Shifts in X and Y only, so the clip box lies inside the dead-zone rectangle. Example:
		/// zone X -50..50 and box X 40..60 give offsetX -10. The max test runs after the min test,
		/// so for a box wider than the zone the max correction wins.
		/// </summary>
		public void ClampToBounds()
		{
			float offsetX = 0f;
			float offsetY = 0f;
			QuadNode deadZone = BuildPlatformTools.GetDeadZoneRect(null, null);
			if (GetClipBox().GetMin().VectorX < deadZone.Min.VectorX)
			{
				offsetX = deadZone.Min.VectorX - GetClipBox().GetMin().VectorX;
			}
			if (GetClipBox().GetMax().VectorX > deadZone.Max.VectorX)
			{
				offsetX = deadZone.Max.VectorX - GetClipBox().GetMax().VectorX;
			}
			if (GetClipBox().GetMin().VectorY < deadZone.Min.VectorY)
			{
				offsetY = deadZone.Min.VectorY - GetClipBox().GetMin().VectorY;
			}
			if (GetClipBox().GetMax().VectorY > deadZone.Max.VectorY)
			{
				offsetY = deadZone.Max.VectorY - GetClipBox().GetMax().VectorY;
			}
			if (offsetX != 0f || offsetY != 0f)
			{
				ScaleChildren(offsetX, offsetY, 0f);
			}
		}

		/// <summary>
		/// Undoes each own mesh's displayed transform by applying its inverse, then drops the
		/// pending move; attached objects are not touched.
		/// </summary>
		public void ClearPendingMove()
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				Matrix42 displayed = mesh.GetDisplayedTransform(false);
				mesh.ApplyTransformState(displayed.Invert());
			}
			pendingMove = null;
		}

		/// <summary>
		/// Rotates own meshes about center with Euler angles, forwards the rotation to attached
		/// objects and discards the pending move.
		/// </summary>
		public virtual void Rotate(float x, float y, float z, Vector32 center)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.ApplyRotation(x, y, z, center, false);
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.Rotate(x, y, z, center);
			}
			pendingMove = null;
		}

		/// <summary>
		/// Applies the matrix straight to own meshes and to the meshes of attached objects, without
		/// calling the attached objects' own methods.
		/// </summary>
		public void SetTransformForAll(Matrix42 matrix)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.ApplyTransformState(matrix);
			}
			foreach (SceneObject child in GetChildren2())
			{
				foreach (FoldableMesh mesh in child.GetChildren())
				{
					mesh.ApplyTransformState(matrix);
				}
			}
			pendingMove = null;
		}

		/// <summary>
		/// Applies the three-vector rotation to own meshes, forwards it to attached objects and
		/// discards the pending move.
		/// </summary>
		public virtual void Rotate(Vector32 first, Vector32 second, Vector32 third)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.ApplyRotation(first, second, third, false);
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.Rotate(first, second, third);
			}
			pendingMove = null;
		}

		/// <summary>
		/// Scales own meshes about center, forwards the scale to attached objects and returns
		/// center unchanged.
		/// </summary>
		public override Vector32 TransformChildren(float x, float y, float z, Vector32 center)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				mesh.ScaleBy(x, y, z, center);
			}
			foreach (SceneObject child in GetChildren2())
			{
				child.TransformChildren(x, y, z, center);
			}
			pendingMove = null;
			return center;
		}

		/// <summary>
		/// Forwards only to attached objects; own meshes are not notified here.
		/// </summary>
		public override void OnContextChanged(Matrix42 matrix, bool flag)
		{
			foreach (SceneObject child in GetChildren2())
			{
				child.OnContextChanged(matrix, flag);
			}
		}

		/// <summary>
		/// Halves the build area along its longer side once per doubling of i until i reaches
		/// copies. Example: 200x100 with 3 copies halves X (100x100), then Y (100x50). The margin
		/// is then removed twice from each axis, and the smallest axis ratio becomes one uniform
		/// scale about the box center. Example: available 90, 40, 140 and size 30, 10, 70 give
		/// ratios 3, 4, 2, so the scale is 2.
		/// </summary>
		public virtual void FitToViewport(float margin, bool placeOnGround, int copies, bool useClipBox)
		{
			Vector32 available = BuildPlatformTools.GetBuildBox(null, null).Size();
			for (int i = 1; i < copies; i *= 2)
			{
				if (available.VectorX > available.VectorY)
				{
					available.VectorX /= 2f;
				}
				else
				{
					available.VectorY /= 2f;
				}
			}
			available.VectorX -= 2f * margin;
			available.VectorY -= 2f * margin;
			available.Z -= 2f * margin;
			Vector32 size = GetBoundingBox().Size();
			Vector32 center = GetBoundingBox().Center();
			float minZ = GetBoundingBox().GetMin().Z;
			if (useClipBox)
			{
				size = GetClipBox().Size();
				center = GetClipBox().Center();
				minZ = GetClipBox().GetMin().Z;
			}
			float scaleX = available.VectorX / size.VectorX;
			float scaleY = available.VectorY / size.VectorY;
			float scaleZ = available.Z / size.Z;
			float scale = Math.Min(scaleX, Math.Min(scaleY, scaleZ));
			TransformChildren(scale, scale, scale, center);
			if (placeOnGround)
			{
				// The bottom Z is pushed through the same scale matrix, so the move below puts the
				// center at the XY origin and the scaled bottom at Z 0.
				float scaledMinZ = Vector32.Transform(new Vector32(0f, 0f, minZ), Matrix42.CreateScale(scale, scale, scale, center)).Z;
				ScaleChildren(-center.VectorX, -center.VectorY, -scaledMinZ);
			}
		}

		/// <summary>
		/// Moves by minus the clip-box center in XY, or by (-targetX, -targetY) when useTarget is
		/// set. In Z it brings the bounding-box bottom to the base height unless
		/// AllChildrenAreGroups is true. Example: center (10, -4), bottom 3 and height 0 give (-10,
		/// 4, -3).
		/// </summary>
		public void RecenterView(bool useTarget, float targetX, float targetY)
		{
			float offsetX = -GetClipBox().Center().VectorX;
			float offsetY = -GetClipBox().Center().VectorY;
			float offsetZ = GetBaseHeight() + -1f * GetBoundingBox().GetMin().Z;
			if (AllChildrenAreGroups())
			{
				offsetZ = 0f;
			}
			if (useTarget)
			{
				offsetX = -targetX;
				offsetY = -targetY;
			}
			ScaleChildren(offsetX, offsetY, offsetZ);
		}

		/// <summary>
		/// Sums ComputeVolume of own meshes and adds GetLiveSupportVolume.
		/// </summary>
		public override float GetTotalWidth()
		{
			float total = 0f;
			foreach (FoldableMesh mesh in GetChildren())
			{
				total += mesh.ComputeVolume();
			}
			total += GetLiveSupportVolume();
			return total;
		}

		/// <summary>
		/// For an inkjet machine with live calculation enabled, returns the first mesh's cached
		/// surface value. Otherwise it sums GetTotalWidth of attached objects.
		/// </summary>
		public float GetLiveSupportVolume()
		{
			float total = 0f;
			if (PrintSession.GetCurrentMachine().InkjetCalculateLiveSupportVolume && PrintSession.GetCurrentMachine().Type == MachineType.Inkjet)
			{
				total = GetChildren().First().GetSurfaceAreaCache();
			}
			else
			{
				foreach (SceneObject child in GetChildren2())
				{
					total += child.GetTotalWidth();
				}
			}
			return total;
		}

		/// <summary>
		/// Sums ComputeSurfaceArea of own meshes plus GetTotalHeight of attached objects.
		/// </summary>
		public override float GetTotalHeight()
		{
			float total = 0f;
			foreach (FoldableMesh mesh in GetChildren())
			{
				total += mesh.ComputeSurfaceArea();
			}
			foreach (SceneObject child in GetChildren2())
			{
				total += child.GetTotalHeight();
			}
			return total;
		}

		/// <summary>
		/// Edits the first mesh in place and returns a cache that RestoreSupports uses to undo the
		/// edit. hasSelection is taken before any faces are found automatically, so only
		/// caller-supplied faces count as a selection.
		/// </summary>
		public CachedItem ComputeSupports(float liftFactor, bool keepBase, float baseLevel, float threshold, float minArea, List<int> faces)
		{
			CachedItem cache = new CachedItem();
			cache.MovedPoints = new List<IndexedPoint>(1000);
			bool hasSelection = faces != null && faces.Count > 0;
			float bottom = GetBoundingBox().GetMin().Z;
			float lowest = float.MaxValue;
			FoldableMesh mesh = GetChildren().First();
			mesh.BuildAdjacency();
			List<int>[] vertexFaces = mesh.GetVertexTriangles();
			Vector32[] worldVertices = mesh.GetTransformedVertices();
			Vector32[] displayVertices = mesh.GetDisplayVertices();
			if (faces == null || faces.Count == 0)
			{
				faces = new List<int>();
				List<FoldableMesh.RegionInfo> regions = mesh.FindRegions(threshold, displayVertices, worldVertices);
				// Regions must exceed minArea clamped to [0, 100000]; their faces become the
				// working set.
				float areaLimit = MathUtil.Clamp(minArea, 0f, 100000f);
				foreach (FoldableMesh.RegionInfo region in regions.Where((FoldableMesh.RegionInfo r) => r.Area > areaLimit).ToList<FoldableMesh.RegionInfo>())
				{
					faces.AddRange(region.GetFaces());
				}
			}
			// An empty array means no face set was found, and then every vertex is processed.
			bool[] selected = new bool[0];
			if (faces != null && faces.Count > 0)
			{
				selected = new bool[mesh.GetVertices().Length];
				foreach (int face in faces)
				{
					for (int i = 0; i < 3; i++)
					{
						selected[mesh.GetTriangles()[face].VertexIndices[i]] = true;
					}
				}
			}
			for (int j = 0; j < mesh.GetVertices().Length; j++)
			{
				if (selected.Length == 0 || selected[j])
				{
					Vector32 vertex = worldVertices[j];
					// With keepBase, vertices at or below baseLevel are never lifted and only
					// lower the running minimum.
					if (keepBase && vertex.Z <= baseLevel)
					{
						if (vertex.Z < lowest)
						{
							lowest = vertex.Z;
						}
					}
					else
					{
						if (vertexFaces[j].Count > 0)
						{
							float minNormalZ = float.MaxValue;
							foreach (int faceIndex in vertexFaces[j])
							{
								// displayVertices is indexed by face number here, so each entry is
								// used as that face's normal.
								Vector32 normal = displayVertices[faceIndex];
								// Only downward normals count; a vertex with none keeps MaxValue
								// and is not lifted for any finite threshold.
								if (normal.Z < 0f && normal.Z < minNormalZ)
								{
									minNormalZ = normal.Z;
								}
							}
							// Example: minimum normal Z -0.8, threshold -0.5 and liftFactor 2 lift
							// the vertex by 1.6 in world Z. The stored position is saved first,
							// and the lifted point is converted back through TransformVertex.
							if (minNormalZ < threshold)
							{
								cache.MovedPoints.Add(new IndexedPoint(ref mesh.GetVertices()[j], j));
								Vector32 lifted = vertex + new Vector32(0f, 0f, Math.Abs(minNormalZ) * liftFactor);
								mesh.GetVertices()[j] = mesh.TransformVertex(ref lifted);
							}
						}
						Vector32 worldVertex = mesh.GetWorldVertexAt(j);
						if (worldVertex.Z < lowest)
						{
							lowest = worldVertex.Z;
						}
					}
				}
				else if (worldVertices[j].Z < lowest)
				{
					lowest = worldVertices[j].Z;
				}
			}
			// Without a caller selection, every vertex is shifted so the lowest point returns to
			// the original box bottom. The offset is recorded, assigned with the same value on
			// each pass.
			if (lowest != bottom && !hasSelection)
			{
				for (int i = 0; i < mesh.GetVertices().Length; i++)
				{
					cache.ZOffset = bottom - lowest;
					Vector32 shifted = mesh.TransformToWorld(mesh.GetVertices()[i]) + new Vector32(0f, 0f, cache.ZOffset);
					mesh.GetVertices()[i] = mesh.TransformVertex(ref shifted);
				}
			}
			mesh.RecomputeNormals();
			mesh.Invalidate();
			UpdateBounds();
			return cache;
		}

		/// <summary>
		/// First removes the recorded Z shift from every vertex, then writes back the saved
		/// coordinates of moved vertices. Those were taken before both the lift and the shift, so
		/// they end exact. The cache must come from ComputeSupports on this same mesh.
		/// </summary>
		public void RestoreSupports(CachedItem cache)
		{
			FoldableMesh mesh = GetChildren().First();
			if (cache.ZOffset != 0f)
			{
				for (int i = 0; i < mesh.GetVertices().Length; i++)
				{
					Vector32 shifted = mesh.TransformToWorld(mesh.GetVertices()[i]) + new Vector32(0f, 0f, -cache.ZOffset);
					mesh.GetVertices()[i] = mesh.TransformVertex(ref shifted);
				}
			}
			foreach (IndexedPoint point in cache.MovedPoints)
			{
				mesh.GetVertices()[point.Index].VectorX = point.X;
				mesh.GetVertices()[point.Index].VectorY = point.Y;
				mesh.GetVertices()[point.Index].Z = point.Z;
			}
			mesh.BuildAdjacency();
			mesh.RecomputeNormals();
			mesh.Invalidate();
			UpdateBounds();
		}

		/// <summary>
		/// Returns false without a support model; otherwise true when any support shape has the
		/// flag or any support child hit-tests the id.
		/// </summary>
		public bool HasSupportForId(uint id)
		{
			if (supportModel == null)
			{
				return false;
			}
			if (supportModel.GetShapes().Count((SupportPoint shape) => shape.HasFlag(id)) > 0)
			{
				return true;
			}
			if (supportModel.GetChildren().Count((Part2 part) => part.HitTest(id)) > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Finds the own mesh owning the id and converts the id to a local face index. An updating
		/// mesh, or a relative request, gets world coordinates. The updating test comes first, so
		/// neighbor data (neighbors in A to C, vertex indices in D to F) is added only for relative
		/// requests on a mesh that is not updating.
		/// </summary>
		public Triangle2 FindSupportTriangle(uint id, bool relative)
		{
			foreach (FoldableMesh mesh in GetChildren())
			{
				if (mesh.HasFlag(id))
				{
					int face = mesh.ToLocalIndex(id);
					if (mesh.IsUpdating())
					{
						return new Triangle2(
							mesh.GetWorldVertexAt(mesh.GetFaceVertex(face, 0)),
							mesh.GetWorldVertexAt(mesh.GetFaceVertex(face, 1)),
							mesh.GetWorldVertexAt(mesh.GetFaceVertex(face, 2)),
							SKColors.Gray,
							Id,
							face
						);
					}
					if (relative)
					{
						return new Triangle2(
							mesh.GetWorldVertexAt(mesh.GetFaceVertex(face, 0)),
							mesh.GetWorldVertexAt(mesh.GetFaceVertex(face, 1)),
							mesh.GetWorldVertexAt(mesh.GetFaceVertex(face, 2)),
							SKColors.Gray,
							Id,
							face
						)
						{
							NeighborA = mesh.GetTriangles()[face].Neighbors[0],
							NeighborB = mesh.GetTriangles()[face].Neighbors[1],
							NeighborC = mesh.GetTriangles()[face].Neighbors[2],
							NeighborD = mesh.GetTriangles()[face].VertexIndices[0],
							NeighborE = mesh.GetTriangles()[face].VertexIndices[1],
							NeighborF = mesh.GetTriangles()[face].VertexIndices[2]
						};
					}
					// Here GetFaceVertex results go straight into the triangle without world
					// conversion.
					return new Triangle2(
						mesh.GetFaceVertex(face, 0),
						mesh.GetFaceVertex(face, 1),
						mesh.GetFaceVertex(face, 2),
						SKColors.Gray,
						Id,
						face
					);
				}
			}
			// Returns null when no own mesh carries the id.
			return null;
		}

		/// <summary>
		/// Appends a blank line, a padded name header, totals with a fixed number format, a crease
		/// report of the first mesh or a fallback line, and then a support section.
		/// </summary>
		public void AppendReport(List<string> lines)
		{
			lines.Add(string.Empty);
			lines.Add(TextUtils.PadAlternating(Name, 60, '-'));
			lines.Add(StringPool.GetString(313621158) + Name);
			lines.Add(StringPool.GetString(313621147) + GetTotalWidth().ToString(StringPool.GetString(313762683)) + StringPool.GetString(313621130));
			lines.Add(StringPool.GetString(313621120) + GetLiveSupportVolume().ToString(StringPool.GetString(313762683)) + StringPool.GetString(313621130));
			lines.Add(StringPool.GetString(313621355) + GetTotalHeight().ToString(StringPool.GetString(313762683)) + StringPool.GetString(313598710));
			lines.Add(string.Empty);
			lines.Add(StringPool.GetString(313621339));
			if (GetChildren().Count > 0 && GetChildren()[0].HasAnyCreases())
			{
				lines.Add(GetChildren()[0].BuildReport(false));
			}
			else
			{
				lines.Add(StringPool.GetString(313621311));
			}
			lines.Add(StringPool.GetString(313621281));
			bool found = false;
			// Counts are read only in Model mode with a cache that is not slicing. A
			// large-cross-section count adds a line but leaves found false, so the fallback line
			// still follows when that is the only item.
			if (GetMode() == ObjectKind.Model && supportRenderer != null && !supportRenderer.IsSlicing)
			{
				int cupCount = supportRenderer.GetCupCount();
				if (cupCount > 0)
				{
					lines.Add(StringPool.GetString(313769017) + cupCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString043());
					found = true;
				}
				int islandCount = supportRenderer.GetIslandCount();
				if (islandCount > 0)
				{
					lines.Add(StringPool.GetString(313769017) + islandCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString256());
					found = true;
				}
				int largeCount = supportRenderer.GetLargeCrossSectionCount();
				if (largeCount > 0)
				{
					lines.Add(StringPool.GetString(313769017) + largeCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString293());
				}
				if (supportRenderer.IsIslandsVisible())
				{
					lines.Add(StringPool.GetString(313769017) + ResourceStrings.LocalizedString018());
					found = true;
				}
			}
			if (!found)
			{
				lines.Add(StringPool.GetString(313621248));
			}
		}

		/// <summary>
		/// Returns the first mesh of each BasePlateSupport or SupportConnector that has meshes.
		/// </summary>
		public IEnumerable<FoldableMesh> GetLeadPartsOfChildren()
		{
			List<FoldableMesh> list = new List<FoldableMesh>();
			foreach (SceneObject child in GetChildren2().Where(delegate (SceneObject item)
			{
				if (!(item is BasePlateSupport))
				{
					return item is SupportConnector;
				}
				return true;
			}))
			{
				if (child.GetChildren().Count > 0)
				{
					list.Add(child.GetChildren().First());
				}
			}
			return list;
		}

		public Guid GetObjectId() => Id;

		public Guid GetDefaultProfileId() => PrintProfileId;

		public IEnumerable<FoldableMesh> GetParts()
		{
			return GetChildren();
		}

		/// <summary>
		/// Collects meshes only from attached objects that are not hidden: display items for a
		/// StructureModel and meshes for any other object. excludeBases drops base plates and feet
		/// connectors. Own meshes are not included.
		/// </summary>
		public IEnumerable<FoldableMesh> GetAllParts(bool excludeBases = false)
		{
			List<FoldableMesh> list = new List<FoldableMesh>();
			foreach (SceneObject child in GetChildren2().Where((SceneObject item) => !item.IsHidden()))
			{
				if (!excludeBases || (!(child is BasePlateSupport) && !(child is SupportFeetConnector)))
				{
					StructureModel structure = child as StructureModel;
					if (structure != null)
					{
						list.AddRange(structure.GetDisplayItems());
					}
					else
					{
						list.AddRange(child.GetChildren());
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the attached objects whose IsHidden() is true, or an empty list when the
		/// attached list is null.
		/// </summary>
		public IEnumerable<SceneObject> GetUnlockedChildren()
		{
			List<SceneObject> list = new List<SceneObject>();
			if (GetChildren2() == null)
			{
				return list;
			}
			foreach (SceneObject item in GetChildren2().Where((SceneObject child) => child.IsHidden()))
			{
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Returns the profile id of the last attached object that is not hidden, or Guid.Empty
		/// when there is none.
		/// </summary>
		public Guid GetPrintProfileId()
		{
			Guid result = Guid.Empty;
			foreach (SceneObject child in GetChildren2())
			{
				if (!child.IsHidden())
				{
					result = child.PrintProfileId;
				}
			}
			return result;
		}

		/// <summary>
		/// Adds 24 scalars: minimum, maximum, size and center of the bounding box, then the same
		/// for the clip box. A unit box at the origin stands in when the bounding box is null, and
		/// the bounding-box values repeat when the clip box is null.
		/// </summary>
		public override List<ConfigEntry> GetVariables()
		{
			List<ConfigEntry> list = base.GetVariables();
			BoundingBox3 box = new BoundingBox3(Vector32.Zero, Vector32.One);
			if (GetBoundingBox() != null)
			{
				box = GetBoundingBox();
			}
			list.Add(new ScalarParameter2(StringPool.GetString(313621468), box.GetMin().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313621454), box.GetMin().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313621440), box.GetMin().Z));
			list.Add(new ScalarParameter2(StringPool.GetString(313621426), box.GetMax().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313621412), box.GetMax().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313621398), box.GetMax().Z));
			list.Add(new ScalarParameter2(StringPool.GetString(313621384), box.Size().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313619579), box.Size().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313619562), box.Size().Z));
			list.Add(new ScalarParameter2(StringPool.GetString(313619549), box.Center().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313619530), box.Center().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313619515), box.Center().Z));
			if (GetClipBox() != null)
			{
				box = GetClipBox();
			}
			list.Add(new ScalarParameter2(StringPool.GetString(313619496), box.GetMin().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313619477), box.GetMin().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313619710), box.GetMin().Z));
			list.Add(new ScalarParameter2(StringPool.GetString(313619691), box.GetMax().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313619668), box.GetMax().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313619649), box.GetMax().Z));
			list.Add(new ScalarParameter2(StringPool.GetString(313619626), box.Size().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313619604), box.Size().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313619838), box.Size().Z));
			list.Add(new ScalarParameter2(StringPool.GetString(313619816), box.Center().VectorX));
			list.Add(new ScalarParameter2(StringPool.GetString(313619792), box.Center().VectorY));
			list.Add(new ScalarParameter2(StringPool.GetString(313619768), box.Center().Z));
			return list;
		}

		/// <summary>
		/// Bails out unless the model is a Model, idle, unlocked and ground collision is enabled
		/// and supported. It may schedule a recompute, then draws the last outlines only when none
		/// is running and the selection is editable.
		/// </summary>
		public void CheckGroundCollision()
		{
			if (GetMode() != ObjectKind.Model)
			{
				return;
			}
			if (GetIsBusy() || GetIsLocked())
			{
				return;
			}
			if (!PrintSession.GetAppSettings().CollisionDetectionGroundPlane)
			{
				return;
			}
			if (!ToolbarCommands.CollisionGroundPlane.IsSupported())
			{
				return;
			}
			ScheduleSupportTask();
			if (isComputingSupports)
			{
				return;
			}
			if (supportPaths == null)
			{
				return;
			}
			if (!PrintSession.History.HasEditableSelection())
			{
				return;
			}
			Matrix42 transform = Matrix42.Identity;
			// A stale model is drawn with the current drag orientation so its outlines follow the
			// preview.
			if (GetIsStale())
			{
				transform = PrintSession.History.Orientation;
			}
			foreach (PolygonNode path in supportPaths)
			{
				path.Draw(0.01f, GetChildren().First().GetColor(), ref transform, 2f, false);
			}
		}

		/// <summary>
		/// Clearing the flag before starting means each UpdateBounds triggers at most one
		/// recompute. The task is not awaited.
		/// </summary>
		public void ScheduleSupportTask()
		{
			if (!GetChildren().First().translationDirty)
			{
				return;
			}
			GetChildren().First().translationDirty = false;
			Task.Run(new Func<Task>(ComputeSupportPathsAsync));
		}

		/// <summary>
		/// Rasterizes the footprint at 256 pixels wide with a 5-pixel border and traces islands of
		/// value 255 into polygons, using a tolerance of twice the pixel size. An empty raster or
		/// any exception gives the box rectangle instead.
		/// </summary>
		public List<PolygonNode> CreateSupportPaths(bool useClipBox, bool includeSupports)
		{
			List<PolygonNode> list = new List<PolygonNode>();
			BoundingBox3 box = useClipBox ? GetClipBox() : GetBoundingBox();
			int resolution = 256;
			try
			{
				Vector2 origin;
				float pixelSize;
				bool hasData;
				byte[] pixels = RenderFootprint(out origin, out pixelSize, out hasData, resolution, 5, useClipBox, includeSupports);
				if (!hasData)
				{
					return CreateFallbackSupport(box);
				}
				// The row count is the byte count divided by resolution, which equals the renderer
				// width innerWidth + 2 * border.
				SupportIslandBuilder builder = new SupportIslandBuilder(pixels, resolution, pixels.Length / resolution, true, 1, 2);
				List<RegionNode> regions = builder.GetIslands(255);
				float tolerance = pixelSize * 2f;
				foreach (RegionNode region in regions)
				{
					list.Add(new PolygonNode(region, origin.VectorX, origin.VectorY, pixelSize, tolerance));
				}
			}
			catch (Exception)
			{
				list = CreateFallbackSupport(box);
			}
			return list;
		}

		/// <summary>
		/// The width is fixed and the height follows the box aspect. Example: resolution 256 and
		/// border 5 give an inner width of 246. A box 49.2 by 24.6 then gives a pixel size of 0.2,
		/// an inner height of 123, a 256x133 image, a border of 1 and an origin at minimum minus
		/// (1, 1).
		/// </summary>
		private byte[] RenderFootprint(out Vector2 origin, out float pixelSize, out bool hasData, int resolution, int border, bool useClipBox, bool includeSupports)
		{
			BoundingBox3 box = useClipBox ? GetClipBox() : GetBoundingBox();
			float minX = box.GetMin().VectorX;
			float maxX = box.GetMax().VectorX;
			float minY = box.GetMin().VectorY;
			float maxY = box.GetMax().VectorY;
			int innerWidth = resolution - 2 * border;
			pixelSize = (maxX - minX) / innerWidth;
			int innerHeight = (int)((maxY - minY) / (maxX - minX) * innerWidth);
			float borderSize = pixelSize * border;
			origin = new Vector2(minX - borderSize, minY - borderSize);
			SoftwareRenderer renderer = new SoftwareRenderer(innerWidth + 2 * border, innerHeight + 2 * border, true);
			// The camera sits one box height above the center and looks straight down, with a view
			// width covering the box plus both borders.
			renderer.SetCamera(box.Center() + new Vector32(0f, 0f, box.Size().Z), new Vector32(box.Center().ToVector2(), 0f), ViewMode2.Top, maxX - minX + 2f * borderSize);
			renderer.SetLineColor(SKColors.White);
			renderer.FillColor(SKColors.Black, false, null);
			renderer.DrawStl(this, useClipBox, includeSupports);
			byte[] pixels = renderer.GetPixels(true);
			// Any nonzero byte marks the footprint as present.
			hasData = false;
			for (int i = 0; i < pixels.Length; i++)
			{
				if (pixels[i] > 0)
				{
					hasData = true;
				}
			}
			return pixels;
		}

		/// <summary>
		/// Corners go in the order min, (maxX, minY), max, (minX, maxY), which is counter-clockwise
		/// in standard XY axes, returned as a single loop.
		/// </summary>
		public List<List<Vector2>> BuildSupportOutline(BoundingBox3 box)
		{
			List<List<Vector2>> list = new List<List<Vector2>>();
			List<Vector2> outline = new List<Vector2>();
			outline.Add(box.GetMin().ToVector2());
			outline.Add(new Vector2(box.GetMax().VectorX, box.GetMin().VectorY));
			outline.Add(box.GetMax().ToVector2());
			outline.Add(new Vector2(box.GetMin().VectorX, box.GetMax().VectorY));
			list.Add(outline);
			return list;
		}

		public List<PolygonNode> CreateFallbackSupport(BoundingBox3 box)
		{
			List<List<Vector2>> outlines = BuildSupportOutline(box);
			return new List<PolygonNode>
			{
				new PolygonNode(outlines[0].ToArray())
			};
		}

		/// <summary>
		/// Like CreateSupportPaths, but it returns loops in world coordinates (origin plus pixel
		/// index times pixel size). Outlines are forced counter-clockwise and holes clockwise.
		/// usedFallback reports the rectangle result, and pixelSize stays 0.01 if rendering throws
		/// first.
		/// </summary>
		public List<List<Vector2>> BuildSupportLoops(bool useClipBox, bool includeSupports, out bool usedFallback, out float pixelSize, int resolution)
		{
			usedFallback = false;
			List<List<Vector2>> merged = new List<List<Vector2>>();
			BoundingBox3 box = useClipBox ? GetClipBox() : GetBoundingBox();
			pixelSize = 0.01f;
			List<List<Vector2>> result;
			try
			{
				Vector2 origin;
				bool hasData;
				byte[] pixels = RenderFootprint(out origin, out pixelSize, out hasData, resolution, 5, useClipBox, includeSupports);
				if (!hasData)
				{
					usedFallback = true;
					result = BuildSupportOutline(box);
				}
				else
				{
					List<RegionNode> regions = new SupportIslandBuilder(pixels, resolution, pixels.Length / resolution, true, 1, 2).GetIslands(255);
					List<List<Vector2>> outlines = new List<List<Vector2>>();
					List<List<Vector2>> holes = new List<List<Vector2>>();
					int outlineCount = 0;

					foreach (RegionNode region in regions)
					{
						List<Vector2> outline = new List<Vector2>();

						foreach (Vector2 point in region.ProjectPoints())
						{
							outline.Add(new Vector2(origin.VectorX + point.VectorX * pixelSize, origin.VectorY + point.VectorY * pixelSize));
						}
						if (!GeometryHelpers.IsCounterClockwise(outline))
						{
							outline.Reverse();
						}
						outlines.Add(outline);
						outlineCount++;

						foreach (RegionNode holeRegion in region.children)
						{
							List<Vector2> hole = new List<Vector2>();

							foreach (Vector2 point in holeRegion.ProjectPoints())
							{
								hole.Add(new Vector2(origin.VectorX + point.VectorX * pixelSize, origin.VectorY + point.VectorY * pixelSize));
							}
							if (GeometryHelpers.IsCounterClockwise(hole))
							{
								hole.Reverse();
							}
							holes.Add(hole);
						}
					}
					// A single island is returned as its outline followed by all holes.
					if (outlineCount == 1)
					{
						outlines.AddRange(holes);
						result = outlines;
					}
					else
					{
						List<Vector2> centers = new List<Vector2>();
						List<List<Vector2>> connectors = new List<List<Vector2>>();

						foreach (List<Vector2> outline in outlines)
						{
							centers.Add(new Vector2(outline.Average((Vector2 p) => p.VectorX), outline.Average((Vector2 p) => p.VectorY)));
						}

						// Each pass removes the first remaining center and bridges it to the
						// nearest remaining one, so n islands give n - 1 connectors.
						while (centers.Count > 1)
						{
							Vector2 start = centers[0];
							centers.RemoveAt(0);
							Vector2 end = Vector2.Zero;
							float nearest = float.MaxValue;

							foreach (Vector2 candidate in centers)
							{
								Vector2 delta = candidate - start;
								float distance = delta.Length();
								if (distance < nearest)
								{
									end = candidate;
									nearest = distance;
								}
							}
							float channelWidth = PrintSession.GetCurrentSupportProfile().SupportBaseConnectorSetting.Width;
							Vector2 direction = end - start;
							Vector2 unit = direction.Normalized();
							// Example: width 2 along (1, 0) gives right (0, -1), left (0, 1) and
							// forward (1, 0). The strip has pointed ends with corners at 0.7 of
							// those offsets.
							Vector2 left = new Vector2(-unit.VectorY, unit.VectorX) * 0.5f * channelWidth;
							Vector2 right = new Vector2(unit.VectorY, -unit.VectorX) * 0.5f * channelWidth;
							Vector2 forward = unit * 0.5f * channelWidth;
							List<Vector2> connector = new List<Vector2>();
							connector.Add(start + right);
							connector.Add(end + right);
							connector.Add(end + 0.7f * forward + 0.7f * right);
							connector.Add(end + forward);
							connector.Add(end + 0.7f * forward + 0.7f * left);
							connector.Add(end + left);
							connector.Add(start + left);
							connector.Add(start - 0.7f * forward + 0.7f * left);
							connector.Add(start - forward);
							connector.Add(start - 0.7f * forward + 0.7f * right);
							if (!GeometryHelpers.IsCounterClockwise(connector))
							{
								connector.Reverse();
							}
							connectors.Add(connector);
						}
						outlines.AddRange(connectors);
						// Outlines and connectors are merged through the Clipper helpers. Only the
						// first merged path is kept, with all holes appended; an empty result
						// falls back to the rectangle.
						List<List<Vector2>> union = GeometryHelpers.FromClipperPathsFloat(GeometryHelpers.NormalizePaths(GeometryHelpers.ToClipperPaths(outlines)));
						if (union.Count == 0)
						{
							usedFallback = true;
							result = BuildSupportOutline(box);
						}
						else
						{
							List<Vector2> first = union.First<List<Vector2>>();
							merged.Clear();
							merged.Add(first);
							merged.AddRange(holes);
							result = merged;
						}
					}
				}
			}
			catch (Exception)
			{
				usedFallback = true;
				result = BuildSupportOutline(box);
			}
			return result;
		}

		/// <summary>
		/// Has no await, so it runs synchronously on the pool thread Task.Run supplies. It computes
		/// clip-box outlines including supports and publishes them to supportPaths.
		/// </summary>
		private async Task ComputeSupportPathsAsync()
		{
			try
			{
				isComputingSupports = true;
				List<PolygonNode> paths = CreateSupportPaths(true, true);
				supportPaths = paths;
				isComputingSupports = false;
			}
			catch (Exception)
			{
			}
		}
	}
}
