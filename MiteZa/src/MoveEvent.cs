/// <summary>
/// Message object that carries a single Vector32 mesh value.
/// </summary>
internal sealed class MoveEvent : ConnectionBase {
    public Vector32 Mesh;

    public MoveEvent(Vector32 mesh) {
        this.Mesh = mesh;
    }
}
