using System;
using System.Collections.Generic;
using MiteZa.objects;

/// <summary>
/// Opens ObjectGraphPage on the selected parts: the part chosen there takes the meshes of the
/// others as supports.
/// </summary>
internal sealed class SupportGroupCommand : DocumentBase
{
    public SupportGroupCommand() : base(nameof(ToolbarCommands.SupportGroup))
    {
        SetTag(nameof(ToolbarCommands.SupportGroup));
        SetDescription(nameof(ToolbarCommands.SupportGroup));
        SetItemType(typeof(SupportTipLayoutCommand));
        SetCategory(ResourceStrings.GetText051());
    }

    public override string GetToolName() { return nameof(ToolbarCommands.SupportGroup); }
    public override string GetToolDescription() { return nameof(ToolbarCommands.SupportGroup); }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // One part to receive supports and at least one to give its meshes are needed.
        if (!SelectionHelper.SelectMultipleOrWarn(false))
            return;

        List<StlModel> models = PrintSession.GetVisibleModels();

        new ObjectGraphPage(AppBootstrap.ResourceProvider.CreateEntry(nameof(ToolbarCommands.SupportGroup), true), models).Update();
    }
}
