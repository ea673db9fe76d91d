/*
 * Holds four settings for automatic orientation, each a property over a private field that carries
 * its starting value. Each property carries an attribute with its label key and numeric limits,
 * such as 16 and 324 for the calculation count, 0 and 100 mm for the height, and 10 and 90 degrees
 * for the angle. The setters store whatever value they receive, so those limits are not enforced
 * by this code.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal sealed class OrientOptions : PartSelector
{
    /// <summary>
    /// Never given an initial value, so it starts at the enum's zero value until the setter runs.
    /// </summary>
    private MiteZa.fsettings.AutoOrientateOptimization optimizeFor;

    /// <summary>
    /// Starts at 64 calculations, 5 mm above the platform and a 30-degree critical angle.
    /// </summary>
    private int calculationCount = 64;
    private float heightAbovePlatform = 5;
    private float criticalBuildAngle = 30;

    public OrientOptions()
    {
    }

    [EnumOption("OptimizeOrientationFor", null, typeof(MiteZa.fsettings.AutoOrientateOptimization), true)]
    public MiteZa.fsettings.AutoOrientateOptimization OptimizeOrientationFor
    {
        get
        {
            return this.optimizeFor;
        }

        set
        {
            this.optimizeFor = value;
        }
    }

    [IntRange("AmountOfCalculations", null, 16, 324, 1, "-", false)]
    public int AmountOfCalculations
    {
        get
        {
            return this.calculationCount;
        }

        set
        {
            // Stores any int as given, so values outside 16 to 324 are kept unchanged here.
            this.calculationCount = value;
        }
    }

    [FloatOption("MoveToHeightAbovePlatform", null, 0, 100, 1, "mm")]
    public float MoveToHeightAbovePlatform
    {
        get
        {
            return this.heightAbovePlatform;
        }

        set
        {
            this.heightAbovePlatform = value;
        }
    }

    [FloatOption("CriticalBuildAngle", null, 10, 90, 1, "°")]
    public float CriticalBuildAngle
    {
        get
        {
            return this.criticalBuildAngle;
        }

        set
        {
            this.criticalBuildAngle = value;
        }
    }

    // Names the orientation callers use (SliceOptimizationRunner, AutoOrientator, LinkedCopyNestingTask).
}
