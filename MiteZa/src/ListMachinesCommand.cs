/*
 * Headless command that prints one line per configured machine: its id, a separator, its name, and
 * a suffix when the machine is reported outdated. Persist prints the command's title with one
 * substring removed.
 */
using System;

internal sealed class ListMachinesCommand : DocumentBase
{
    public ListMachinesCommand() : base(StringPool.GetString(313595165))
    {
        SetTag(StringPool.GetString(313595139));
        SetDescription(StringPool.GetString(313595139));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(0);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText064();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText064();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public override CommandResult Execute(params string[] args)
    {
        foreach (MiteZa.fsettings.Machine machine in PrintSession.GetAppSettings().Machines2)
        {
            string suffix = string.Empty;
            // The outdated check runs only after the version list has loaded; until then no
            // machine gets the suffix.
            if (PrintSession.IsVersionListLoaded && PrintSession.IsMachineOutdated(machine))
            {
                suffix = StringPool.GetString(313595374);
            }

            AppBootstrap.WriteHeadlessLine(machine.Id.ToString() + StringPool.GetString(313760837) + machine.Name + suffix);
        }

        // The result is Success whether or not any machines are configured.
        return CommandResult.Success;
    }

    public override void Persist()
    {
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
    }
}
