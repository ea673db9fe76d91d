/*
 * Places a linked copy of a loaded model in the scene by storing only the source model's Guid and
 * an absolute offset, finding the StlModel lazily in PrintSession.Models and reusing its meshes
 * for drawing, picking, bounds and size. Placement is the translation from the source clip-box
 * center to the offset. Moves made while dragging or in orthographic view pile up in
 * pendingTransform, which drawing multiplies in and TakePendingTransform hands out and clears.
 * Selection lives in the base stale flag, which ShowForLayer sets and which switches the draw
 * color, and WriteProperties saves the Guid, offset, gumball flags and scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.io;
using MiteZa.objects;
using SkiaSharp;

namespace MiteZa.fobject
{
    [FileType(FTypes.FLinkedCopy)]
    public sealed class FLinkedCopy : Part, IPersistable, IPickable
    {
        /// <summary>
        /// Guid of the StlModel this copy shows; IsSource matches against it, and while no model
        /// matches, every source-dependent method returns its fallback value.
        /// </summary>
        private Guid originalId;
        /// <summary>
        /// Absolute position of the copy, not a delta: the constructor sets it to the source
        /// clip-box center plus the click point.
        /// </summary>
        private Vector32 offset;
        public GumballFlags Gumball;
        private float scale;
        /// <summary>
        /// Cached source model, filled by HasSource on its first successful lookup; null means not
        /// yet found.
        /// </summary>
        protected StlModel source;
        private uint pickId;
        private uint flags;
        private uint mask;
        /// <summary>
        /// Uncommitted movement from ScaleChildren, multiplied in after the placement translation
        /// when drawing; Identity means nothing is pending.
        /// </summary>
        private Matrix42 pendingTransform = Matrix42.Identity;
        public FLinkedCopy()
        {
        }

        public FLinkedCopy(StlModel srcObj, Vector32 mouseClicked) : base(srcObj.Name)
        {
            SetOriginalId(srcObj.Id);
            // For a clip center of (10,0,5) and a click of (20,0,0) the offset is (30,0,5), which
            // GetRelativeOffset later turns back into a (20,0,0) shift.
            SetOffset(srcObj.GetClipBox().Center() + mouseClicked);
            IsVisible = true;
            SetScale(srcObj.GetBaseHeight());

            Gumball = default(GumballFlags);

            ApplyDefaultBorder();
        }

        public Guid GetOriginalId()
        {
            return originalId;
        }

        public void SetOriginalId(Guid newSrcId)
        {
            originalId = newSrcId;
        }

        public Vector32 GetOffset()
        {
            return offset;
        }

        public void SetOffset(Vector32 location)
        {
            offset = location;
        }

        public float GetScale()
        {
            return scale;
        }

        public void SetScale(float value)
        {
            scale = value;
        }

        public short PropertyCount => 4;

        /// <summary>
        /// Writes the base properties unless TypeRegistry says to skip them, then a depth marker
        /// for PropertyCount values and those values in fixed order: id, offset, gumball, scale;
        /// PropertyCount has to stay in step with the number of writes below.
        /// </summary>
        public void WriteProperties(DataWriter writer)
        {
            if (!TypeRegistry.SkipBaseProperties)
                base.WriteProperties(writer);

            TypeRegistry.ApplyDepth(writer, PropertyCount);
            writer.Write(GetOriginalId());
            writer.Write(GetOffset());
            writer.Write<GumballFlags>(Gumball);
            writer.Write(GetScale());
        }

        public FLinkedCopy Clone2()
        {
            return (FLinkedCopy) CloneCore();
        }

        /// <summary>
        /// Clones through the base and shares the cached source reference so the clone needs no
        /// lookup; id and offset are copied, while gumball and pending move are reset rather than
        /// copied.
        /// </summary>
        protected object CloneCore()
        {
            var copy = (FLinkedCopy)base.CreateClone();
            copy.source = source;

            copy.SetOriginalId(GetOriginalId());
            copy.SetOffset(GetOffset());
            copy.Gumball = default(GumballFlags);
            copy.ApplyDefaultBorder();
            copy.pendingTransform = Matrix42.Identity;
            return copy;
        }

        public void AssignNewId()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// A cached model answers at once; otherwise the first model in PrintSession.Models whose
        /// Id equals originalId is cached. A failed search caches nothing, so each later call
        /// searches again.
        /// </summary>
        public bool HasSource()
        {
            if (source != null)
                return true;

            source = PrintSession.Models.Where(IsSource).FirstOrDefault();
            return source != null;
        }

        public StlModel GetSource()
        {
            if (!HasSource())
                return null;

            return source;
        }

        public Matrix42 GetTranslation()
        {
            if (!HasSource())
                return Matrix42.Identity;

            return Matrix42.CreateTranslation(GetRelativeOffset());
        }

        /// <summary>
        /// Offset minus the source clip-box center, e.g. (30,0,5) - (10,0,5) = (20,0,0); Zero
        /// without a source.
        /// </summary>
        public Vector32 GetRelativeOffset()
        {
            if (!HasSource())
                return Vector32.Zero;

            return new Vector32((GetOffset() - source.GetClipBox().Center()).To64());
        }

        /// <summary>
        /// Draws the copy in one of two modes chosen by the BoundingBoxLinkedCopies setting, and
        /// returns early when hidden, without a source, or when the source's first child has no
        /// buffer.
        /// </summary>
        public override void RelayoutChildren()
        {
            if (!IsVisible)
                return;
            if (!HasSource())
                return;

            var firstVolumeGroup = source.GetChildren().First();
            if (firstVolumeGroup.HasNoBuffer())
                return;
            Matrix42 matGlTransform = GetTranslation();
            // Order matters: the mesh's own transform first, then the placement translation, then
            // any uncommitted drag move.
            Matrix42 geoTransform = firstVolumeGroup.GetDisplayedTransform(false) * matGlTransform * pendingTransform;

            // Stale marks the copy as selected, since ShowForLayer sets it, so a selected copy
            // draws in the selection color.
            var effectColor = GetIsStale()
                ? PrintSession.GetAppSettings().SelectionColor
                : PrintSession.GetAppSettings().LinkedCopyColor;

            if (PrintSession.GetAppSettings().BoundingBoxLinkedCopies)
            {
                var bBox = CreateOutline(true);
                bBox.Draw(effectColor);

                if (PrintSession.History.IsDragging)
                {
                    if (GetIsStale() && PrintSession.History.IsMoving())
                    {
                        // While a selected copy is being moved, a second black outline is drawn at
                        // the drag orientation, and the inverse transform then returns the box to
                        // its placed position.
                        bBox.Transform(PrintSession.History.Orientation);
                        bBox.Draw(SKColors.Black);
                        bBox.Transform(PrintSession.History.Orientation.Inverse());
                    }
                }

                AppBootstrap.GetMainForm().Viewport.pointBuffer.ApplyScaled(Matrix42.CreateTranslation(GetOffset()), SkiaHelpers.ToHsla(effectColor), 30f);
            }
            else
            {
                // The highlight flag is true when the viewport's hovered id equals this copy's
                // pickId.
                ServiceLocator.GetFileManager().RenderCell(geoTransform, geoTransform.Inverse(), SkiaHelpers.ToHsla(effectColor), PrintSession.SliceMode, 1f, false, null, AppBootstrap.GetMainForm().Viewport.hoveredId == pickId, default(ColorValue?), default(ImageFilter?));
                firstVolumeGroup.RenderBuffers();
                foreach (SceneObject item in source.GetChildren2())
                {
                    foreach (FoldableMesh geometry in item.GetChildren())
                    {
                        geoTransform = geometry.GetDisplayedTransform(false) * matGlTransform * pendingTransform;

                        // These meshes draw themselves, so the combined transform is lent to the
                        // source mesh only for this call and set back to Identity afterwards, with
                        // IsRendering raised around the call.
                        if (geometry is BufferedMesh2)
                        {
                            RenderableMesh.IsRendering = true;
                            geometry.pendingTransform = geoTransform;
                            geometry.Draw(null, default(ImageFilter?), null);
                            geometry.pendingTransform = Matrix42.Identity;
                            RenderableMesh.IsRendering = false;
                            continue;
                        }

                        ServiceLocator.GetFileManager().RenderCell(geoTransform, geoTransform.Inverse(), SkiaHelpers.ToHsla(effectColor), PrintSession.SliceMode, 1f, false, null, false, default(ColorValue?), default(ImageFilter?));
                        geometry.RenderBuffers();
                    }
                }

                ServiceLocator.GetFileManager().ResetProgram();
            }
        }

        /// <summary>
        /// Adds a blank line, the copy's name padded to 60 with dashes and the source model's name,
        /// or only "Error!" without a source.
        /// </summary>
        public void AddInfoLines(List<string> dlgProps)
        {
            if (!HasSource())
            {
                dlgProps.Add("Error!");
                return;
            }

            dlgProps.Add(string.Empty);
            dlgProps.Add(TextUtils.PadAlternating(Name, 60, '-'));
            dlgProps.Add("ObjectName : " + source.Name);
        }

        public uint GetFlags()
        {
            return flags;
        }

        public void SetFlags(uint value)
        {
            flags = value;
        }

        public uint GetMask()
        {
            return mask;
        }

        public void SetMask(uint value)
        {
            mask = value;
        }

        /// <summary>
        /// Id of the source's first child, used as the width of the index range in HasFlag and
        /// ContainsLayer; 0 when hidden or without a source, which empties that range.
        /// </summary>
        public int GetId()
        {
            if (!IsVisible)
                return 0;
            if (!HasSource())
                return 0;
            return source.GetChildren().First().GetId();
        }

        /// <summary>
        /// True only for an index in [flags, flags + GetId()) while DragLimits.Selected equals
        /// mask; e.g. flags 100 and id 5 accept 100 to 104.
        /// </summary>
        public bool HasFlag(uint index)
        {
            if (index < GetFlags())
                return false;
            if (index >= GetFlags() + GetId())
                return false;
            return DragLimits.Selected == GetMask();
        }

        /// <summary>
        /// In bounding-box mode the copy goes through the viewport point buffer tagged with pickId,
        /// otherwise the preview manager draws a bounding-box overlay over the first child's
        /// buffers. Unlike RelayoutChildren, the transform here leaves out pendingTransform.
        /// </summary>
        public override void Reset()
        {
            if (!IsVisible)
                return;
            if(!HasSource())
                return;

            var firstVolumeGroup = source.GetChildren().First();
            if (firstVolumeGroup.HasNoBuffer())
                return;

            if (PrintSession.GetAppSettings().BoundingBoxLinkedCopies)
            {
                AppBootstrap.GetMainForm().Viewport.pointBuffer.ApplyMode(Matrix42.CreateTranslation(GetOffset()), pickId);
                return;
            }

            Matrix42 matGlTransform = GetTranslation();
            var geoGlCord = firstVolumeGroup.GetDisplayedTransform(false);
            Matrix42 matF3DTransform = geoGlCord * matGlTransform;

            ServiceLocator.GetPreviewManager().UpdateSelection(matF3DTransform, OverlayMode.BoundingBox, this);

            firstVolumeGroup.RenderBuffers();
            ServiceLocator.GetPreviewManager().ResetProgram();
        }

        /// <summary>
        /// Clears every gumball flag, then turns on only the gumball and its translate handle.
        /// </summary>
        public override void ApplyDefaultBorder()
        {
            Gumball.SetAll(false);
            Gumball.Enabled = true;
            Gumball.TranslateEnabled = true;
        }

        public override bool ContainsLayer(uint index)
        {
            if (index < GetFlags())
                return false;
            if (index >= GetFlags() + GetId())
                return false;
            return DragLimits.Selected == GetMask();
        }

        /// <summary>
        /// The index is not used; any call marks the copy stale, which IsSelected reports as
        /// selected.
        /// </summary>
        public override void ShowForLayer(uint index)
        {
            SetIsStale(true);
        }

        private void HideForLayer(uint index)
        {
            SetIsStale(false);
        }

        public bool IsSelected(uint index)
        {
            return GetIsStale();
        }

        public Vector32 GetAggregateBounds()
        {
            if (!HasSource())
                return Vector32.Zero;
            return CreateOutline(true).Center();
        }

        /// <summary>
        /// Takes Clone() of the source's clip box (useTransform true) or bounding box and moves it
        /// by the placement translation; both branches apply the same translation, and null comes
        /// back without a source.
        /// </summary>
        public BoundingBox3 CreateOutline(bool useTransform)
        {
            if (!HasSource())
                return null;

            BoundingBox3 box;
            if (useTransform)
            {
                box = source.GetClipBox().Clone();
                box.Transform(GetTranslation());
            }
            else
            {
                box = source.GetBoundingBox().Clone();
                box.Transform(GetTranslation());
            }
            return box;
        }

        /// <summary>
        /// The arguments act as a move: during a drag or in orthographic view it is folded into
        /// pendingTransform for TakePendingTransform to collect, otherwise added to the offset at
        /// once, e.g. (5,0,0) on offset (30,0,5) gives (35,0,5).
        /// </summary>
        public override void ScaleChildren(float x, float y, float z)
        {
            if (PrintSession.History.IsDragging || PrintSession.IsOrthographic)
            {
                pendingTransform *= Matrix42.CreateTranslation(x, y, z);
                return;
            }
            SetOffset(GetOffset() + new Vector32(x, y, z));
        }

        public Matrix42 TakePendingTransform()
        {
            // Returns Matrix42.Zero, not Identity, when nothing is pending. Callers can tell "no
            // move" apart from a pending move and must check for Zero.
            var ret = Matrix42.Zero;
            if(pendingTransform != Matrix42.Identity)
            {
                ret = pendingTransform;
                pendingTransform = Matrix42.Identity;
            }
            return ret;
        }

        /// <summary>
        /// Width and height come from the source, 0 without one.
        /// </summary>
        public override float GetTotalWidth()
        {
            if (!HasSource())
                return 0;
            return source.GetTotalWidth();
        }

        public float GetTotalHeight()
        {
            if (!HasSource())
                return 0;
            return source.GetTotalHeight();
        }

        #region private methods
        /// <summary>
        ///  Selection criterion.
        /// </summary>
        private bool IsSource(StlModel m)
        {
            return m.Id == GetOriginalId();
        }

        #endregion
    }
}
