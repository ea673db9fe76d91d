/*
 * Sets up an editor panel and hands almost all of its behaviour to a proxy. Every EditorController
 * method except the constructor builds an object array and calls Invoke on
 * EmbeddedResources.Instance() with the resource stream and a fixed string key. The constructor
 * runs the base constructor and lets BuildLayout fill the control fields through ref parameters.
 * It then pushes the returned caption and three flags onto the view and calls Setup. The event
 * handlers pass this, the sender and the event args, while Update, RefreshView and RefreshControls
 * pass only this. EmptyPanel is a command whose handler is cleared and whose Activate does
 * nothing.
 */
using SkiaSharp;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

sealed class EditorController : ControlPanelBase
{
    /// <summary>
    /// Kept from the constructor; the same manager is also passed straight to Setup.
    /// </summary>
    private LicenseManager licenseManager;

    private bool isInitialized;

    /// <summary>
    /// These control fields start null and are filled by BuildLayout through its ref parameters, in
    /// the order they are listed in that call.
    /// </summary>
    private Label2 label1;

    private GridLayout layout1;

    private StatusLabel status1;

    private StatusLabel status2;

    private ProgressBar progressBar;

    private IFileEntry entry1;

    private Label2 label2;

    private GridLayout layout2;

    private TextBox2 textBox;

    private IFileEntry entry2;

    private IFileEntry entry3;

    private StatusLabel status3;

    private IFileEntry entry4;

    private Label2 label3;

    private GridLayout layout3;

    private IFileEntry entry5;

    private StatusLabel status4;

    private IFileEntry entry6;

    /// <summary>
    /// The hidden BuildLayout routine creates the controls and picks the caption and the three
    /// view flags; they are applied to the view as the base constructor applies its own. The
    /// caption starts as the view's title, so it stays when the routine sets none. Setup then
    /// hands the routine the licence manager.
    /// </summary>
    public EditorController(IPanelView view, LicenseManager manager) : base(view, view.Caption(), true, true, false)
    {
        licenseManager = manager;
        // These locals start from the values given to the base constructor (caption, true, true,
        // false), so any flag BuildLayout leaves alone is written back to the view unchanged.
        string title = view.Caption();
        bool acceptEnabled = true;
        bool locked = true;
        bool isChecked = false;
        // BuildLayout may replace its first ref argument. target absorbs that, so view stays the
        // object passed in, and target is not read afterwards.
        IPanelView target = view;
        BuildLayout(ref target, ref title, ref acceptEnabled, ref locked, ref isChecked, ref label1, ref layout1, ref status1, ref status2,
            ref progressBar, ref entry1, ref label2, ref layout2, ref textBox, ref entry2, ref entry3, ref status3,
            ref entry4, ref label3, ref layout3, ref entry5, ref status4, ref entry6, view);
        // The view is updated only after BuildLayout returns, so it receives whatever caption and
        // flags that call left in the locals.
        view.Caption(title);
        view.SetAcceptEnabled(acceptEnabled);
        view.SetLocked(locked);
        view.SetChecked(isChecked);
        // Setup runs last and receives this, so by then each control field holds what BuildLayout
        // returned.
        Setup(manager, view);
    }

    public override void Update()
    {
        // Passes only this, with a key of its own; RefreshView and RefreshControls follow the same
        // pattern.
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "](YghoCDE^", new object[] { this });
    }

    private void RefreshView()
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "M\"^N6oCDF\"", new object[] { this });
    }

    protected override void OnSecondaryChanged(object a, EventArgs d)
    {
        // Each of the eight handlers in this class passes this, the sender and the event args, in
        // that order, with a key of its own.
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "p%J(NoCDF_", new object[] { this, a, d });
    }

    private void OnInput1Changed(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "GP:_%oCDFj", new object[] { this, a, d });
    }

    private void OnInput2Changed(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "JbJd/oCDFp", new object[] { this, a, d });
    }

    private void OnInput3Changed(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "cM$r'oCDFr", new object[] { this, a, d });
    }

    private void OnInput4Changed(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "eFrS-oCDFt", new object[] { this, a, d });
    }

    private void OnInput5Changed(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "&bbnioCDFW", new object[] { this, a, d });
    }

    private void OnInput6Changed(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "rq?$WoCDF]", new object[] { this, a, d });
    }

    private void RefreshControls()
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "p\\+:PoCDE`", new object[] { this });
    }

    protected override void OnPrimaryChanged(object a, EventArgs d)
    {
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "AG5]goCDF`", new object[] { this, a, d });
    }

    private static void BuildLayout(ref IPanelView view, ref string title, ref bool first, ref bool second, ref bool third,
        ref Label2 firstLabel, ref GridLayout firstLayout, ref StatusLabel firstStatus, ref StatusLabel secondStatus,
        ref ProgressBar progress, ref IFileEntry firstEntry, ref Label2 secondLabel, ref GridLayout secondLayout,
        ref TextBox2 input, ref IFileEntry secondEntry, ref IFileEntry thirdEntry, ref StatusLabel thirdStatus,
        ref IFileEntry fourthEntry, ref Label2 thirdLabel, ref GridLayout thirdLayout, ref IFileEntry fifthEntry,
        ref StatusLabel fourthStatus, ref IFileEntry sixthEntry, IPanelView owner)
    {
        // Indices 0 to 23 follow the parameter order, and the copy-back below reads the same
        // indices. Adding or reordering a parameter therefore means changing both lists.
        object[] args = new object[]
        {
            view, title, first, second, third, firstLabel, firstLayout, firstStatus, secondStatus, progress,
            firstEntry, secondLabel, secondLayout, input, secondEntry, thirdEntry, thirdStatus, fourthEntry,
            thirdLabel, thirdLayout, fifthEntry, fourthStatus, sixthEntry, owner
        };
        CoreProxy proxy = EmbeddedResources.Instance();
        Stream stream = EmbeddedResources.GetResourceStream();
        try
        {
            proxy.Invoke(stream, "qtB^ToCDF1", args);
        }
        finally
        {
            // This runs in finally, so the ref values are written back even when Invoke throws,
            // and an entry Invoke did not change keeps its old value. Each cast throws if an entry
            // holds an object of another type. owner at index 23 is not copied back because it is
            // not a ref parameter.
            view = (IPanelView)args[0];
            title = (string)args[1];
            first = (bool)args[2];
            second = (bool)args[3];
            third = (bool)args[4];
            firstLabel = (Label2)args[5];
            firstLayout = (GridLayout)args[6];
            firstStatus = (StatusLabel)args[7];
            secondStatus = (StatusLabel)args[8];
            progress = (ProgressBar)args[9];
            firstEntry = (IFileEntry)args[10];
            secondLabel = (Label2)args[11];
            secondLayout = (GridLayout)args[12];
            input = (TextBox2)args[13];
            secondEntry = (IFileEntry)args[14];
            thirdEntry = (IFileEntry)args[15];
            thirdStatus = (StatusLabel)args[16];
            fourthEntry = (IFileEntry)args[17];
            thirdLabel = (Label2)args[18];
            thirdLayout = (GridLayout)args[19];
            fifthEntry = (IFileEntry)args[20];
            fourthStatus = (StatusLabel)args[21];
            sixthEntry = (IFileEntry)args[22];
        }
    }

    private void Setup(LicenseManager manager, IPanelView view)
    {
        // Receives this, the manager and the view, after the control fields have been filled.
        EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "AG5]goCDEm", new object[] { this, manager, view });
    }
}

sealed class EmptyPanel : ActionCommandBase
{
    /// <summary>
    /// The base gets a resource text and three false flags. SetOnCommand(null) leaves the command
    /// with no handler, and Activate is empty.
    /// </summary>
    public EmptyPanel() : base(ResourceStrings.ResourceText254(), false, false, false)
    {
        this.SetOnCommand(null);
    }

    public override void Activate()
    {
    }
}
