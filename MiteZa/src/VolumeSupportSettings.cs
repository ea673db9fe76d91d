/*
 * Holds the user-editable options for volume supports. These cover the placement mode with manual
 * face or point selections, infill, outer wall, drainage holes, bottom chamfer, and the geometry
 * of point tips and wall tips. Each option is a plain property over a private field with a
 * default, tagged with an attribute naming its key and, for floats, a minimum, maximum, step and
 * unit. GetValidationError checks the manual selections and the inherited object selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class VolumeSupportSettings : PartSelector
{
    private MiteZa.fsettings.VolumeSupportPlacement placementType;
    /// <summary>
    /// Validation consults this list only when PlacementType is ManualFaceSelection;
    /// ManualPolygonSelection checks selectedPoints instead.
    /// </summary>
    private System.Collections.Generic.List<int> selectedFaces = new();
    private System.Collections.Generic.List<Vector32> selectedPoints = new();
    private MiteZa.fsettings.VolumeSupportInfillType infillType;
    /// <summary>
    /// Every float default lies inside the range its attribute declares, for example -0.5 within
    /// -10 to 0 here.
    /// </summary>
    private float horizontalOffset = -0.5F;
    private float infillWallThickness = 1F;
    private float infillPatternSize = 6F;
    private bool outerWall = true;
    private float outerWallThickness = 1F;
    private bool drainageHoles = true;
    private float drainageHoleDiameter = 2F;
    private bool chamferBottom = true;
    private MiteZa.fsettings.VolumeSupportTipType tipType = MiteZa.fsettings.VolumeSupportTipType.SphericalTips;
    private float verticalPartOffset = 0F;
    private float tipDiameter = 0.8F;
    private float tipBeamDiameterTop = 0.6F;
    private float tipBeamDiameterBottom = 0.6F;
    /// <summary>
    /// This field has no initializer, so it starts at 0, the middle of its -1 to 1 range.
    /// </summary>
    private float tipDepth;
    private float tipDistance = 2.5F;
    private float tipMaxSurfaceAngle = 70F;
    private float wallTipThicknessTop = 0.6F;
    private float wallTipThicknessBottom = 0.6F;
    private float wallTipDepth = 0.1F;
    private float wallTipDistance = 1.5F;
    public VolumeSupportSettings()
    {

    }

    /// <summary>
    /// The placement mode decides which of the two selection lists GetValidationError checks; any
    /// other mode checks neither.
    /// </summary>
    [EnumOption("PlacementType", null,
    typeof(MiteZa.fsettings.VolumeSupportPlacement),
    false)]
    public MiteZa.fsettings.VolumeSupportPlacement PlacementType { get { return placementType; } set { placementType = value; } }
    [IntListValidator("SelectedFaces", null)]
    public System.Collections.Generic.List<int> SelectedFaces { get { return selectedFaces; } set { selectedFaces = value; } }
    [FaceListConverter("SelectedPoints", null)]
    public System.Collections.Generic.List<Vector32> SelectedPoints { get { return selectedPoints; } set { selectedPoints = value; } }
    /// <summary>
    /// Setters store any value as given. The minimum, maximum and step exist only as attribute
    /// metadata, so out-of-range values set in code are not clamped here.
    /// </summary>
    [FloatOption("HorizontalOffset", null, -10F, 0F, 0.1F, "mm")]
    public float HorizontalOffset { get { return horizontalOffset; } set { horizontalOffset = value; } }
    [EnumOption("InfillType", null,
    typeof(MiteZa.fsettings.VolumeSupportInfillType),
    false)]
    public MiteZa.fsettings.VolumeSupportInfillType InfillType { get { return infillType; } set { infillType = value; } }
    [FloatOption("IntillWallThickness", null, 0.1F, 5F, 0.1F, "mm")]
    public float InfillWallThickness { get { return infillWallThickness; } set { infillWallThickness = value; } }
    [FloatOption("InfillPatternSize", null, 0.5F, 100F, 1F, "mm")]
    public float InfillPatternSize { get { return infillPatternSize; } set { infillPatternSize = value; } }
    [BoolEditor("OuterWall", null)]
    public bool OuterWall { get { return outerWall; } set { outerWall = value; } }
    [FloatOption("OuterWallThickness", null, 0.1F, 5F, 0.1F, "mm")]
    public float OuterWallThickness { get { return outerWallThickness; } set { outerWallThickness = value; } }
    [BoolEditor("DrainageHoles", null)]
    public bool DrainageHoles { get { return drainageHoles; } set { drainageHoles = value; } }
    [FloatOption("DrainageHoleDiameter", null, 0.1F, 10F, 0.1F, "mm")]
    public float DrainageHoleDiameter { get { return drainageHoleDiameter; } set { drainageHoleDiameter = value; } }
    [BoolEditor("ChamferBottom", null)]
    public bool ChamferBottom { get { return chamferBottom; } set { chamferBottom = value; } }
    [EnumOption("TipType", null,
    typeof(MiteZa.fsettings.VolumeSupportTipType),
    false)]
    public MiteZa.fsettings.VolumeSupportTipType TipType { get { return tipType; } set { tipType = value; } }
    [FloatOption("VerticalPartOffset", null, -1F, 20F, 0.1F, "mm")]
    public float VerticalPartOffset { get { return verticalPartOffset; } set { verticalPartOffset = value; } }
    [FloatOption("TipDiameter", null, 0.1F, 5F, 0.01F, "mm")]
    public float TipDiameter { get { return tipDiameter; } set { tipDiameter = value; } }
    [FloatOption("TipBeamDiameterTop", null, 0.1F, 10F, 0.01F, "mm")]
    public float TipBeamDiameterTop { get { return tipBeamDiameterTop; } set { tipBeamDiameterTop = value; } }
    [FloatOption("TipBeamDiameterBottom", null, 0.1F, 10F, 0.01F, "mm")]
    public float TipBeamDiameterBottom { get { return tipBeamDiameterBottom; } set { tipBeamDiameterBottom = value; } }
    [FloatOption("TipDepth", null, -1F, 1F, 0.01F, "mm")]
    public float TipDepth { get { return tipDepth; } set { tipDepth = value; } }
    [FloatOption("TipDistance", null, 0.5F, 100F, 0.01F, "mm")]
    public float TipDistance { get { return tipDistance; } set { tipDistance = value; } }
    /// <summary>
    /// This one is measured in degrees, from 0 to 90, unlike the millimetre options around it.
    /// </summary>
    [FloatOption("TipMaxSurfaceAngle", null, 0F, 90F, 0.01F, "deg")]
    public float TipMaxSurfaceAngle { get { return tipMaxSurfaceAngle; } set { tipMaxSurfaceAngle = value; } }
    [FloatOption("WallTipThicknessTop", null, 0.01F, 10F, 0.01F, "mm")]
    public float WallTipThicknessTop { get { return wallTipThicknessTop; } set { wallTipThicknessTop = value; } }
    [FloatOption("WallTipThicknessBottom", null, 0.01F,
    10F, 0.01F, "mm")]
    public float WallTipThicknessBottom { get { return wallTipThicknessBottom; } set { wallTipThicknessBottom = value; } }
    [FloatOption("WallTipDepth", null, -1F, 1F, 0.01F, "mm")]
    public float WallTipDepth { get { return wallTipDepth; } set { wallTipDepth = value; } }
    /// <summary>
    /// Like TipDistance, the range is 0.5 to 100 and includes the default of 1.5.
    /// </summary>
    [FloatOption("WallTipDistance", null, 0.5F, 100F, 0.01F, "mm")]
    public float WallTipDistance { get { return wallTipDistance; } set { wallTipDistance = value; } }
    public string GetValidationError()
    {
        // Selection checks come first, so ManualPolygonSelection with two points returns the point
        // message even when no objects are selected.
        if (this.PlacementType == MiteZa.fsettings.VolumeSupportPlacement.ManualFaceSelection)
        {
            // Null and empty lists both fail, while a single face is enough.
            if (((this.SelectedFaces == null) 
                        || (this.SelectedFaces.Count == 0)))
            {
                return
                StringPool.GetString(313784133);
            }
        }
        else
        {
            if (this.PlacementType == MiteZa.fsettings.VolumeSupportPlacement.ManualPolygonSelection)
            {
                // A polygon needs at least three points, and a null list is treated like an empty
                // one.
                if (((this.SelectedPoints == null) 
                            || (this.SelectedPoints.Count < 3)))
                {
                    return
                    StringPool.GetString(313784109);
                }
            }
        }

        // selectedObjects is inherited from PartSelector and is checked for every placement type,
        // including those with no manual selection.
        if (this.selectedObjects.Count == 0)
        {
            return
            StringPool.GetString(313784079);
        }

        // An empty string signals valid settings; each failure returns a message instead.
        return string.Empty;
    }
}
