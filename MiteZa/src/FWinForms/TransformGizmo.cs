/*
 * Drives an on-screen transform handle for the objects that GetIsStale marks. It turns mouse rays
 * into moves, rotations and uniform scales, and draws the handle either for display or, when
 * picking, as shapes that carry handle IDs. A drag runs in a fixed order: RecalculateCenter or
 * AttachToPart sets the center and the Handles flags, ActivateHandle maps a picked ID to one
 * Active flag, HandleDragMove turns each pair of rays into a delta for ApplyTranslation,
 * ApplyRotation or ApplyScale, and EndDrag commits and resets. Orientation gathers every applied
 * translation and rotation, so it holds the drag so far for the labels, the platform clamp and
 * EndDrag. When a custom tool is active, translation and rotation are published through MessageBus
 * instead of applied.
 */
using MiteZa.fobject;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FWinForms
{
    /// <summary>
    /// The label texture and the three plane grids are created with the instance, and Dispose is
    /// the only place they are passed to Apply.
    /// </summary>
    internal sealed class TransformGizmo : IDisposable
    {
#pragma warning restore IDE0060 // Nicht verwendete Parameter entfernen
        /// <summary>
        /// Handle availability flags. RecalculateCenter sets all of them and then intersects them
        /// with each marked object's flags, DrawGumball reads them to decide which handles exist,
        /// and ClearSelection turns them all off.
        /// </summary>
        public GumballFlags Handles;
        /// <summary>
        /// Each Active flag is set by ActivateHandle, one per call, and all of them are cleared
        /// together by EndDrag; HandleDragMove tests them in a fixed order.
        /// </summary>
        public bool XMoveActive;
        public bool YMoveActive;
        public bool ZMoveActive;
        public bool XRotateActive;
        public bool YRotateActive;
        public bool ZRotateActive;
        public bool ScaleActive;
        public bool PlaneAActive;
        public bool PlaneBActive;
        public bool PlaneCActive;
        public bool CenterActive;
        /// <summary>
        /// Set by AttachToPart and, for IDs below DragLimits.SnapshotVersion, by ActivateHandle;
        /// cleared by EndDrag and also exposed as IsDragging.
        /// </summary>
        public bool IsInteracting;
        /// <summary>
        /// Set by AttachToPart. While it is non-null, HandleDragMove drags in the XY plane,
        /// ApplyTranslation moves only this part and DrawGumball draws no handles; EndDrag clears
        /// it.
        /// </summary>
        public StlModel ActivePart;
        /// <summary>
        /// DrawGumball overwrites this on every draw from the view mode, so 40 holds only until the
        /// first draw; arrow length, disc radius and plane quad offsets all derive from it.
        /// </summary>
        public float GumballSize = 40.0f;
        float gumballAnchorSize = 10.0f;
        public float LineWidth = 3.0f;
        float gumballDiscThickness = 20.0f;
        /// <summary>
        /// Line width of a rotation ring while its disc is the active handle.
        /// </summary>
        float gumballShaftSize = 6.0f;
        /// <summary>
        /// Recomputed by DrawGumball as 0.2 times GumballSize; twice this value is the side length
        /// of each plane quad.
        /// </summary>
        float gumballSnapDistanceThreshold = 0.4f;
        /// <summary>
        /// Handle IDs 0 to 10; X translation relies on the uint default of 0. DrawGumball passes
        /// these IDs to the picking draw calls, and ActivateHandle compares a picked ID against
        /// them.
        /// </summary>
        uint MOVING_IN_X_TRANSLATION_DISC;
        uint MOVING_IN_Y_TRANSLATION_DISC = 1;
        uint MOVING_IN_Z_TRANSLATION_DISC = 2;
        uint ROTATING_AROUND_X_AXIS = 3;
        uint ROTATING_AROUND_Y_AXIS = 4;
        uint ROTATING_AROUND_Z_AXIS = 5;
        uint MOVING_IN_X_Y_PLANE = 6;
        uint MOVING_IN_X_Z_PLANE = 7;
        uint MOVING_IN_Y_Z_PLANE = 8;
        uint SCALING_UNIFORMLY = 9;
        uint MOVING_IN_XYZ_PLANE = 10;
        /// <summary>
        /// The gizmo center in world coordinates: the pivot for rotations and child scaling, and
        /// the point every drag plane passes through.
        /// </summary>
        Vector32 m_relativeLocation;
        Vector32 lastPosition;
        Vector32 pendingPosition;
        int m_amountOfSelectedObjects;
        bool m_limitDragToBuildPlatform;
        /// <summary>
        /// Snap remainder that ApplyTranslation carries from call to call until it adds up to a
        /// whole grid step; EndDrag zeroes it.
        /// </summary>
        Vector32 translationInOtherCoordSystem = Vector32.Zero;
        /// <summary>
        /// The same kind of remainder for ApplyRotation, in degrees, measured against
        /// GridSnapAngle.
        /// </summary>
        Vector33 rotationInOtherCoordSystem = Vector33.Zero;
        /// <summary>
        /// Unit vector from the center toward the point where the activating ray met the rotation
        /// plane; while rotating, DrawGumball draws it as a line of disc-radius length.
        /// </summary>
        Vector32 xyzRotationAxis = Vector32.Zero;
        /// <summary>
        /// Running total of the applied rotation, shown by the labels; ApplyRotation corrects it
        /// across the ±180 seam, and EndDrag zeroes it.
        /// </summary>
        Vector33 lastBoundingBoxRotation = Vector33.Zero;
        BaseGlTexture labelTexture = new BaseGlTexture(StringPool.GetString(313622468));
        /// <summary>
        /// Color of the guide lines for the active handle, chosen per handle in ActivateHandle.
        /// </summary>
        SKColor gumballColor = SKColors.Black;
        List<Part> m_highlightedFObjects = new List<Part>();
        WireframeRenderer xyPlaneGrid = new WireframeRenderer($"{0:N2}");
        WireframeRenderer yzPlaneGrid = new WireframeRenderer($"{0:N2}");
        WireframeRenderer xzPlaneGrid = new WireframeRenderer($"{0:N2}");
        public float ScaleFactor = 1.0f;
        /// <summary>
        /// Fractions of the disc radius at which an active rotation disc gets its concentric
        /// markers.
        /// </summary>
        float[] discLineThicknesses = new float[] { 1.0f, 0.75f, 0.5f, 0.25f };
        /// <summary>
        /// Minimum size of the view direction's component along a plane's normal for that plane
        /// quad to be drawn.
        /// </summary>
        float discThicknessOffset = 0.4f;
        /// <summary>
        /// The accumulated drag transform, reset to identity by RecalculateCenter and EndDrag, so
        /// ExtractTranslation gives the total move of the current drag.
        /// </summary>
        public Matrix42 Orientation = Matrix42.Identity;
        /// <summary>
        /// Per-axis range of allowed drag offset computed by updateDragLimits; min never exceeds
        /// zero and max never falls below it.
        /// </summary>
        Vector32 m_relativeMinPosition = Vector32.Zero;
        Vector32 m_relativeMaxPosition = Vector32.Zero;


        public Vector32 GetPosition()
        {
            return m_relativeLocation;
        }

        /// <summary>
        /// The keyboard nudge step: the grid-snap distance the drag also moves by.
        /// </summary>
        public float GetMoveStep()
        {
            return PrintSession.GetAppSettings().GridSnapDistance;
        }
        public void SetPosition(Vector32 translatedPosition)
        {
            m_relativeLocation = translatedPosition;
        }
        public Vector32 GetLastPosition()
        {
            return lastPosition;
        }
        public void SetLastPosition(Vector32 position)
        {
            lastPosition = position;
        }
        public Vector32 GetPendingPosition()
        {
            return pendingPosition;
        }
        public void SetPendingPosition(Vector32 position)
        {
            pendingPosition = position;
        }
        /// <summary>
        /// Moves the affected objects by translationVector and adds the same vector to Orientation.
        /// The vector goes through up to three stages in order: optional grid snapping; then,
        /// unless a custom tool takes it, clamping to the build platform; then dispatch to the
        /// attached part or to the marked models, children and linked copies.
        /// </summary>
        public void ApplyTranslation(Vector32 translationVector)
        {
            // Snapping runs when grid snap is on or when GetIsSupportsHidden() is true. The
            // incoming delta is added to the remainder, and only whole multiples of
            // GridSnapDistance leave it.
            if (PrintSession.GetAppSettings().GridSnap || PrintSession.GetIsSupportsHidden())
            {
                //restrict to 'step size' of grid.
                translationInOtherCoordSystem += translationVector;

                //find the biggest movement that does not exceed the step size in each axis
                translationVector.VectorX = 0;
                // Steps are counted with Truncate, so a partial step is held back in either
                // direction. Motion waits until a whole step has built up.
                int x_steps = (int)System.Math.Truncate(translationInOtherCoordSystem.VectorX / PrintSession.GetAppSettings().GridSnapDistance);
                // With GridSnapDistance 1 and 0.7 held, a delta of 0.5 gives 1.2, which is one
                // step: X moves by 1 and 0.2 stays. A remainder of -1.3 gives -1 step and keeps
                // -0.3. With no whole step, X stays 0 for this call.
                if (x_steps != 0)
                {
                    translationInOtherCoordSystem.VectorX = translationInOtherCoordSystem.VectorX - x_steps * PrintSession.GetAppSettings().GridSnapDistance;
                    translationVector.VectorX = x_steps * PrintSession.GetAppSettings().GridSnapDistance;
                }
                translationVector.VectorY = 0;
                int y_steps = (int)System.Math.Truncate(translationInOtherCoordSystem.VectorY / PrintSession.GetAppSettings().GridSnapDistance);
                if (y_steps != 0)
                {
                    translationInOtherCoordSystem.VectorY = translationInOtherCoordSystem.VectorY - y_steps * PrintSession.GetAppSettings().GridSnapDistance;
                    translationVector.VectorY = y_steps * PrintSession.GetAppSettings().GridSnapDistance;
                }
                // Z uses the same whole-step rule as X and Y, applied to the Z component.
                translationVector.Z = 0;
                int z_steps = (int)System.Math.Truncate(translationInOtherCoordSystem.Z / PrintSession.GetAppSettings().GridSnapDistance);
                if (z_steps != 0)
                {
                    translationInOtherCoordSystem.Z = translationInOtherCoordSystem.Z - z_steps * PrintSession.GetAppSettings().GridSnapDistance;
                    translationVector.Z = z_steps * PrintSession.GetAppSettings().GridSnapDistance;
                }
            }
            // With a custom tool active, the delta, snapped if snapping ran, is published as a
            // MoveEvent, and neither the platform clamp nor any model is touched here.
            if (PrintSession.IsCustomToolActive())
            {
                MessageBus.GetInstance().Publish(new MoveEvent(translationVector));
            }
            else
            {
                // Both the setting and m_limitDragToBuildPlatform must hold, and updateDragLimits
                // sets the latter only when it found bounds. Because Orientation starts each drag
                // at identity, its translation is the offset so far, and each axis is cut so that
                // offset plus delta stays in range. With max X 80 and 75 already moved, a delta of
                // 10 becomes 5.
                if (PrintSession.GetAppSettings().LimitDragToBuildPlatform && m_limitDragToBuildPlatform)
                {
                    Vector32 gumballPosition = Orientation.ExtractTranslation();
                    if (gumballPosition.VectorX + translationVector.VectorX > m_relativeMaxPosition.VectorX)
                    {
                        translationVector.VectorX = m_relativeMaxPosition.VectorX - gumballPosition.VectorX;
                    }
                    if (gumballPosition.VectorX + translationVector.VectorX < m_relativeMinPosition.VectorX)
                    {
                        translationVector.VectorX = m_relativeMinPosition.VectorX - gumballPosition.VectorX;
                    }
                    if (gumballPosition.VectorY + translationVector.VectorY > m_relativeMaxPosition.VectorY)
                    {
                        translationVector.VectorY = m_relativeMaxPosition.VectorY - gumballPosition.VectorY;
                    }
                    if (gumballPosition.VectorY + translationVector.VectorY < m_relativeMinPosition.VectorY)
                    {
                        translationVector.VectorY = m_relativeMinPosition.VectorY - gumballPosition.VectorY;
                    }
                    if (gumballPosition.Z + translationVector.Z > m_relativeMaxPosition.Z)
                    {
                        translationVector.Z = m_relativeMaxPosition.Z - gumballPosition.Z;
                    }
                }

                // An attached part from AttachToPart takes the whole delta, and no other object
                // moves.
                if (ActivePart != null)
                {
                    ActivePart.ScaleChildren(translationVector);
                }
                else
                {
                    // A model that GetIsStale marks moves as a whole through ScaleChildren;
                    // otherwise only its children that GetIsStale marks are translated.
                    foreach (StlModel currObj in PrintSession.Models)
                    {
                        if (currObj.GetIsStale())
                        {
                            currObj.ScaleChildren(translationVector);
                        }
                        else
                        {
                            foreach (SceneObject child in currObj.GetChildren2().Where(a => a.GetIsStale()))
                            {
                                StructureModel structure = child as StructureModel;
                                // With the center handle active, a structure child is snapped. Its
                                // first selected node's target is probed around using node.Width
                                // and the view's pickRay.step; if no nearest point is found, the
                                // nearest vertex of the model's first child is used. The gap
                                // between the snapped point and the target is added to the delta.
                                // First throws when there is no selected node or child.
                                if (structure != null && CenterActive)
                                {
                                    BeamNode node = structure.GetSelectedNodes().First();
                                    Vector32 target = node.Position + translationVector;
                                    ValueRange probe = new ValueRange(target - node.Width * 10f * AppBootstrap.GetMainForm().View.pickRay.step, AppBootstrap.GetMainForm().View.pickRay.step);
                                    Vector32? snappedPoint = currObj.FindNearestPoint(probe);
                                    if (!snappedPoint.HasValue)
                                    {
                                        snappedPoint = currObj.GetChildren().First().FindNearestVertex(target);
                                    }
                                    Vector32 correction = snappedPoint.Value - target;
                                    // The corrected delta stays in translationVector, so later
                                    // children, the linked copies and Orientation all use it as
                                    // well.
                                    translationVector += correction;
                                }
                                child.Translate(translationVector);
                            }
                        }
                    }
                    // Linked copies that GetIsStale marks move by the same delta whether or not
                    // any model moved.
                    foreach (FLinkedCopy fLinkedCopy in PrintSession.LinkedCopies.Where(a => a.GetIsStale()))
                    {
                        fLinkedCopy.ScaleChildren(translationVector);
                    }
                }
            }
            // This runs on every path, the custom tool included, so Orientation equals the sum of
            // the deltas actually passed on.
            Orientation *= Matrix42.CreateTranslation(translationVector);
        }



        /// <summary>
        /// Rotates by rotation, in degrees about each axis, pivoting on GetPosition(). Snapping
        /// uses GridSnapAngle and its own remainder in the same way translation uses
        /// GridSnapDistance. A rotation that is zero after snapping changes nothing, Orientation
        /// included.
        /// </summary>
        public void ApplyRotation(Vector33 rotation)
        {
            if (PrintSession.GetAppSettings().GridSnap || PrintSession.GetIsSupportsHidden())
            {
                //restrict to 'step size' of grid.
                rotationInOtherCoordSystem += rotation;
                float step = PrintSession.GetAppSettings().GridSnapAngle;
                //find the biggest movement that does not exceed the step size in each axis
                rotation.X = 0;
                // As with translation, Truncate holds back partial steps in either direction.
                int x_steps = (int)System.Math.Truncate(rotationInOtherCoordSystem.X / step);
                // With a 15 degree step and 10 degrees held, a further 8 makes 18: one step of 15
                // is applied and 3 stays.
                if (x_steps != 0)
                {
                    rotationInOtherCoordSystem.X = rotationInOtherCoordSystem.X - x_steps * step;
                    rotation.X = x_steps * step;
                }
                rotation.Y = 0;
                int y_steps = (int)System.Math.Truncate(rotationInOtherCoordSystem.Y / step);
                if (y_steps != 0)
                {
                    rotationInOtherCoordSystem.Y = rotationInOtherCoordSystem.Y - y_steps * step;
                    rotation.Y = y_steps * step;
                }
                rotation.Z = 0;
                int z_steps = (int)System.Math.Truncate(rotationInOtherCoordSystem.Z / step);
                if (z_steps != 0)
                {
                    rotationInOtherCoordSystem.Z = rotationInOtherCoordSystem.Z - z_steps * step;
                    rotation.Z = z_steps * step;
                }
            }
            if (rotation.IsZero() == false)
            {
                if (PrintSession.IsCustomToolActive())
                {
                    MessageBus.GetInstance().Publish(new OrientArgs(rotation.X, rotation.Y, rotation.Z, GetPosition()));
                }
                else
                {
                    // A marked model rotates whole and its children are skipped; otherwise only
                    // its marked children rotate, each about the gizmo center rather than its own.
                    foreach (StlModel currentFStl in PrintSession.Models)
                    {
                        if (currentFStl.GetIsStale())
                        {
                            currentFStl.Rotate(rotation.X, rotation.Y, rotation.Z, GetPosition());
                            continue;
                        }
                        foreach (SceneObject fObject in currentFStl.GetChildren2().Where(a => a.GetIsStale()))
                        {
                            fObject.Rotate(rotation.X, rotation.Y, rotation.Z, GetPosition());
                        }
                    }
                }
                lastBoundingBoxRotation += rotation;

                // A single step beyond ±350 degrees comes from the atan2 difference in
                // HandleDragMove crossing its ±180 seam. Since a turn of 355 ends where a turn of
                // -5 does, only the displayed total is pulled back by 360, while the objects and
                // Orientation get the raw value.
                if (rotation.X > 350) { lastBoundingBoxRotation += new Vector33(-360, 0, 0); }
                if (rotation.X < -350) { lastBoundingBoxRotation += new Vector33(360, 0, 0); }

                if (rotation.Y > 350) { lastBoundingBoxRotation += new Vector33(0, -360, 0); }
                if (rotation.Y < -350) { lastBoundingBoxRotation += new Vector33(0, 360, 0); }

                if (rotation.Z > 350) { lastBoundingBoxRotation += new Vector33(0, 0, -360); }
                if (rotation.Z < -350) { lastBoundingBoxRotation += new Vector33(0, 0, 360); }

                // Orientation gains the same rotation about the same pivot, so the handles
                // DrawGumball draws turn with the objects.
                Orientation *= Matrix42.CreateRotation(rotation.X, rotation.Y, rotation.Z, GetPosition());
            }
        }

        /// <summary>
        /// Scales uniformly by a plain factor, where 1 means no change. Whole marked models scale
        /// about their own GetAggregateBounds(), while marked children scale about the gizmo
        /// center. No snapping, clamp or custom-tool branch applies, and Orientation is not
        /// updated, so labels and EndDrag's identity checks do not see a scale.
        /// </summary>
        public void ApplyScale(float percentageMultiplier)
        {
            foreach (StlModel currentStl in PrintSession.Models)
            {
                if (currentStl.GetIsStale()) { currentStl.TransformChildren(percentageMultiplier, percentageMultiplier, percentageMultiplier, currentStl.GetAggregateBounds()); continue; }
                foreach (SceneObject child in currentStl.GetChildren2().Where(a => a.GetIsStale()))
                {
                    child.TransformChildren(percentageMultiplier, percentageMultiplier, percentageMultiplier, GetPosition());
                }
            }
        }

        /// <summary>
        /// Rebuilds the gizmo from the current marks: it resets Orientation, recomputes Handles,
        /// sets GetPosition() and stores the object count, then returns the new center. Refresh and
        /// MarkDirty both run this.
        /// </summary>
        public Vector32 RecalculateCenter()
        {
            List<Part> allSelectedFObjects = new List<Part>();
            SetPosition(default(Vector32));
            List<BoundingBox3> selectedOutlines = new List<BoundingBox3>();

            allSelectedFObjects.Clear();
            // Starting with every flag on and intersecting with each object's flags below leaves
            // only handles that none of the gathered flags turn off.
            Handles.SetAll(true);
            Orientation = Matrix42.Identity;
            foreach (StlModel stl in PrintSession.Models)
            {
                if (stl.GetIsStale())
                {
                    allSelectedFObjects.Add(stl);
                    SetPosition(GetPosition() + stl.GetBoundingBox().Center());
                    // For a whole model, only its first child's gumballFlags are merged.
                    if (stl.GetChildren().Count > 0)
                    {
                        Handles.IntersectWith(stl.GetChildren().First().gumballFlags);
                    }
                    // A model holding any StructureModel turns off ScaleUniform, ScaleEnabled and
                    // RotateEnabled, which in DrawGumball hide the Y rotation disc, the X rotation
                    // disc and the Z arrow.
                    if (stl.GetChildren2().Count(a => a is StructureModel) > 0)
                    {
                        Handles.ScaleUniform = false;
                        Handles.ScaleEnabled = false;
                        Handles.RotateEnabled = false;
                    }
                }
                foreach (SceneObject child in stl.GetChildren2())
                {
                    if (child.GetIsStale())
                    {
                        allSelectedFObjects.Add(child);
                        SetPosition(GetPosition() + child.GetAggregateBounds());
                        StructureModel structure = child as StructureModel;
                        if (structure != null)
                        {
                            // A structure adjusts the flags itself through the ref argument; any
                            // other child merges the flags of each of its selected meshes.
                            structure.ApplySelectionFilter(ref Handles);
                        }
                        else
                        {
                            foreach (FoldableMesh mesh in child.GetChildren())
                            {
                                if (mesh.IsSelected())
                                {
                                    Handles.IntersectWith(mesh.gumballFlags);
                                }
                            }
                        }
                    }
                }
            }
            foreach (FLinkedCopy linked in PrintSession.LinkedCopies)
            {
                if (linked.GetIsStale())
                {
                    // Only linked copies add outlines; a null outline is skipped, but the copy
                    // still counts as selected.
                    BoundingBox3 outline = linked.CreateOutline(true);
                    if (outline != null)
                    {
                        selectedOutlines.Add(outline);
                    }
                    allSelectedFObjects.Add(linked);
                    SetPosition(GetPosition() + linked.GetAggregateBounds());
                    Handles.IntersectWith(linked.Gumball);
                }
            }
            // With more than one object selected, LockAxes is cleared, which hides the center quad
            // that DrawGumball draws for free movement.
            if (allSelectedFObjects.Count > 1 && Handles.LockAxes)
            {
                Handles.LockAxes = false;
            }
            // A custom tool gets a PanelOpenedEvent and the summed, not averaged, centers; the
            // stored count is left as it was.
            if (PrintSession.IsCustomToolActive())
            {
                MessageBus.GetInstance().Publish(new PanelOpenedEvent());
                return GetPosition();
            }
            if (allSelectedFObjects.Count > 0)
            {
                m_amountOfSelectedObjects = allSelectedFObjects.Count;

                // The counts match only when every selected object is a linked copy with an
                // outline, and then the center of their combined box is used. Otherwise the summed
                // centers are averaged, so (0,0,0) and (10,20,0) give (5,10,0).
                if (selectedOutlines.Count == allSelectedFObjects.Count)
                {
                    BoundingBox3 singularBound = new BoundingBox3(selectedOutlines);
                    SetPosition(singularBound.Center());
                }
                else
                {
                    SetPosition(new Vector32(GetPosition().VectorX / allSelectedFObjects.Count, GetPosition().VectorY / allSelectedFObjects.Count, GetPosition().Z / allSelectedFObjects.Count));
                }
                return GetPosition();
            }

            // With nothing selected, the center stays at the default set at the start and zero is
            // returned.
            m_amountOfSelectedObjects = 0;

            return new Vector32(0f, 0f, 0f);
        }

        /// <summary>
        /// Begins a drag on the handle whose ID matches, recomputing the drag limits first so
        /// ApplyTranslation clamps against the current bounds. It sets one Active flag and the
        /// guide color, and rotation handles also store xyzRotationAxis. An ID that matches no
        /// handle changes only the limits and possibly IsInteracting.
        /// </summary>
        public void ActivateHandle(uint ID, ValueRange newRayEnd)
        {
            updateDragLimits();
            // This test stands apart from the handle match below, so IsInteracting can be set even
            // for an ID that matches no handle.
            if (ID < DragLimits.SnapshotVersion)
            {
                IsInteracting = true;
            }
            if (ID == MOVING_IN_X_TRANSLATION_DISC)
            {
                XMoveActive = true;
                gumballColor = PrintSession.GetAppSettings().XGumballColor;
            }
            else if (ID == MOVING_IN_Y_TRANSLATION_DISC)
            {
                YMoveActive = true;
                gumballColor = PrintSession.GetAppSettings().YGumballColor;
            }
            else if (ID == MOVING_IN_Z_TRANSLATION_DISC)
            {
                ZMoveActive = true;
                gumballColor = PrintSession.GetAppSettings().ZGumballColor;
            }

            // rotates
            else if (ID == ROTATING_AROUND_X_AXIS)
            {
                XRotateActive = true;
                gumballColor = PrintSession.GetAppSettings().XGumballColor;
                // The stored vector points from the center to where newRayEnd meets the plane
                // normal to X; it is not the rotation axis itself.
                xyzRotationAxis = (GeometryMath.RayLineIntersection(newRayEnd, new Vector32(1f, 0f, 0f), GetPosition()) - GetPosition()).Normalized();
                gumballColor = PrintSession.GetAppSettings().XGumballColor;
            }
            else if (ID == ROTATING_AROUND_Y_AXIS)
            {
                YRotateActive = true;
                xyzRotationAxis = (GeometryMath.RayLineIntersection(newRayEnd, new Vector32(0f, 1f, 0f), GetPosition()) - GetPosition()).Normalized();
                gumballColor = PrintSession.GetAppSettings().YGumballColor;
            }
            else if (ID == ROTATING_AROUND_Z_AXIS)
            {
                ZRotateActive = true;
                xyzRotationAxis = (GeometryMath.RayLineIntersection(newRayEnd, new Vector32(0f, 0f, 1f), GetPosition()) - GetPosition()).Normalized();
                gumballColor = PrintSession.GetAppSettings().ZGumballColor;
            }

            //scale
            else if (ID == SCALING_UNIFORMLY)
            {
                // The scale, plane and center handles all use black for their guide lines.
                ScaleActive = true;
                gumballColor = SKColors.Black;
            }
            else if (ID == MOVING_IN_X_Y_PLANE)
            {
                PlaneAActive = true;
                gumballColor = SKColors.Black;
            }
            else if (ID == MOVING_IN_X_Z_PLANE)
            {
                PlaneBActive = true;
                gumballColor = SKColors.Black;
            }
            else if (ID == MOVING_IN_Y_Z_PLANE)
            {
                PlaneCActive = true;
                gumballColor = SKColors.Black;
            }
            else if (ID == MOVING_IN_XYZ_PLANE)
            {
                CenterActive = true;
                gumballColor = SKColors.Black;
            }

        }

        /// <summary>
        /// Starts a drag of one part from a point on it without any handle. HandleDragMove then
        /// moves only that part in the XY plane, and DrawGumball hides the handles. The part is
        /// shown on layer 0 until EndDrag hides it again, and the center moves to newPoint.
        /// </summary>
        public void AttachToPart(StlModel currentClickedFStl, Vector32 newPoint)
        {
            // When supports are neither visible nor hidden, every model and linked copy is hidden
            // on layer 0 first, so only the clicked part is shown there.
            if (!(PrintSession.GetIsSupportsVisible() || PrintSession.GetIsSupportsHidden()))
            {
                foreach (StlModel stlObject in PrintSession.Models)
                {
                    stlObject.HideForLayer(0u);
                }
                foreach (FLinkedCopy fLinkedCopy in PrintSession.LinkedCopies)
                {
                    fLinkedCopy.HideForLayer(0u);
                }
            }

            updateDragLimits();
            IsInteracting = true;
            ActivePart = currentClickedFStl;
            currentClickedFStl.ShowForLayer(0u);
            m_amountOfSelectedObjects = 1;
            SetPosition(newPoint);
        }

        /// <summary>
        /// Turns the pair rayStart and rayEnd into one step of motion. Translation flags and an
        /// attached part are tested first, then rotation, then scale, and within each group the
        /// first true flag decides. A TransformCommittedMessage is published after every call, even
        /// when no flag is set.
        /// </summary>
        public void HandleDragMove(ValueRange rayStart, ValueRange rayEnd)
        {
            if (XMoveActive || YMoveActive || ZMoveActive || PlaneCActive || PlaneBActive || PlaneAActive || CenterActive || ActivePart != null)
            {
                Vector32 resultVectorInMovementCoordSystem = Vector32.Zero;
                Vector32 lastPoint;
                Vector32 currentPoint;
                // Each case hits both rays on a plane through GetPosition() whose normal is the
                // given vector and keeps only the components the handle allows. For an axis move
                // the normal is built from ViewDepth with that axis zeroed, so the plane contains
                // the axis; the step is the difference of the hit points along it.
                if (XMoveActive)
                {
                    lastPoint = GeometryMath.RayLineIntersection(rayStart, new Vector32(0f, -PrintSession.ViewDepth.VectorY, -PrintSession.ViewDepth.Z), GetPosition());
                    currentPoint = GeometryMath.RayLineIntersection(rayEnd, new Vector32(0f, -PrintSession.ViewDepth.VectorY, -PrintSession.ViewDepth.Z), GetPosition());
                    resultVectorInMovementCoordSystem.VectorX = (currentPoint - lastPoint).VectorX;
                }
                else if (YMoveActive)
                {
                    lastPoint = GeometryMath.RayLineIntersection(rayStart, new Vector32(-PrintSession.ViewDepth.VectorX, 0f, -PrintSession.ViewDepth.Z), GetPosition());
                    currentPoint = GeometryMath.RayLineIntersection(rayEnd, new Vector32(-PrintSession.ViewDepth.VectorX, 0f, -PrintSession.ViewDepth.Z), GetPosition());
                    resultVectorInMovementCoordSystem.VectorY = (currentPoint - lastPoint).VectorY;
                }
                else if (ZMoveActive)
                {
                    lastPoint = GeometryMath.RayLineIntersection(rayStart, new Vector32(-PrintSession.ViewDepth.VectorX, -PrintSession.ViewDepth.VectorY, 0f), GetPosition());
                    currentPoint = GeometryMath.RayLineIntersection(rayEnd, new Vector32(-PrintSession.ViewDepth.VectorX, -PrintSession.ViewDepth.VectorY, 0f), GetPosition());
                    resultVectorInMovementCoordSystem.Z = (currentPoint - lastPoint).Z;
                }
                else if (PlaneAActive || ActivePart != null)
                {
                    lastPoint = GeometryMath.RayLineIntersection(rayStart, new Vector32(0f, 0f, 1f), GetPosition());
                    currentPoint = GeometryMath.RayLineIntersection(rayEnd, new Vector32(0f, 0f, 1f), GetPosition());
                    resultVectorInMovementCoordSystem.VectorX = (currentPoint - lastPoint).VectorX;
                    resultVectorInMovementCoordSystem.VectorY = (currentPoint - lastPoint).VectorY;
                }
                else if (PlaneBActive)
                {
                    lastPoint = GeometryMath.RayLineIntersection(rayStart, new Vector32(0f, 1f, 0f), GetPosition());
                    currentPoint = GeometryMath.RayLineIntersection(rayEnd, new Vector32(0f, 1f, 0f), GetPosition());
                    resultVectorInMovementCoordSystem.VectorX = (currentPoint - lastPoint).VectorX;
                    resultVectorInMovementCoordSystem.Z = (currentPoint - lastPoint).Z;
                }
                else if (PlaneCActive)
                {
                    lastPoint = GeometryMath.RayLineIntersection(rayStart, new Vector32(1f, 0f, 0f), GetPosition());
                    currentPoint = GeometryMath.RayLineIntersection(rayEnd, new Vector32(1f, 0f, 0f), GetPosition());
                    resultVectorInMovementCoordSystem.VectorY = (currentPoint - lastPoint).VectorY;
                    resultVectorInMovementCoordSystem.Z = (currentPoint - lastPoint).Z;
                }
                else if (CenterActive)
                {
                    LightBeam screenPlaneBeam = new LightBeam(PrintSession.ViewDepth, GetPosition());
                    float startDistance = screenPlaneBeam.IntersectSegment(rayStart);
                    Vector32 startPoint = rayStart.Evaluate(startDistance);
                    float endDistance = screenPlaneBeam.IntersectSegment(rayEnd);
                    resultVectorInMovementCoordSystem = rayEnd.Evaluate(endDistance) - startPoint;
                }
                ApplyTranslation(resultVectorInMovementCoordSystem);
            }
            else if (XRotateActive || YRotateActive || ZRotateActive)
            {
                Vector33 rotation = default(Vector33);
                Vector32 direction;
                // Both rays hit the plane normal to the axis. The unit directions from the center
                // are projected into that plane, their atan2 angles are subtracted, and the result
                // is converted with 57.295776 (180/π). For start (1,0) and end (0,1), X gets +90
                // and Z gets +90, while Y gets -90 because its sign is positive.
                if (XRotateActive)
                {
                    direction = GeometryMath.RayLineIntersection(rayStart, new Vector32(1f, 0f, 0f), GetPosition()) - GetPosition();
                    direction = direction.Normalized();
                    Vector2 startProjection = direction.ProjectYZ();
                    direction = GeometryMath.RayLineIntersection(rayEnd, new Vector32(1f, 0f, 0f), GetPosition()) - GetPosition();
                    direction = direction.Normalized();
                    Vector2 endProjection = direction.ProjectYZ();
                    rotation.X = -57.295776f * (float)(System.Math.Atan2(startProjection.VectorY, startProjection.VectorX) - System.Math.Atan2(endProjection.VectorY, endProjection.VectorX));
                }
                else if (YRotateActive)
                {
                    direction = GeometryMath.RayLineIntersection(rayStart, new Vector32(0f, 1f, 0f), GetPosition()) - GetPosition();
                    direction = direction.Normalized();
                    Vector2 startProjection = direction.ProjectXZ();
                    direction = GeometryMath.RayLineIntersection(rayEnd, new Vector32(0f, 1f, 0f), GetPosition()) - GetPosition();
                    direction = direction.Normalized();
                    Vector2 endProjection = direction.ProjectXZ();
                    rotation.Y = 57.295776f * (float)(System.Math.Atan2(startProjection.VectorY, startProjection.VectorX) - System.Math.Atan2(endProjection.VectorY, endProjection.VectorX));
                }
                else
                {
                    direction = GeometryMath.RayLineIntersection(rayStart, new Vector32(0f, 0f, 1f), GetPosition()) - GetPosition();
                    direction = direction.Normalized();
                    Vector2 startProjection = direction.ProjectXY();
                    direction = GeometryMath.RayLineIntersection(rayEnd, new Vector32(0f, 0f, 1f), GetPosition()) - GetPosition();
                    direction = direction.Normalized();
                    Vector2 endProjection = direction.ProjectXY();
                    rotation.Z = -57.295776f * (float)(System.Math.Atan2(startProjection.VectorY, startProjection.VectorX) - System.Math.Atan2(endProjection.VectorY, endProjection.VectorX));
                }
                ApplyRotation(rotation);
            }
            else if (ScaleActive == true)
            {
                // Scale uses the plane through the center normal to Y, which is the plane the
                // scale arrow lies in.
                Vector32 start = GeometryMath.RayLineIntersection(rayStart, new Vector32(0f, 1f, 0f), GetPosition());
                Vector32 end = GeometryMath.RayLineIntersection(rayEnd, new Vector32(0f, 1f, 0f), GetPosition());

                // The ratio of distances from the gumball position to the two hit points.
                float scaleFactor = (end - GetPosition()).Length() / (start - GetPosition()).Length();
                // The ratio is pushed 2% further in its own direction: 1.1 becomes 1.122 and 0.9
                // becomes 0.882, while exactly 1 takes the else branch and becomes 0.98. Each call
                // scales from the current size, so the steps compound.
                if (scaleFactor > 1f)
                {
                    scaleFactor *= 1.02f;
                }
                else
                {
                    scaleFactor *= 0.98f;
                }
                // Factors at or below 0.00001 are dropped rather than applied.
                if (scaleFactor > 0.00001)
                    ApplyScale(scaleFactor);
            }
            MessageBus.GetInstance().Publish(new TransformCommittedMessage());
        }

        /// <summary>
        /// Ends a drag. It clears all Active flags, the snap remainders and the rotation total.
        /// Unless a custom tool is active, it then hands Orientation to the affected models and
        /// runs the optional post-steps, each only when Orientation is not identity. A CommitEvent
        /// is always published, and ActivePart, Orientation and the limits are reset last.
        /// </summary>
        public void EndDrag(ValueRange rayStart)
        {
            // The rotation flags are copied before they are cleared because the snap-to-height and
            // clamp steps below depend on which rotation just ended.
            bool wasRotatingX = XRotateActive;
            bool wasRotatingY = YRotateActive;
            bool wasRotatingZ = ZRotateActive;
            IsInteracting = false;
            XMoveActive = false;
            YMoveActive = false;
            ZMoveActive = false;
            XRotateActive = false;
            YRotateActive = false;
            ZRotateActive = false;
            ScaleActive = false;
            PlaneAActive = false;
            PlaneBActive = false;
            PlaneCActive = false;
            CenterActive = false;
            // Zeroing the remainders keeps a partial step of this drag from moving objects at the
            // start of the next one.
            translationInOtherCoordSystem = Vector32.Zero;
            rotationInOtherCoordSystem = Vector33.Zero;
            lastBoundingBoxRotation = Vector33.Zero;

            // Orientation itself keeps its value until the end, so OnContextChanged below receives
            // the full drag transform.
            Matrix42 dragTransform = Orientation;
            if (!PrintSession.IsCustomToolActive())
            {
                // ApplyDocumentState(false) comes before the models receive Orientation, and each
                // post-step below calls it with true after its own changes.
                PrintSession.ApplyDocumentState(false);
                foreach (StlModel stl in PrintSession.Models)
                {
                    // A whole marked model receives Orientation with false; a model that only has
                    // marked children receives it with true.
                    if (stl.GetIsStale())
                    {
                        stl.OnContextChanged(Orientation, false);
                    }
                    else if (stl.GetChildren2().Where(a => a.GetIsStale()).Count() > 0)
                    {
                        stl.OnContextChanged(Orientation, true);
                    }
                }

                // Only after an X or Y rotation, the turns that tilt parts, ApplyHeightOffset runs
                // with SnapPartsToHeightValue on childless marked models. IsOrthographic is true
                // only while that runs.
                if (PrintSession.GetAppSettings().SnapPartsToPlatformOnXYRotation && !dragTransform.Equals(Matrix42.Identity) && (wasRotatingX || wasRotatingY))
                {
                    PrintSession.IsOrthographic = true;
                    foreach (StlModel Stl in PrintSession.Models.Where(a => a.GetIsStale() && a.GetChildren2().Count == 0))
                    {
                        Stl.ApplyHeightOffset(PrintSession.GetAppSettings().SnapPartsToHeightValue);
                    }
                    PrintSession.IsOrthographic = false;
                    PrintSession.ApplyDocumentState(true);
                }
                // After any rotation, ClampToBounds runs on each marked model when
                // LimitRotationToBuildPlatform is on, since ApplyRotation did no platform clamping
                // during the drag.
                if (PrintSession.GetAppSettings().LimitRotationToBuildPlatform && !dragTransform.Equals(Matrix42.Identity) && (wasRotatingX || wasRotatingY || wasRotatingZ))
                {
                    PrintSession.IsOrthographic = true;
                    foreach (StlModel Stl in PrintSession.Models.Where(a => a.GetIsStale()))
                    {
                        Stl.ClampToBounds();
                    }
                    PrintSession.IsOrthographic = false;
                    PrintSession.ApplyDocumentState(true);
                }

                // After any non-identity drag, AlignFacesToPixelGrid aligns either the attached
                // part alone or every marked model and linked copy. A pure scale leaves
                // Orientation at identity and skips this step.
                if (PrintSession.GetAppSettings().PixelSnap && !dragTransform.Equals(Matrix42.Identity))
                {
                    PrintSession.IsOrthographic = true;
                    if (ActivePart != null)
                    {
                        AlignFacesToPixelGrid.AlignObject(ActivePart, false);
                    }
                    else
                    {
                        foreach (StlModel Stl in PrintSession.Models.Where(a => a.GetIsStale()))
                        {
                            AlignFacesToPixelGrid.AlignObject(Stl, false);
                        }
                        foreach (FLinkedCopy Stl in PrintSession.LinkedCopies.Where(a => a.GetIsStale()))
                        {
                            AlignFacesToPixelGrid.AlignObject(Stl, false);
                        }
                    }
                    PrintSession.IsOrthographic = false;
                    PrintSession.ApplyDocumentState(true);
                }
                // Runs once, after all post-steps, whenever the drag ended outside a custom tool.
                PrintSession.RefreshSliceState();
            }
            MessageBus.GetInstance().Publish(new CommitEvent());
            // Hides the attached part on layer 0 again, undoing the ShowForLayer in AttachToPart.
            if (ActivePart != null)
            {
                ActivePart.HideForLayer(0u);
            }

            ActivePart = null;
            Orientation = Matrix42.Identity;
            m_relativeMaxPosition = Vector32.Zero;
            m_relativeMinPosition = Vector32.Zero;
            m_limitDragToBuildPlatform = false;
            m_highlightedFObjects.Clear();
        }

        /// <summary>
        /// Outside a custom tool, the count drops to 0 and every handle flag is cleared; a
        /// SelectionRefreshMessage is published in both cases.
        /// </summary>
        public void ClearSelection()
        {
            if (!PrintSession.IsCustomToolActive())
            {
                m_amountOfSelectedObjects = 0;
                Handles.SetAll(false);
            }
            MessageBus.GetInstance().Publish(new SelectionRefreshMessage());
        }

        public int GetSelectedCount()
        {
            return m_amountOfSelectedObjects;
        }

        public void SetSelectedCount(int amountOfSelectedObjects)
        {
            m_amountOfSelectedObjects = amountOfSelectedObjects;
        }

        /// <summary>
        /// Computes how far a drag may move on each axis: the room between the combined bounds of
        /// all visible models and linked copies and the build box. Everything is reset first, so
        /// any early return leaves m_limitDragToBuildPlatform false and ApplyTranslation does no
        /// clamping. Models are measured by GetClipBox and linked copies by their outlines.
        /// </summary>
        private void updateDragLimits()
        {
            m_relativeMaxPosition = Vector32.Zero;
            m_relativeMinPosition = Vector32.Zero;
            m_limitDragToBuildPlatform = false;
            if (!PrintSession.GetAppSettings().LimitDragToBuildPlatform)
            {
                return;
            }
            if (PrintSession.CountVisibleModels() == 0 && PrintSession.CountVisibleLinkedCopies() == 0)
            {
                return;
            }
            BoundingBox3 buildBox = BuildPlatformTools.GetBuildBox(null, null);
            List<BoundingBox3> bounds = new List<BoundingBox3>();
            foreach (FLinkedCopy linked in PrintSession.GetVisibleLinkedCopies())
            {
                BoundingBox3 outline = linked.CreateOutline(true);
                if (outline != null)
                {
                    bounds.Add(outline);
                }
            }
            foreach (StlModel stl in PrintSession.GetVisibleModels())
            {
                bounds.Add(stl.GetClipBox());
            }
            if (bounds.Count == 0)
            {
                return;
            }
            // Cloning keeps Union from changing the first object's own box.
            BoundingBox3 combined = bounds[0].Clone();
            for (int i = 1; i < bounds.Count; i++)
            {
                combined.Union(bounds[i]);
            }
            // This is the room per axis. With a build box from 0 to 200 and parts spanning 50 to
            // 120, X may move up to +80 and down to -50. The comparison against Zero keeps each
            // limit from crossing it.
            m_relativeMaxPosition = Vector32.Max(buildBox.GetMax() - combined.GetMax(), Vector32.Zero);
            m_relativeMinPosition = Vector32.Min(buildBox.GetMin() - combined.GetMin(), Vector32.Zero);
            m_limitDragToBuildPlatform = true;
        }

        /// <summary>
        /// Draws a shaft from the center to arrowEnd and a tip that extends it by 5/12 of
        /// GumballSize in the same direction. Picking is decided by PrintSession.PickingMode, not
        /// by DrawGumball's isPicking, and in that mode both parts are drawn with id, the same ID
        /// ActivateHandle compares against.
        /// </summary>
        private void drawTranslationArrow(SKColor color, uint id, Vector32 arrowEnd)
        {
            Vector32 direction = arrowEnd - GetPosition();
            Vector32 arrowTip = arrowEnd + direction.Normalized() * 0.41666666f * GumballSize;
            if (PrintSession.PickingMode)
            {
                WireframeRenderer.DrawLineColored(GetPosition(), arrowEnd, id);
                BufferedMesh.DrawLineRaw(arrowEnd, arrowTip, id, 0.5f);
                return;
            }
            WireframeRenderer.DrawLine(GetPosition(), arrowEnd, SkiaHelpers.ToHsla(color), LineWidth);
            BufferedMesh.DrawLine(arrowEnd, arrowTip, SkiaHelpers.ToHsla(color), 0.5f);
        }

        /// <summary>
        /// When picking, the disc is a marker carrying id; otherwise it is a ring in the axis
        /// color, drawn thicker with gumballShaftSize while active. An active disc also gets
        /// concentric markers at 1, 0.75, 0.5 and 0.25 of radius in either mode.
        /// </summary>
        private void drawRotationDisc(Vector32 normal, SKColor color, uint id, bool isPicking, bool isActive, float radius)
        {
            if (isPicking)
            {
                WireframeRenderer.DrawMarkerColored(GetPosition(), normal, radius, id, LineWidth);
            }
            else
            {
                WireframeRenderer.DrawRing(GetPosition(), normal, radius, SkiaHelpers.ToHsla(color), isActive ? gumballShaftSize : LineWidth);
            }
            if (isActive)
            {
                for (int i = 0; i < discLineThicknesses.Length; i++)
                {
                    WireframeRenderer.DrawMarker(GetPosition(), normal, discLineThicknesses[i] * radius, SkiaHelpers.ToHsla(color), 1f);
                }
            }
        }

        /// <summary>
        /// Renders text into a new bitmap of 100 by 20 scaled by the view zoom, so 200 by 40 at
        /// zoom 2. It uploads the bitmap into the single labelTexture and draws it as an overlay
        /// quad at the screen projection of position. The texture is reloaded on every call, and
        /// color overrides the theme header color.
        /// </summary>
        private void drawLabel(string text, Vector32 position, SKColor? color)
        {
            float zoom = AppBootstrap.GetMainForm().View.GetZoom();
            SKColor textColor = UiTheme.GetHeaderColor();
            if (color.HasValue)
            {
                textColor = color.Value;
            }
            int width = (int)(100f * zoom);
            int height = (int)(20f * zoom);
            using (SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(width, height))
            {
                using (SKCanvas canvas = new SKCanvas(bitmap))
                {
                    SKFont font = UiTheme.GetFont(text);
                    // The font is scaled for the bitmap and divided back afterwards, leaving the
                    // object GetFont returned at its earlier size.
                    font.Size *= zoom;
                    SkiaHelpers.DrawLabelBoxCentered(canvas, text, width / 2, height / 2, 6f, font, UiTheme.PickContrastColor(0.3f), textColor, 0f);
                    font.Size /= zoom;
                }
                labelTexture.LoadBitmap(bitmap);
            }
            Vector2 screenPosition = AppBootstrap.GetMainForm().View.ProjectToScreen(position);
            AppBootstrap.GetMainForm().View.BeginOverlay();
            labelTexture.Bind(true);
            // Rounding puts the quad on whole pixels.
            screenPosition.VectorX = (float)Math.Round(screenPosition.VectorX, 0);
            screenPosition.VectorY = (float)Math.Round(screenPosition.VectorY, 0);
            AppBootstrap.GetMainForm().View.planeRenderer.Draw(width, height, screenPosition.VectorX, screenPosition.VectorY, 0.9f);
            labelTexture.Unbind();
            SceneView.FinishFrame();
        }

        /// <summary>
        /// Draws the handles around the center, or with isPicking the ID-carrying shapes. The
        /// distance check runs first, even while a part is attached. The early return comes before
        /// depth testing is turned off, and depth testing is turned back on at the end.
        /// </summary>
        public void DrawGumball(bool isPicking)
        {
            handleBoundingBoxLowerPointCollisionWithGroundPlane();
            if (ActivePart != null)
            {
                return;
            }
            AppBootstrap.GetDeviceService().Disable(EnableCap.DepthTest);
            float discRadius;
            bool isFullView = PrintSession.SupportMode == ViewMode2.Perspective || PrintSession.SupportMode == ViewMode2.Isometric;
            // Handle size follows the view: in perspective, 1/20 of the distance from the center
            // to SliceTop; in isometric, 1/36 of the MinPoint to SliceTop distance; otherwise 75
            // times SliceHeight. In perspective at distance 200, the size is 10, the arrow 4.17,
            // the disc radius 14.17 and the snap threshold 2.
            if (PrintSession.SupportMode == ViewMode2.Perspective)
            {
                GumballSize = (GetPosition() - PrintSession.SliceTop).Length() / 20f;
            }
            else if (PrintSession.SupportMode == ViewMode2.Isometric)
            {
                GumballSize = (PrintSession.MinPoint - PrintSession.SliceTop).Length() / 36f;
            }
            else
            {
                GumballSize = PrintSession.SliceHeight * 75f;
            }
            float arrowLength = 0.41666666f * GumballSize;
            discRadius = GumballSize + arrowLength;
            gumballSnapDistanceThreshold = 0.2f * GumballSize;

            if (ZRotateActive || YRotateActive || XRotateActive)
            {
                if (!isPicking)
                {
                    WireframeRenderer.DrawLine(GetPosition(), GetPosition() + xyzRotationAxis * discRadius, SkiaHelpers.ToHsla(gumballColor), 1f);
                }
            }
            // During a move, a line joins the center as it was before the drag to where
            // Orientation now maps it, showing the offset so far.
            if (XMoveActive || YMoveActive || ZMoveActive || PlaneAActive || PlaneBActive || PlaneCActive)
            {
                WireframeRenderer.DrawLine(GetPosition(), Vector32.Transform(GetPosition(), Orientation), SkiaHelpers.ToHsla(gumballColor), 1f);
            }
            // Everything up to the matching call that uses the inverse is drawn under Orientation,
            // so handles follow the objects during a drag. The thin axis line above is drawn
            // before this call and the thick one after it, so both the start and the turned
            // direction appear.
            PrintSession.SetBaseTransform(Orientation * PrintSession.GetBaseTransform());
            if (ZRotateActive || YRotateActive || XRotateActive)
            {
                if (!isPicking)
                {
                    WireframeRenderer.DrawLine(GetPosition(), GetPosition() + xyzRotationAxis * discRadius, SkiaHelpers.ToHsla(gumballColor), 3f);
                }
            }

            // The Z disc is tied to ScaleFree, the X disc to ScaleEnabled and the Y disc to
            // ScaleUniform. Apart from the full views, each disc appears only in Top for Z, Right
            // or Left for X, and Front for Y.
            if (Handles.ScaleFree)
            {
                if (isFullView || PrintSession.SupportMode == ViewMode2.Top)
                {
                    drawRotationDisc(Vector32.Up, PrintSession.GetAppSettings().ZGumballColor, ROTATING_AROUND_Z_AXIS, isPicking, ZRotateActive, -discRadius);
                }
            }
            if (Handles.ScaleEnabled)
            {
                if (isFullView || PrintSession.SupportMode == ViewMode2.Right || PrintSession.SupportMode == ViewMode2.Left)
                {
                    drawRotationDisc(-Vector32.UnitX, PrintSession.GetAppSettings().XGumballColor, ROTATING_AROUND_X_AXIS, isPicking, XRotateActive, -discRadius);
                }
            }
            if (Handles.ScaleUniform)
            {
                if (isFullView || PrintSession.SupportMode == ViewMode2.Front)
                {
                    drawRotationDisc(-Vector32.Front, PrintSession.GetAppSettings().YGumballColor, ROTATING_AROUND_Y_AXIS, isPicking, YRotateActive, -discRadius);
                }
            }

            // A plane quad appears only when the view direction's component along its normal
            // exceeds 0.4, so with direction (0.3, 0.3, 0.9) only the XY quad is drawn. Each quad
            // sits GumballSize out along its two axes with a side of 0.4 GumballSize.
            Vector32 viewDirection = Vector32.Normalize(PrintSession.SliceTop - GetPosition());
            if (Handles.IsTranslateEnabled() && Math.Abs(viewDirection.Z) > discThicknessOffset)
            {
                Vector32 xyPlaneCenter = GetPosition() + new Vector32(GumballSize, GumballSize, 0f);
                if (isPicking)
                {
                    QuadRenderer.DrawQuadIndexed(xyPlaneCenter, gumballSnapDistanceThreshold * 2f, gumballSnapDistanceThreshold * 2f, Vector32.Up, MOVING_IN_X_Y_PLANE);
                }
                else
                {
                    // The grid mesh is built on the first display draw and reused after that;
                    // picking instead draws a plain quad carrying the plane's ID.
                    if (!xyPlaneGrid.HasLayout())
                    {
                        xyPlaneGrid.BuildEdgeMesh(createPlaneGridLines(PrintSession.GetAppSettings().XGumballColor, PrintSession.GetAppSettings().YGumballColor));
                    }
                    xyPlaneGrid.DrawSegment(xyPlaneCenter, gumballSnapDistanceThreshold * 2f, gumballSnapDistanceThreshold * 2f, Vector32.Up, LineWidth);
                }
            }
            if (Handles.IsRotateEnabled() && Math.Abs(viewDirection.VectorY) > discThicknessOffset)
            {
                Vector32 xzPlaneCenter = GetPosition() + new Vector32(GumballSize, 0f, GumballSize);
                if (isPicking)
                {
                    QuadRenderer.DrawQuadIndexed(xzPlaneCenter, gumballSnapDistanceThreshold * 2f, gumballSnapDistanceThreshold * 2f, Vector32.Front, MOVING_IN_X_Z_PLANE);
                }
                else
                {
                    if (!xzPlaneGrid.HasLayout())
                    {
                        xzPlaneGrid.BuildEdgeMesh(createPlaneGridLines(PrintSession.GetAppSettings().XGumballColor, PrintSession.GetAppSettings().ZGumballColor));
                    }
                    xzPlaneGrid.DrawSegment(xzPlaneCenter, gumballSnapDistanceThreshold * 2f, gumballSnapDistanceThreshold * 2f, Vector32.Front, LineWidth);
                }
            }
            if (Handles.IsRotateAvailable() && Math.Abs(viewDirection.VectorX) > discThicknessOffset)
            {
                Vector32 yzPlaneCenter = GetPosition() + new Vector32(0f, GumballSize, GumballSize);
                if (isPicking)
                {
                    QuadRenderer.DrawQuadIndexed(yzPlaneCenter, gumballSnapDistanceThreshold * 2f, gumballSnapDistanceThreshold * 2f, Vector32.UnitX, MOVING_IN_Y_Z_PLANE);
                }
                else
                {
                    if (!yzPlaneGrid.HasLayout())
                    {
                        yzPlaneGrid.BuildEdgeMesh(createPlaneGridLines(PrintSession.GetAppSettings().ZGumballColor, PrintSession.GetAppSettings().YGumballColor));
                    }
                    yzPlaneGrid.DrawSegment(yzPlaneCenter, gumballSnapDistanceThreshold * 2f, gumballSnapDistanceThreshold * 2f, Vector32.UnitX, LineWidth);
                }
            }

            // Axis arrows have length GumballSize and are tied to Enabled for X, TranslateEnabled
            // for Y and RotateEnabled for Z. Each is left out in the orthographic views named in
            // its condition.
            if (Handles.Enabled && PrintSession.SupportMode != ViewMode2.Right && PrintSession.SupportMode != ViewMode2.Left)
            {
                drawTranslationArrow(PrintSession.GetAppSettings().XGumballColor, MOVING_IN_X_TRANSLATION_DISC, new Vector32(GetPosition().VectorX + GumballSize, GetPosition().VectorY, GetPosition().Z));
            }
            if (Handles.TranslateEnabled && PrintSession.SupportMode != ViewMode2.Front)
            {
                drawTranslationArrow(PrintSession.GetAppSettings().YGumballColor, MOVING_IN_Y_TRANSLATION_DISC, new Vector32(GetPosition().VectorX, GetPosition().VectorY + GumballSize, GetPosition().Z));
            }
            if (Handles.RotateEnabled && PrintSession.SupportMode != ViewMode2.Top && PrintSession.SupportMode != ViewMode2.Bottom)
            {
                drawTranslationArrow(PrintSession.GetAppSettings().ZGumballColor, MOVING_IN_Z_TRANSLATION_DISC, new Vector32(GetPosition().VectorX, GetPosition().VectorY, GetPosition().Z + GumballSize));
            }
            // The scale arrow points at 45 degrees between X and Z, and 0.707 on both axes makes
            // its length about GumballSize. It is drawn only when ShowHandles is set and
            // ProjectionMode is 0.
            if (Handles.ShowHandles && PrintSession.ProjectionMode == 0)
            {
                drawTranslationArrow(SKColors.Purple, SCALING_UNIFORMLY, new Vector32(GetPosition().VectorX + 0.707f * GumballSize, GetPosition().VectorY, GetPosition().Z + 0.707f * GumballSize));
            }
            // The free-movement center quad faces ViewDepth with a side of 0.3 GumballSize and is
            // blended when displayed.
            if (Handles.LockAxes && isFullView)
            {
                if (isPicking)
                {
                    QuadRenderer.DrawQuadIndexed(GetPosition(), GumballSize * 0.3f, GumballSize * 0.3f, PrintSession.ViewDepth, MOVING_IN_XYZ_PLANE);
                }
                else
                {
                    AppBootstrap.GetDeviceService().Enable(EnableCap.Blend);
                    QuadRenderer.DrawQuad(GetPosition(), GumballSize * 0.3f, GumballSize * 0.3f, PrintSession.ViewDepth, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().PlaneGumballColor));
                    AppBootstrap.GetDeviceService().Disable(EnableCap.Blend);
                }
            }
            PrintSession.SetBaseTransform(Orientation.Inverted() * PrintSession.GetBaseTransform());

            // While a handle is active, labels show rotations from lastBoundingBoxRotation and
            // moves from Orientation's translation, to five decimals, placed two handle sizes from
            // the center.
            if (PrintSession.GetAppSettings().GumballDisplayValues && !isPicking)
            {
                Vector32 translation = Orientation.ExtractTranslation();
                if (XRotateActive)
                {
                    drawLabel(lastBoundingBoxRotation.X.ToString("F5") + " °", new Vector32(GetPosition().VectorX, GetPosition().VectorY, GetPosition().Z + GumballSize * 2f), null);
                }
                if (YRotateActive)
                {
                    drawLabel(lastBoundingBoxRotation.Y.ToString("F5") + " °", new Vector32(GetPosition().VectorX, GetPosition().VectorY, GetPosition().Z + GumballSize * 2f), null);
                }
                if (ZRotateActive)
                {
                    drawLabel(lastBoundingBoxRotation.Z.ToString("F5") + " °", new Vector32(GetPosition().VectorX + GumballSize * 2f, GetPosition().VectorY, GetPosition().Z), null);
                }
                if (XMoveActive)
                {
                    drawLabel(translation.VectorX.ToString("F5") + " mm", new Vector32(GetPosition().VectorX, GetPosition().VectorY - GumballSize * 2f, GetPosition().Z), null);
                }
                if (YMoveActive)
                {
                    drawLabel(translation.VectorY.ToString("F5") + " mm", new Vector32(GetPosition().VectorX - GumballSize * 2f, GetPosition().VectorY, GetPosition().Z), null);
                }
                if (ZMoveActive)
                {
                    drawLabel(translation.Z.ToString("F5") + " mm", new Vector32(GetPosition().VectorX - GumballSize * 2f, GetPosition().VectorY, GetPosition().Z), null);
                }
                if (PlaneAActive)
                {
                    drawLabel(translation.VectorX.ToString("F5") + " mm " + translation.VectorY.ToString("F5") + " mm", new Vector32(GetPosition().VectorX - GumballSize * 2f, GetPosition().VectorY - GumballSize * 2f, GetPosition().Z), null);
                }
                if (PlaneCActive)
                {
                    drawLabel(translation.VectorY.ToString("F5") + " mm " + translation.Z.ToString("F5") + " mm", new Vector32(GetPosition().VectorX, GetPosition().VectorY - GumballSize * 2f, GetPosition().Z - GumballSize * 2f), null);
                }
                if (PlaneBActive)
                {
                    drawLabel(translation.VectorX.ToString("F5") + " mm " + translation.Z.ToString("F5") + " mm", new Vector32(GetPosition().VectorX - GumballSize * 2f, GetPosition().VectorY, GetPosition().Z - GumballSize * 2f), null);
                }
            }
            AppBootstrap.GetDeviceService().Enable(EnableCap.DepthTest);
        }

        /// <summary>
        /// True for the axis and plane translation handles; the center handle and an attached part
        /// do not count.
        /// </summary>
        internal bool IsMoving()
        {
            return ZMoveActive || XMoveActive || YMoveActive || PlaneAActive || PlaneCActive || PlaneBActive;
        }

        /// <summary>
        /// True during the drags that leave height unchanged: X, Y or XY-plane moves, Z rotation,
        /// or an attached part, which moves in XY. The distance display runs only then.
        /// </summary>
        internal bool HasEditableSelection()
        {
            return XMoveActive || YMoveActive || PlaneAActive || ZRotateActive || ActivePart != null;
        }

        // Other names callers use for the members above.
        public bool IsDragging => IsInteracting;
        public Matrix42 DragMatrix => Orientation;
        public bool HasDragMatrix() => IsMoving();
        public bool IsDrawReady() => HasEditableSelection();
        /// <summary>
        /// Returns a reference, so a caller that changes it changes Handles itself.
        /// </summary>
        public ref GumballFlags Gizmo => ref Handles;
        public void SetGizmoMode(int amountOfSelectedObjects) => SetSelectedCount(amountOfSelectedObjects);
        /// <summary>
        /// Refresh and MarkDirty are the same call, and both reset Orientation and the handle flags
        /// through RecalculateCenter.
        /// </summary>
        public Vector32 Refresh() => RecalculateCenter();
        public Vector32 MarkDirty() => RecalculateCenter();

        /// <summary>
        /// Builds a 2 by 2 grid over the unit square from -0.5 to 0.5: three lines along X in
        /// firstColor and three along Y in secondColor. DrawGumball draws it with a center, a size
        /// and a normal.
        /// </summary>
        private List<DimensionLine> createPlaneGridLines(SKColor firstColor, SKColor secondColor)
        {
            List<DimensionLine> lines = new List<DimensionLine>();
            lines.Add(new DimensionLine(new Vector32(-0.5f, -0.5f, 0f), new Vector32(0.5f, -0.5f, 0f), firstColor, null, 1f, false, false));
            lines.Add(new DimensionLine(new Vector32(-0.5f, 0f, 0f), new Vector32(0.5f, 0f, 0f), firstColor, null, 1f, false, false));
            lines.Add(new DimensionLine(new Vector32(-0.5f, 0.5f, 0f), new Vector32(0.5f, 0.5f, 0f), firstColor, null, 1f, false, false));
            lines.Add(new DimensionLine(new Vector32(-0.5f, -0.5f, 0f), new Vector32(-0.5f, 0.5f, 0f), secondColor, null, 1f, false, false));
            lines.Add(new DimensionLine(new Vector32(0f, -0.5f, 0f), new Vector32(0f, 0.5f, 0f), secondColor, null, 1f, false, false));
            lines.Add(new DimensionLine(new Vector32(0.5f, -0.5f, 0f), new Vector32(0.5f, 0.5f, 0f), secondColor, null, 1f, false, false));
            return lines;
        }

        /// <summary>
        /// Calls Apply on the label texture and the three grids; no other state is touched.
        /// </summary>
        public void Dispose()
        {
            labelTexture?.Apply();
            xyPlaneGrid?.Apply();
            yzPlaneGrid?.Apply();
            xzPlaneGrid?.Apply();
        }

        //handles collision detection
        private void handleBoundingBoxLowerPointCollisionWithGroundPlane()
        {
            // Draws the nearest XY gap under 10 mm between the support paths of visible models and
            // those of their neighbours, as a red line with a distance label. It runs only when
            // the ground-plane collision setting is on, its toolbar command is supported and a
            // height-keeping drag is in progress.
            if (!PrintSession.GetAppSettings().CollisionDetectionGroundPlane) { return; }
            if (!ToolbarCommands.CollisionGroundPlane.IsSupported()) { return; }
            if (!HasEditableSelection()) { return; }
            float raySize = 10;
            // Built from Orientation, this moves each model's support path points by the current
            // drag before distances are measured.
            Category2 dragTransform = new Category2(ref Orientation);
            List<StlModel> stls = PrintSession.GetVisibleModels();
            if (stls.Count == 0)
            {
                // With no visible models, the attached part is checked on its own.
                if (ActivePart != null) { stls.Add(ActivePart); }
            }
            foreach (StlModel stl in stls)
            {
                if (stl.isComputingSupports) { continue; }
                BoundingBox3 triangle = stl.GetClipBox().Clone();
                // Except during Z rotation, the clip box is moved by Orientation. It is then
                // widened by 10 in X and Y only, so neighbours within that range are tested.
                if (!ZRotateActive)
                {
                    triangle.TransformCorners(ref Orientation);
                }
                triangle.Inflate(raySize, raySize, 0f);
                if (stl.supportPaths != null)
                {
                    // Neighbours are the models GetIsStale does not mark, or, with an attached
                    // part, every model with a different Id.
                    List<StlModel> RenderedObjects = PrintSession.Models.Where(a => !a.GetIsStale()).ToList();
                    if (ActivePart != null) { RenderedObjects = PrintSession.Models.Where(a => a.Id != stl.Id).ToList(); }
                    foreach (StlModel currentLoop in RenderedObjects)
                    {
                        if (currentLoop.supportPaths != null && !currentLoop.isComputingSupports && triangle.IntersectsXY(currentLoop.GetClipBox()))
                        {
                            float minIntersectDist = float.MaxValue;
                            Vector32 point1FromMinIntersectDist = Vector32.Zero;
                            Vector32 point2FromMinIntersectDist = Vector32.Zero;
                            foreach (PolygonNode triangle1 in stl.supportPaths)
                            {
                                Vector2[] intersectPositions1Transformed = new Vector2[triangle1.Points.Length];
                                for (int s = 0; s < intersectPositions1Transformed.Length; s++)
                                {
                                    Vector2.Transform(ref triangle1.Points[s], ref dragTransform, out intersectPositions1Transformed[s]);
                                }
                                foreach (PolygonNode triangle2 in currentLoop.supportPaths)
                                {
                                    float intersectDist = GeometryHelpers.ComputePolygonDistance(intersectPositions1Transformed, triangle2.Points, out Vector2 point1FromIntersectDist, out Vector2 point2FromIntersectDist);
                                    // Only a positive distance that is below 10 and below the best
                                    // so far counts; a result of -1 instead draws that neighbour
                                    // polygon in red.
                                    if (intersectDist > 0 && intersectDist < minIntersectDist && intersectDist < raySize)
                                    {
                                        minIntersectDist = intersectDist;
                                        // The closest points are lifted to Z 0.05.
                                        point1FromMinIntersectDist = new Vector32(point1FromIntersectDist, 0.05f);
                                        point2FromMinIntersectDist = new Vector32(point2FromIntersectDist, 0.05f);
                                    }
                                    else if (intersectDist == -1f)
                                    {
                                        Matrix42 identity = Matrix42.Identity;
                                        triangle2.Draw(0.01f, SKColors.Red, ref identity, 5f, false);
                                    }
                                }
                            }

                            // The best gap is drawn per neighbour, since minIntersectDist restarts
                            // for each one. A red line joins the two closest points, the label
                            // sits 10 above their midpoint, and a red line rises from Z 0 to the
                            // label; points (0,0) and (4,0) put the label at (2, 0, 10.05).
                            if (minIntersectDist < float.MaxValue)
                            {
                                WireframeRenderer.DrawLine(point1FromMinIntersectDist, point2FromMinIntersectDist, SkiaHelpers.ToHsla(SKColors.Red), 2f);
                                Vector32 middle = (point1FromMinIntersectDist + point2FromMinIntersectDist) / 2f + new Vector32(0f, 0f, 10f);
                                string distStr = string.Concat(StringPool.GetString(313620596), minIntersectDist.ToString("F2"), " mm");
                                WireframeRenderer.DrawLine(new Vector32(middle.ProjectXY(), 0f), middle, SkiaHelpers.ToHsla(SKColors.Red), 2f);
                                drawLabel(distStr, middle, SKColors.Red);
                            }
                        }
                    }
                }
            }
        }
    }
}
