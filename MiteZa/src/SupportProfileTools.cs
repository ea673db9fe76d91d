/*
 * Helpers for a machine's support profiles: one flips the default flag of the profile with a given
 * id and clears the flag on every other profile. Two others write a profile to a path, one through
 * JsonFile and one as XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MiteZa;
using fsettings = MiteZa.fsettings;

internal static class SupportProfileTools
{
  public static void ToggleDefaultProfile(fsettings.Machine machine, Guid profileId)
  {
    fsettings.SupportProfile current;
    foreach (fsettings.SupportProfile profile in machine.supportprofiles)
    {
      current = profile;
      if (current.SId != profileId)
      {
        current.Default = false;
        continue;
      }

      // For example, if A is the default and B is not, toggling B gives A false and B true;
      // toggling B again leaves no profile as the default.
      current.Default = !current.Default;
    }
  }

  public static bool MatchProfileName(string path, fsettings.SupportProfile profile) => JsonFile.SaveJson(profile, path, true);

  public static string SaveProfile(string path, fsettings.SupportProfile profile)
  {
    using var fileStream = new FileStream(path, FileMode.Create);
    var xmlSerializer = new XmlSerializer(typeof(fsettings.SupportProfile));
    var xmlWriter = XmlWriter.Create(fileStream, TextUtilities.CreateWriterSettings());
    try
    {
      xmlSerializer.Serialize(xmlWriter, profile);
    }
    finally
    {
      // Disposing the writer here flushes it before the using declaration disposes fileStream at
      // method exit.
      xmlWriter?.Dispose();
    }

    return path;
  }
}
