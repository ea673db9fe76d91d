/*
 * A help-menu command that deactivates this machine's license after the user confirms and, on
 * success, closes the program. In headless mode the prompt and answer go through the console
 * lines; otherwise a confirm dialog decides. Changing the item and calling Execute with arguments
 * both end in Execute(ActivationRequest).
 */
using System;
using System.Threading;
using MiteZa.fui.Configuration;

#pragma warning disable IDE1006

[MenuItemAttribute(CommandCategory.Help, "\nYou can move your license to another computer.\nGo to 'Help -> remove license' to remove the license and deactivate your computer. \nThis requires internet connection. The program will close afterwards. Now you can activate your license on another computer.\n", 0)]
internal sealed class LicenseActivationCommand : DetailPage
{
    public LicenseActivationCommand()
        : base("ActivateLicense2023.2")
    {
		SetTag(StringPool.GetString(313701664));
		SetDescription(StringPool.GetString(313701664));
		SetItemType(typeof(ArcSketch));
		SetVisible(true);
		SetDeletable(false);
	}

	[System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
		return ResourceStrings.ResourceString313701664();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
    {
		return ResourceStrings.ResourceString313701664();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// Every change runs the deactivation flow with a default request.
		Execute(new ActivationRequest());
	}

	public CommandResult Execute(ActivationRequest request)
	{
        if (AppBootstrap.Headless)
        {
			AppBootstrap.WriteHeadlessLine("Please check your license or try to connect to the internet");
			// Only the exact, case-sensitive reply SUCCESS goes on; any other reply returns
			// Cancelled.
			if (AppBootstrap.ReadHeadlessLine().Equals("SUCCESS"))
			{
				string text = AppBootstrap.GetAppSession().DeactivateLicense();
				// DeactivateLicense signals success with a null or empty string; any other text is
				// the message to show.
				if (string.IsNullOrEmpty(text))
				{
					AppBootstrap.WriteHeadlessLine(ResourceStrings.ResourceText024());
					AppBootstrap.WriteHeadlessLine("The Program will now close");
					Thread.Sleep(10000);
					PrintSession.ExitRequested = true;
					AppBootstrap.ExitApp();
				}
				else
				{
					AppBootstrap.WriteHeadlessLine(text);
					return CommandResult.Error;
				}
			}
			else
			{
				return CommandResult.Cancelled;
			}
		}
        else if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText299(), ResourceStrings.ResourceString313701664()))
        {
			string text2 = AppBootstrap.GetAppSession().DeactivateLicense();
			if (string.IsNullOrEmpty(text2))
			{
				AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceText024());
				PrintSession.ExitRequested = true;
				AppBootstrap.ExitApp();
			}
			else
			{
				AppBootstrap.GetLogger().ShowError(text2);
			}
		}

		// A declined dialog and a failed deactivation in the dialog path both also reach here and
		// return Success; only the headless path returns Cancelled or Error.
		return CommandResult.Success;
	}

	public override CommandResult Execute(params string[] args)
	{
		ActivationRequest request = new ActivationRequest();
		// Arguments that ActivationRequest cannot parse return InvalidArguments without any
		// prompt.
		if (!request.TryParse(args))
		{
			return CommandResult.InvalidArguments;
		}

		return Execute(request);
	}

	public override void Persist()
	{
		ActivationRequest request = new ActivationRequest();
		// Prints the title with "Activate" removed, then the request's usage text.
		AppBootstrap.WriteHeadlessLine(Title().Replace("Activate", string.Empty) + " " + request.GetUsage());
	}
}
