/*
 * Defines a command page titled "Echo" that shows the current session's console text. In headless
 * mode each line goes to the headless output; otherwise a 400 by 300 dialog shows it. String
 * arguments are first parsed into CommandArguments, and OnChanged runs the command with empty
 * arguments.
 */
using System;

internal sealed class HelpCommand : DetailPage
{
	public HelpCommand()
		: base("Echo")
	{
		SetTag("Prints all arguments");
		SetDescription("Prints all arguments");
		SetItemType(typeof(LogoIconPainter));
		SetVisible(true);
		SetDeletable(false);
	}

	public override string GetToolName()
	{
		return ResourceStrings.ResourceText021();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceText021();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		Execute(new CommandArguments());
	}

	public CommandResult Execute(CommandArguments args)
	{
		string text = AppBootstrap.GetAppSession().GetConsoleText();
		if (AppBootstrap.Headless)
		{
			// Splitting on Environment.NewLine with StringSplitOptions.None keeps empty entries,
			// so blank console lines are written out too.
			string[] array = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
			foreach (string line in array)
			{
				AppBootstrap.WriteHeadlessLine(line);
			}
		}
		else
		{
			new DiameterDialog(400, 300, ResourceStrings.ResourceText023(), text, null).Update();
		}
		return CommandResult.Success;
	}

	public override CommandResult Execute(params string[] arguments)
	{
		CommandArguments commandArguments = new CommandArguments();
		if (!commandArguments.LoadFromArgs(arguments))
		{
			// When LoadFromArgs rejects the arguments, this returns InvalidArguments without
			// printing anything.
			return CommandResult.InvalidArguments;
		}
		return Execute(commandArguments);
	}

	public override void Persist()
	{
		CommandArguments commandArguments = new CommandArguments();
		AppBootstrap.WriteHeadlessLine(Title().Replace("<", string.Empty) + "\n\n" + commandArguments.ParametersToString());
	}
}
