/// <summary>
/// Stores a start point, a unit direction and that direction's per-component reciprocal. Evaluate
/// returns origin + t·step, so t measures distance along the direction.
/// </summary>
public struct ValueRange {
    public Vector32 origin;
    public Vector32 step;
    public Vector32 inverseStep;

    public ValueRange(Vector32 aStart, Vector32 aDirection) {
        this.origin = aStart;
        this.step = aDirection.Normalized();

        // A zero direction component gives infinity here under IEEE float division, not an
        // exception.
        this.inverseStep = new Vector32(
            1.0f / this.step.X,
            1.0f / this.step.Y,
            1.0f / this.step.Z);
    }

    public Vector32 Evaluate(float t) {
        return this.origin + t * this.step;
    }

    public void Evaluate(float t, out Vector32 aOut) {
        aOut.X = this.origin.X + t * this.step.X;
        aOut.Y = this.origin.Y + t * this.step.Y;
        aOut.Z = this.origin.Z + t * this.step.Z;
    }
}
