/*
 * Answers resource-resolve requests raised on behalf of its own assembly by mapping the requested
 * resource name to an assembly. RegisterResourceResolver hooks the AppDomain event, and each
 * request then goes through OnResourceResolve, which filters by requester and reentrancy. It next
 * goes through ResolveResource, which builds the shared name map once and looks the name up.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal static partial class EmbeddedAssemblyResolver
{
  private static readonly System.Reflection.Assembly ownAssembly;
  /// <summary>
  /// Built lazily under a lock and assigned only after every entry is added; volatile so other
  /// threads see the finished dictionary rather than a partly filled one.
  /// </summary>
  private static volatile Dictionary<string, EmbeddedAssemblyInfo> resourceMap;
  /// <summary>
  /// Per-thread flag set while a lookup runs, so a resource request raised by that same lookup
  /// returns null instead of recursing.
  /// </summary>
  [ThreadStatic]
  private static bool isResolving;

  static EmbeddedAssemblyResolver()
  {
    ownAssembly = typeof(EmbeddedAssemblyResolver).Assembly;
  }

  internal static void RegisterResourceResolver()
  {
    AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static System.Reflection.Assembly OnResourceResolve(object sender, ResolveEventArgs args)
  {
    // Requests from any other assembly, or with no requesting assembly, return null and are left
    // to other handlers.
    if ((object)args.RequestingAssembly != ownAssembly)
    {
      return null;
    }

    if (isResolving)
    {
      return null;
    }

    return ResolveResource(args.Name);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static System.Reflection.Assembly ResolveResource(string resourceName)
  {
    System.Reflection.Assembly result;
    isResolving = true;
    // The finally resets the flag on every exit, including the early not-found return and a
    // throwing load.
    try
    {
      EnsureResourceMap();
      if (!resourceMap.TryGetValue(resourceName, out EmbeddedAssemblyInfo info))
      {
        return null;
      }
      result = info.GetAssembly();
    }
    finally
    {
      isResolving = false;
    }
    return result;
  }

  private static void EnsureResourceMap()
  {
    if (resourceMap == null)
    {
      // Double-checked locking: the second null test stops two threads that both passed the first
      // check from building the map twice.
      lock (ownAssembly)
      {
        if (resourceMap == null)
        {
          string mapText = StringPool.GetString(313524711);
          // Entries are separated by ':' and each is an assembly name followed by '|'-separated
          // resource names; "A|r1|r2" maps r1 and r2 to one info for A. An entry with no '|' adds
          // nothing, and a resource name repeated across entries makes Add throw.
          string[] entries = mapText.Split(':');
          Dictionary<string, EmbeddedAssemblyInfo> map = new Dictionary<string, EmbeddedAssemblyInfo>(entries.Length, StringComparer.Ordinal);
          for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++)
          {
            string[] parts = entries[entryIndex].Split('|');
            EmbeddedAssemblyInfo info = new EmbeddedAssemblyInfo(parts[0]);
            for (int partIndex = 1; partIndex != parts.Length; partIndex++)
            {
              string key = parts[partIndex];
              map.Add(key, info);
            }
          }
          resourceMap = map;
        }
      }
    }
  }

  private sealed partial class EmbeddedAssemblyInfo
  {
    private readonly string assemblyName;
    private volatile System.Reflection.Assembly assembly;

    internal EmbeddedAssemblyInfo(string name)
    {
      assemblyName = name;
    }

    private static System.Reflection.Assembly LoadByName(string name)
    {
      System.Reflection.Assembly found = AssemblyLocator.FindAssembly(name);
      if (found != null)
      {
        return found;
      }
      // Prefers an assembly the locator already found; otherwise loads by name, which throws if
      // the name cannot be loaded.
      return System.Reflection.Assembly.Load(name);
    }
  }
}
