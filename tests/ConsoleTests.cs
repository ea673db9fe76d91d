using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>
/// The headless console. Without a licence the registry is empty, so these tests fill the flat command
/// list the way ToolbarCommands.initcommandsLists does after its licence check.
/// </summary>
[Collection("Program state")]
public class ConsoleTests
{
    /// <summary>
    /// The class shares the "Program state" collection, so every test here restores the console
    /// writers, Headless and the command cache it changed.
    /// </summary>
    [Fact]
    public void EnqueueCommandsSplitsTheArgumentsAtEachCommandName()
    {
        Program.StartBehindTheChecks();
        DocumentBase first = ToolbarCommands.ListMachines, second = ToolbarCommands.ListAll;
        // Both commands are registered, because the split happens at titles the registry knows:
        // "x", "y" and "z" are not titles and stay with the command before them.
        Program.RegisterCommands(first, second);

        CommandConsole.EnqueueCommands(new[] { first.Title(), "x", second.Title(), "y", "z" });

        List<string[]> queued = Program.TakeQueuedCommands();
        // The cache is reset before the asserts, so a failing assert still leaves no registered
        // commands for the next test.
        ToolbarCommands.ResetCache();
        Assert.Equal(2, queued.Count);
        Assert.Equal(new[] { first.Title(), "x" }, queued[0]);
        Assert.Equal(new[] { second.Title(), "y", "z" }, queued[1]);
    }

    [Fact]
    public void EnqueueCommandsReportsWordsBeforeTheFirstCommandAndQueuesNothingForThem()
    {
        Program.StartBehindTheChecks();
        DocumentBase command = ToolbarCommands.ListMachines;
        Program.RegisterCommands(command);
        var output = new StringWriter();
        TextWriter previous = Console.Out;
        Console.SetOut(output);
        // The report is read back from the captured Console.Out, so the run is headless.
        AppBootstrap.Headless = true;
        try
        {
            CommandConsole.EnqueueCommands(new[] { "unknown", command.Title() });
        }
        finally
        {
            // Restored in finally, so later tests see the real console even when the call throws.
            AppBootstrap.Headless = false;
            Console.SetOut(previous);
        }

        List<string[]> queued = Program.TakeQueuedCommands();
        ToolbarCommands.ResetCache();
        Assert.Single(queued);
        Assert.Equal(new[] { command.Title() }, queued[0]);
        // The word is reported after the pooled prefix, and it is not queued as an argument of any
        // command.
        Assert.Contains(StringPool.GetString(313784242) + "unknown", output.ToString());
    }

    [Fact]
    public void TypedCommandRunsAndAnUnknownOneIsAnswered()
    {
        Program.StartBehindTheChecks();
        DocumentBase command = ToolbarCommands.ListMachines;
        Program.RegisterCommands(command);
        var output = new StringWriter();
        TextWriter previous = Console.Out;
        Console.SetOut(output);
        AppBootstrap.Headless = true;
        try
        {
            CommandConsole.ParseLine(command.Title());
            CommandConsole.ParseLine("unknown");
        }
        finally
        {
            AppBootstrap.Headless = false;
            Console.SetOut(previous);
            ToolbarCommands.ResetCache();
        }

        var machine = PrintSession.GetAppSettings().Machines2[0];
        // The listing holds the first machine of the settings as its id, the pooled separator and
        // its name.
        Assert.Contains(machine.Id + StringPool.GetString(313760837) + machine.Name, output.ToString());
        Assert.Contains(StringPool.GetString(313782599), output.ToString());
    }

    [Fact]
    public void RunLoopEndsAtTheEndOfInput()
    {
        Program.StartBehindTheChecks();
        TextReader previousIn = Console.In;
        TextWriter previous = Console.Out;
        Console.SetIn(new StringReader(string.Empty));
        Console.SetOut(new StringWriter());
        AppBootstrap.Headless = true;
        try
        {
            // Empty input is end of stream at once. The 10 s wait turns a loop that does not stop
            // there into a failed assert instead of a hung run.
            Assert.True(System.Threading.Tasks.Task.Run(() => CommandConsole.RunLoop()).Wait(10000));
        }
        finally
        {
            AppBootstrap.Headless = false;
            Console.SetOut(previous);
            Console.SetIn(previousIn);
        }
    }
}
