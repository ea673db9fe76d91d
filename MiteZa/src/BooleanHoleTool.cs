/*
 * Defines a mesh-menu tool that, when triggered, registers a hole-cutting command with the print
 * session and opens a settings panel bound to the current support profile's drainage hole
 * settings. The constructor sets its tag, description, item glyph type and category. OnChanged
 * drives activation, and CancelHoleCreation clears the active flag.
 */
using System;

[MenuItem(CommandCategory.Mesh, "\r\nOnce you hollowed your object you might want to add holes to let resin escape during printing. \r\nThis is done with the add boolean hole tool. This tool difference from the normal hole in the fact that it creates a direct operation on your mesh. \r\n")]
internal sealed partial class BooleanHoleTool : DocumentBase
{
    public BooleanHoleTool() : base(StringPool.GetString(313759392))
    {
        base.SetTag(StringPool.GetString(313737076));
        SetDescription(StringPool.GetString(313737049));
        SetItemType(typeof(GroundShapes));
        SetCategory(ResourceStrings.LocalizedString125());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.GetText021();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.GetText022();
    }


    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // The command pairs CutHole as the confirm action with CancelHoleCreation as the cancel
        // action, and PreviewHoleAxis is attached below as its on-command callback.
        var command = new ActionCommand(ResourceStrings.GetText020(), CutHole, CancelHoleCreation, true);

        command.SetOnCommand(AddHoleTool.PreviewHoleAxis);

        // Highlighting, activation and opening the panel happen only when the session accepts the
        // command; otherwise nothing else changes.
        if (PrintSession.SetActiveTool(command, false))
        {
            SetHighlighted(true);
            SetActive(true);
            var document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 panel = new(document, true, PrintSession.GetCurrentSupportProfile().DrainageHoleSettings);
            AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
        }
    }


    public void CancelHoleCreation() => SetActive(false);
}
