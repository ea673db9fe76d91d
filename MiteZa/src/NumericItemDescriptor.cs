/*
 * Keeps three kinds of screen state in step with the current print session: a shader setup page
 * fed with session and view values, two property bags for settings, and a tree panel listing
 * session objects. ViewStateSnapshot.ApplyViewState reads PrintSession, the app settings and
 * StructureModel, then writes each value into one of its writer fields in a fixed order.
 * PartListPanel subscribes to four message types when it is built, and every handler ends in
 * RefreshTree. RefreshTree hands SyncTreeNodes to SelectionHelper.InvokeOnMain, which adds,
 * updates and removes nodes so that the tree matches the session's models, linked copies and
 * markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;
using FTreeListObjects;

/// <summary>
/// A SetupPage built under a fixed page name. Each public field is a writer created from an image
/// resource name, and ApplyViewState fills all of them on every call.
/// </summary>
internal sealed class ViewStateSnapshot : SetupPage
{
    public SegmentTransformer layoutState = new SegmentTransformer("eye.png");
    public SegmentTransformer selectionColorState = new("eye-slash.png");
    public ItemPositionSetter viewportState = new("edit.png");
    public ValueWriter showFlag = new("axi-test.png");
    public ValueWriter extendedFlag = new("localize.png");
    public ValueWriter flags = new("checkerboard.png");
    public ValueWriter sizeValue = new("highlight.png");
    public ValueWriter modeValue = new("blend-mode.png");
    public ValueWriter scaleValue = new("test.png");
    public ViewStateSnapshot() : base("OBJECTPORPETPANEL")
    {
        string layoutKey = "eficigododuCTBOJBEPBUSOBJ";
        AddVertexShader("CONTROLOBJECTPORPETPAN", new string[3]
        {
            "no",
            "yes",
            "button"
        });
        AddFragmentShader(layoutKey);
    }

    /// <summary>
    /// Load and ApplyTransform get this method's own parameter copies by ref, so any reassignment
    /// they make stays inside this call and never reaches the caller's variables.
    /// </summary>
    public void ApplyViewState(Matrix42 op, ColorValue p, uint flag, int test, RenderPass shape)
    {
        Load(ref op);

        layoutState.ApplyTransform(ref p);


        // The adjacent-selection color comes from the app settings and is converted with ToHsla
        // before it is handed to its writer.
        ColorValue selectionColor = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().SupportAdjacentSelectionColor);

        selectionColorState.ApplyTransform(ref selectionColor);


        Vector32 sliceRange = PrintSession.GetSliceRange();

        viewportState.ApplyPosition(ref sliceRange);


        showFlag.SetValue(PrintSession.History.IsInteracting);


        // Unlike showFlag, this flag is also true while RenderableMesh.IsRendering holds. For
        // example, with no interaction but a render in progress, showFlag gets false and
        // extendedFlag gets true.
        extendedFlag.SetValue(PrintSession.History.IsInteracting || RenderableMesh.IsRendering);


        // The caller's flag is forwarded only while PrintSession.PickingMode is set; otherwise 0 is
        // written.
        if(!PrintSession.PickingMode)
        {
            flag = 0;
        }

        // The uint is cast to int. In an unchecked context, a flag above int.MaxValue is written
        // as a negative number.
        flags.SetValue((int)flag);


        sizeValue.SetValue(test);


        // scaleValue receives the lattice mode as an integer, and modeValue below receives the
        // shape argument. The field names are used as they stand.
        scaleValue.SetValue((int)StructureModel.GetLatticeMode());


        modeValue.SetValue((int)shape);
    }

    /// <summary>
    /// Adds nothing to the base reset.
    /// </summary>
    public override void ResetProgram()
    {
        base.ResetProgram();
    }
}

/// <summary>
/// A mutable bag of settings for one numeric item. The setters store values without checking them,
/// so nothing enforces min &lt;= current &lt;= max, a positive step, or alarm limits inside the
/// range. Unset fields stay 0, null or false.
/// </summary>
internal sealed class NumericItemDescriptor
{
    private string kind;
    private int currentValue;
    private int defaultValue;
    private int maxValue;
    private int minValue;

    private int maxAlarmValue;

    private int minAlarmValue;
    // 最小单位
    private int stepValue;
    private string toolTip;
    private string showName;
    private string unit;
    private bool isVisible;

    private bool isEnabled;
    // 数值类型
    public string Kind
    {
        get
        {
            return kind;
        }

        set
        {
            kind = value;
        }
    }
    public int currentvalue
    {
        get
        {
            return currentValue;
        }

        set
        {
            currentValue = value;
        }
    }
    public int defaultvalue
    {
        get
        {
            return defaultValue;
        }

        set
        {
            defaultValue = value;
        }
    }
    public int maxvalue
    {
        get
        {
            return maxValue;
        }

        set
        {
            maxValue = value;
        }
    }
    public int minvalue
    {
        get
        {
            return minValue;
        }

        set
        {
            minValue = value;
        }
    }

    public int maxalarmvalue
    {
        get
        {
            return maxAlarmValue;
        }

        set
        {
            maxAlarmValue = value;
        }
    }
    public int minalarmvalue
    {
        get
        {
            return minAlarmValue;
        }

        set
        {
            minAlarmValue = value;
        }
    }
    public int stepvalue
    {
        get
        {
            return stepValue;
        }

        set
        {
            stepValue = value;
        }
    }
    public string tooltip
    {
        get
        {
            return toolTip;
        }

        set
        {
            toolTip = value;
        }
    }
    public string showname
    {
        get
        {
            return showName;
        }

        set
        {
            showName = value;
        }
    }
    public string Unit
    {
        get
        {
            return unit;
        }

        set
        {
            unit = value;
        }
    }
    public bool visible
    {
        get
        {
            return isVisible;
        }

        set
        {
            isVisible = value;
        }
    }
    public bool enable
    {
        get
        {
            return isEnabled;
        }

        set
        {
            isEnabled = value;
        }
    }
}

/// <summary>
/// A bag of settings for an item chosen from lists. The list setters store the reference they are
/// given, so a caller who changes that list later also changes what this object exposes. Both lists
/// stay null until they are assigned.
/// </summary>
internal sealed class ProjectType
{
    // 数值类型
    private string kind;
    private int currentValue;
    private int defaultValue;
    private string toolTip;
    private string showName;
    private bool isVisible;
    private bool isEnabled;
    private List<string> showList;
    private List<string> valueList;
    public string Kind
    {
        get
        {
            return kind;
        }

        set
        {
            kind = value;
        }
    }

    public int currentvalue
    {
        get
        {
            return currentValue;
        }

        set
        {
            currentValue = value;
        }
    }

    public int defaultvalue
    {
        get
        {
            return defaultValue;
        }

        set
        {
            defaultValue = value;
        }
    }

    public string tooltip
    {
        get
        {
            return toolTip;
        }

        set
        {
            toolTip = value;
        }
    }

    public string showname
    {
        get
        {
            return showName;
        }

        set
        {
            showName = value;
        }
    }

    public bool visible
    {
        get
        {
            return isVisible;
        }

        set
        {
            isVisible = value;
        }
    }
    public bool enable
    {
        get
        {
            return isEnabled;
        }

        set
        {
            isEnabled = value;
        }
    }

    public List<string> showlist
    {
        get
        {
            return showList;
        }

        set
        {
            showList = value;
        }
    }
    public List<string> valuelist
    {
        get
        {
            return valueList;
        }

        set
        {
            valueList = value;
        }
    }
}

internal sealed class PartListPanel : ComponentBase
{
    private ITreeNodeHost treeHost;
    private GridLayout gridLayout;
    private IScene scene;
    private List<FTreeNode> pendingNodes = new List<FTreeNode>();
    /// <summary>
    /// Initialize runs before the subscriptions. All four subscriptions are registered under
    /// GetInstanceId(), and every handler ignores its payload and only calls RefreshTree.
    /// </summary>
    public PartListPanel(Document tabWithTextBox) : base(tabWithTextBox, ResourceStrings.ResourceString313727444() + StringPool.GetString(313623006) + ResourceStrings.ResourceString313782957(), typeof(PartListIcon))
    {
        Initialize();

        MessageBus.GetInstance().Subscribe<SelectionArgs>(new Action<SelectionArgs>(OnSelectionChanged), GetInstanceId());

        MessageBus.GetInstance().Subscribe<ViewResetMessage>(new Action<ViewResetMessage>(OnBvvMessage), GetInstanceId());


        MessageBus.GetInstance().Subscribe<RefreshMessage>(new Action<RefreshMessage>(OnZzMessage), GetInstanceId());


        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(new Action<AreasChangedArgs>(OnAreasChanged), GetInstanceId());
    }

    protected override void CreateControls()
    {
        // Creates the tree host and adds it to source. SyncTreeNodes relies on this, because
        // treeHost is null until this method has run.
        treeHost = AppBootstrap.ViewRegistry.CreateTreeNodeHost(ResourceStrings.ResourceString313727444(), 150, 16);
        source.AddItems(new INamedObject[] { treeHost });
    }

    private void OnAreasChanged(AreasChangedArgs et)
    {
        RefreshTree();
    }

    private void OnSelectionChanged(SelectionArgs sled)
    {
        RefreshTree();
    }

    public void OnZzMessage(RefreshMessage obj)
    {
        RefreshTree();
    }

    public void OnBvvMessage(ViewResetMessage op)
    {
        RefreshTree();
    }

    public void RefreshTree()
    {
        // Message handlers never call SyncTreeNodes directly. They all pass it through
        // SelectionHelper.InvokeOnMain.
        SelectionHelper.InvokeOnMain(SyncTreeNodes);
    }

    protected override void RefreshPanel()
    {
        // The net effect is that isLoaded is false when this method returns.
        isLoaded = true;
        isLoaded = false;
    }

    public void DisableTreeView()
    {
        source.Enabled = false;
    }
    public void EnableTreeView()
    {
        source.Enabled = true;
    }
    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Secondary changes are ignored by this panel.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Runs one pass for each collection, then a removal pass. Models and linked copies are matched
    /// on Id, and markers on GetJobId(). Each lookup scans all nodes, so the cost grows with
    /// objects times nodes. A node found by id is cast to the node type for that collection, so an
    /// id shared by two collections would throw InvalidCastException.
    /// </summary>
    private void SyncTreeNodes()
    {
        foreach (var r in PrintSession.Models)
        {
            var node = treeHost.GetNodes().FirstOrDefault(a => a.FObjectId.Equals(r.Id));
            if (node == null)
            {
                treeHost.AddNode(new ObjectTreeNode(r));
                continue;
            }

            ((ObjectTreeNode)node).LoadFromObject(r);
        }

        // Linked copies are matched the same way as models, but they are built as LinkedCopyNode
        // and updated with UpdateFrom.
        foreach (var l in PrintSession.LinkedCopies)
        {


            var r = treeHost.GetNodes().FirstOrDefault(a => a.FObjectId.Equals(l.Id));
            if (r == null)
            {
                treeHost.AddNode(new LinkedCopyNode(l));
                continue;
            }

            ((LinkedCopyNode)r).UpdateFrom(l);
        }

        foreach (var q in PrintSession.Markers)
        {


            // Markers are matched on GetJobId() instead of an Id property.
            var r = treeHost.GetNodes().FirstOrDefault(a => a.FObjectId.Equals(q.GetJobId()));
            if (r == null)
            {
                treeHost.AddNode(new SceneObjectNode(q));
                continue;
            }

            ((SceneObjectNode)r).LoadFrom(q);
        }

        // ToList takes a snapshot so that RemoveNode does not change the sequence being looped
        // over. For example, a node whose id belonged to a deleted model has zero matches in all
        // three collections, so it is removed.
        foreach (var r in treeHost.GetNodes().ToList())
        {
            if(PrintSession.LinkedCopies.Count(a => a.Id.Equals(r.FObjectId)) == 0 && PrintSession.Models.Count(a => a.Id.Equals(r.FObjectId)) == 0 && PrintSession.Markers.Count(a => a.GetJobId().Equals(r.FObjectId)) == 0)
            {
                treeHost.RemoveNode(r);
            }
        }
        // The rows are refreshed once, after all adds, updates and removals are done.
        treeHost.RefreshRows();
    }
}
