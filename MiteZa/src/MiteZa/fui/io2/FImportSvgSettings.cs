/*
 * Holds options for importing SVG files, matching the SLC import settings field for field but
 * placed in the Import group's Svg panel: importing as slices or converting to a mesh, XY
 * resolution, keeping the file, mesh reduction with its percentage, and multithreading. Unlike the
 * SLC settings, it has no option for splitting into separate parts. The defaults are the same,
 * with import on, 0.1 mm resolution, reduction off at 70 percent, and multithreading on.
 */
using System;

namespace MiteZa.fsettings;

[Serializable]
public sealed class FImportSvgSettings : FSubSettings
{
    private bool _keepSvgFile;

    private bool _reduceMesh;

    private bool _useMultiThreading = true;

    private float _xyResolution = 0.1f;

    private float _reduceMeshPct = 70f;

    private bool _importSvg = true;

    public FImportSvgSettings()
    {
    }

    /// <summary>
    /// The bool chooses between the keys ImportSVG and ConvertToMesh and defaults to true. Every
    /// attributed property after this one is marked IsDependent.
    /// </summary>
    [FBoolOption("ImportSVG", "ConvertToMesh", null, FGro.Import, FPanel.Svg)]
    public bool ImportSvg
    {
        get
        {
            return _importSvg;
        }
        set
        {
            _importSvg = value;
        }
    }

    [FFloat("XYResolution", null, FGro.Import, FPanel.Svg, 3, 0.009999999776482582, 10.0, 0.009999999776482582, "mm", IsDependent = true)]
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

    [FBool("KeepSVGFile", null, FGro.Import, FPanel.Svg, false, IsDependent = true)]
    public bool KeepSvgFile
    {
        get
        {
            return _keepSvgFile;
        }
        set
        {
            _keepSvgFile = value;
        }
    }

    [FBool("ReduceMesh", null, FGro.Import, FPanel.Svg, false, IsDependent = true)]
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
    /// Holds a whole percentage such as the default 70.
    /// </summary>
    [FFloat("Percentage", null, FGro.Import, FPanel.Svg, 0, 10.0, 99.0, 1.0, "%", IsDependent = true)]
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

    [FBool("UseMultiThreadingForCalculation", null, FGro.Import, FPanel.Svg, false, IsDependent = true)]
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
}
