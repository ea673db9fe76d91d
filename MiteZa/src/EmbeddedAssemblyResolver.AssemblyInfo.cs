internal static partial class EmbeddedAssemblyResolver
{
  private sealed partial class EmbeddedAssemblyInfo
  {
    /// <summary>
    /// Loads the assembly on first use and keeps it, so later lookups of any of its resources
    /// reuse the same instance.
    /// </summary>
    internal System.Reflection.Assembly GetAssembly()
    {
      if (assembly == null)
      {
        assembly = LoadByName(assemblyName);
      }
      return assembly;
    }
  }
}
