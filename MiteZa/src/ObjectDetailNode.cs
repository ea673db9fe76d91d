/*
 * Tree node that, when clicked, finds the print marker whose job id equals the stored parent id,
 * makes it the selected one and raises the job-properties command.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Runtime.CompilerServices;    
internal sealed class ObjectDetailNode : FTreeListObjects.FTreeNode
{
    private Guid _parentObjectId;

    public ObjectDetailNode(Guid a)
        : base(ResourceStrings.LocalizedString190(), null)
    {
        FParentObjectId = a;
    }

    public Guid FParentObjectId
    {
        get => _parentObjectId;

        set => _parentObjectId = value;
    }

    public override void Click()
    {
        base.Click();
        SelectMatchingItem();
    }

    public void SelectMatchingItem()
    {
        // With no match the method returns early and every marker is left untouched.
        var a = PrintSession.Markers.FirstOrDefault(IsParentJob);

        if (a == null)
        {
            return;
        }

        // The match is also in this list, so it is reset as well before its layer index is set to
        // 0.
        foreach (var a1 in PrintSession.Markers)
        {
            a1.Reset();
        }

        a.SetLayerIndex(0u);

        ToolbarCommands.ShowJobProperties.RaiseChanged(EventArgs.Empty);
    }

    private bool IsParentJob(PrintJob a)
    {
        return a.GetJobId() == FParentObjectId;
    }
}
