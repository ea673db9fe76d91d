/// <summary>
/// One node of the lattice support grid: its grid indices and XY position, whether a contact
/// reaches it, the lowest joint placed there and the trunk beam from that joint to the foot.
/// </summary>
internal sealed class SupportNode {
    private int indexX;
    private int indexY;
    private float x;
    private float y;
    private bool hasContact;
    private BeamNode node;
    private Beam beam;

    public void SetIndexX(int value) {
        indexX = value;
    }

    public void SetIndexY(int value) {
        indexY = value;
    }

    public float GetX() {
        return x;
    }

    public void SetX(float value) {
        x = value;
    }

    public float GetY() {
        return y;
    }

    public void SetY(float value) {
        y = value;
    }

    public bool GetHasContact() {
        return hasContact;
    }

    public void SetHasContact(bool value) {
        hasContact = value;
    }

    public BeamNode GetNode() {
        return node;
    }

    public void SetNode(BeamNode value) {
        node = value;
    }

    public Beam GetBeam() {
        return beam;
    }

    public void SetBeam(Beam value) {
        beam = value;
    }
}
