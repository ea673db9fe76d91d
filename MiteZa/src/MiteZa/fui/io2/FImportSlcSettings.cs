/*
 * Holds options for importing SLC files: importing the slices or converting them to a mesh, XY
 * resolution, keeping the file, mesh reduction with its percentage, multithreading, and splitting
 * into separate parts. Each property wraps one private field with no checks. Every property except
 * the last carries an attribute placing it in the Import group's Slc panel, and every attributed
 * property after ImportSLC is marked IsDependent. The defaults are import on, 0.1 mm resolution,
 * reduction off at 70 percent, multithreading on, and splitting off.
 */
using System;

namespace MiteZa.fsettings;

[Serializable]
public sealed class FImportSlcSettings : FSubSettings
{
    private bool _keepSlcFile;

    private bool _reduceMesh;

    private bool _useMultiThreading = true;

    private float _xyResolution = 0.1f;

    private float _reduceMeshPct = 70f;

    private bool _importSlc = true;

    public FImportSlcSettings()
    {
    }

    /// <summary>
    /// The bool chooses between the keys ImportSLC and ConvertToMesh, and it defaults to true.
    /// </summary>
    [FBoolOption("ImportSLC", "ConvertToMesh", null, FGro.Import, FPanel.Slc)]
    public bool ImportSLC
    {
        get
        {
            return _importSlc;
        }
        set
        {
            _importSlc = value;
        }
    }

    [FFloat("XYResolution", null, FGro.Import, FPanel.Slc, 3, 0.009999999776482582, 10.0, 0.009999999776482582, "mm", IsDependent = true)]
    public float XYResolution
    {
        get
        {
            return _xyResolution;
        }
        set
        {
            _xyResolution = value;
        }
    }

    [FBool("KeepSLCFile", null, FGro.Import, FPanel.Slc, false, IsDependent = true)]
    public bool KeepSLCFile
    {
        get
        {
            return _keepSlcFile;
        }
        set
        {
            _keepSlcFile = value;
        }
    }

    [FBool("ReduceMesh", null, FGro.Import, FPanel.Slc, false, IsDependent = true)]
    public bool ReduceMesh
    {
        get
        {
            return _reduceMesh;
        }
        set
        {
            _reduceMesh = value;
        }
    }

    /// <summary>
    /// Holds a whole percentage such as the default 70, not a fraction such as 0.7.
    /// </summary>
    [FFloat("Percentage", null, FGro.Import, FPanel.Slc, 0, 10.0, 99.0, 1.0, "%", IsDependent = true)]
    public float ReduceMeshPct
    {
        get
        {
            return _reduceMeshPct;
        }
        set
        {
            _reduceMeshPct = value;
        }
    }

    [FBool("UseMultiThreadingForCalculation", null, FGro.Import, FPanel.Slc, false, IsDependent = true)]
    public bool UseMultiThreading
    {
        get
        {
            return _useMultiThreading;
        }
        set
        {
            _useMultiThreading = value;
        }
    }

    /// <summary>
    /// Declared after the other members and, unlike them, it carries no setting attribute, so it
    /// has no label key, group or panel.
    /// </summary>
    private bool _splitIntoSeperateParts;

    /// <summary>
    /// Passed to the SLC importer as its last flag: each contour group becomes a part of its own.
    /// Off by default.
    /// </summary>
    public bool SplitIntoSeperateParts
    {
        get
        {
            return _splitIntoSeperateParts;
        }
        set
        {
            _splitIntoSeperateParts = value;
        }
    }
}
