/// <summary>
/// Keeps two handle vectors, a weight and a HasValue flag. The bool constructor ignores its
/// argument and always gives HasValue false with zero handles and weight. The three-argument
/// constructor sets HasValue true.
/// </summary>
internal struct Keyframe {
    public bool HasValue;
    public Vector32 InHandle;
    public Vector32 OutHandle;
    public float Weight;
    public Keyframe(bool empty) {
        this.HasValue = false;
        this.InHandle = Vector32.Zero;
        this.Weight = 0f;
        this.OutHandle = Vector32.Zero;
    }
    public Keyframe(Vector32 inHandle, Vector32 outHandle, float weight) {
        this.HasValue = true;
        this.InHandle = inHandle;
        // Only the out handle passes through Normalized.
        this.OutHandle = outHandle.Normalized();
        this.Weight = weight;
    }
}
