/*
 * Runs a line-based console for the command registry. EnqueueCommands splits command-line
 * arguments into command groups and queues them. RunLoop prints a banner once, drains that queue,
 * and then reads typed lines. ParseLine turns a typed line into the same array form.
 * ExecuteCommand resolves the first element through ToolbarCommands and runs the command with the
 * rest as arguments. It blocks while background work keeps an overlay open. All state is static,
 * so the queue and the banner flag are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal sealed class CommandConsole
{
    /// <summary>
    /// Set on the first pass of RunLoop, so the banner prints once per process even if RunLoop is
    /// entered again.
    /// </summary>
    private static bool started = false;

    /// <summary>
    /// Each entry is one command name followed by its arguments, in command-line order.
    /// </summary>
    private static Queue<string[]> pendingCommands = new Queue<string[]>();

    /// <summary>
    /// A token that names a known command opens a new group. Any other token joins the open group
    /// as an argument. Tokens before the first command are reported and dropped. Example: a, X, p,
    /// Y, where X and Y are known, reports a and queues [X, p] then [Y].
    /// </summary>
    public static void EnqueueCommands(string[] args)
    {
        Queue<string> queue = new Queue<string>(args);
        List<string> list = new List<string>();
        while (queue.Count > 0)
        {
            string text = queue.Dequeue();
            if (ToolbarCommands.FindCommandByName(text) != null)
            {
                if (list.Count > 0)
                {
                    pendingCommands.Enqueue(list.ToArray());
                    list = new List<string>();
                }

                list.Add(text);
            }
            else if (list.Count > 0)
            {
                list.Add(text);
            }
            else
            {
                AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313784242)}{text}");
            }
        }

        // Flushes the last group, which has no following command to close it.
        if (list.Count > 0)
        {
            pendingCommands.Enqueue(list.ToArray());
        }
    }

    /// <summary>
    /// Returns only at the end of input. Queued command-line groups run before any typed input
    /// is read.
    /// </summary>
    public static void RunLoop()
    {
        while (true)
        {
            if (!started)
            {
                started = true;
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313784205));
                AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782346)}{UiTheme.GetPreviewText()}{StringPool.GetString(313782328)}");
                AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782317)}{PrintSession.AppVersion}");
                AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782290)}{AppBootstrap.GetEntryDirectory()}");
                AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782516)}{AppBootstrap.GetAppDataFolder()}");
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313784205));
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782491));
            }

            if (pendingCommands.Count > 0)
            {
                // Only one queued group runs per pass, and the queue is checked again before any
                // console read.
                ExecuteCommand(pendingCommands.Dequeue());
            }
            else
            {
                // ReadLine returns null at end of input. No more input can arrive, so the loop
                // then ends instead of asking again.
                string input = Console.ReadLine();
                if (input == null)
                {
                    return;
                }

                ParseLine(input);
            }
        }
    }

    public static void ParseLine(string line)
    {
        if (string.IsNullOrEmpty(line))
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782434));
            return;
        }

        // A line made only of spaces splits into no entries and gets the same message as an empty
        // line.
        if (line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782434));
            return;
        }

        string commandName = string.Empty;
        List<string> list = new List<string>();
        string text = string.Empty;
        // flag records whether the command name has been taken yet; flag2 is true inside double
        // quotes, where spaces do not separate tokens.
        bool flag = false;
        bool flag2 = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == ' ' && !flag2)
            {
                if (!flag)
                {
                    flag = true;
                    commandName = text;
                }
                else
                {
                    list.Add(text);
                }

                // Each unquoted space ends a token, so two spaces in a row yield an empty
                // argument: "cmd  x" gives cmd, an empty string, and x.
                text = string.Empty;
            }
            else if (c == '"')
            {
                // Quote characters only toggle the state and are never kept in the token. Example:
                // cmd "a b" c gives cmd, a b, c.
                flag2 = !flag2;
            }
            else
            {
                text += c;
            }
        }

        // An unclosed quote aborts the line without running anything.
        if (flag2)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782651));
            return;
        }

        // The last token has no trailing space, so it is stored here. It becomes the name if the
        // line had no unquoted space, otherwise the final argument.
        if (!flag)
        {
            commandName = text;
        }
        else
        {
            list.Add(text);
        }

        list.Insert(0, commandName);
        ExecuteCommand(list.ToArray());
    }

    /// <summary>
    /// args must hold at least one element. args[0] is the command name, and the shared suffix is
    /// appended when missing, so a name is found with or without it.
    /// </summary>
    public static void ExecuteCommand(string[] args)
    {
        string text = args[0];
        if (!text.EndsWith(StringPool.GetString(313782613)))
        {
            text += StringPool.GetString(313782613);
        }

        DocumentBase command = ToolbarCommands.FindCommandByName(text);
        if (command == null)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782599));
        }
        else
        {
            if (!command.IsVisible())
            {
                AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782575)}{text}{StringPool.GetString(313782558)}");
                return;
            }

            // VerifyLicense is called before every visible command runs, queued groups included.
            PrintSession.VerifyLicense();
            AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782782)}{text}");
            CommandResult result = command.Execute(args.Skip(1).ToArray());
            AppBootstrap.WriteHeadlessLine($"{StringPool.GetString(313782760)}{result}");
            // Only BackgroundWorkStarted makes this call wait; every other result returns right
            // after it is printed.
            if (result != CommandResult.BackgroundWorkStarted)
            {
                return;
            }

            bool flag = true;
            // Polls every 100 ms on the calling thread, so RunLoop reads no new input until the
            // active overlay is gone or no longer open.
            while (flag)
            {
                Thread.Sleep(100);
                if (PrintSession.GetActiveOverlay() == null)
                {
                    flag = false;
                }
                else if (!PrintSession.GetActiveOverlay().IsOpen())
                {
                    flag = false;
                }
            }

            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782739));
        }
    }
}
