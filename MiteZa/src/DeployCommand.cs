/*
 * Lists the support profiles of one machine found in the app settings. Execute creates a
 * MachineIdentity and has it validate the argument strings, then passes it to Deploy. Deploy takes
 * the identity's machine id or falls back to the session's current machine. It then writes one
 * headless output line per profile of that machine. Persist writes the title plus a description of
 * a fresh identity's properties.
 */
using System;
using System.Linq;
using MiteZa.fsettings;

internal sealed class DeployCommand : DocumentBase
{
    public DeployCommand()
        : base("cmception")
    {
        SetTag("center/busy");
        SetDescription("center/busy");
        SetExpanded(false);
        SetVisible(true);
        SetPriority(1);
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString2842();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString2842();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public CommandResult Deploy(MachineIdentity identity)
    {
        var machineId = PrintSession.GetCurrentMachine().Id;
        // An empty Guid means no machine was named, so the current session machine stays selected.
        if (identity.MachineId != Guid.Empty)
        {
            machineId = identity.MachineId;
        }

        var count = PrintSession.GetAppSettings().Machines2.Count(m => m.Id == machineId);

        // Returning Error here keeps the lookup below from getting null; more than one entry with
        // the same id would make SingleOrDefault throw instead.
        if (count == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651007));
            return CommandResult.Error;
        }

        var machine = PrintSession.GetAppSettings().Machines2.SingleOrDefault(m => m.Id.Equals(machineId));
        foreach (var profile in machine.supportprofiles)
        {
            // Each line holds the profile's SId followed by its SName.
            AppBootstrap.WriteHeadlessLine(profile.SId.ToString() + " (" + profile.SName);
        }

        return CommandResult.Success;
    }

    public override CommandResult Execute(params string[] args)
    {
        var command = new MachineIdentity();
        if (!command.ValidateFilters(args))
        {
            return CommandResult.InvalidArguments;
        }

        return Deploy(command);
    }

    public override void Persist()
    {
        var command = new MachineIdentity();
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + " (" + command.DescribeProperties());
    }
}
