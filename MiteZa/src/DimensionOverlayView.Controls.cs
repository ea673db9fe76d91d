using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed partial class DimensionOverlayView
{
    /// <summary>
    /// The panel takes its name and icon from the edit-support command that opens it. The values
    /// are loaded by ReloadFromSelection, which the command calls right after opening or when it reuses the panel;
    /// selection and picked-group messages reload them as well.
    /// </summary>
    public DimensionOverlayView(Document document) : base(document, ToolbarCommands.SupportEdit)
    {
        models = new List<StructureModel>();
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionMessage, GetInstanceId());
        MessageBus.GetInstance().Subscribe<ShapeGroup>(OnShapeGroupChanged, GetInstanceId());
    }

    /// <summary>
    /// The diagram with the original toggle below it, then one group per part of a support: tip,
    /// main beams with their shape, curves and base. The panel has no apply button (edits are made
    /// as the values change), so the two-column layout holds only the close control.
    /// </summary>
    protected override void CreateControls()
    {
        IServiceFactory f = AppBootstrap.ViewRegistry;
        BuildTwoColumnLayout();
        // DrawDiagram lays its points out for a 240 by 120 control.
        previewImage = f.CreateImageItem(240, 120, null, null, null);
        originalToggle = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
        optionsGrid = f.CreateMultiGroupItem(null);
        optionsGrid.AddColumns(100f);
        optionsGrid.AddRow(previewImage);
        optionsGrid.AddRow(originalToggle);

        tipWidthInput = CreateSizeInput(f);
        tipContactInput = CreateSizeInput(f);
        tipJointInput = CreateSizeInput(f);
        tipLabel = f.CreateGroupItem(string.Empty, null);
        tipGrid = CreateGroupGrid(f, tipLabel, tipWidthInput, tipContactInput, tipJointInput);

        upperBeamInput = CreateSizeInput(f);
        lowerBeamInput = CreateSizeInput(f);
        shapeSelector = f.CreateEnumItem<FSupportGeometryType>(string.Empty, string.Empty);
        beamLabel = f.CreateGroupItem(string.Empty, null);
        beamGrid = CreateGroupGrid(f, beamLabel, upperBeamInput, lowerBeamInput, shapeSelector);

        curveXInput = CreateSizeInput(f);
        curveYInput = CreateSizeInput(f);
        curveLabel = f.CreateGroupItem(string.Empty, null);
        curveGrid = CreateGroupGrid(f, curveLabel, curveXInput, curveYInput);

        baseHeightInput = CreateSizeInput(f);
        baseDepthInput = CreateSizeInput(f);
        baseWidthInput = CreateSizeInput(f);
        baseLabel = f.CreateGroupItem(string.Empty, null);
        baseGrid = CreateGroupGrid(f, baseLabel, baseHeightInput, baseDepthInput, baseWidthInput);

        source.AddItems(new INamedObject[] { optionsGrid, tipLabel, beamLabel, curveLabel, baseLabel, layout });
    }

    private static NumericInput CreateSizeInput(IServiceFactory f)
    {
        return f.CreateBoxItem(string.Empty, 0f, 0f, 1000f, 0.1f, string.Empty, string.Empty);
    }

    private static GridLayout CreateGroupGrid(IServiceFactory f, Label2 label, params INamedObject[] controls)
    {
        GridLayout grid = f.CreateMultiGroupItem(null);
        grid.AddColumns(100f);
        foreach (INamedObject control in controls)
        {
            grid.AddRow(control);
        }
        label.AddChild(grid);
        return grid;
    }

    public void ReloadFromSelection()
    {
        LoadFromSelection();
    }

    /// <summary>
    /// Collects the selected structures again and shows the values of the first element of each
    /// kind, read the way the handlers write them. isLoading keeps the filled values from being
    /// written back as an edit.
    /// </summary>
    private void LoadFromSelection()
    {
        isLoading = true;
        models = CollectFaces();
        BeamNode tip = EnumerateNodes(NodeKind.Tip).FirstOrDefault();
        if (tip != null)
        {
            tipWidthInput.SetValue(tip.Width);
            if (tip.Connections.Count == 1)
            {
                tipContactInput.SetValue(WidthAt(tip.Connections[0], tip));
            }
            BeamNode joint = tip.Connections.Select((Beam beam) => beam.GetOppositeNode(tip)).FirstOrDefault((BeamNode node) => node.Alignment == NodeKind.Joint);
            if (joint != null)
            {
                tipJointInput.SetValue(joint.Width);
            }
        }
        Beam main = EnumerateLinks(BeamKind.Main, true).FirstOrDefault();
        if (main != null)
        {
            upperBeamInput.SetValue(WidthAt(main, main.GetHigherNode()));
            lowerBeamInput.SetValue(WidthAt(main, main.GetLowerNode()));
        }
        Beam beamWithShape = EnumerateLinks(BeamKind.Main, false).FirstOrDefault();
        if (beamWithShape != null)
        {
            shapeSelector.SetValue(beamWithShape.Shape.ToGeometryType());
        }
        BeamElement curve = EnumerateCurves().FirstOrDefault();
        if (curve != null)
        {
            curveXInput.SetValue(curve.SectionWidth);
            curveYInput.SetValue(curve.SectionHeight);
        }
        BeamNode baseNode = EnumerateNodes(NodeKind.Base).FirstOrDefault();
        if (baseNode != null)
        {
            baseHeightInput.SetValue(baseNode.Height);
            baseDepthInput.SetValue(baseNode.Depth);
            baseWidthInput.SetValue(baseNode.Width);
        }
        isLoading = false;
        RenderOverlay();
    }

    /// <summary>
    /// A beam keeps one width per end: StartWidth at its start node, EndWidth at the other.
    /// </summary>
    private static float WidthAt(Beam beam, BeamNode node)
    {
        return beam.StartNode == node ? beam.StartWidth : beam.EndWidth;
    }
}
