/*
 * Derives render and locale values from FSettings: a multisample count, a CultureInfo, and a
 * notice string when no machines are set.
 */
using MiteZa.code;
using MiteZa.fsettings;
using System;
using System.Text;

internal static class SettingsHelpers
{
	public static int GetSampleCount(FSettings settings)
	{
		// Null settings give 4, as the four option does; any option other than two, four or eight
		// gives 0.
		if (settings == null)
		{
			return 4;
		}
		if (settings.AntiAliasingInterface == AntiAliasing.four)
		{
			return 4;
		}
		if (settings.AntiAliasingInterface == AntiAliasing.eight)
		{
			return 8;
		}
		if (settings.AntiAliasingInterface == AntiAliasing.two)
		{
			return 2;
		}
		return 0;
	}

	public static void SetCulture(FSettings settings, FCulture culture)
	{
		settings.fculture = culture;
	}

	public static System.Globalization.CultureInfo GetCultureInfo(FSettings settings)
	{
		// Underscores in the culture's name become hyphens, so a name like en_US yields en-US.
		return new System.Globalization.CultureInfo(settings.fculture.ToString().Replace('_', '-'), false);
	}

	public static string GetMachineSummary(FSettings settings)
	{
		if (settings.Machines2 == null || settings.Machines2.Count == 0)
		{
			return ResourceStrings.ResourceText064() + StringPool.GetString(313760837) + ResourceStrings.ResourceText270();
		}
		return string.Empty;
	}
}
