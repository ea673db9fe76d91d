/*
 * Holds the user's choices for a lateral support: how the area is picked (by face indices or by
 * polygon points), the shape, offsets, infill and wall sizes, and drainage holes. Each value sits
 * in a field behind a property. The property's attribute names the value and, for numbers, carries
 * bounds, a step and a unit for an editor, while the setters store any value unchecked.
 * GetValidationError reads the selection mode, the face or point lists and the inherited
 * selectedObjects list, and reports the first missing input.
 */
using System;
using System.Collections.Generic;

internal sealed class LateralSupportSettings : PartSelector {
    private MiteZa.fsettings.LateralSupportSelectionType selectionType;
    private MiteZa.fsettings.LateralSupportShape shape;
    /// <summary>
    /// Both lists start empty rather than null. Their setters accept null, so GetValidationError
    /// checks for null as well as for count.
    /// </summary>
    private List<int> selectedFaces = new List<int>();
    private List<Vector32> selectedPoints = new List<Vector32>();
    /// <summary>
    /// These defaults are what a new instance shows until the editor changes them. shapeOffset
    /// starts at 1, the first number its attribute lists.
    /// </summary>
    private float modelOffset = 0.5f;
    private float shapeOffset = 1f;
    private MiteZa.fsettings.LateralSupportInfillType infillType;
    private bool subtractBackSide = true;
    private float outerWallThickness = 1f;
    private float infillWallThickness = 1f;
    private float infillPatternSize = 6f;
    private bool drainageHoles = true;
    private float drainageHoleDiameter = 2f;
    public LateralSupportSettings() {
    }

    [EnumOption("PlacementType", null,
        typeof(MiteZa.fsettings.LateralSupportSelectionType),
        false)]
    public MiteZa.fsettings.LateralSupportSelectionType SelectionType { get {
            return selectionType;
        } set {
            selectionType = value;
        } }
    [IntListValidator("SelectedFaces", null)]
    public List<int> SelectedFaces { get {
            return selectedFaces;
        } set {
            selectedFaces = value;
        } }
    [FaceListConverter("SelectedPoints", null)]
    public List<Vector32> SelectedPoints { get {
            return selectedPoints;
        } set {
            selectedPoints = value;
        } }
    [EnumOption("SupportShape", null,
        typeof(MiteZa.fsettings.LateralSupportShape),
        false)]
    public MiteZa.fsettings.LateralSupportShape Shape { get {
            return shape;
        } set {
            shape = value;
        } }
    /// <summary>
    /// Any limits on this value live only in the attribute; the setter below stores whatever it is
    /// given.
    /// </summary>
    [FloatOption("ModelOffset", null,
        0f,
        20f, 0.1f, "mm")]
    public float ModelOffset { get {
            return modelOffset;
        } set {
            modelOffset = value;
        } }
    [FloatOption("ShapeOffset", null, 1f,
        200f, 0.1f, "mm")]
    public float ShapeOffset { get {
            return shapeOffset;
        } set {
            shapeOffset = value;
        } }
    [BoolEditor("SubstractBackSide", null)]
    public bool SubtractBackSide { get {
            return subtractBackSide;
        } set {
            subtractBackSide = value;
        } }
    [EnumOption("InfillType", null,
        typeof(MiteZa.fsettings.LateralSupportInfillType),
        false)]
    public MiteZa.fsettings.LateralSupportInfillType InfillType { get {
            return infillType;
        } set {
            infillType = value;
        } }

    [FloatOption("OuterWallThickness", null, 0.1f, 5f, 0.1f, "mm")]
    public float OuterWallThickness { get {
            return outerWallThickness;
        } set {
            outerWallThickness = value;
        } }
    [FloatOption("IntillWallThickness", null, 0.1f, 5f, 0.1f, "mm")]
    public float InfillWallThickness { get {
            return infillWallThickness;
        } set {
            infillWallThickness = value;
        } }
    [FloatOption("InfillPatternSize", null, 0.5f, 100f, 1f, "mm")]
    public float InfillPatternSize { get {
            return infillPatternSize;
        } set {
            infillPatternSize = value;
        } }
    [BoolEditor("DrainageHoles", null)]
    public bool DrainageHoles { get {
            return drainageHoles;
        } set {
            drainageHoles = value;
        } }
    [FloatOption("DrainageHoleDiameter", null, 0.1f, 10f, 0.1f,
        "mm")]
    public float DrainageHoleDiameter { get {
            return drainageHoleDiameter;
        } set {
            drainageHoleDiameter = value;
        } }

    public string GetValidationError() {
        // Face mode needs at least one face index; a null or empty list returns this mode's
        // message.
        if (SelectionType == MiteZa.fsettings.LateralSupportSelectionType.ManualFaceSelection) {
            if (SelectedFaces == null || SelectedFaces.Count == 0)
                return StringPool.GetString(313784133);
        }

        // Polygon mode needs three or more points, since fewer cannot enclose an area; a list of
        // two points fails here.
        if (SelectionType == MiteZa.fsettings.LateralSupportSelectionType.ManualPolygonSelection) {
            if (SelectedPoints == null || SelectedPoints.Count < 3)
                return StringPool.GetString(313784109);
        }

        // This is checked for every mode, and only after the mode checks. With no faces and no
        // objects in face mode, the face message is the one returned.
        if (selectedObjects.Count == 0)
            return StringPool.GetString(313784079);

        // An empty string means no error was found.
        return string.Empty;
    }
}
