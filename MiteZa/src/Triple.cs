/// <summary>
/// Holds three Vector32 values in mutable public fields that the constructor sets together.
/// </summary>
internal struct Triple
{
    public Triple(Vector32 first, Vector32 second, Vector32 third)
    {
        this.First = first;
        this.Second = second;
        this.Third = third;
    }

    public Vector32 First;

    public Vector32 Second;

    public Vector32 Third;
}
