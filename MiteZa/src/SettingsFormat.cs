/// <summary>
/// Settings groups numbered implicitly from 0 in declaration order, with InterfaceLanguage as 0 and
/// the default value. Inserting a member in the middle renumbers every later one, so any stored
/// integer value would then point to a different group.
/// </summary>
internal enum SettingsFormat
{
    InterfaceLanguage,
    
    Layout,

    Toolbar,
    
    StartUp,
    
    ObjectManipulator,
    
    RightClickMenu,
    
    LastCommand,
    
    Performance,
    
    Mouse3D,
    
    SliceTrackBar,
    
    ImportOptions,
    
    ExportOptions,
    
    Stl,
    
    Slc,
    
    Svg,
    
    Ply,
    
    Graphics,
    
    Logging,
    
    BuildPlatform,
    
    Creases,
    
    Colors,
    
    PartColor,
    
    CPUSlicing,

    GPUSlicing,

    MaterialiseMagicsThinSupports,

    Supporting,

    SliceSetup,

    Cups,

    Islands,

    Overhang,

    PlatformWarnings,

    Units,

    SliceClipping,

    Intersections,

    CurveClipping,

    SettingsBackup,

    ShallowParts,

    Tooltips,

    Cli,
    
    LargeCrossSection,
    
    Printability,
    
    Navigator,

    BottomLayer,

    AutoSave,

    Collisions
}
