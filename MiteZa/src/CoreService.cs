// Stand-in for the runtime of the encrypted, virtualised code blob that EmbeddedResources loads
// (manifest resource fad6ae77e3284a6058892d4648da3666). Neither the blob nor its runtime is in the
// source, so nothing here runs hidden code: Decrypt gives an empty stream, Invoke gives null and
// Execute does nothing.
using System.IO;

internal sealed class CoreService
{
}

internal sealed class CoreProxy
{
    private readonly CoreService service;

    public CoreProxy(CoreService service)
    {
        this.service = service;
    }

    public object Invoke(Stream stream, string token, object[] args)
    {
        return null;
    }

    public void Execute(Stream stream, string token, object[] args)
    {
    }
}

internal static class StreamDecryptor
{
    public static Stream Decrypt(Stream stream, byte[] key, string password)
    {
        return new MemoryStream();
    }
}
