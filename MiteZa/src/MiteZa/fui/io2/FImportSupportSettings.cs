/*
 * Holds two options for importing support files, a thickness in millimetres and a file name
 * suffix, both placed in their own panel of the Import group.
 */
using System;

namespace MiteZa.fsettings;

[Serializable]
public sealed class FImportSupportSettings : FSubSettings
{
    private float _addThickness;

    private string _distinction;

    /// <summary>
    /// The constructor sets 0.35 mm and .stl. The same .stl also appears in the FString attribute,
    /// and the setter accepts any string, including null.
    /// </summary>
    public FImportSupportSettings()
    {
        _addThickness = 0.35f;
        _distinction = ".stl";
    }

    [FFloat("Thickness", "AddThickness", FGro.Import, FPanel.MaterialiseMagicsThinSupports, 2, 0.0, 10.0, 0.10000000149011612, "mm")]
    public float SupportFilesThickness
    {
        get
        {
            return _addThickness;
        }
        set
        {
            _addThickness = value;
        }
    }

    [FString("SupportFileNameDistinction", null, FGro.Import, FPanel.MaterialiseMagicsThinSupports, ".stl", false)]
    public string SupportFilesSuffix
    {
        get
        {
            return _distinction;
        }
        set
        {
            _distinction = value;
        }
    }
}
