/// <summary>
/// One cell of the lattice support grid (SupportLattice.BuildSupports): its grid indices and
/// platform position, whether a contact reaches it, and the lowest joint and the trunk built there.
/// </summary>
internal sealed class SupportNode
{
    private int indexX;
    private int indexY;
    private float x;
    private float y;
    private bool hasContact;
    private BeamNode node;
    private Beam beam;

    public void SetIndexX(int value)
    {
        indexX = value;
    }

    public void SetIndexY(int value)
    {
        indexY = value;
    }

    public float GetX()
    {
        return x;
    }

    public void SetX(float value)
    {
        x = value;
    }

    public float GetY()
    {
        return y;
    }

    public void SetY(float value)
    {
        y = value;
    }

    public bool GetHasContact()
    {
        return hasContact;
    }

    public void SetHasContact(bool value)
    {
        hasContact = value;
    }

    public BeamNode GetNode()
    {
        return node;
    }

    public void SetNode(BeamNode value)
    {
        node = value;
    }

    public Beam GetBeam()
    {
        return beam;
    }

    public void SetBeam(Beam value)
    {
        beam = value;
    }
}
