/*
 * Prints the value of one named setting property to headless output. The string-argument Execute
 * creates a SettingItem5 and checks the arguments with ValidateFilters, then calls the typed
 * Execute. That method chooses a settings object by SettingType, looks up the property by
 * reflection and writes either its value or an error line. Persist writes the command title with a
 * pooled substring removed, followed by the item's property description.
 */
using MiteZa.fsettings;
using System;
using System.Linq;

internal sealed class SettingQueryCommand : DocumentBase
{
    public SettingQueryCommand() : base(StringPool.GetString(313595910))
    {
        SetTag(StringPool.GetString(313596142));
        SetDescription(StringPool.GetString(313596142));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(2);
    }

    public override string GetToolName()
    {
        return StringPool.GetString(313596142);
    }

    public override string GetToolDescription()
    {
        return StringPool.GetString(313596142);
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public CommandResult Execute(SettingItem5 paramsArg)
    {
        // Application settings are the fallback for any SettingType other than print profile,
        // machine or support profile.
        object? realcfg = PrintSession.GetAppSettings();
        if (paramsArg.SettingType == MiteZa.fsettings.FSettingType.PrintProfile)
        {
            realcfg = PrintSession.GetCurrentPrintProfile();
        }
        else if (paramsArg.SettingType == MiteZa.fsettings.FSettingType.Machine)
        {
            realcfg = PrintSession.GetCurrentMachine();
        }
        else if (paramsArg.SettingType == MiteZa.fsettings.FSettingType.SupportProfile)
        {
            realcfg = PrintSession.GetCurrentSupportProfile();
        }

        // Matching is exact and case-sensitive over the public properties of the chosen object's
        // runtime type; FirstOrDefault gives null when none match.
        var prop = realcfg.GetType().GetProperties().FirstOrDefault(a => a.Name.Equals(paramsArg.Name));
        if (prop == null)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313596127) + paramsArg.Name);
            return CommandResult.Error;
        }
        else
        {
            // A property that holds null prints an empty line and still counts as success.
            AppBootstrap.WriteHeadlessLine(prop.GetValue(realcfg)?.ToString() ?? string.Empty);
            return CommandResult.Success;
        }
    }

    public override CommandResult Execute(params string[] args)
    {
        SettingItem5 paramsArg = new SettingItem5();
        // When ValidateFilters returns false, no lookup runs and InvalidArguments is returned.
        if (!paramsArg.ValidateFilters(args))
        {
            return CommandResult.InvalidArguments;
        }
        return Execute(paramsArg);

    }

    public override void Persist()
    {
        SettingItem5 item = new SettingItem5();
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + item.DescribeProperties());
    }
}
