global using BoundingBoxOperation = ToolStripParameter;

using System.Collections.Generic;
using MiteZa.fsettings;
using MiteZa.objects;

/// <summary>
/// Arguments of the Move command (MoveAction.ApplyMove): a translation by an offset, or to an
/// absolute position measured at a bounding-box reference point, or a rotation, of the selected
/// models, followed by optional pixel-grid alignment. BoundingBoxEditor2 fills the same object
/// under the name BoundingBoxOperation, with its own names for the values (Move*, Size*, ...).
/// </summary>
internal sealed class ToolStripParameter : PartSelector
{
    [FloatOption("TranslationX", null, -10000f, 10000f, 0.01f, "mm")]
    public float TranslationX { get; set; }

    [FloatOption("TranslationY", null, -10000f, 10000f, 0.01f, "mm")]
    public float TranslationY { get; set; }

    [FloatOption("TranslationZ", null, -10000f, 10000f, 0.01f, "mm")]
    public float TranslationZ { get; set; }

    [BoolEditor("IsAbsolute", null)]
    public bool IsAbsolute { get; set; }

    [EnumOption("ReferencePoint", null, typeof(BoundingBoxSideLocation), true)]
    public BoundingBoxSideLocation ReferencePoint { get; set; }

    [BoolEditor("IsRotation", null)]
    public bool IsRotation { get; set; }

    [FloatOption("RotationX", null, -360f, 360f, 0.01f, "°")]
    public float RotationX { get; set; }

    [FloatOption("RotationY", null, -360f, 360f, 0.01f, "°")]
    public float RotationY { get; set; }

    [FloatOption("RotationZ", null, -360f, 360f, 0.01f, "°")]
    public float RotationZ { get; set; }

    [BoolEditor("RotateAroundCommonCenter", null)]
    public bool RotateAroundCommonCenter { get; set; }

    [BoolEditor("AlignToPixelGrid", null)]
    public bool AlignToPixelGrid { get; set; }

    public List<StlModel> Models
    {
        get { return selectedObjects; }
        set { selectedObjects = value; }
    }

    /// <summary>
    /// Reads "key=value" arguments and picks the models (PartId, else visible, else enabled).
    /// </summary>
    public bool TryParse(string[] args) => ValidateFilters(args);

    public string ToMacroArguments() => DescribeProperties();

    // The names BoundingBoxEditor2 uses: the move row, the position row (IsAbsolute), the
    // rotation row ("size" buttons), the reference side and the two check boxes.
    public float MoveX { get => TranslationX; set => TranslationX = value; }
    public float MoveY { get => TranslationY; set => TranslationY = value; }
    public float MoveZ { get => TranslationZ; set => TranslationZ = value; }
    public bool IsResize { get => IsRotation; set => IsRotation = value; }
    public float SizeX { get => RotationX; set => RotationX = value; }
    public float SizeY { get => RotationY; set => RotationY = value; }
    public float SizeZ { get => RotationZ; set => RotationZ = value; }
    public BoundingBoxSideLocation SideLocation { get => ReferencePoint; set => ReferencePoint = value; }
    public bool FirstOption { get => RotateAroundCommonCenter; set => RotateAroundCommonCenter = value; }
    public bool SecondOption { get => AlignToPixelGrid; set => AlignToPixelGrid = value; }
}
