/*
 * Provides a visible command that prints the current machine's id and name to the headless output
 * when it is executed. It fails when no machine is set, and Persist prints its title with one
 * pooled substring removed.
 */
using System;
using System.Text;

using DAL;

using FArtBasics.Measurements;

using MiteZa.objects;

internal sealed class ShowSelectedItemCommand : DocumentBase
{
    public ShowSelectedItemCommand()
        : base(StringPool.GetString(313595980))
    {
        SetTag(StringPool.GetString(313595956));
        SetDescription(StringPool.GetString(313595956));
        SetExpanded(false);

        SetVisible(true);
        SetPriority(0); // priority
    }



    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return StringPool.GetString(313595956);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return StringPool.GetString(313595956);
    }


    /// <summary>
    /// Adds nothing beyond the base class, so changing the item has no extra effect.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public override CommandResult Execute(params string[] args)
    {
        // Succeeds only when a current machine exists. Otherwise nothing is written and Error is
        // returned.
        if (PrintSession.GetCurrentMachine() != null)
        {
            AppBootstrap.WriteHeadlessLine(PrintSession.GetCurrentMachine().Id.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentMachine().Name);
            return CommandResult.Success;
        }
        return CommandResult.Error;
    }
    public override void Persist()
    {
        // Every occurrence of the pooled substring is removed from the title before it is written.
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
    }
}
