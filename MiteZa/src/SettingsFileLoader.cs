/*
 * Builds a Machine from the lines of a settings text file. ParseMachine makes two passes. In the
 * first, lines without the section prefix that hold the separator are split into a key and a value
 * and passed to ApplyMachineSetting. In the second, prefixed lines are grouped by section name
 * into key/value dictionaries, and each section becomes a print profile that ApplyProfileSettings
 * fills in. The machine's profiles are replaced only when at least one section was found.
 */
using System;
using System.Collections.Generic;
using System.IO;

#nullable disable
internal sealed class SettingsFileLoader : SettingsLoader
{
  /// <summary>
  /// The out values are fixed at true and empty whatever the file holds. Errors raised by
  /// File.ReadAllLines are not caught here.
  /// </summary>
  public override MiteZa.fsettings.Machine LoadMachine(
    string file,
    out bool isSlicefile,
    out string sliceFileError)
  {
    isSlicefile = true;
    sliceFileError = string.Empty;
    return SettingsFileLoader.ParseMachine(File.ReadAllLines(file));
  }

  public static MiteZa.fsettings.Machine ParseMachine(string[] lines)
  {
    // The machine starts as DLP with fixed format and G-code defaults, and the file's values then
    // override them one key at a time.
    MiteZa.fsettings.Machine machine = new MiteZa.fsettings.Machine(MiteZa.fsettings.MachineType.DLP, StringPool.GetString(313639719));
    machine.SliceFormatId = MiteZa.fsettings.SliceFormat.CTBSdk;
    machine.SectionGCode = true;
    machine.GCodeExportForDlp = true;
    machine.GcodeFilename = StringPool.GetString(313639922);
    foreach (string line in lines)
    {
      if (!line.StartsWith(StringPool.GetString(313639906)) && line.Contains(StringPool.GetString(313761014)))
      {
        // RemoveEmptyEntries together with the Length check skips lines with an empty key or
        // value. A line that holds the separator twice splits into three parts and is skipped as
        // well.
        string[] parts = line.Split(new[] { StringPool.GetString(313761014) }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2)
          SettingsFileLoader.ApplyMachineSetting(machine, parts[0], parts[1]);
      }
    }
    Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
    foreach (string line in lines)
    {
      if (line.StartsWith(StringPool.GetString(313639906)))
      {
        // The leading empty piece is dropped, so the line must hold the prefix once more after the
        // section name to give exactly a name and a key/value part.
        string[] sections = line.Split(new[] { StringPool.GetString(313639906) }, StringSplitOptions.RemoveEmptyEntries);
        if (sections.Length == 2)
        {
          string key = sections[0];
          string[] pair = sections[1].Split(new[] { StringPool.GetString(313761014) }, StringSplitOptions.RemoveEmptyEntries);
          // A section is registered even when its key/value part is malformed, so it still
          // produces a profile with default values.
          if (!dictionary.ContainsKey(key))
            dictionary.Add(key, new Dictionary<string, string>());
          if (pair.Length == 2)
            dictionary[key].Add(pair[0], pair[1]);
        }
      }
    }
    // With no section lines the machine keeps the profiles its constructor created.
    if (dictionary.Count > 0)
    {
      machine.printprofiles.Clear();
      foreach (string key in dictionary.Keys)
      {
        MiteZa.fsettings.PrintProfile printprofile = new MiteZa.fsettings.PrintProfile(machine);
        printprofile.PName = key;
        SettingsFileLoader.ApplyProfileSettings(printprofile, dictionary[key]);
        // When only the fast retract speed is given (retract 0, fast 3), the value moves into the
        // normal retract speed and fast becomes 0. The bottom speeds get the same treatment below.
        if ((double) printprofile.ZLiftSpeedRetract == 0.0 && (double) printprofile.ZLiftSpeedRetractFast > 0.0)
        {
          printprofile.ZLiftSpeedRetract = printprofile.ZLiftSpeedRetractFast;
          printprofile.ZLiftSpeedRetractFast = 0.0f;
        }
        if ((double) printprofile.ZLiftSpeedRetractBottom == 0.0 && (double) printprofile.ZLiftSpeedRetractFastBottom > 0.0)
        {
          printprofile.ZLiftSpeedRetractBottom = printprofile.ZLiftSpeedRetractFastBottom;
          printprofile.ZLiftSpeedRetractFastBottom = 0.0f;
        }
        machine.printprofiles.Add(printprofile);
      }
    }
    return machine;
  }

  /// <summary>
  /// Handles at most one key per call. Unknown keys and unparsable numbers leave the machine
  /// unchanged. Dead zone bounds go only to the first build platform and are dropped when there is
  /// none. If a dead zone key fails to parse, the call falls through to the later checks, which
  /// then match nothing.
  /// </summary>
  public static void ApplyMachineSetting(MiteZa.fsettings.Machine machine, string key, string Value)
  {
    float result1 = 0.0f;
    int result2 = 0;
    // This can turn SectionDeadZone on but never off.
    if (key.Equals(StringPool.GetString(313639899)) && Value.Equals(StringPool.GetString(313622547)))
      machine.SectionDeadZone = true;
    else if (key.Equals(StringPool.GetString(313639868)) && float.TryParse(Value, out result1) && machine.buildplatforms != null && machine.buildplatforms.Count > 0)
      machine.buildplatforms[0].BpDeadzoneYmin = result1;
    else if (key.Equals(StringPool.GetString(313639840)) && float.TryParse(Value, out result1) && machine.buildplatforms != null && machine.buildplatforms.Count > 0)
      machine.buildplatforms[0].BpDeadzoneXmin = result1;
    else if (key.Equals(StringPool.GetString(313639814)) && float.TryParse(Value, out result1) && machine.buildplatforms != null && machine.buildplatforms.Count > 0)
      machine.buildplatforms[0].BpDeadzoneYmax = result1;
    else if (key.Equals(StringPool.GetString(313646191)) && float.TryParse(Value, out result1) && machine.buildplatforms != null && machine.buildplatforms.Count > 0)
    {
      machine.buildplatforms[0].BpDeadzoneXmax = result1;
    }
    else
    {
      if (key.Equals(StringPool.GetString(313646162)))
      {
        // The G-code values go through FormatGCode, which also sets GCodeExportForDlp. The return
        // skips the remaining key checks.
        machine.GCodeLayer = SettingsFileLoader.FormatGCode(machine, Value);
        return;
      }
      if (key.Equals(StringPool.GetString(313646147)))
      {
        machine.GCodeEnd = SettingsFileLoader.FormatGCode(machine, Value);
        return;
      }
      if (key.Equals(StringPool.GetString(313646130)))
      {
        machine.GCodeStart = SettingsFileLoader.FormatGCode(machine, Value);
        return;
      }
      if (key.Equals(StringPool.GetString(313646115)) && float.TryParse(Value, out result1))
        machine.SizeZ = result1;
      else if (key.Equals(StringPool.GetString(313646095)) && float.TryParse(Value, out result1))
        machine.SizeY = result1;
      else if (key.Equals(StringPool.GetString(313646330)) && float.TryParse(Value, out result1))
        machine.SizeX = result1;
      else if (key.Equals(StringPool.GetString(313646313)) && int.TryParse(Value, out result2))
        machine.PixelsX = result2;
      else if (key.Equals(StringPool.GetString(313646295)) && int.TryParse(Value, out result2))
        machine.PixelsY = result2;
      else if (key.Equals(StringPool.GetString(313646277)))
      {
        // The stored name is the file's value with a fixed suffix appended.
        machine.Name = Value + StringPool.GetString(313646259);
      }
      else
      {
        // Only three flip values are recognised, each setting both flags. Any other value leaves
        // FlipX and FlipY as they were, and none of the three sets both flags to true.
        if (!key.Equals(StringPool.GetString(313646239)))
          return;
        if (Value.Equals(StringPool.GetString(313646221)))
        {
          machine.FlipX = false;
          machine.FlipY = false;
        }
        else if (Value.Equals(StringPool.GetString(313646458)))
        {
          machine.FlipX = true;
          machine.FlipY = false;
        }
        else if (Value.Equals(StringPool.GetString(313646443)))
        {
          machine.FlipX = false;
          machine.FlipY = true;
        }
      }
    }
  }

  private static string FormatGCode(MiteZa.fsettings.Machine machine, string value)
  {
    // Besides returning the text, this sets GCodeExportForDlp on the machine. The replacements run
    // left to right, so each one sees the output of the ones before it. The first removes a string
    // and the second turns a marker into Environment.NewLine.
    machine.GCodeExportForDlp = true;
    return value.Replace(StringPool.GetString(313763983), string.Empty).Replace(StringPool.GetString(313646428), Environment.NewLine).Replace(StringPool.GetString(313646421), StringPool.GetString(313646407)).Replace(StringPool.GetString(313646380), StringPool.GetString(313646365)).Replace(StringPool.GetString(313646567), StringPool.GetString(313646546)).Replace(StringPool.GetString(313646492), StringPool.GetString(313646477)).Replace(StringPool.GetString(313646692), StringPool.GetString(313646675)).Replace(StringPool.GetString(313646652), StringPool.GetString(313727191)).Replace(StringPool.GetString(313646632), StringPool.GetString(313646614)).Replace(StringPool.GetString(313646604), StringPool.GetString(313646838)).Replace(StringPool.GetString(313646788), StringPool.GetString(313646767));
  }

  /// <summary>
  /// Multiplies the parsed value by 1000 and truncates toward zero: "2.5" gives 2500 and "0.0004"
  /// gives 0. A missing field or text that float.TryParse rejects under the current culture gives
  /// 0.
  /// </summary>
  private static int ParseMilliseconds(string field, Dictionary<string, string> values)
  {
    if (!values.ContainsKey(field))
      return 0;
    float result = 0.0f;
    return !float.TryParse(values[field], out result) ? 0 : (int) (result * 1000f);
  }

  /// <summary>
  /// Every key is tested against every name independently, not as an else-if chain. Some branches
  /// also read other fields straight from the dictionary. After the loop the fast retract distances
  /// are derived from the values that were parsed.
  /// </summary>
  private static void ApplyProfileSettings(MiteZa.fsettings.PrintProfile p, Dictionary<string, string> values)
  {
    foreach (string key in values.Keys)
    {
      string value = values[key];
      float result1;
      if (key == StringPool.GetString(313646747) && float.TryParse(value, out result1))
        p.LayerThickness = 1000f * result1;
      if (key == StringPool.GetString(313646729))
      {
        int result2;
        if (int.TryParse(value, out result2))
          p.AntiAliasing = MiteZa.fsettings.PrintProfile.FromSampleCount(result2);
      }
      if (key == StringPool.GetString(313646962))
      {
        int result3;
        if (int.TryParse(value, out result3))
        {
          // The two compensation values are read only when this switch key parses to 1. Otherwise
          // both keep their previous values.
          if (result3 == 1 && values.ContainsKey(StringPool.GetString(313646921)) && float.TryParse(values[StringPool.GetString(313646921)], out result1))
            p.XYCompensationBottom = result1;
          if (result3 == 1 && values.ContainsKey(StringPool.GetString(313646888)) && float.TryParse(values[StringPool.GetString(313646888)], out result1))
            p.XYCompensation = result1;
        }
      }
      if (key == StringPool.GetString(313646865))
      {
        int result;
        if (int.TryParse(value, out result))
        {
          // A value of 1 reads one pair of off-time fields and zeroes all four rest times. Any
          // other integer reads a different set of six fields. Fields missing from the section
          // become 0 through ParseMilliseconds.
          if (result == 1)
          {
            p.ExposureOffTimeBetweenLayersBottom = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313647101), values);
            p.ExposureOffTimeBetweenLayers = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313647074), values);
            p.RestTimeAfterLift = 0;
            p.RestTimeAfterLiftBottom = 0;
            p.RestTimeBeforeLift = 0;
            p.RestTimeBeforeLiftBottom = 0;
          }
          else
          {
            p.ExposureOffTimeBetweenLayersBottom = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313647057), values);
            p.ExposureOffTimeBetweenLayers = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313647022), values);
            p.RestTimeAfterLift = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313646991), values);
            p.RestTimeAfterLiftBottom = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313645169), values);
            p.RestTimeBeforeLift = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313645139), values);
            p.RestTimeBeforeLiftBottom = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313645106), values);
          }
        }
      }
      if (key == StringPool.GetString(313645077) && float.TryParse(value, out result1))
        p.ZLiftSpeedBottom = result1;
      if (key == StringPool.GetString(313645304) && float.TryParse(value, out result1))
        p.ZLiftSpeedFastBottom = result1;
      if (key == StringPool.GetString(313645276) && float.TryParse(value, out result1))
        p.ZLiftSpeedRetractBottom = result1;
      if (key == StringPool.GetString(313645248) && float.TryParse(value, out result1))
        p.ZLiftSpeedRetractFastBottom = result1;
      if (key == StringPool.GetString(313645223) && float.TryParse(value, out result1))
        p.ZLiftDistanceBottom = result1;
      if (key == StringPool.GetString(313645195) && float.TryParse(value, out result1))
      {
        p.ZLiftDistanceFastBottom = result1;
        // Both the bottom and the normal fast-distance keys assign TwoStageLifting, so the key
        // processed later decides it.
        p.TwoStageLifting = (double) result1 > 0.0;
      }
      if (key == StringPool.GetString(313645420) && float.TryParse(value, out result1))
        p.ZLiftDistanceRetractSlowBottom = result1;
      // No key sets this field, so the reset only clears it. Its final value comes from the
      // formula after the loop, and the same holds for ZLiftDistanceRetractFast.
      p.ZLiftDistanceRetractFastBottom = 0.0f;
      if (key == StringPool.GetString(313645393) && float.TryParse(value, out result1))
        p.ZLiftSpeed = result1;
      if (key == StringPool.GetString(313645364) && float.TryParse(value, out result1))
        p.ZLiftSpeedFast = result1;
      if (key == StringPool.GetString(313645336) && float.TryParse(value, out result1))
        p.ZLiftSpeedRetract = result1;
      if (key == StringPool.GetString(313645564) && float.TryParse(value, out result1))
        p.ZLiftSpeedRetractFast = result1;
      if (key == StringPool.GetString(313645539) && float.TryParse(value, out result1))
        p.ZLiftDistance = result1;
      if (key == StringPool.GetString(313645511) && float.TryParse(value, out result1))
      {
        p.ZLiftDistanceFast = result1;
        p.TwoStageLifting = (double) result1 > 0.0;
      }
      if (key == StringPool.GetString(313645480) && float.TryParse(value, out result1))
        p.ZLiftDistanceRetractSlow = result1;
      p.ZLiftDistanceRetractFast = 0.0f;
      int result4;
      if (key == StringPool.GetString(313645453) && int.TryParse(value, out result4))
        p.ExposureNrOfBottomLayers = result4;
      if (key == StringPool.GetString(313645684))
        p.ExposureTimeBottom = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313645684), values);
      if (key == StringPool.GetString(313645654))
        p.ExposureTime = SettingsFileLoader.ParseMilliseconds(StringPool.GetString(313645654), values);
      if (key == StringPool.GetString(313645631) && int.TryParse(value, out result4))
        p.TransitionLayers = result4;
      if (key == StringPool.GetString(313645602) && float.TryParse(value, out result1))
        p.Density = result1;
      if (key == StringPool.GetString(313645585) && float.TryParse(value, out result1))
        p.Cost = result1;
      if (key == StringPool.GetString(313645822))
        p.CostCurrency = value;
    }
    // Fast retract distance equals lift plus fast lift minus slow retract, with a floor of 0: 5 +
    // 3 - 2 gives 6, while 5 + 3 - 10 gives 0.
    p.ZLiftDistanceRetractFastBottom = Math.Max(0.0f, p.ZLiftDistanceBottom + p.ZLiftDistanceFastBottom - p.ZLiftDistanceRetractSlowBottom);
    p.ZLiftDistanceRetractFast = Math.Max(0.0f, p.ZLiftDistance + p.ZLiftDistanceFast - p.ZLiftDistanceRetractSlow);
  }
}
