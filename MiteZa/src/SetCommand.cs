/*
 * Applies one named setting to the live app settings, print profile, machine or support profile.
 * Execute builds a SettingEntry2 from the arguments and passes it to ApplySetting. ApplySetting
 * finds the target property by reflection, parses the text for that property's type, assigns it
 * and echoes the value the property then holds. Persist prints the command's usage line.
 */
using MiteZa;
using MiteZa.fsettings;
using System;
using System.Linq;
using System.Reflection;

internal sealed class SetCommand : DocumentBase {
    public SetCommand() : base(StringPool.GetString(313601127)) {
        SetTag(StringPool.GetString(313601103));
        SetDescription(StringPool.GetString(313601103));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(2);
    }

	public override string GetToolName() {
		return StringPool.GetString(313601103);
	}

	public override string GetToolDescription() {
		return StringPool.GetString(313601103);
	}

	protected override void OnChanged(EventArgs e) {
		base.OnChanged(e);
	}

	/// <summary>
	/// The target starts as the app settings and changes only for the print profile, machine and
	/// support profile types, so any other setting type writes to the app settings. The property
	/// name must match exactly, including case.
	/// </summary>
	public CommandResult ApplySetting(SettingEntry2 setting) {
		object target = PrintSession.GetAppSettings();
		if (setting.SettingType == FSettingType.PrintProfile) {
			target = PrintSession.GetCurrentPrintProfile();
		} else if (setting.SettingType == FSettingType.Machine) {
			target = PrintSession.GetCurrentMachine();
		} else if (setting.SettingType == FSettingType.SupportProfile) {
			target = PrintSession.GetCurrentSupportProfile();
		}
		PropertyInfo propertyInfo = (from property in target.GetType().GetProperties()
			where property.Name.Equals(setting.Name)
			select property).FirstOrDefault();
		if (propertyInfo == null) {
			AppBootstrap.WriteHeadlessLine(StringPool.GetString(313596127) + setting.Name);
			return CommandResult.Error;
		}
		try {
			// Each branch compares the property's short type name with a pooled name and parses
			// with the matching TryParse. Text that fails to parse is reported and returns Error
			// before anything is assigned. The float, double and int parses pass no format
			// provider, so they use the current culture.
			if (propertyInfo.PropertyType.Name.Equals(StringPool.GetString(313731361))) {
				if (!bool.TryParse(setting.Value, out var boolValue)) {
					AppBootstrap.WriteHeadlessLine(StringPool.GetString(313601084) + setting.Value + StringPool.GetString(313601063) + propertyInfo.PropertyType.FullName);
					return CommandResult.Error;
				}
				propertyInfo.SetValue(target, boolValue);
			} else if (propertyInfo.PropertyType.Name.Equals(StringPool.GetString(313644649))) {
				if (!float.TryParse(setting.Value, out var floatValue)) {
					AppBootstrap.WriteHeadlessLine(StringPool.GetString(313601084) + setting.Value + StringPool.GetString(313601063) + propertyInfo.PropertyType.FullName);
					return CommandResult.Error;
				}
				propertyInfo.SetValue(target, floatValue);
			} else if (propertyInfo.PropertyType.Name.Equals(StringPool.GetString(313731703))) {
				if (!double.TryParse(setting.Value, out var doubleValue)) {
					AppBootstrap.WriteHeadlessLine(StringPool.GetString(313601084) + setting.Value + StringPool.GetString(313601063) + propertyInfo.PropertyType.FullName);
					return CommandResult.Error;
				}
				propertyInfo.SetValue(target, doubleValue);
			} else if (propertyInfo.PropertyType.Name.Equals(StringPool.GetString(313731679))) {
				if (!int.TryParse(setting.Value, out var intValue)) {
					AppBootstrap.WriteHeadlessLine(StringPool.GetString(313601084) + setting.Value + StringPool.GetString(313601063) + propertyInfo.PropertyType.FullName);
					return CommandResult.Error;
				}
				propertyInfo.SetValue(target, intValue);
			} else if (propertyInfo.PropertyType.Name.Equals(StringPool.GetString(313731417))) {
				propertyInfo.SetValue(target, setting.Value);
			}
		} catch (Exception ex) {
			AppBootstrap.WriteHeadlessLine(ex.Message);
			return CommandResult.Error;
		}
		// The value is read back from the property after assignment, so the echo shows what the
		// property holds rather than the input text.
		AppBootstrap.WriteHeadlessLine(setting.SettingType.ToString() + StringPool.GetString(313760837) + setting.Name + StringPool.GetString(313601050) + CoreExtensions.ToStringOrEmpty(propertyInfo.GetValue(target)));
		return CommandResult.Success;
	}

	public override CommandResult Execute(params string[] args) {
		SettingEntry2 setting = new SettingEntry2();
		// Arguments that fail validation return InvalidArguments before any settings object is
		// touched.
		if (!setting.ValidateFilters(args)) {
			return CommandResult.InvalidArguments;
		}
		return ApplySetting(setting);
	}

	public override void Persist() {
		SettingEntry2 setting = new SettingEntry2();
		// Prints the title with a pooled substring removed, followed by the property description
		// of a fresh SettingEntry2.
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + setting.DescribeProperties());
	}
}
