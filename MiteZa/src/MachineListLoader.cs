using System;
using System.Collections.Generic;
using System.Threading;
using MiteZa.fsettings;

/// <summary>
/// Console command (hidden group, between the list of configured machines and the list of print
/// profiles) that lists the machines of the online machine library: one headless line per entry
/// with its type id and name. The type id is what LoadMachineCommand takes to download a machine.
/// </summary>
internal sealed class MachineListLoader : DocumentBase
{
    public MachineListLoader() : base(nameof(MachineListLoader))
    {
        SetTag(nameof(MachineListLoader));
        SetDescription(nameof(MachineListLoader));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(0);
    }

    public override string GetToolName()
    {
        return nameof(MachineListLoader);
    }

    public override string GetToolDescription()
    {
        return nameof(MachineListLoader);
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    /// <summary>
    /// Blocking wrapper around the asynchronous list download, polled like LoadMachineCommand does
    /// (1 is the console caller, as for the machine downloads). A failed download writes its message
    /// and returns Error.
    /// </summary>
    public override CommandResult Execute(params string[] args)
    {
        SettingsManager settingsManager = new SettingsManager();
        List<FMachineListDto> machines = null;
        string error = null;
        bool isLoading = true;
        ProgressCallback progress = new ProgressCallback((message, current, total, detail) => AppBootstrap.WriteHeadlessLine(message));
        CompletionCallback completion = new CompletionCallback((failed, result, message) =>
        {
            if (failed)
            {
                error = message;
            }
            else
            {
                machines = (List<FMachineListDto>)result;
            }
            isLoading = false;
        });
        settingsManager.DownloadMachineList(1, progress, completion, false);
        while (isLoading)
            Thread.Sleep(100);
        if (machines == null)
        {
            if (!string.IsNullOrEmpty(error))
                AppBootstrap.WriteHeadlessLine(error);
            return CommandResult.Error;
        }
        foreach (FMachineListDto machine in machines)
        {
            AppBootstrap.WriteHeadlessLine(machine.TypeId.ToString() + StringPool.GetString(313760837) + machine.Name);
        }
        return CommandResult.Success;
    }

    public override void Persist()
    {
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
    }
}
