/*
 * Closes open boundary loops of a chosen STL model's first child mesh by adding triangles at
 * suitable corners, first as a preview and then as a recorded change. A target is picked at
 * construction when the choice is clear, or comes from a picked support segment. setNewTarget
 * rebuilds the mesh's indexed boundary loops and then refreshes. Each refresh runs updatePreview
 * on the main thread, which calls closeBoundaryLoops on the live mesh without applying it and
 * draws the returned triangles. OnSecondaryChanged runs closeBoundaryLoops on a clone with apply
 * set, can smooth vertices by crease level, and records the clone against the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class MeshPanel : ComponentBase
{
    /// <summary>
    /// Model whose first child every preview and apply step casts to ConnectedMesh; null until a
    /// model is chosen, and set back to null by Dispose.
    /// </summary>
    private StlModel? target;
    private Label2 toolBoxView = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString331());
    private GridLayout mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
    private TextBox2 currentTarget = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313617678), string.Empty);
    private TextBox2 currentInfo = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313607768), string.Empty);
    /// <summary>
    /// Number of passes closeBoundaryLoops makes over each loop; a later pass can close corners
    /// formed by edges created in an earlier one.
    /// </summary>
    private IntEditor maximumLoop = AppBootstrap.ViewRegistry.CreateRangeItem(StringPool.GetString(313617914), 1, 1, 30, 1, StringPool.GetString(313760863));
    /// <summary>
    /// Upper limit for the angle from MathUtil.AngleBetween; closeBoundaryLoops leaves wider
    /// corners open.
    /// </summary>
    private NumericInput angleFlatTolerance = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313617899), 150, 10, 170, 1, ResourceKeys.ThirdKey);
    private Label2 advancedLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString1702());
    private GridLayout advancedLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
    private IPreviewItem changeBackgroundColor = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313617878), ResourceStrings.LocalizedString1702(), true);
    /// <summary>
    /// Crease-level threshold: the preview marks vertices whose level equals it, and the apply step
    /// smooths vertices whose level is at least 0 and below it.
    /// </summary>
    private IntEditor minSid = AppBootstrap.ViewRegistry.CreateRangeItem(StringPool.GetString(313617861), 3, 0, 5, 1, StringPool.GetString(313760863));
    /// <summary>
    /// Number of smoothing rounds run on apply; 0 runs none. It has no change handler, so editing
    /// it does not refresh the preview.
    /// </summary>
    private IntEditor maxSidUpperBound = AppBootstrap.ViewRegistry.CreateRangeItem(StringPool.GetString(313617836), 1, 0, 10, 1, StringPool.GetString(313760863));
    private HashSet<Guid> excludedIds = new HashSet<Guid>();

    public MeshPanel(Document owner)
    : base(owner, ToolbarCommands.ExtrudeOpen)
    {
        Initialize();
        currentTarget.SetTitle(ResourceStrings.GetText269());
        // Subscriptions are keyed by this instance's id: ConnectionSet updates the triangle count,
        // a picked support segment replaces the target, and a document reset reruns the preview.
        MessageBus.GetInstance().Subscribe<ConnectionSet>(OnTimerTick, GetInstanceId());
        MessageBus.GetInstance().Subscribe<SupportSegmentData>(onSupportPicked, GetInstanceId());
        MessageBus.GetInstance().Subscribe<DocumentResetMessage>(scsNewSelection, GetInstanceId());
        // The two crease inputs are visible only while changeBackgroundColor is set; the selection
        // handler in OnInitialized reapplies this rule.
        maxSidUpperBound.SetIsVisible(changeBackgroundColor.GetValue());
        minSid.SetIsVisible(changeBackgroundColor.GetValue());
        // One visible model is taken first; otherwise the first model for the view is taken when
        // GetModelCountCategory returns 1; otherwise the panel starts with no target.
        if (PrintSession.CountVisibleModels() == 1)
        {
            setNewTarget(PrintSession.GetVisibleModels().First());
            return;
        }
        if (PrintSession.GetModelCountCategory() == 1)
        {
            setNewTarget(PrintSession.GetModelsForView().First());
        }
    }

    protected override void CreateControls()
    {
        BuildThreeColumnLayout();

        mainLayout.AddColumns(new float[] { 50, 50 });
        mainLayout.AddRow(new object[] { ResourceStrings.ResourceString332() });
        currentTarget.MakeReadOnly();
        mainLayout.AddRow(new object[] { ResourceStrings.ResourceString313708502(), currentTarget });
        currentInfo.MakeReadOnly();
        mainLayout.AddRow(new object[] { ResourceStrings.ResourceString305(), currentInfo });
        angleFlatTolerance.SetNote(ResourceStrings.ResourceText147());
        mainLayout.AddRow(new object[] { ResourceStrings.ResourceText146(), angleFlatTolerance });
        maximumLoop.SetNote(ResourceStrings.LocalizedString264());
        mainLayout.AddRow(new object[] { ResourceStrings.LocalizedString263(), maximumLoop });

        advancedLayout.AddColumns(new float[] { 50, 50 });
        advancedLayout.AddRow(new object[] { ResourceStrings.LocalizedString1722() });
        advancedLayout.AddRow(new object[] { changeBackgroundColor });
        advancedLayout.AddRow(new object[] { ResourceStrings.ResourceText290(), minSid });
        maxSidUpperBound.SetNote(ResourceStrings.LocalizedString264());
        advancedLayout.AddRow(new object[] { ResourceStrings.LocalizedString263(), maxSidUpperBound });

        toolBoxView.AddChild(mainLayout);
        advancedLabel.AddChild(advancedLayout);
        source.AddItems(new INamedObject[] { toolBoxView, advancedLabel, layout });
    }

    /// <summary>
    /// Setup event connections
    /// </summary>
    protected override void OnInitialized()
    {
        // Changing the loop count, the angle tolerance or minSid reruns the preview.
        maximumLoop.AddChanged(onValueChanged);
        angleFlatTolerance.AddValueChanged(onValueChanged);
        minSid.AddChanged(onValueChanged);
        // The panel refreshes after the toggle because the preview draws crease markers only while
        // changeBackgroundColor is set.
        changeBackgroundColor.AddSelectionChanged((sender, e) =>
        {
            maxSidUpperBound.SetIsVisible(changeBackgroundColor.GetValue());
            minSid.SetIsVisible(changeBackgroundColor.GetValue());
            RefreshPanel();
        });
    }

    /// <summary>
    /// Trigger the optimized mesh calculations
    /// </summary>
    private void onValueChanged(object? sender, EventArgs? e) =>
        RefreshPanel();

    private void scsNewSelection(DocumentResetMessage a) =>
        RefreshPanel();

    /// <summary>
    /// Handle the object picke
    /// </summary>
    private void onSupportPicked(SupportSegmentData a)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313617815));
        ToolbarCommands.DeselectAll.RaiseChanged();
        setNewTarget(a.model);
    }

    /// <summary>
    /// Update the info label
    /// </summary>
    protected void OnTimerTick(ConnectionSet a)
    {
        currentInfo.SetTitle(AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItemCount().ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541());
    }

    /// <summary>
    /// Set the new target for this formular
    /// </summary>
    private void setNewTarget(StlModel a)
    {
        AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
        //If we are trying to set the new target with an empty result..
        if(a==null)
        {
            // A null model only resets the shown title; target keeps its previous value.
            currentTarget.SetTitle(ResourceStrings.GetText269());
            return;
        }
        //Update the current target
        target = a;
        currentTarget.SetTitle(a.Name);
        // Boundary loops are rebuilt while the busy indicator shows and before RefreshPanel lets
        // closeBoundaryLoops read them through CollectLoops. The cast throws if the first child is
        // not a ConnectedMesh.
        SelectionHelper.ShowBusy();
        ((ConnectedMesh)a.GetChildren().First()).BuildBoundaryLoopsIndexed();
        SelectionHelper.HideBusy();
        //Trigger the calculation
        RefreshPanel();
    }

    /// <summary>
    /// Returns the added triangles as Triangle2 built from world-space points. It works on a copy
    /// of the triangle array and rewrites in place the loop lists that CollectLoops returned. Only
    /// when apply is true is the grown array written back.
    /// </summary>
    private List<Triangle2> closeBoundaryLoops(ConnectedMesh item, bool apply)
    {
        // Each IndexPair is a boundary edge between two vertex indices. Marker is an index into
        // the triangle array, and -2 marks an edge with no face to look up. Edges created here
        // carry the new face's index.
        List<List<IndexPair>> loops = item.CollectLoops();
        List<Triangle2> resultList = new List<Triangle2>();
        Triangle[] triangles = item.CopyTriangles();
        float angleTolerance = angleFlatTolerance.GetValue();
        foreach (var tmpLine in loops)
        {
            // Each pass walks the loop once and then replaces it with the edges it kept or
            // created, so the next pass sees a loop no longer than before.
            for (int i = 0; i < maximumLoop.GetValue(); i++)
            {
                List<Triangle> addedFaces = new();
                List<IndexPair> keptLines = new();
                for (int lid = 0; lid < tmpLine.Count; lid++)
                {
                    IndexPair lineSegment1 = tmpLine[lid];
                    // Each segment forms a corner with the next one at their shared vertex; the
                    // modulo wraps around, so with 4 segments lid 3 pairs with segment 0.
                    IndexPair lineSegment2 = tmpLine[(lid + 1) % tmpLine.Count];
                    // Consecutive edges that have the same Marker are never closed; the first edge
                    // is kept as it is.
                    if(lineSegment1.Marker == lineSegment2.Marker)
                    {
                        keptLines.Add(lineSegment1);
                    }
                    else
                    {
                        // At the wrap-around step the corner is skipped when the first segment's
                        // edge no longer has neighbour -1, as happens when that segment was closed
                        // at lid 0 in this pass.
                        if(lid==tmpLine.Count-1 && lineSegment2.Marker != -2)
                        {
                            int edgeIndex = triangles[lineSegment2.Marker].GetEdgeIndex(lineSegment2.FirstIndex, lineSegment2.SecondIndex);
                            if (triangles[lineSegment2.Marker].Neighbors[edgeIndex] != -1)
                            {
                                keptLines.Add(lineSegment1);
                                continue;
                            }
                        }
                        // A face added in this pass stores its closing edge as Vertices[0] to
                        // Vertices[1]; if either segment is the reverse of such an edge, the
                        // corner is kept for a later pass.
                        if (addedFaces.FindAll(f => f.Vertices[1] == lineSegment1.FirstIndex && f.Vertices[0] == lineSegment1.SecondIndex).Count > 0)
                        {
                            //This line might already be split
                            keptLines.Add(lineSegment1);
                            continue;
                        }
                        else if (addedFaces.FindAll(f => f.Vertices[1] == lineSegment2.FirstIndex && f.Vertices[0] == lineSegment2.SecondIndex).Count > 0)
                        {
                            //This line might already be split
                            keptLines.Add(lineSegment1);
                            continue;
                        }

                        var firstPoint = item.GetWorldVertexAt(lineSegment1.FirstIndex);
                        var cornerPoint = item.GetWorldVertexAt(lineSegment1.SecondIndex);
                        var lastPoint = item.GetWorldVertexAt(lineSegment2.SecondIndex);
                        // normal follows the winding first, last, corner used for the new face;
                        // maxEdge, the longest side, sets the distance scales below.
                        var normal = Vector32.Cross(cornerPoint - lastPoint, firstPoint - cornerPoint).Normalized();
                        var edgeToFirst = firstPoint - cornerPoint;
                        var edgeToLast = lastPoint - cornerPoint;
                        var closingEdge = firstPoint - lastPoint;
                        var center = 0.33333334f * (firstPoint + cornerPoint + lastPoint);
                        float maxEdgeSquared = Math.Max(Math.Max(edgeToFirst.LengthSquared(), edgeToLast.LengthSquared()), closingEdge.LengthSquared());
                        float maxEdge = (float)Math.Sqrt(maxEdgeSquared);

                        // The normals of the adjacent faces are summed. If the sum points the same
                        // way as cornerNormal, the reverse of normal, the corner stays open. When
                        // neither segment has a face, or the normals cancel, this test is skipped.
                        var neighborNormal = Vector32.Zero;
                        if (lineSegment1.Marker != -2) neighborNormal += triangles[lineSegment1.Marker].Normal;
                        if (lineSegment2.Marker != -2) neighborNormal += triangles[lineSegment2.Marker].Normal;
                        if (neighborNormal != Vector32.Zero)
                        {
                            var cornerNormal = Vector32.Cross(cornerPoint - firstPoint, lastPoint - cornerPoint).Normalized();
                            if (Vector32.Dot(neighborNormal.Normalized(), cornerNormal) > 0f)
                            {
                                keptLines.Add(lineSegment1); continue;
                            }
                        }
                        // For example, a corner measured at 160 is kept open when the tolerance is
                        // 150.
                        if (MathUtil.AngleBetween(edgeToFirst, edgeToLast) > angleTolerance)
                        {
                            keptLines.Add(lineSegment1);
                        }
                        else
                        {
                            //Check if there are other points nearby
                            bool is_candidate = false;
                            // Every loop's vertices, taken as each segment's FirstIndex, are
                            // tested except the corner's three; any vertex found close to the
                            // triangle blocks the corner.
                            foreach(List<IndexPair> tmppLine in loops)
                            {
                                foreach(IndexPair line in tmppLine)
                                {
                                    int candidatId = line.FirstIndex;
                                    if(lineSegment1.FirstIndex != candidatId && lineSegment1.SecondIndex != candidatId
                                        && lineSegment2.SecondIndex != candidatId)
                                    {
                                        var candidatePoint = item.GetWorldVertexAt(candidatId);
                                        Vector32 distance = candidatePoint - center;
                                        // Only points whose squared distance to the centroid is at
                                        // most 2·maxEdge² are tested; for sides 3, 4 and 5 that
                                        // allows up to 50.
                                        if (distance.LengthSquared() <= 2f * maxEdgeSquared)
                                        {
                                            LightBeam beam = new LightBeam(normal, center);
                                            var projected = beam.SnapToLine(candidatePoint);
                                            // The point is snapped with a beam at the centroid
                                            // along normal and then compared with the nearest
                                            // point of the triangle. An offset under 5% of maxEdge
                                            // counts as close: 0.25 for sides 3, 4 and 5.
                                            Vector32 offset = Intersections.ClosestPointOnTriangle(new Vector32[] { firstPoint, lastPoint, cornerPoint }, normal, projected) - projected;
                                            if (offset.Length() < maxEdge * 0.05f){
                                                is_candidate = true;
                                            }
                                        }
                                    }
                                }
                                if (is_candidate) break;
                            }
                            if (is_candidate)
                            {
                                keptLines.Add(lineSegment1); continue;
                            }
                            //Create new triangle
                            Triangle2 added_triangle = new(firstPoint, lastPoint, cornerPoint);
                            // The corner is closed: its triangle is returned, and one edge from
                            // the first start to the second end replaces both segments and carries
                            // the new face's index.
                            resultList.Add(added_triangle);
                            // New faces are numbered after the existing array and the faces added
                            // so far in this pass. For example, 100 triangles and 2 added faces
                            // give 102, which is where the face lands when it is appended at the
                            // end of the pass.
                            int newFaceIndex = triangles.Length + addedFaces.Count;
                            IndexPair createdLine = new(lineSegment1.FirstIndex, lineSegment2.SecondIndex, newFaceIndex);
                            keptLines.Add(createdLine);
                            // Skipping the next index stops the consumed second segment from
                            // starting another corner.
                            lid++;
                            //Update the arrays
                            Triangle newFace1 = new(lineSegment1.FirstIndex, lineSegment2.SecondIndex, lineSegment1.SecondIndex, normal, -1, lineSegment2.Marker, lineSegment1.Marker);
                            newFace1.Normal = newFace1.ComputeNormal(item.GetVertices());
                            addedFaces.Add(newFace1);
                            // The faces owning the two segments record the new face as the
                            // neighbour on that edge, which the wrap-around check above reads.
                            if (lineSegment1.Marker > -2)
                            {
                                int firstEdge = triangles[lineSegment1.Marker].GetEdgeIndex(lineSegment1.FirstIndex, lineSegment1.SecondIndex);
                                triangles[lineSegment1.Marker].Neighbors[firstEdge] = newFaceIndex;
                            }
                            if (lineSegment2.Marker > -2)
                            {
                                int secondEdge = triangles[lineSegment2.Marker].GetEdgeIndex(lineSegment2.FirstIndex, lineSegment2.SecondIndex);
                                triangles[lineSegment2.Marker].Neighbors[secondEdge] = newFaceIndex;
                            }
                        }
                    }
                }
                // The loop is rewritten in place, and the grown triangle array becomes the base
                // for the next pass.
                tmpLine.Clear();
                tmpLine.AddRange(keptLines);
                Triangle[] newTriangles = new Triangle[triangles.Length + addedFaces.Count];
                Array.Copy(triangles, newTriangles, triangles.Length);
                Array.Copy(addedFaces.ToArray(), 0, newTriangles, triangles.Length, addedFaces.Count);
                triangles = newTriangles;
            }
        }
        if (apply) item.SetTriangles(triangles);
        return resultList;
    }

    protected override void OnSecondaryChanged(object? sender, EventArgs? e)
    {
        //Make sure a valid target exists
        if (target == null) return;
        // Applying needs a target that SelectionHelper can select; otherwise nothing changes.
        if (!SelectionHelper.SelectItem(target)) return;

        AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
        SelectionHelper.ShowBusy();

        CompositeNode composite = new CompositeNode();
        // The work is done on a clone of the target's first child mesh, which is bound to the
        // target through the recorded action.
        var mesh = (ConnectedMesh)((ConnectedMesh)target.GetChildren().First()).Clone();
        closeBoundaryLoops(mesh, true);
        mesh.BuildCreaseEdges(0, 100, false);

        //Initialize the check for the change background color
        if (changeBackgroundColor.GetValue())
        {
            var configuredMinSid=minSid.GetValue();
            var configuredMaxSid=maxSidUpperBound.GetValue();
            // Vertices whose level is 0 or more and below minSid are smoothed maxSidUpperBound
            // times. For example, minSid 3 with levels -1, 0, 2, 3 selects indices 1 and 2.
            var creaseLevels = mesh.ComputeCreaseLevels(configuredMinSid);
            List<int> smoothIndices=new List<int>();
            for(int i=0;i< creaseLevels.Length;i++)
            {
                if (creaseLevels[i] < configuredMinSid && creaseLevels[i] > -1)
                    smoothIndices.Add(i);
            }
            for (int i = 0; i < configuredMaxSid; i++)
                mesh.SmoothVerticesAt(smoothIndices);
            mesh.Invalidate();
        }

        // The target is bound to the changed clone inside one composite, which is recorded on the
        // active document.
        composite.Add(new ItemBinding2(target, mesh));
        PrintSession.ActiveDocument.RecordAction(composite, false);

        //Reset the preview to the change result.
        setNewTarget(target);

        SelectionHelper.HideBusy();
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
    }

    /// <summary>
    /// All preview work is marshalled to the main thread through SelectionHelper.InvokeOnMain.
    /// </summary>
    protected override void RefreshPanel() =>
        SelectionHelper.InvokeOnMain(updatePreview);

    public override void Dispose()
    {
        base.Dispose();
        AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
        target = null;
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        toolBoxView.SetIsVisible(active);
    }

    /// <summary>
    /// Update the information field
    /// </summary>
    private void updatePreview()
    {
        // isLoaded stays set for the length of the update and is cleared at the end, also when
        // there is no target.
        isLoaded = true;
        if (target != null)
        {
            AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
            AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
            SelectionHelper.ShowBusy();
            ConnectedMesh mesh = (ConnectedMesh)target.GetChildren().First();
            DebugDraw.FlushShapes();
            AppBootstrap.GetMainForm().Canvas.ResetScene();
            if (changeBackgroundColor.GetValue())
            {
                int[] creaseLevels = mesh.ComputeCreaseLevels(minSid.GetValue());
                for (int i = 0; i < creaseLevels.Length; i++)
                {
                    // Only vertices whose crease level equals minSid exactly are marked, unlike
                    // the apply step, which smooths those below it.
                    if (creaseLevels[i] == minSid.GetValue())
                    {
                        Vector32 vertex = mesh.GetWorldVertexAt(i);
                        AppBootstrap.GetMainForm().Canvas.AddTarget(vertex);
                    }
                }
            }
            // apply is false, so the live mesh keeps its faces and only the returned triangles are
            // drawn.
            List<Triangle2> addedTriangles = closeBoundaryLoops(mesh, false);
            AppBootstrap.GetMainForm().Canvas.selectionTriangles.AddItems(addedTriangles, false);
            currentInfo.SetTitle(AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItemCount().ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541());
            SelectionHelper.HideBusy();
            MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
        }
        isLoaded = false;
    }
}
