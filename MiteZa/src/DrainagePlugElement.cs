/*
 * A scene object with no properties of its own that persists through the type registry. Its reset
 * leaves only translation enabled on its first child's gumball.
 */
using System.Linq;

[FileType(MiteZa.io.FTypes.FDrainagePlug)]
internal sealed class DrainagePlugElement : SceneObject, IPersistable
{
    public short PropertyCount => 0;
    public void WriteProperties(DataWriter a)
    {
        // Base properties are written only outside validation; the depth entry uses PropertyCount,
        // which is zero.
        if (!TypeRegistry.IsValidating) base.WriteProperties(a);
        TypeRegistry.ApplyDepth(a, PropertyCount);
    }

    public void ReadProperties(ISettingsReader a)
    {
        if (!TypeRegistry.IsValidating) base.ReadProperties(a);
        TypeRegistry.LoadDepth(a);
    }

    public DrainagePlugElement CloneTyped()
    {
        return (DrainagePlugElement)CreateClone();
    }

    protected override Part CreateClone()
    {
        return (DrainagePlugElement)base.CreateClone();
    }

    public override void ResetFlags()
    {
        // All gumball flags are cleared, then only enabled and translate are set; First throws if
        // there are no children.
        GetChildren().First().Gumball.SetAll(false);
        GetChildren().First().Gumball.Enabled = true;
        GetChildren().First().Gumball.TranslateEnabled = true;
    }
}
