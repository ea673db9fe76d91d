/*
 * Holds the options for exporting slices as SVG: layer thickness and horizontal compensation in
 * millimetres, curve reduction with its allowed error, and flags for joining layers into one file,
 * zipping, polygon or path output, millimetre or pixel sizes, cropping and intersection removal.
 * Each property is a plain get/set over one private field with no checks, and carries an attribute
 * giving its label key, the Export group and the Svg panel. Instances are serializable and are
 * copied through the base Duplicate.
 */
using System;
using MiteZa.fsettings.v2;

namespace MiteZa.fui.io2;

[Serializable]
public sealed class FExportSvgSettings : FSubSettings
{
    /// <summary>
    /// Defaults to 0.05 mm, set in the constructor rather than by an initializer like the other
    /// defaults.
    /// </summary>
    private float _layerThicknessMm;

    private float _horizontalSizeCompensationMm;

    private bool _joinAllSvgLayersInOneFile;

    private bool _zipSliceExport;

    private bool _isLayerAsSvgPolygons;

    private bool _isSizeInMm;

    private bool _cropOutputToPartBoundingBox;

    /// <summary>
    /// Defaults to true even though the bool passed to its attribute is false; the two values are
    /// set independently.
    /// </summary>
    private bool _reduceCurves = true;

    /// <summary>
    /// Defaults to 0.005 mm, and it is the only property in this class whose attribute sets
    /// IsDependent.
    /// </summary>
    private float _reduceCurvesAllowedErrorMm = 0.005f;

    private bool _removeIntersections = true;

    public FExportSvgSettings()
    {
        _layerThicknessMm = 0.05f;
    }

    /// <summary>
    /// 0.009999999776482582 is the double value of the float 0.01f, and the same constant recurs in
    /// the later attributes.
    /// </summary>
    [FFloat("LayerThickness", null, FGro.Export, FPanel.Svg, 3, 0.0010000000474974513, 10.0, 0.009999999776482582, "mm")]
    public float LayerThickness
    {
        get
        {
            return _layerThicknessMm;
        }
        set
        {
            _layerThicknessMm = value;
        }
    }

    [FFloat("HorizontalSizeCompensation", null, FGro.Export, FPanel.Svg, 3, -10.0, 10.0, 0.009999999776482582, "mm")]
    public float HorizontalSizeCompensation
    {
        get
        {
            return _horizontalSizeCompensationMm;
        }
        set
        {
            _horizontalSizeCompensationMm = value;
        }
    }

    [FBool("ReduceCurves", null, FGro.Export, FPanel.Svg, false)]
    public bool ReduceCurves
    {
        get
        {
            return _reduceCurves;
        }
        set
        {
            _reduceCurves = value;
        }
    }

    [FFloat("MaximumDeviationFromCurve", null, FGro.Export, FPanel.Svg, 3, -10.0, 10.0, 0.009999999776482582, "mm", IsDependent = true)]
    public float ReduceCurvesAllowedError
    {
        get
        {
            return _reduceCurvesAllowedErrorMm;
        }
        set
        {
            _reduceCurvesAllowedErrorMm = value;
        }
    }

    /// <summary>
    /// The property spells SVG in capitals, while the field and the label key use Svg.
    /// </summary>
    [FBool("JoinAllSvgLayersInOneFile", null, FGro.Export, FPanel.Svg, false)]
    public bool JoinAllSVGLayersInOneFile
    {
        get
        {
            return _joinAllSvgLayersInOneFile;
        }
        set
        {
            _joinAllSvgLayersInOneFile = value;
        }
    }

    [FBool("ZipSliceExport", null, FGro.Export, FPanel.Svg, false)]
    public bool ZipSliceExport
    {
        get
        {
            return _zipSliceExport;
        }
        set
        {
            _zipSliceExport = value;
        }
    }

    /// <summary>
    /// Holds a choice between the keys LayerAsSvgPolygons and LayerAsSvgPath rather than an on/off
    /// switch.
    /// </summary>
    [FBoolOption("LayerAsSvgPolygons", "LayerAsSvgPath", null, FGro.Export, FPanel.Svg)]
    public bool LayerAsSvgPolygons
    {
        get
        {
            return _isLayerAsSvgPolygons;
        }
        set
        {
            _isLayerAsSvgPolygons = value;
        }
    }

    /// <summary>
    /// Holds a choice between the keys SizesInMm and SizesInPixels.
    /// </summary>
    [FBoolOption("SizesInMm", "SizesInPixels", null, FGro.Export, FPanel.Svg)]
    public bool SizeInMm
    {
        get
        {
            return _isSizeInMm;
        }
        set
        {
            _isSizeInMm = value;
        }
    }

    /// <summary>
    /// The property name differs from its field and from its key CropOutputToPartBoundingBox, so
    /// search for all three when tracing this flag.
    /// </summary>
    [FBool("CropOutputToPartBoundingBox", "CropOutputToPartBoundingBoxDesc", FGro.Export, FPanel.Svg, false)]
    public bool SizeLimitToBoundingBox
    {
        get
        {
            return _cropOutputToPartBoundingBox;
        }
        set
        {
            _cropOutputToPartBoundingBox = value;
        }
    }

    [FBool("RemoveIntersections", null, FGro.Export, FPanel.Svg, false)]
    public bool RemoveIntersections
    {
        get
        {
            return _removeIntersections;
        }
        set
        {
            _removeIntersections = value;
        }
    }
}
