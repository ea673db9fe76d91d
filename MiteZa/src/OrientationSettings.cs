/*
 * Holds auto-orientation settings for one part. The StlModel constructor copies the part's Id into
 * ProfileId and sets version 1, surface optimization and the first support profile name of the
 * current machine. The empty constructor leaves the fields at their defaults, apart from
 * IsEnabled, which its initializer sets true.
 */
using SkiaSharp;
using System;
using System.Linq;

internal sealed class OrientationSettings
{
    public Guid ProfileId;
    public string Description;
    public StlModel Part;
    public string SupportProfileName;
    public int Version;
    public MiteZa.fsettings.AutoOrientateOptimization Optimization;
    public bool IsEnabled = true;

    public OrientationSettings(StlModel visual_stl)
    {
        IsEnabled = true;

        ProfileId = visual_stl.Id;
        Version = 1;
        Part = visual_stl;
        Optimization = MiteZa.fsettings.AutoOrientateOptimization.Surface;
        SupportProfileName = (PrintSession.GetCurrentMachine().supportprofiles.First()).SName;
    }

    public OrientationSettings()
    {
    }
}
