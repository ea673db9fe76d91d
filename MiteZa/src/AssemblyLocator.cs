using System;
using System.Reflection;

/// <summary>
/// Finds an assembly already loaded in the current domain by its full or simple name.
/// </summary>
internal static class AssemblyLocator
{
    public static Assembly FindAssembly(string name)
    {
        string simpleName = new AssemblyName(name).Name;
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (string.Equals(assembly.FullName, name, StringComparison.Ordinal))
            {
                return assembly;
            }
        }
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (string.Equals(assembly.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
            {
                return assembly;
            }
        }
        return null;
    }
}
