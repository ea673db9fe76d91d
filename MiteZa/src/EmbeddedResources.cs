/*
 * Keeps one shared CoreService and one resource stream per thread, and gives each Instance caller
 * a new CoreProxy over that service. On the first Instance call, Register runs the resource stream
 * through the proxy, with that proxy passed as the only argument.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

internal static class EmbeddedResources
{
    private static readonly byte[] StreamKey = Encoding.UTF8.GetBytes("RESOURCE_STREAM_KEY");

    private static CoreService coreService;

    /// <summary>
    /// ThreadStatic, so each thread runs StreamDecryptor.Decrypt once, on its first
    /// GetResourceStream call, and then reuses its own stream.
    /// </summary>
    [ThreadStatic]
    private static Stream resourceStream;

    public static string ResourceKey()
    {
        return StringPool.GetString(313754632);
    }

    public static Stream GetResourceStream()
    {
        if (resourceStream == null)
        {
            resourceStream = StreamDecryptor.Decrypt(typeof(EmbeddedResources)
                .Assembly
                .GetManifestResourceStream(
                    "fad6ae77e3284a6058892d4648da3666"), StreamKey, ResourceKey());
        }
        return resourceStream;
    }

    internal static void Register(CoreProxy proxy)
    {
        object[] args = new object[1];
        args[0] = proxy;
        Instance().Execute(GetResourceStream(), "GP:_%oCDGA", args);
    }

    /// <summary>
    /// Synchronized on the type, so only one caller can see coreService as null and create it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static CoreProxy Instance()
    {
        bool created = false;
        if (coreService == null)
        {
            coreService = new CoreService();
            created = true;
        }

        var proxy = new CoreProxy(coreService);
        if (created)
        {
            // Register calls Instance again. coreService is already set by then, so the nested
            // call creates no service and does not register again. The lock is reentrant, so the
            // nested call does not block.
            Register(proxy);
        }

        return proxy;
    }
}
