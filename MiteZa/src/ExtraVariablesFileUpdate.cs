/*
 * Declares a provider of config-entry lists and a static helper that hands out an empty list. It
 * also declares a mesh-support scene object that stores no properties beyond its base data and
 * applies each translate or rotate to every child mesh.
 */
using System.Collections.Generic;

internal interface IVariableProvider
{
	List<ConfigEntry> GetVariables();
}

// net48 runs no interface bodies, so the interface's static helper stands in a static class.
internal static class VariableProviderDefaults
{
	/// <summary>
	/// Returns a new empty list on each call, so a caller can fill it without affecting other
	/// callers.
	/// </summary>
	public static List<ConfigEntry> GetExtraVariablesForType()
	{
		return new List<ConfigEntry>();
	}
}

[FileType(MiteZa.io.FTypes.FSupportBasicMesh)]
internal sealed class BasicMeshSupport : SceneObject, IPersistable
{
    public BasicMeshSupport()
    {
    }

    public BasicMeshSupport(StlModel parent, FoldableMesh mesh, string name) : base(parent, null, name)
    {
        GetChildren().Add(mesh);
    }

    public List<int> touchedIndices;
    public short PropertyCount {
		get {
			return 0;
		}
	}
    public void WriteProperties(DataWriter a) {
		if (!TypeRegistry.IsValidating) {
			base.WriteProperties(a);
		}
		// While TypeRegistry.IsValidating is set, the base data is skipped and only the zero
		// property count is written.
		TypeRegistry.ApplyDepth(a, PropertyCount);
	}
    public void ReadProperties(ISettingsReader a) {
		if (!TypeRegistry.IsValidating) {
			base.ReadProperties(a);
		}
		TypeRegistry.LoadDepth(a);
	}
    public override void ApplyDefaultFlags() {
		foreach (FoldableMesh j in GetMeshes()) {
			j.Gumball.SetAll(false);
			j.Gumball.Enabled = false;
			j.Gumball.TranslateEnabled = true;
			j.Gumball.RotateEnabled = true;
			j.Gumball.ScaleEnabled = true;
			j.Gumball.ScaleUniform = false;
			j.Gumball.ScaleFree = true;
		}
	}
    public override void Translate(float a, float x, float b) {
		foreach (FoldableMesh y in GetMeshes()) {
			y.TranslateBy(a, x, b);
		}
	}
    public override void Rotate(float a, float x, float b, Vector32 c) {
		foreach (FoldableMesh y in GetMeshes()) {
			y.ApplyRotation(a, x, b, c, false);
		}
	}
}
