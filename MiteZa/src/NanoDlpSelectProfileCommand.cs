/*
 * Headless command that selects one print profile of the current machine by its id. Execute
 * validates the arguments into settings, and Select checks that the current machine has exactly
 * one profile with that id. Select then makes it current through PrintSession and prints the
 * chosen id and name. Persist writes the title plus a description of default settings.
 */
using MiteZa.fsettings;
using System;
using System.Linq;

/// <summary>
/// Command that selects a print profile of the current machine
/// </summary>
internal sealed class NanoDlpSelectProfileCommand : DocumentBase
{
    public NanoDlpSelectProfileCommand()
        : base(StringPool.GetString(313594806))
    {
        SetTag(StringPool.GetString(313594779));
        SetDescription(StringPool.GetString(313594779));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(1);
    }

    public override string GetToolName()
    {
        return StringPool.GetString(313594779);
    }

    public override string GetToolDescription()
    {
        return StringPool.GetString(313594779);
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public CommandResult Select(PrintProfileSettings settings)
    {
        // Count != 1 rejects both a missing id and a duplicated one, so two profiles sharing the
        // id return Error without selecting either.
        if (PrintSession.GetCurrentMachine().printprofiles.Count(p => p.PId.Equals(settings.PrintProfileId)) != 1)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313594757));
            return CommandResult.Error;
        }

        PrintSession.SelectPrintProfile(settings.PrintProfileId);
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651067) + PrintSession.GetCurrentPrintProfile().PId.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentPrintProfile().PName);
        return CommandResult.Success;
    }

    public override CommandResult Execute(params string[] args)
    {
        PrintProfileSettings settings = new PrintProfileSettings();
        // Invalid arguments stop here, before any profile lookup.
        if (!settings.ValidateFilters(args))
        {
            return CommandResult.InvalidArguments;
        }

        return Select(settings);
    }

    public override void Persist()
    {
        // The settings object is freshly constructed, so the output describes its default state
        // rather than any arguments passed to Execute.
        PrintProfileSettings cModel = new();
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + cModel.DescribeProperties());
    }
}
