/*
 * Runs as a headless command that prints each print profile of a machine as its id, a separator
 * string and its name. The machine is the one named by the MachineId option, or the current
 * machine when that option is Guid.Empty. Persist prints the command title, with one substring
 * removed, followed by the option descriptions.
 */
using MiteZa.fsettings;
using System;
using System.Linq;

internal sealed class MachineProfileCommand : DocumentBase
{
    public MachineProfileCommand() : base(StringPool.GetString(313595459))
    {
        SetTag(StringPool.GetString(313595426));
        SetDescription(StringPool.GetString(313595426));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(1);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313702958();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313702958();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public CommandResult ExecuteOptions(MachineIdSettings options)
    {
        Guid targetId = PrintSession.GetCurrentMachine().Id;
        if (options.MachineId != Guid.Empty)
        {
            targetId = options.MachineId;
        }

        // The Count check returns Error before SingleOrDefault can yield null for an unknown id.
        if (PrintSession.GetAppSettings().Machines2.Count(m => m.Id == targetId) == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651007));
            return CommandResult.Error;
        }

        Machine machine = PrintSession.GetAppSettings().Machines2.SingleOrDefault(m => m.Id.Equals(targetId));
        foreach (PrintProfile profile in machine.printprofiles)
        {
            AppBootstrap.WriteHeadlessLine(profile.PId.ToString() + StringPool.GetString(313760837) + profile.PName);
        }
        return CommandResult.Success;
    }

    public override CommandResult Execute(params string[] args)
    {
        MachineIdSettings options = new MachineIdSettings();
        // Rejected arguments give InvalidArguments. Otherwise the same options object goes on to
        // ExecuteOptions.
        if (!options.ValidateFilters(args))
        {
            return CommandResult.InvalidArguments;
        }
        return ExecuteOptions(options);
    }

    public override void Persist()
    {
        MachineIdSettings options = new MachineIdSettings();
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + options.DescribeProperties());
    }
}
