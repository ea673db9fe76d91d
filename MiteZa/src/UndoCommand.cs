/*
 * Registers an Edit-menu command that undoes the last action on PrintSession.ActiveDocument. It
 * does so both when Execute is called, which then returns Success, and whenever OnChanged fires.
 */
using System;
using FKey = MiteZa.fservices.KeyService.FKey;

[MenuItem("Undo", CommandCategory.Edit, "Will undo the last command.", 0)]
internal sealed class UndoCommand : DocumentBase
{

public UndoCommand() : base(StringPool.GetString(313774085))
{
SetTag(StringPool.GetString(313732820));

SetDescription(StringPool.GetString(313714520));

// The FKey values are combined with bitwise OR into a single key value.
SetKey(FKey.Escape | FKey.F7 | FKey.F15 | FKey.A | FKey.Control);

SetHidden(true);
SetVisible(true);

SetPriority(0);

SetItemType(typeof(ActionView));

SetCategory(StringPool.GetString(313760837));

SetDeletable(false);
SetDraggable(false);
}

public override string GetToolName()
=> ResourceStrings.GetString089();

public override string GetToolDescription()
=> ResourceStrings.GetString090();

protected override void OnChanged(EventArgs e)
{
// The base handler runs first, then the undo.
base.OnChanged(e);

PrintSession.ActiveDocument.Undo();
}

public override CommandResult Execute(params string[] args)
{
PrintSession.ActiveDocument.Undo();

return CommandResult.Success;
}
}
