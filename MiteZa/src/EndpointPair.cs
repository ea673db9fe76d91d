/// <summary>
/// Holds a source vector, a destination vector and the SupportPoint options passed in, all as
/// public mutable fields.
/// </summary>
internal sealed class EndpointPair
{
    public SupportPoint options;
    public Vector32 source;
    public Vector32 destination;

    public EndpointPair(Vector32 source, Vector32 destination, SupportPoint options)
    {
        this.source = source;
        this.destination = destination;
        this.options = options;
    }
}
