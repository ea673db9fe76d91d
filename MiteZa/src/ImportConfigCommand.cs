/*
 * A menu command that loads a configuration file and makes it the application settings. OnChanged
 * lets the user pick a file in a dialog, Execute starts from command arguments, and both end in
 * ImportConfiguration, which loads, checks, applies and then refreshes the interface. Outcomes
 * come back as CommandResult values, with problems shown through the logger or headless output.
 */
using System;

using MiteZa.code;

[MenuItem("Import Configuration", CommandCategory.File, "Allows you to import a predefined configuration file (.xml)", 0)]
internal sealed class ImportConfigCommand : DocumentBase
{
  public ImportConfigCommand() : base(StringPool.GetString(313774201))
  {
    SetTag(StringPool.GetString(313751304));
    SetDescription(StringPool.GetString(313751304));
    SetItemType(typeof(PolylineAxesCanvas));
    SetCategory(ResourceStrings.GetText298());
    SetVisible(true);
  }

  public override string GetToolName()
  {
    return ResourceStrings.LocalizedString163();
  }

  public override string GetToolDescription()
  {
    return ResourceStrings.LocalizedString163();
  }

  protected override void OnChanged(EventArgs e)
  {
    TypeKey select = new TypeKey(StringPool.GetString(313759533), StringPool.GetString(313597448));
    using (FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider())
    {
      if (dialog.Show(new System.Collections.Generic.List<TypeKey>
      {
        select
      }, false, false, ResourceStrings.ResourceText319(), -1))
      {
        OutputPathSettings settings = new OutputPathSettings();
        settings.Path = dialog.GetFileName();
        ImportConfiguration(settings);
      }
    }
  }

  public CommandResult ImportConfiguration(OutputPathSettings settings)
  {
    // A null or empty path is refused before any file is touched.
    if (string.IsNullOrEmpty(settings.Path) || settings.Path.Length == 0)
    {
      AppBootstrap.WriteHeadlessLine(StringPool.GetString(313597684));
      return CommandResult.Error;
    }
    try
    {
      FSettings configuration = SettingsManager.LoadSettings(settings.Path);
      SettingsManager.ResetFolders(configuration);
      string text = SettingsHelpers.GetMachineSummary(configuration);
      // A non-empty machine summary is treated as an error text: it is shown and the loaded
      // settings are not applied.
      if (!string.IsNullOrEmpty(text))
      {
        AppBootstrap.GetLogger().ShowError(text);
        return CommandResult.Error;
      }
      // Settings are replaced only after loading and the summary check pass, so a failed import
      // leaves the previous settings active.
      PrintSession.SetAppSettings(configuration);
      // The current machine and its profiles are chosen again from the loaded machines (same id, else the first).
      PrintSession.SelectMachine(PrintSession.GetCurrentMachine()?.Id ?? Guid.Empty);

      AppBootstrap.GetLogger().ShowInfoWithTitle(ResourceStrings.LocalizedString0282() + StringPool.GetString(313760837) + settings.Path, ResourceStrings.ResourceString313701234());
      var mainForm = AppBootstrap.GetMainForm();
      if (mainForm != null)
      {
        mainForm.ResetEditorState();
      }
      // RefreshEvent is published last, once the new settings and machine are in place.
      MessageBus.GetInstance().Publish<RefreshEvent>(new RefreshEvent());
      return CommandResult.Success;
    }
    catch (Exception ex)
    {
      // Any exception from loading or applying becomes an error message carrying the exception
      // text and an Error result, so nothing is thrown to the caller.
      AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + ex.Message);
      return CommandResult.Error;
    }
  }

  public override CommandResult Execute(params string[] args)
  {
    OutputPathSettings settings = new OutputPathSettings();
    // Arguments are checked through the settings' filters; invalid input returns InvalidArguments
    // without loading anything.
    if (!settings.ValidateFilters(args))
    {
      return CommandResult.InvalidArguments;
    }
    return ImportConfiguration(settings);
  }

  public override void Persist()
  {
    OutputPathSettings settings = new OutputPathSettings();
    // The headless line is the title with one string removed, a separator, and the description of
    // a fresh settings object's properties.
    string str = Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties();
    AppBootstrap.WriteHeadlessLine(str);
  }
}
