/*
 * Exports the application settings to an XML file, either through a save dialog or from command
 * arguments. OnChanged asks for an .xml path and passes it to ExportToFile inside a new
 * LicensePathSetting. Execute checks the arguments against a fresh setting with ValidateFilters
 * before making the same call. ExportToFile saves PrintSession's settings with SettingsManager and
 * reports success or the exception message through the logger.
 */
using System;
using System.Collections.Generic;

[MenuItem("Export Configuration", CommandCategory.File, "Will export your current configuration as an .xml file.", 0)]
internal sealed class ExportConfigurationCommand : DocumentBase
{
	public ExportConfigurationCommand() : base("Export config")
	{
		SetTag(StringPool.GetString(313747735));
		SetDescription(StringPool.GetString(313747735));
		SetItemType(typeof(ArrowIcon));
		SetCategory(ResourceStrings.GetText298());
		SetVisible(true);
	}

	public override string GetToolName()
	{
		return ResourceStrings.ResourceString251();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString251();
	}

	protected override void OnChanged(EventArgs e)
	{
		using (DialogBase dialog = AppBootstrap.Dialogs2.CreateSaveDialog())
		{
			dialog.SetFilter(new List<TypeKey> { new TypeKey("Xml file", "*.xml") }, false);
			// Cancelling the dialog exports nothing and shows no message.
			if (dialog.ShowDialog())
			{
				var setting = new LicensePathSetting();
				setting.LicensePath = dialog.GetFileName();
				ExportToFile(setting);
			}
		}
	}

	public CommandResult ExportToFile(LicensePathSetting setting)
	{
		CommandResult result = default;
		// A null or empty path returns Error before anything is written.
		if (string.IsNullOrEmpty(setting.LicensePath) || setting.LicensePath.Length == 0)
		{
			AppBootstrap.WriteHeadlessLine("Invalid arguments.");
			return CommandResult.Error;
		}
		try
		{
			SettingsManager.SaveSettings(PrintSession.GetAppSettings(), setting.LicensePath);
			AppBootstrap.GetLogger().ShowInfoWithTitle(ResourceStrings.LocalizedString0292() + " " + setting.LicensePath, ResourceStrings.ResourceString313701234());
			result = CommandResult.Success;
		}
		catch (Exception ex)
		{
			AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + ex.Message);
			result = CommandResult.Error;
		}
		return result;
	}

	public override CommandResult Execute(params string[] args)
	{
		var setting = new LicensePathSetting();
		if (!setting.ValidateFilters(args))
		{
			return CommandResult.InvalidArguments;
		}
		return ExportToFile(setting);
	}

	public override void Persist()
	{
		var setting = new LicensePathSetting();
		AppBootstrap.WriteHeadlessLine(Title().Replace("Export ", string.Empty) + " " + setting.DescribeProperties());
	}
}
