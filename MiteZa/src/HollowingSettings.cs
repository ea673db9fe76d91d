/// <summary>
/// Stores four hollowing options in fields behind plain get/set properties, each property carrying
/// an attribute with a name key plus numbers, a description key or a unit string. The setters do no
/// range checks, so a value outside the attribute's numbers is stored unchanged.
/// </summary>
internal sealed class HollowingSettings : PartSelector {
    private int resolution = 100;
    private float wallThickness = 1f;
    private bool reduceMesh = true;
    private int reduceBy = 20;
    public HollowingSettings() {
    }

    [IntRange("Resolution", null, 100, 400, 1, "%", true)]
    public int Resolution {
        get => this.resolution;
        set => this.resolution = value;
    }
    [FloatOption("WallThickness", null, 0.05f, 50f, 0.1f, "mm")]
    public float WallThickness {
        get => this.wallThickness;
        set => this.wallThickness = value;
    }
    [BoolEditor("ReduceMesh", "ReduceHollowedMeshDesc")]
    public bool ReduceMesh {
        get => this.reduceMesh;
        set => this.reduceMesh = value;
    }
    [IntRange("ReduceBy", null, 0, 100, 1, "%", false)]
    public int ReduceBy {
        get => this.reduceBy;
        set => this.reduceBy = value;
    }
}
