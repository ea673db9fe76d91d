/// <summary>
/// Registers a menu command that asks the active document to redo. Both a change notification and
/// Execute call Redo, and Execute reports success without checking the outcome. The constructor
/// sets the tag, description, item type, key combination, display flags and category from pooled
/// strings. Persist writes the title, with a pooled substring removed, as a headless line.
/// </summary>
[MenuItem("Redo", CommandCategory.Edit, "Will redo the last command that was undone.", 0)]
internal sealed class RedoCommand : DocumentBase
{
    public RedoCommand() : base(StringPool.GetString(313774323))
    {
        this.SetTag(StringPool.GetString(313727873));
        this.SetDescription(StringPool.GetString(313701405));
        this.SetItemType(typeof(ArcSample2));
        this.SetKey(MiteZa.fservices.KeyService.FKey.F7 | MiteZa.fservices.KeyService.FKey.F15 | MiteZa.fservices.KeyService.FKey.A | MiteZa.fservices.KeyService.FKey.Control);
        this.SetFrozen(true);
        this.SetHidden(true);
        this.SetVisible(true);
        this.SetPriority(0);
        this.SetCategory(StringPool.GetString(313760837));
        this.SetDeletable(false);
        this.SetDraggable(false);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727873();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313701405();
    }

    protected override void OnChanged(System.EventArgs a)
    {
        // Base handling runs first, then the redo.
        base.OnChanged(a);
        PrintSession.ActiveDocument.Redo();
    }

    public override CommandResult Execute(params string[] a)
    {
        // The arguments are ignored.
        PrintSession.ActiveDocument.Redo();
        return CommandResult.Success;
    }

    public override void Persist()
    {
        AppBootstrap.WriteHeadlessLine(this.Title().Replace(StringPool.GetString(313782613), string.Empty));
    }
}
